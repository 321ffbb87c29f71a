-- The network probes: Network's functions and the waiting indicator record what reaches them,
-- and a SocketClient is driven through its wrap, pumped in Update as the game's Lua does.
Network = {}
Net = {events = {}}

local function record(...)
    local parts = {}
    for i = 1, select("#", ...) do
        parts[i] = tostring((select(i, ...)))
    end
    table.insert(Net.events, table.concat(parts, " "))
end

function Network.OnConnect(name) record("connect", name) end
function Network.OnException(name) record("exception", name) end
function Network.OnDisconnect(name) record("disconnect", name) end
function Network.OnWaitingOutOfTime(info) record("timeout", info) end
function ShowWaiting() record("show") end
function HideWaiting() record("hide") end

function Network.OnSocket(msgType, buffer)
    record("socket", msgType)
    Net.buffer = buffer
end

-- Answers the events since the last call, joined with ";".
function Net.Events()
    local events = table.concat(Net.events, ";")
    Net.events = {}
    return events
end

function Net.Buffer()
    return Net.buffer
end

function Net.Connect(port)
    Net.client = BrilaRex.SocketClient.New()
    Net.client.Name = "socket-test"
    Net.client:SetAddress("127.0.0.1", port)
    Net.client:SendConnect()
end

function Net.Send(msgType, text, wait)
    Net.client:SendMessage(msgType, text, wait)
end

function Net.Close()
    Net.client:Close()
end

function Update()
    if Net.client then
        Net.client:DispatcherMSGEvent()
    end
end
