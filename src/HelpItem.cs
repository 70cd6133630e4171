using System;
using UnityEngine;

// Help page i (its place in Menu.help_items); pref h{i} is 1 once the race tutorial showed it.
public class HelpItem : MonoBehaviour
{
	public GameObject go;
	public GameObject arrow_go;
	public bool is_completed;

	public bool GetCompleted()
	{
		is_completed = Main.GET_SecurePlayersPrefs("h" + Array.IndexOf(Menu.I.help_items, this), 0) == 1;
		return is_completed;
	}
}
