using UnityEngine;

// The rating window: the chosen tab (lit, the others dimmed) and segment (0 world, 1 own country).
// No rating server is here, so the lists stay empty.
public class RatingController : MonoBehaviour
{
	public static RatingController I;

	public int tab = 0;
	public int segment = 0;

	void Awake()
	{
		I = this;
	}

	public void ChangeTab(int id)
	{
		tab = id;
		foreach (TabItem item in Menu.I.w_rating.GetComponentsInChildren<TabItem>(true))
		{
			Renderer r = item.GetComponentInChildren<Renderer>();
			if (r != null) r.material.color = item.id == id ? Color.white : Menu.I.inactive_color;
		}
	}

	public void ChangeSegment(int value)
	{
		segment = value;
	}
}
