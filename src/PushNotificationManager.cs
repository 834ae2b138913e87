/*
 * Schedules local device notifications through LocalNotification. GachaShedule replaces
 * notification id 0 with one that fires after the given span and then repeats every six hours,
 * using a randomly chosen localized text. SheduleNotification_Android walks a
 * PushNotificationSettings list and turns each entry's time and repeat settings into a delay and a
 * repeat interval in seconds. It schedules each entry with its index as the id.
 */
using System;
using UnityEngine;
using Scripts.Utilities;

public class PushNotificationManager : MonoBehaviour
{
	PushNotificationSettings m_list;
	[SerializeField]
	string[] gachaTexts;

	GameManager gameManager;
	string title ="Flippy Knife";

	/// <summary>
	/// Repeat period of the gacha notification, which is 21600 seconds.
	/// </summary>
	TimeSpan gachaRepeatSpan=new TimeSpan(6,0,0);
	int gachaRepeatDayCount = 4;


	void Awake ()
	{
		gameManager = FindObjectOfType<GameManager> ();
	}

	public void GachaShedule( TimeSpan gachaSpan )
    {
        // Cancelling id 0 first keeps a single gacha notification pending.
        ClearGachaShedule ();

		// Random.Range excludes its upper bound, so every key can be picked; the array needs at
		// least one key.
		var text = Singleton<LocalizationManager>.Instance.GetTextByKey (gachaTexts[UnityEngine.Random.Range(0, gachaTexts.Length)]);
		// For a two-hour gachaSpan, the first notification comes after 7200 seconds and then
		// repeats every 21600.
		LocalNotification.SendRepeatingNotification (0, (long)gachaSpan.TotalSeconds, (long)gachaRepeatSpan.TotalSeconds, title, text, Color.grey, false, false, true);

	}

	public void ClearGachaShedule()
	{
		LocalNotification.CancelNotification (0);
	}

	void SheduleNotification ()
	{
		SheduleNotification_Android ();
	}

	void SheduleNotification_Android ()
	{
		for (int i = 0; i < m_list.Length; i++) {
			var data = m_list [i];

			var text =data.texts[ UnityEngine.Random.Range( 0, data.texts.Length)];
			var color = Color.grey;

			int timeout = 999999999;
			// Turns the repeat setting into seconds: Week gives 604800, and Month counts 30 days,
			// giving 2592000.
			switch (data.repeatInterval) {
			case PushNotificationSettings.Notification.RepeatType.None:
				timeout = (int)new TimeSpan(999999,0,0,0).TotalSeconds;
				break;
			case PushNotificationSettings.Notification.RepeatType.Day:
				timeout = (int)new TimeSpan(1,0,0,0).TotalSeconds;
				break;
			case PushNotificationSettings.Notification.RepeatType.Week:
				timeout = (int)new TimeSpan(7,0,0,0).TotalSeconds;
				break;
			case PushNotificationSettings.Notification.RepeatType.Month:
				timeout = (int)new TimeSpan(30,0,0,0).TotalSeconds;
				break;
			default:
				break;
			}

			long delay = 999999;
			var now = DateTime.Now;
			var fireDate = new DateTime ();
			switch (data.timeType) {
			case PushNotificationSettings.Notification.TimeType.Interval:
				fireDate = now;
				// Interval counts from now, so hours 2 and minutes 15 give a delay of 8100
				// seconds.
				delay = (int)new TimeSpan (data.hours, data.minutes, 0).TotalSeconds;
				break;
			case PushNotificationSettings.Notification.TimeType.AtTime:
				fireDate = new DateTime (now.Year, now.Month, now.Day, data.hours, data.minutes, 0);
				// At 10:00, a 09:30 setting has already passed today, so it moves to tomorrow and
				// the delay becomes 84600 seconds.
				if (fireDate < now) {
					fireDate = fireDate.AddDays (1);
				}
				delay = (int)(fireDate - now).TotalSeconds;
				Debug.Log (string.Format ("============ FireDate: {0}      Now: {1} ==================",fireDate,now));
				break;
			default:
				break;
			}

			Debug.Log (string.Format ("============ Delay: {0}      Timeout: {1} ==================",delay,timeout));
			LocalNotification.SendRepeatingNotification (i, delay, timeout, title, text, color, true, true, true);
		}
	}



	void OnApplicationFocus (bool focus)
	{
	}
}
