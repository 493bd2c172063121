-- 游戏 Lua 入口：热更解包到 StorePath/game/lua/，Lua 绑定完成后加载，LuaManager.InitStart 调用 GameMain.Init
GameMain = GameMain or {}

function GameMain.Init()
    GameMain.inited = true
    print("GameMain.Init: " .. Env.GetPlatformName() .. " res " .. (GameMain.resVersion or "1.0.0.0") .. ", store " .. Env.StorePath)
end
