using UnityEngine;

// Keeps a menu element at its place against a screen edge: anchor (-1 left/bottom, 0 centre,
// 1 right/top) moves it by how much that edge of the menu camera's view differs from 16:9 at
// orthographic size 5, the size the menu is laid out for.
public class ScreenPoser : MonoBehaviour
{
	public Vector2 anchor;

	Vector3 start_pos;

	void Awake()
	{
		start_pos = transform.localPosition;
		Menu.screen_posers_list.Add(this);
	}

	// A poser first woken after a resize (its window was hidden) is placed for the current screen.
	void Start() { updatePosition(); }

	public void updatePosition()
	{
		Camera cam = Menu.I != null ? Menu.I.cam_menu : Camera.main;
		if (cam == null) return;
		float half_h = cam.orthographicSize;
		float half_w = half_h * Screen.width / Screen.height;
		Vector3 p = start_pos;
		p.x += anchor.x * (half_w - 5f * 16f / 9f);
		p.y += anchor.y * (half_h - 5f);
		transform.localPosition = p;
	}
}
