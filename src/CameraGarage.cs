using UnityEngine;

// The garage camera: its field of view follows the screen band (set by Menu), and SetView moves it
// to one of its preset views (views[i], e.g. close to the wheels).
public class CameraGarage : MonoBehaviour
{
	public static CameraGarage I;
	public static float field_of_view = 55;

	public Transform[] views;

	Camera cam;

	void Awake()
	{
		I = this;
		cam = GetComponent<Camera>();
	}

	void Update()
	{
		if (cam != null && cam.fieldOfView != field_of_view) cam.fieldOfView = field_of_view;
	}

	public static void SetView(int view)
	{
		if (I == null || I.views == null || view < 0 || view >= I.views.Length || I.views[view] == null) return;
		I.transform.position = I.views[view].position;
		I.transform.rotation = I.views[view].rotation;
	}
}
