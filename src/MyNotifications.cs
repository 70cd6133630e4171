using System;
using System.Collections.Generic;
using UnityEngine;

// The local notifications the game schedules on the phone (the phone is not here: the list below
// is what it would show, each one printed when scheduled). is_active: -1 not asked yet, 0 off, 1 on.
public static class MyNotifications
{
	public class Item
	{
		public DateTime time;
		public string text;
		public string tag;
		public int id;
		public override string ToString() { return tag + "#" + id + " at " + time.ToString("yyyy-MM-dd HH:mm:ss") + ": " + text; }
	}

	public static int is_active = 0;
	public static bool is_init = false;
	public static List<Item> scheduled = new List<Item>();

	// The player comes back to the map: the "come back" reminder is moved to three days from now.
	public static void Init()
	{
		is_init = true;
		if (is_active != 1) return;
		PushLocalDelete("3days", 1, true);
		PushLocalStart(DateTime.Now.AddDays(3), Translate.I != null ? Translate.I.DoTranslate("NOTIF_1") : "NOTIF_1", "3days", 1);
	}

	public static void PushLocalStart(DateTime time, string text, string tag, int id)
	{
		if (is_active != 1) return;
		Item item = new Item { time = time, text = text, tag = tag, id = id };
		scheduled.Add(item);
		Debug.Log("notification scheduled: " + item);
	}

	// Cancels the pending ones with this tag (and id, unless -1); is_force_cancel also takes away
	// those already shown.
	public static void PushLocalDelete(string tag, int id = -1, bool is_force_cancel = false)
	{
		DateTime now = DateTime.Now;
		int removed = scheduled.RemoveAll(n => n.tag == tag && (id == -1 || n.id == id) && (is_force_cancel || n.time > now));
		if (removed > 0) Debug.Log("notification cancelled: " + tag + " (" + removed + ")");
	}

	// false: clears the notifications already shown; true: also cancels every pending one.
	public static void ClearAll(bool is_cancel_scheduled)
	{
		DateTime now = DateTime.Now;
		int removed = scheduled.RemoveAll(n => is_cancel_scheduled || n.time <= now);
		if (removed > 0) Debug.Log("notifications cleared: " + removed);
	}
}
