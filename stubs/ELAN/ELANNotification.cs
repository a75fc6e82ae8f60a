// Stand-in for ELAN (Easy Local Android Notifications for Unity): ELANNotification and EnumTimeType. Plain stand-in for
// the device's local notifications: what is sent and cancelled is kept in static lists that can be read, and logged.
using System.Collections.Generic;
using UnityEngine;

public enum EnumTimeType { TOTAL_DELAY_TIME }

public class ELANNotification : MonoBehaviour
{
	// A notification as it was when send() was called.
	public class Scheduled
	{
		public int ID;
		public string title;
		public string message;
		public int delay;
		public EnumTimeType delayTypeTime;
		public float sentAt;
	}

	public static readonly List<Scheduled> scheduled = new List<Scheduled>();
	public static readonly List<int> cancelled = new List<int>();

	public string fullClassName;
	public EnumTimeType delayTypeTime;
	public string title;
	public string message;
	public int delay;
	public int ID;

	// A notification with the same ID replaces the one scheduled before.
	public void send()
	{
		scheduled.RemoveAll(n => n.ID == ID);
		scheduled.Add(new Scheduled { ID = ID, title = title, message = message, delay = delay, delayTypeTime = delayTypeTime, sentAt = Time.time });
		Debug.Log("Notification " + ID + " scheduled in " + delay + " s: " + title + " - " + message);
	}

	public void cancel()
	{
		scheduled.RemoveAll(n => n.ID == ID);
		cancelled.Add(ID);
		Debug.Log("Notification " + ID + " cancelled");
	}
}
