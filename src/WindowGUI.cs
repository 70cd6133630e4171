using UnityEngine;

public class WindowGUI : MonoBehaviour
{
	public static WindowGUI current;
	public static WindowGUI current_child;
	public static WindowGUI last_window;

	public WindowGUI back_window;
	public GameObject default_button;

	void Awake()
	{
		// A main window that is already on when its scene starts (the logos) is the current one.
		if (current == null && current_child != this) current = this;
	}

	// A main window (is_child false) replaces the current window and its child; a child opens over
	// the current window. The main menu is the root: showing it forgets last_window.
	public void Show(bool is_child = true)
	{
		Menu menu = Menu.I;
		if (is_child)
		{
			if (current_child != null && current_child != this) current_child.gameObject.SetActive(false);
			if (current == this) current = null;
			current_child = this;
		}
		else
		{
			if (current_child != null)
			{
				if (current_child != this) current_child.gameObject.SetActive(false);
				current_child = null;
			}
			if (current != this)
			{
				if (current != null)
				{
					last_window = current;
					current.gameObject.SetActive(false);
				}
				current = this;
			}
			if (menu != null && this == menu.w_main_menu) last_window = null;
			if (menu != null && menu.garage_block_bg != null) menu.GarageBlockBG(false);
		}
		gameObject.SetActive(true);

		if (menu != null)
		{
			if (this == menu.w_map) menu.UpdateMap();
			else if (this == menu.w_garage && !is_child) menu.RefreshGarage();
			if (Menu.IsGamepadAvailable()) menu.JoystickLoadBoxColliders(default_button);
		}
	}

	public void Hide()
	{
		gameObject.SetActive(false);
		if (current_child == this) current_child = null;
		if (current == this) current = null;
	}
}
