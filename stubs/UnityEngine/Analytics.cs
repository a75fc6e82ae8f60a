// Stand-in for Unity Analytics (UnityEngine.Analytics): records the events it is sent in public lists
// (Analytics.Events, Analytics.Transactions) that tests read, and logs a line for each. No network.
using System.Collections.Generic;
using System.Linq;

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

		/// <summary>
		/// Returns nothing here, unlike Unity, whose CustomEvent returns an AnalyticsResult; the
		/// event is only kept in Events and logged.
		/// </summary>
		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			Record(Events, "event", new AnalyticsEvent { Name = customEventName, Data = eventData == null ? null : new Dictionary<string, object>(eventData) });
		}

		public static void Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
		{
			Record(Transactions, "transaction", new AnalyticsEvent { Name = productId, Data = new Dictionary<string, object> {
				{ "amount", amount }, { "currency", currency }, { "receipt", receiptPurchaseData }, { "signature", signature } } });
		}

		static void Record(List<AnalyticsEvent> list, string kind, AnalyticsEvent recorded)
		{
			lock (list) list.Add(recorded);
			Debug.Log("Analytics " + kind + " " + recorded.Name + (recorded.Data == null ? "" : ": " + string.Join(", ", recorded.Data.Select(p => p.Key + "=" + p.Value))));
		}
	}
}
