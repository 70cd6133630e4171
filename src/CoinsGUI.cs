using UnityEngine;

// A coins label: Anim() shows the balance with a short pulse, Anim(value) shows a spent amount that
// goes away after a second.
public class CoinsGUI : MonoBehaviour
{
	public TextMesh tm;

	Vector3 start_scale;
	float anim_end = 0;
	bool is_hide_after_anim;

	void Awake()
	{
		if (tm == null) tm = GetComponent<TextMesh>();
		start_scale = transform.localScale;
	}

	public void Anim()
	{
		tm.text = Menu.GetCoins().ToString();
		is_hide_after_anim = false;
		anim_end = Time.realtimeSinceStartup + 0.3f;
	}

	public void Anim(int value)
	{
		tm.text = "-" + value;
		gameObject.SetActive(true);
		is_hide_after_anim = true;
		anim_end = Time.realtimeSinceStartup + 1f;
	}

	void Update()
	{
		if (anim_end <= 0) return;
		float left = anim_end - Time.realtimeSinceStartup;
		if (left > 0)
		{
			transform.localScale = start_scale * (1f + 0.2f * Mathf.PingPong(left * 4f, 1f));
		}
		else
		{
			anim_end = 0;
			transform.localScale = start_scale;
			if (is_hide_after_anim) gameObject.SetActive(false);
		}
	}
}
