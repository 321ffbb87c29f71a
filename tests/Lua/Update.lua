-- Probes for the update API: its C# coroutines started from Lua.
function Probe.StartStat(behaviour, manager)
    behaviour:BindLuaClass({}, "UpdateProbe")
    behaviour:StartCSCoroutine(manager:OnUpdateResourceHaveStat())
end
