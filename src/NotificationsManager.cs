/*
 * Schedules local notifications through UTNotifications whenever the app pauses or quits. It sends
 * one reminder about the last main level 12 hours ahead and three reminders 3, 7 and 14 days
 * ahead, each moved into an allowed time-of-day window. Every push first cancels all pending
 * notifications and resets the badge, which Awake also does after initializing the manager, so
 * only the latest set stays scheduled. Entries that are already due are dropped.
 */
using UnityEngine;
using System.Collections.Generic;

public class NotificationsManager : MonoBehaviour {

	/// <summary>
	/// Bounds of an allowed window in hours; CorrectTime reads the fractional part times 100 as
	/// minutes, so 9.30 means 09:30. The only window is 9 to 21.
	/// </summary>
	struct DayTime {
		public float timeFrom;
		public float timeTo;
	}

	static List<DayTime> daytimes_to_call;

	static NotificationsManager() {
		List<DayTime> list = new List<DayTime>();
		list.Add(new DayTime() { 
			timeFrom = 9, 
			timeTo = 21 
		});
		daytimes_to_call = list;
	}

	/// <summary>
	/// Returns date unchanged when it falls inside a window, moves it to that window's start on the
	/// same day when it is earlier, and moves it to the first window's start on the next day when
	/// it is past every window's end. E.g. 07:45 becomes 09:00 the same day, and 22:10 becomes
	/// 09:00 the next day.
	/// </summary>
	static System.DateTime CorrectTime(System.DateTime date) {
		System.DateTime dx = date;
		for (int t = 0; t < daytimes_to_call.Count; t++) {
			int t1 = Mathf.FloorToInt(daytimes_to_call[t].timeFrom);
			int t2 = Mathf.FloorToInt((daytimes_to_call[t].timeFrom - t1) * 100);
			int tt1 = t1*60 + t2;
			int t3 = Mathf.FloorToInt(daytimes_to_call[t].timeTo);
			int t4 = Mathf.FloorToInt((daytimes_to_call[t].timeTo - t3) * 100);
			int tt3 = t3*60 + t4;
			int tt = (date.Hour*60 + date.Minute);
			if (tt < tt3) {
				if (tt >= tt1) {
					dx = date;
				} else {
					dx = new System.DateTime(date.Year, date.Month, date.Day, t1, t2, 0);
				}
				return dx;
			}
		}
		int t10 = Mathf.FloorToInt(daytimes_to_call[0].timeFrom);
		int t20 = Mathf.FloorToInt((daytimes_to_call[0].timeFrom - t10) * 100);
		// Adding the gap to 23:59, then 60 seconds, then the start offset lands exactly on the
		// next day's start; e.g. 22:10:30 plus 1:48:30, 0:01 and 9:00 gives 09:00:00.
		System.DateTime baseDate = new System.DateTime(date.Year, date.Month, date.Day, 23, 59, 0);
		System.TimeSpan diff = baseDate - date;
		dx = date.AddSeconds(diff.TotalSeconds + (t10 * 3600) + (t20 * 60) + 60);
		return dx;
	}

	void Awake() {
		UTNotifications.Manager.Instance.Initialize(true, 0, false);
		Clear();
	}

	void Push(List<NotificationData> list) {
		Clear();
		// Counts only the notifications actually scheduled, starting at 1, and is passed as the
		// last argument of ScheduleNotification.
		int number = 1;
		if (list!=null && list.Count > 0) {
			foreach (NotificationData n in list) {
				if (n != null) {
					// A value of zero or less means the notification is already due, so it is
					// skipped.
					if (n.seconds > 0) {
						Schedule(n, number);
						number ++;
					}
				}
			}
		}
	}

	void Clear() {
		UTNotifications.Manager.Instance.CancelAllNotifications();
		UTNotifications.Manager.Instance.SetBadge(0);		
	}

	void Schedule(NotificationData notification, int number) {
		Debug.Log("***** PushNotification: "+notification.ToString());
		UTNotifications.Manager.Instance.ScheduleNotification(notification.seconds, notification.title, notification.message, notification.id, null, null, number);
	}

	List<NotificationData> DailyNotifications(int priority) {
		List<NotificationData> list = new List<NotificationData>();

		int index = LEVELS.GetLastLevelIndex(GameType.MAIN);
		if (index >= 0) {
			NotificationData notification3day = new NotificationData() {
				title = RecordLocalization.getStringLoc("push-day3-title").getString(),
				message = RecordLocalization.getStringLoc("push-day3-message").getString(),
				date = CorrectTime(System.DateTime.Now.AddDays(3)),
				priority = priority,
				id = 201
			};
			NotificationData notification7day = new NotificationData() {
				title = RecordLocalization.getStringLoc("push-day7-title").getString(),
				message = RecordLocalization.getStringLoc("push-day7-message").getString(),
				date = CorrectTime(System.DateTime.Now.AddDays(7)),
				priority = priority,
				id = 202
			};
			NotificationData notification14day = new NotificationData() {
				title = RecordLocalization.getStringLoc("push-day14-title").getString(),
				message = RecordLocalization.getStringLoc("push-day14-message").getString(),
				date = CorrectTime(System.DateTime.Now.AddDays(14)),
				priority = priority,
				id = 203
			};

			list.Add(notification3day);
			list.Add(notification7day);
			list.Add(notification14day);
		}
		return list;
	}

	List<NotificationData> NextLevelNotification(int priority) {
		List<NotificationData> list = new List<NotificationData>();
		int index = LEVELS.GetLastLevelIndex(GameType.MAIN);
		if (index >= 0) {
			RecordLevel record = LEVELS.GetLevel(GameType.MAIN, index);
			if (record != null) {
				NotificationData notification3h = new NotificationData() {
					title = record.txt_title.getString(),
					message = record.txt_intro.getString(),
					date = CorrectTime(System.DateTime.Now.AddHours(12)),
					priority = priority,
					id = 100
				};

				list.Add(notification3h);
			}
		}
		return list;
	}

	void PushNotifications() {
		
		List<NotificationData> list = new List<NotificationData>();
		list.AddRange(NextLevelNotification(10));
		list.AddRange(DailyNotifications(1));

		Push(list);
	}
	void OnApplicationQuit() {
		PushNotifications();
	}

	void OnApplicationPause(bool isPausedNow) {
		if (isPausedNow) {
			Debug.Log("APPLICATION PAUSED");
			PushNotifications();
		} else {
			Debug.Log("APPLICATION RESUME AFTER PAUSED");
		}
	}
}
