using System.Collections.Generic;
using UnityEngine;

// The ghost replays of the chosen level, listed in the map panel (all players or friends). The list
// is what the server bridge hands over; the bridge stand-in holds none, so nothing is listed and no
// replay is chosen.
public class ReplayController : MonoBehaviour
{
	public class Replay
	{
		public string name = string.Empty;
		public string path = string.Empty;
	}

	public static ReplayController I;
	public static Replay current_replay;
	public static bool is_friends_coroutine_working = false;

	public List<Replay> replays = new List<Replay>();

	void Awake()
	{
		I = this;
	}

	public void ChangeReplayTab(bool is_friends)
	{
		Menu m = Menu.I;
		Menu.replay_is_friends = is_friends;
		m.replay_tab_all_bg.SetActive(!is_friends);
		m.replay_tab_friends_bg.SetActive(is_friends);
		m.replay_facebook_login.SetActive(is_friends && !Prime31.FacebookCombo.isSessionValid());
		CleanReplayPanel();
		m.replay_panel.SetActive(true);
		m.replay_text_invite_friends.SetActive(is_friends && replays.Count == 0 && Prime31.FacebookCombo.isSessionValid());
		for (int i = 0; i < replays.Count; i++)
		{
			GameObject line = Instantiate(m.replay_line_gui);
			line.name = "replay_line_gui";
			line.transform.SetParent(m.replay_lines_container.transform);
			line.transform.localPosition = new Vector3(0, -0.6f * i, 0);
			line.SetActive(true);
			TextMesh tm = line.GetComponentInChildren<TextMesh>();
			if (tm != null) tm.text = replays[i].name;
		}
	}

	public void CleanReplayPanel()
	{
		current_replay = null;
		foreach (Transform child in Menu.I.replay_lines_container.transform) Destroy(child.gameObject);
		Menu.I.SetStatusButtonGHOST(false);
	}

	public void SelectReplay(GameObject line)
	{
		int i = 0;
		foreach (Transform child in Menu.I.replay_lines_container.transform)
		{
			if (child.gameObject == line)
			{
				if (i < replays.Count)
				{
					current_replay = replays[i];
					Menu.I.SetStatusButtonGHOST(true);
				}
				return;
			}
			i++;
		}
	}
}
