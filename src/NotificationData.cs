/*
 * Holds one local notification: its id, priority, due date, title and message; seconds gives the
 * whole seconds from now until that date.
 */
using UnityEngine;

public class NotificationData {
	public int id;
	public int priority;
	public System.DateTime date;
	public string title;
	public string message;

	public NotificationData() {

	}

	public int seconds {
		get {
			return (int)(date - System.DateTime.Now).TotalSeconds;
		}
	}

	public override string ToString() {
		return "{id="+id.ToString()+", priority="+priority.ToString()+", date="+date.ToString()+", title="+title+", message="+message+"}";
	}
}
