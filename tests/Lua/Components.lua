-- Probes for the components' wraps: the inverse mask panel, the effect mask, the component refs.
Components = {}

function Components.Hole(panel)
    panel:SetTouchRect(100, 50, 40, 20)
    return panel.maskAera
end

function Components.Clip(mask, mat)
    mask:AddEffectedMaterial(mat)
    local b = mask.bounds
    return b.x, b.y, b.z, b.w
end

function Components.Refs(r)
    return r:GetSize(), r.obj[2]
end
