using LuaInterface;

/// <summary>
/// Registers the wraps with a Lua state, as ToLua generates it in the Unity project.
/// </summary>
public static class LuaBinder
{
    public static void Bind(LuaState L)
    {
        BrilaRex_AbstractConnectWrap.Register(L);
        BrilaRex_SocketClientWrap.Register(L);
        BrilaRex_ConnectTypeWrap.Register(L);
        BrilaRex_AbstractPoolBaseWrap.Register(L);
        BrilaRex_PoolManagerWrap.Register(L);
        BrilaRex_EventTriggerListenerTypeWrap.Register(L);
        BrilaRex_LuaBehaviourWrap.Register(L);
        BrilaRex_LuaComponentRefWrap.Register(L);
        BrilaRex_ScrollViewHandlerWrap.Register(L);
        BrilaRex_UpdateManagerWrap.Register(L);
        DOW_InverseMaskPanelWrap.Register(L);
        DOW_MaskForEffWrap.Register(L);
    }
}
