using UnityEngine;
using System.Collections.Generic;
using BrilaRex;

public class EXPSocketCommand : ICommand
{
    public void Execute(IMessage message)
    {
        object MessageBody = message.Body;
        if (MessageBody == null)
        {
            return;
        }

        var keyValue = (KeyValuePair<int, ByteBuffer>)MessageBody;
        // Keys below 0x0600 and the DseHeartMessage key are dropped; the rest reach Lua with the
        // raw buffer.
        if (keyValue.Key < 0x0600)
        {
        }
        else
        {
            if (keyValue.Key == ConnectStateCode.DseHeartMessage)
            {
                return;
            }
            Util.CallMethod("Network", "OnSocket", keyValue.Key, keyValue.Value);
        }
    }
}
