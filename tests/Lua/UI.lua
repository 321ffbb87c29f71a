-- Probes for Lua behaviours, UI events, pages and scene loads: each records what reached Lua.
UI = {log = {}, clicks = 0, fns = setmetatable({}, {__mode = "k"})}

local function Log(text)
    UI.log[#UI.log + 1] = text
end

function UI.Log()
    local text = table.concat(UI.log, ",")
    UI.log = {}
    return text
end

-- A Lua class as LuaBehaviour binds it; Update and OnReset only when asked for.
function UI.Bind(b, withUpdate, withReset)
    local c = {}
    function c:SetGameObject(go) self.go = go Log("SetGameObject") end
    function c:SetBehaviour(behaviour) self.behaviour = behaviour Log("SetBehaviour") end
    function c:Awake() Log("Awake") end
    function c:Start() Log("Start") end
    if withUpdate then function c:Update() Log("Update") end end
    if withReset then function c:OnReset() Log("OnReset") end end
    b:BindLuaClass(c, "Probe")
    UI.class = c
    return c, b:GetLuaClassName()
end

function UI.AddUpdate(c)
    function c:Update() Log("Update") end
end

function UI.Touch(b, go)
    local fn = function(self, obj)
        UI.clicks = UI.clicks + 1
        UI.clickSelf, UI.clickObj = self, obj
    end
    UI.fns[fn] = true
    b:AddTouchEvent(BrilaRex.EventTriggerListenerType.onClick, go, fn)
end

-- Clicks so far, whether self was the bound class, the object, and the touch functions still
-- held (a disposed one is collected).
function UI.Clicks()
    collectgarbage()
    local alive = 0
    for _ in pairs(UI.fns) do alive = alive + 1 end
    return UI.clicks, UI.clickSelf == UI.class, UI.clickObj, alive
end

function UI.Delay(b, seconds)
    UI.delayed = false
    b:LuaFunctionDelay(function() UI.delayed = true end, seconds)
end

function UI.Delayed()
    return UI.delayed
end

-- A callback that logs its name and arguments (objects by type) and keeps its first argument.
UI.got = {}

function UI.Recorder(name)
    return function(...)
        local parts = {name}
        for _, v in ipairs({...}) do
            parts[#parts + 1] = type(v) == "userdata" and "userdata" or tostring(v)
        end
        Log(table.concat(parts, " "))
        UI.got[name] = ...
    end
end

function UI.Got(name)
    return UI.got[name]
end

UI.pages = {}

function UI.SetPage(name, go)
    UI.pages[name] = go
end

PageManager = {}

function PageManager.ShowPage(name, bgType, args)
    Log("ShowPage " .. name .. " " .. bgType .. " " .. tostring(args and args.k))
end

function PageManager.HidePage(name)
    Log("HidePage " .. name)
end

function PageManager.ReplacePage(name, bgType, args)
    Log("ReplacePage " .. name .. " " .. bgType .. " " .. tostring(args and args.k))
end

function PageManager.HideAllPage()
    Log("HideAllPage")
end

function PageManager.GetPage(name)
    return UI.pages[name]
end

SoundMgr = {}

function SoundMgr.SceneChanged(name)
    Log("SceneChanged " .. name)
end
