using UnityEngine;

// A race hint text that goes away after life_time seconds.
public class objDestructorHints : MonoBehaviour
{
	public TextMesh tm;
	public float life_time = 2f;

	float hide_time;

	public void Show(string text)
	{
		if (tm == null) tm = GetComponent<TextMesh>();
		if (tm != null) tm.text = text;
		hide_time = Time.time + life_time;
		gameObject.SetActive(true);
	}

	void Update()
	{
		if (Time.time > hide_time) gameObject.SetActive(false);
	}
}
