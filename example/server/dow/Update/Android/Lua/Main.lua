-- The game's Lua main for the example, in its plainest form: the modules and functions the C#
-- side calls, each printing that it was called and with what.

Launcher = {}

function Launcher.Reset()
    print("Launcher.Reset")
end

Network = {}

function Network.OnConnect(name)
    print("Network.OnConnect", name)
    if name == socket.Name then
        socket:SendMessage(0x601, "hello from Lua", true)
    end
end

function Network.OnException(name)
    print("Network.OnException", name)
end

function Network.OnDisconnect(name)
    print("Network.OnDisconnect", name)
end

function Network.OnSocket(msgType, buffer)
    print("Network.OnSocket", msgType, buffer)
end

function Network.OnWaitingOutOfTime(info)
    print("Network.OnWaitingOutOfTime", info)
end

InitAction = {}

function InitAction.InitMsgToken()
    print("InitAction.InitMsgToken")
end

PageManager = {}

function PageManager.ShowPage(pageName, bgType, arguments)
    print("PageManager.ShowPage", pageName, bgType, arguments)
end

function PageManager.HidePage(pageName)
    print("PageManager.HidePage", pageName)
end

function PageManager.ReplacePage(pageName, bgType, arguments)
    print("PageManager.ReplacePage", pageName, bgType, arguments)
end

function PageManager.HideAllPage()
    print("PageManager.HideAllPage")
end

function PageManager.GetPage(pageName)
    print("PageManager.GetPage", pageName)
    return nil
end

SoundMgr = {}

function SoundMgr.SceneChanged(sceneName)
    print("SoundMgr.SceneChanged", sceneName)
end

function ShowWaiting()
    print("ShowWaiting")
end

function HideWaiting()
    print("HideWaiting")
end

function PayFailTip()
    print("PayFailTip")
end

-- A connection to the game server's TCP stand-in (example/run.sh starts it on
-- SOCKET_SERVER_PORT, 8766 by default); Update pumps what it received, each frame.
function Main()
    print("Lua Main: started")
    socket = BrilaRex.SocketClient.New()
    socket.Name = "socket-game"
    socket:SetAddress("127.0.0.1", tonumber(os.getenv("SOCKET_SERVER_PORT") or "8766"))
    socket:SendConnect()
end

function Update()
    if socket then
        socket:DispatcherMSGEvent()
    end
end
