using UnityEngine;

// A pack in the donate window; id is the store product id, the object name (d1...) its bought flag.
public class DonateItem : MonoBehaviour
{
	public string id;

	// Marks the pack bought: greyed out and no longer tappable.
	public void DisableItem()
	{
		Collider col = GetComponent<Collider>();
		if (col != null) col.enabled = false;
		Color grey = Menu.I != null ? Menu.I.inactive_color : new Color(1f, 1f, 1f, 0.3f);
		foreach (Renderer r in GetComponentsInChildren<Renderer>(true)) r.material.color = grey;
	}
}
