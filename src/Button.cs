using UnityEngine;

// An on-screen race button (accelerate, fire, nitro, pause, tilt); narrower screens than 16:9 get it
// smaller, down to three quarters.
public class Button : MonoBehaviour
{
	Vector3 start_scale;
	bool is_init;

	public void SetScale()
	{
		if (!is_init)
		{
			start_scale = transform.localScale;
			is_init = true;
		}
		transform.localScale = start_scale * Mathf.Clamp(Main.aspect_ratio / (16f / 9f), 0.75f, 1f);
	}
}
