/*
 * Names the kinds of network connection, one value for each.
 */
namespace BrilaRex
{
    public enum ConnectType
    {
        UDT,
        SOCKET,
        HTTP,
        WEBSOCKET,
        UDTLH,
        RAKNET
    }
}
