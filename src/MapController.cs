using UnityEngine;

// The map: the edges of what the menu camera shows, in world units, worked out again on every
// screen change.
public class MapController : MonoBehaviour
{
	public static float border_left, border_right, border_bottom, border_top;

	public static void GetCameraBorder()
	{
		Camera cam = Menu.I != null ? Menu.I.cam_menu : Camera.main;
		if (cam == null) return;
		float half_h = cam.orthographicSize;
		float half_w = half_h * Screen.width / Screen.height;
		Vector3 p = cam.transform.position;
		border_left = p.x - half_w;
		border_right = p.x + half_w;
		border_bottom = p.y - half_h;
		border_top = p.y + half_h;
	}
}
