/*
 * Editor-created asset holding a list of notification entries, exposed read-only through an
 * indexer and Length.
 */
using UnityEngine;


[CreateAssetMenu(fileName="LocalPushNotificationSettings", menuName="Pushes/LocalPushNotificationSettings")]
public class PushNotificationSettings : ScriptableObject {

	[System.Serializable]
	public class Notification : System.Object
	{
		public string[] texts;
        public TimeType timeType;
		public int hours;
		public int minutes;
		/// <summary>
		/// Under Interval, hours and minutes are a delay from now; under AtTime, they are a clock
		/// time of day.
		/// </summary>
		public RepeatType repeatInterval;

		public enum RepeatType
		{
			None,
			Day,
			Week,
			Month
		}

		public enum TimeType
		{
			Interval,
			AtTime
		}
	}


	[SerializeField]
	Notification[] m_notifications;

	public Notification this[int index]
	{
		get
		{
			return m_notifications[index];
		}
	}

	public int Length
	{
		get
		{
			return m_notifications.Length;
		}
	}

}
