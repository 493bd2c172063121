/*
 * Registers the generated wrappers in one Lua state. Each BeginModule opens a table that receives
 * the following registrations until its matching EndModule, so the calls must stay balanced; the
 * outer null module is closed by the final EndModule.
 */
using LuaInterface;

/// <summary>
/// 把所有生成的 *Wrap 注册到 Lua（同 tolua 生成的绑定器）。每个类放在它的命名空间/外层类对应的模块下，
/// 如 synevan.NetBuffer、Umeng.GA.Gender、NetWorkStatusChecker.NetWorkStatusCheckerConfigs。
/// </summary>
public static class LuaBinder
{
	public static void Bind(LuaState L)
	{
		L.BeginModule(null);
		DDZNetCardUtilsWrap.Register(L);
		DefaultObjectWrapperWrap.Register(L);
		EnvWrap.Register(L);
		LoadWebImageWrap.Register(L);
		SoundTypeWrap.Register(L);
		UniWebViewHelperWrap.Register(L);
		L.BeginModule("synevan");
		yz_NetBufferWrap.Register(L);
		L.EndModule();
		L.BeginModule("NetWorkStatusChecker");
		NetWorkStatusChecker_NetWorkStatusCheckerConfigsWrap.Register(L);
		L.EndModule();
		L.BeginModule("Umeng");
		L.BeginModule("GA");
		Umeng_GA_GenderWrap.Register(L);
		Umeng_GA_PaySourceWrap.Register(L);
		Umeng_GA_BonusSourceWrap.Register(L);
		L.EndModule();
		L.EndModule();
		L.EndModule();
	}
}
