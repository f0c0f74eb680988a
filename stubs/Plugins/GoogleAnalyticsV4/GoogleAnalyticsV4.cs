// Stand-in for Google Analytics for Unity (GoogleAnalyticsV4 and its hit builders): each hit is written to the log instead of being sent.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
	/// <summary>The tracker stays across scenes, as the plug-in's own Awake keeps it.</summary>
	void Awake() { DontDestroyOnLoad(gameObject); }
	public void StartSession() { Log("session", "start"); }
	public void StopSession() { Log("session", "end"); }
	public void DispatchHits() { }
	public void LogScreen(string title) { Log("screen", title); }
	public void LogEvent(EventHitBuilder builder) { Log("event", builder); }
	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
	{
		Log("event", "ec=" + eventCategory + "&ea=" + eventAction + "&el=" + eventLabel + "&ev=" + value);
	}
	public void LogTiming(TimingHitBuilder builder) { Log("timing", builder); }
	public void LogTiming(string timingCategory, long timingInterval, string timingName, string timingLabel)
	{
		Log("timing", "utc=" + timingCategory + "&utt=" + timingInterval + "&utv=" + timingName + "&utl=" + timingLabel);
	}
	public void LogTransaction(TransactionHitBuilder builder) { Log("transaction", builder); }
	public void LogTransaction(string transID, string affiliation, double revenue, double tax, double shipping, string currencyCode)
	{
		LogTransaction(new TransactionHitBuilder().SetTransactionID(transID).SetAffiliation(affiliation).SetRevenue(revenue).SetTax(tax).SetShipping(shipping).SetCurrencyCode(currencyCode));
	}
	public void LogItem(ItemHitBuilder builder) { Log("item", builder); }
	public void LogItem(string transID, string name, string sku, string category, double price, long quantity)
	{
		LogItem(new ItemHitBuilder().SetTransactionID(transID).SetName(name).SetSKU(sku).SetCategory(category).SetPrice(price).SetQuantity(quantity));
	}
	public void LogException(string exceptionDescription, bool isFatal) { Log("exception", "exd=" + exceptionDescription + "&exf=" + isFatal); }
	public void Dispose() { }

	static void Log(string type, object hit) { Debug.Log("GoogleAnalyticsV4 " + type + ": " + hit); }
}

public abstract class HitBuilder<T> where T : HitBuilder<T>
{
	readonly List<string> m_Fields = new List<string>();
	protected T Set(string key, object value)
	{
		m_Fields.Add(key + "=" + value);
		return (T)this;
	}
	public override string ToString() { return string.Join("&", m_Fields); }
}

/// <summary>
/// Only the category and action can be set in this stub; the plug-in's EventHitBuilder also sets a
/// label and a value.
/// </summary>
public class EventHitBuilder : HitBuilder<EventHitBuilder>
{
	public EventHitBuilder SetEventCategory(string eventCategory) { return Set("ec", eventCategory); }
	public EventHitBuilder SetEventAction(string eventAction) { return Set("ea", eventAction); }
}

/// <summary>
/// This builder has no setters in this stub, so a timing hit built with it logs with no fields; the
/// plug-in's TimingHitBuilder sets the timing category, interval, name and label.
/// </summary>
public class TimingHitBuilder : HitBuilder<TimingHitBuilder>
{
}

public class TransactionHitBuilder : HitBuilder<TransactionHitBuilder>
{
	public TransactionHitBuilder SetTransactionID(string transactionID) { return Set("ti", transactionID); }
	public TransactionHitBuilder SetAffiliation(string affiliation) { return Set("ta", affiliation); }
	public TransactionHitBuilder SetRevenue(double revenue) { return Set("tr", revenue); }
	public TransactionHitBuilder SetTax(double tax) { return Set("tt", tax); }
	public TransactionHitBuilder SetShipping(double shipping) { return Set("ts", shipping); }
	public TransactionHitBuilder SetCurrencyCode(string currencyCode) { return Set("cu", currencyCode); }
}

public class ItemHitBuilder : HitBuilder<ItemHitBuilder>
{
	public ItemHitBuilder SetTransactionID(string transactionID) { return Set("ti", transactionID); }
	public ItemHitBuilder SetName(string name) { return Set("in", name); }
	public ItemHitBuilder SetSKU(string sku) { return Set("ic", sku); }
	public ItemHitBuilder SetCategory(string category) { return Set("iv", category); }
	public ItemHitBuilder SetPrice(double price) { return Set("ip", price); }
	public ItemHitBuilder SetQuantity(long quantity) { return Set("iq", quantity); }
	public ItemHitBuilder SetCurrencyCode(string currencyCode) { return Set("cu", currencyCode); }
}
