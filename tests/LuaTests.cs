/*
 * Checks the Lua state through the Probe module: calls into C# wraps and back, errors turning into
 * error results, values carried both ways by CallFunction, and InitStart replacing the state.
 */
using System;
using System.Net;
using System.Reflection;
using BrilaRex;
using LuaInterface;
using Xunit;

public class LuaTests
{
    [Fact]
    public void LuaReachesCSharpThroughTheWrapsAndBack()
    {
        LuaWorld.Start();
        Assert.Equal(true, Util.CallMethod("Probe", "Started")[0]);

        UDTLHClient client = new UDTLHClient();
        // Probe.Connect sets the client's name, session id and address through the wraps and
        // answers the first two. The endpoint is read from AbstractConnect's private iep field.
        object[] r = Util.CallMethod("Probe", "Connect", client);
        Assert.Equal("udt-1", r[0]);
        Assert.Equal(7, Convert.ToInt32(r[1]));
        Assert.Equal("udt-1", client.Name);
        Assert.Equal(7, client.SessionId);
        IPEndPoint iep = (IPEndPoint)typeof(AbstractConnect).GetField("iep", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(client);
        Assert.Equal("127.0.0.1:9000", iep.ToString());

        Assert.Equal(new object[] { true, false }, Util.CallMethod("Probe", "Enum"));
        // loggedIn is reset first, so a true value afterwards shows that Probe.Static set it.
        SocketClient.loggedIn = false;
        Assert.Equal(true, Util.CallMethod("Probe", "Static")[0]);
        Assert.True(SocketClient.loggedIn);
    }

    [Fact]
    public void WrongArgumentsAndCSharpFailuresBecomeLuaErrors()
    {
        LuaWorld.Start();
        // Errors answers three pairs, each a false status and a message: a wrong argument count, a
        // wrong argument type, and an exception thrown inside C#.
        object[] r = Util.CallMethod("Probe", "Errors", new UDTLHClient());
        Assert.Equal(false, r[0]);
        Assert.Contains("arguments", (string)r[1]);
        Assert.Equal(false, r[2]);
        Assert.Contains("number expected", (string)r[3]);
        Assert.Equal(false, r[4]);
        // IPAddress.Parse's own message, from inside the wrap.
        Assert.Contains("invalid IP address", (string)r[5]);
    }

    [Fact]
    public void CallsCarryValuesBothWaysAndAMissingFunctionAnswersNull()
    {
        LuaManager lua = LuaWorld.Start();
        UDTLHClient client = new UDTLHClient();
        LuaTable table = (LuaTable)Util.CallMethod("Probe", "MakeTable")[0];

        // Echo hands its arguments back, with the client as the same object.
        object[] r = lua.CallFunction("Probe.Echo", "text", 2.5, true, client, table);
        Assert.Equal("text", r[0]);
        Assert.Equal(2.5, r[1]);
        Assert.Equal(true, r[2]);
        Assert.Same(client, r[3]);
        Assert.Equal("t", ((LuaTable)r[4])["name"]);

        // ReadTable answers the table's name, its second element and its length.
        Assert.Equal(new object[] { "t", 20.0, 3 }, Normalize(Util.CallMethod("Probe", "ReadTable", table)));
        Assert.Equal(3, table.Length);
        Assert.Equal(30.0, Convert.ToDouble(table[3]));

        // A missing function, a missing module and a null module name all answer null.
        Assert.Null(Util.CallMethod("Probe", "Missing"));
        Assert.Null(Util.CallMethod("NoSuchModule", "Reset"));
        Assert.Null(Util.CallMethod(null, 1));
    }

    [Fact]
    public void AnotherStartClosesTheStateBefore()
    {
        LuaManager lua = LuaWorld.Start();
        LuaTable table = (LuaTable)Util.CallMethod("Probe", "MakeTable")[0];
        // InitStart closes the earlier state, so a table taken from it is dead, and then starts
        // Probe again.
        lua.InitStart();
        Assert.False(table.IsAlive);
        Assert.Equal(true, Util.CallMethod("Probe", "Started")[0]);
    }

    static object[] Normalize(object[] values)
    {
        return new object[] { values[0], Convert.ToDouble(values[1]), Convert.ToInt32(values[2]) };
    }
}
