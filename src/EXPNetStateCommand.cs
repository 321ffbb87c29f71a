/*
 * Routes connection-state messages. The body pairs a state code with a buffer whose leading string
 * names the connection type. For Connect, Exception and Disconnect, a name containing "socket"
 * goes to the Lua Network handler; any other name goes to the net manager's matching method. Null
 * bodies and other codes do nothing.
 */
using System;
using System.Collections.Generic;
using BrilaRex;

public class EXPNetStateCommand : ICommand
{
    public void Execute(IMessage message)
    {
        object MessageBody = message.Body;
        if (MessageBody == null)
        {
            return;
        }
		
		// The cast throws if the body is not a KeyValuePair<int, ByteBuffer>.
		var keyValue = (KeyValuePair<int, ByteBuffer>)MessageBody;
		switch (keyValue.Key)
        {
            case ConnectStateCode.Connect:
				string mType = keyValue.Value.ReadString();
				if (mType.Contains("socket"))
				{
					Util.CallMethod("Network", "OnConnect", mType); 
				}
				else
				{
                    LuaHelper.GetNetManager().OnConnect(mType);
				}
                break;
            case ConnectStateCode.Exception:
				string ex_mType = keyValue.Value.ReadString();
				if (ex_mType.Contains("socket"))
				{
					Util.CallMethod("Network", "OnException", ex_mType);			
				}
				else
				{
                    LuaHelper.GetNetManager().OnException(ex_mType);
				}
                break;
            case ConnectStateCode.Disconnect:
				string di_mType = keyValue.Value.ReadString();
				if (di_mType.Contains("socket"))
				{		
					Util.CallMethod("Network", "OnDisconnect", di_mType);
				}
				else
				{
                    LuaHelper.GetNetManager().OnDisconnect(di_mType);
				}
                break;
        }
    }
}
