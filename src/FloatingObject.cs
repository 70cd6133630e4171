using UnityEngine;

// A background object drifting at speed; ResetPosition puts it back where it started.
public class FloatingObject : MonoBehaviour
{
	public Vector3 speed;

	Vector3 start_pos;

	void Awake()
	{
		start_pos = transform.localPosition;
	}

	void Update()
	{
		transform.localPosition += speed * Time.deltaTime;
	}

	public void ResetPosition()
	{
		transform.localPosition = start_pos;
	}
}
