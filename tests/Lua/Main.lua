-- A Lua main for the tests: probes that reach C# through the wraps and answer what they saw.
Probe = {}

function Main()
    Probe.started = true
end

function Probe.Started()
    return Probe.started
end

function Probe.Connect(c)
    c.Name = "udt-1"
    c.SessionId = 7
    c:SetAddress("127.0.0.1", 9000)
    return c.Name, c.SessionId
end

function Probe.Enum()
    local ct = BrilaRex.ConnectType
    return ct.IntToEnum(4) == ct.UDTLH, ct.IntToEnum(1) == ct.UDTLH
end

function Probe.Static()
    BrilaRex.SocketClient.loggedIn = true
    return BrilaRex.SocketClient.loggedIn
end

function Probe.Errors(c)
    local ok1, e1 = pcall(function() c:SetAddress("127.0.0.1") end)
    local ok2, e2 = pcall(function() c:SetAddress("127.0.0.1", "port") end)
    local ok3, e3 = pcall(function() c:SetAddress("no address", 1) end)
    return ok1, e1, ok2, e2, ok3, e3
end

function Probe.Echo(...)
    return ...
end

function Probe.MakeTable()
    return {10, 20, 30, name = "t"}
end

function Probe.ReadTable(t)
    return t.name, t[2], #t
end

function Probe.Pool(prefab)
    local pm = BrilaRex.PoolManager.GetInstance()
    local pool = pm:CreateGameObjectPool("coins", prefab, 2, 3)
    local before = {pool.ActivatedCount, pool.NotActiveCount}
    local taken = {pm:GetGameObject("coins"), pm:GetGameObject("coins"), pm:GetGameObject("coins")}
    return pool, taken, before[1], before[2], pool.ActivatedCount, pool.NotActiveCount
end

function Probe.Counts(pool)
    return pool.ActivatedCount, pool.NotActiveCount
end

function Probe.ClearKeepInit(pool, keepActive)
    pool:ClearKeepInit(keepActive)
    return pool.ActivatedCount, pool.NotActiveCount
end
require "Pay"
require "Components"
require "UI"
require "Update"
require "Assets"
require "Net"
