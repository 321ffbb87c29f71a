/*
 * Maps message names to command types or to controllers, executes the handler for an incoming
 * message, and lets mappings be removed or checked by name.
 */
using System;

namespace BrilaRex
{
    public interface IMessageDispatcher
    {
        void RegisterCommand(string messageName, Type commandType);
        void RegisterControllerCommand(IController controller, string[] messageNames);

        void ExecuteCommand(IMessage message);

        void RemoveCommand(string messageName);
        void RemoveControllerCommand(IController controller, string[] messageNames);

        bool HasCommand(string messageName);
    }
}
