-- Probes for the store, sign-in and Android callbacks: the product table Lua hands to InitPay,
-- a sign-in callback, and the globals the C# side calls, each counting its calls.
Pay = {fails = 0, logins = 0, tokens = 0}

function Pay.Products()
    return {{goodsid = "gem_1", hkprice = 7.99}, {goodsid = "gem_2", hkprice = "38"}}
end

function Pay.LoginCallback()
    return function() Pay.logins = Pay.logins + 1 end
end

function Pay.Counts()
    return Pay.fails, Pay.logins, Pay.tokens
end

function PayFailTip()
    Pay.fails = Pay.fails + 1
end

InitAction = InitAction or {}

function InitAction.InitMsgToken()
    Pay.tokens = Pay.tokens + 1
end
