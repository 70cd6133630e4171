using UnityEngine;

// Stretches an element (a background) with the menu camera's view, taking 16:9 at orthographic
// size 5 as its own scale.
public class ScreenScaler : MonoBehaviour
{
	Vector3 start_scale;

	void Awake()
	{
		start_scale = transform.localScale;
		Menu.screen_scalers_list.Add(this);
	}

	public void updateScale()
	{
		if (this == null) return;
		Camera cam = Menu.I != null ? Menu.I.cam_menu : Camera.main;
		if (cam == null) return;
		float half_h = cam.orthographicSize;
		float half_w = half_h * Screen.width / Screen.height;
		transform.localScale = new Vector3(start_scale.x * half_w / (5f * 16f / 9f), start_scale.y * half_h / 5f, start_scale.z);
	}
}
