// Stand-in for Unity Analytics (UnityEngine.Analytics): records the events it is sent in public lists
// (Analytics.Events, Analytics.Transactions) that tests read. No network.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	public class AnalyticsEvent
	{
		public string Name;
		public IDictionary<string, object> Data;
	}

	public static class Analytics
	{
		public static readonly List<AnalyticsEvent> Events = new List<AnalyticsEvent>();
		public static readonly List<AnalyticsEvent> Transactions = new List<AnalyticsEvent>();

		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			lock (Events) Events.Add(new AnalyticsEvent { Name = customEventName, Data = eventData == null ? null : new Dictionary<string, object>(eventData) });
		}

		public static void Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
		{
			lock (Transactions) Transactions.Add(new AnalyticsEvent { Name = productId, Data = new Dictionary<string, object> {
				{ "amount", amount }, { "currency", currency }, { "receipt", receiptPurchaseData }, { "signature", signature } } });
		}
	}
}
