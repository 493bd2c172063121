/*
 * Provides a stateless static facade over the Umeng analytics library. Each method makes exactly
 * one call with the same arguments and returns only what that call returns. Level, payment,
 * purchase, item use, bonus and profile calls go to Umeng.GA. Events, timed events, pages, device
 * info and reporting settings go to Umeng.Analytics. The overloads match those of the library.
 */
using System.Collections.Generic;

/// <summary>
/// Umeng sdk.
/// </summary>
public class UmengSdk
{

	public static void SetUserLevel(int level)
	{
		Umeng.GA.SetUserLevel(level);
	}

	/// <summary>
	/// Callers of this overload get a compiler warning that points them to the int version.
	/// </summary>
	[System.Obsolete("SetUserLevel(string level) 已弃用, 请使用 SetUserLevel(int level)")]
	public static void SetUserLevel(string level)
	{
		Umeng.GA.SetUserLevel(level);
	}

	/// <summary>
	/// Marked obsolete in favour of ProfileSignIn, which takes only a user id and an optional
	/// provider.
	/// </summary>
	[System.Obsolete("SetUserInfo已弃用, 请使用ProfileSignIn")]
	public static void SetUserInfo(string userId, Umeng.GA.Gender gender, int age, string platform)
	{
		Umeng.GA.SetUserInfo(userId, gender, age, platform);
	}

	public static void StartLevel(string level)
	{
		Umeng.GA.StartLevel(level);
	}

	public static void FinishLevel(string level)
	{
		Umeng.GA.FinishLevel(level);
	}

	public static void FailLevel (string level)
	{
		Umeng.GA.FailLevel(level);
	}

	public static void Pay(double cash, Umeng.GA.PaySource source, double coin)
	{
		Umeng.GA.Pay(cash, source, coin);
	}

	/// <summary>
	/// Same as the overload above, except that the payment source is a plain int instead of the
	/// PaySource enum.
	/// </summary>
	public static void Pay (double cash, int source, double coin)
	{
		Umeng.GA.Pay (cash, source, coin);
	}

	public static void Pay(double cash, Umeng.GA.PaySource source, string item, int amount, double price)
	{
		Umeng.GA.Pay(cash, source, item, amount, price);
	}

	public static void Buy(string item, int amount, double price)
	{
		Umeng.GA.Buy(item, amount, price);
	}

	public static void Use(string item, int amount, double price)
	{
		Umeng.GA.Use(item, amount, price);
	}

	public static void Bonus(double coin, Umeng.GA.BonusSource source)
	{
		Umeng.GA.Bonus(coin, source);
	}

	public static void Bonus(string item, int amount, double price, Umeng.GA.BonusSource source)
	{
		Umeng.GA.Bonus(item, amount, price, source);
	}

	public static void ProfileSignIn(string userId)
	{
		Umeng.GA.ProfileSignIn(userId);
	}

	public static void ProfileSignIn(string userId, string provider)
	{
		Umeng.GA.ProfileSignIn(userId, provider);
	}

	public static void ProfileSignOff()
	{
		Umeng.GA.ProfileSignOff();
	}

	public static void Event(string eventId)
	{
		Umeng.Analytics.Event(eventId);
	}

	public static void Event(string eventId, string label)
	{
		Umeng.Analytics.Event(eventId, label);
	}

	public static void Event(string eventId, Dictionary<string, string> attributes)
	{
		Umeng.Analytics.Event(eventId, attributes);
	}

	/// <summary>
	/// Starts a timed event that EventEnd with the same eventId closes; the label overloads below
	/// add a label to both calls.
	/// </summary>
	public static void EventBegin(string eventId)
	{
		Umeng.Analytics.EventBegin(eventId);
	}

	public static void EventEnd(string eventId)
	{
		Umeng.Analytics.EventEnd(eventId);
	}

	public static void EventBegin(string eventId, string label)
	{
		Umeng.Analytics.EventBegin(eventId, label);
	}

	public static void EventEnd(string eventId, string label)
	{
		Umeng.Analytics.EventEnd(eventId, label);
	}

	/// <summary>
	/// The primary key passed here is the one EventEndWithPrimarykey must receive to close this
	/// event.
	/// </summary>
	public static void EventBeginWithPrimarykeyAndAttributes(string eventId, string primaryKey, Dictionary<string, string> attributes)
	{
		Umeng.Analytics.EventBeginWithPrimarykeyAndAttributes(eventId, primaryKey, attributes);
	}

	public static void EventEndWithPrimarykey(string eventId, string primaryKey)
	{
		Umeng.Analytics.EventEndWithPrimarykey(eventId, primaryKey);
	}

	/// <summary>
	/// The duration is given directly in milliseconds, so no Begin or End call is needed.
	/// </summary>
	public static void EventDuration(string eventId, int milliseconds)
	{
		Umeng.Analytics.EventDuration(eventId, milliseconds);
	}

	public static void EventDuration(string eventId, string label, int milliseconds)
	{
		Umeng.Analytics.EventDuration(eventId, label, milliseconds);
	}

	public static void EventDuration(string eventId, Dictionary<string, string> attributes, int milliseconds)
	{
		Umeng.Analytics.EventDuration(eventId, attributes, milliseconds);
	}

	public static void PageBegin (string pageName)
	{
		Umeng.Analytics.PageBegin (pageName);
	}

	public static void PageEnd (string pageName)
	{
		Umeng.Analytics.PageEnd (pageName);
	}

	public static void Event (string eventId, Dictionary<string, string> attributes, int value)
	{
		Umeng.Analytics.Event(eventId, attributes, value);
	}

	/// <summary>
	/// Returns the library's device information string unchanged.
	/// </summary>
	public static string GetDeviceInfo()
	{
		return Umeng.Analytics.GetDeviceInfo();
	}

	public static void SetLogEncryptEnabled(bool value)
	{
		Umeng.Analytics.SetLogEncryptEnabled(value);
	}

	public static void SetLatency(int value)
	{
		Umeng.Analytics.SetLatency(value);
	}
}
