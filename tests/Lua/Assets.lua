-- Probes for the asset users: a scroll view driven from Lua through its wrap.
Probe.cells = {}

function Probe.ScrollView(handler)
    handler.cellWidth = 100
    handler.cellHeight = 100
    handler.perLineMaxCount = 1
    handler:LinkToResMgr("ui/cells", "Cell", 2)
    handler:Init(function(cell, index, luaClass) table.insert(Probe.cells, "+" .. index) end,
        function(index) table.insert(Probe.cells, "-" .. index) end, 10)
end

function Probe.TakeCells()
    local cells = table.concat(Probe.cells, " ")
    Probe.cells = {}
    return cells
end

function Probe.ScrollTo(handler, index)
    handler:ScrollTo(index, false)
    return handler:GetItemByIndex(index)
end
