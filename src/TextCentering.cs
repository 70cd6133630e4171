using UnityEngine;

// Keeps a left-anchored TextMesh centred on its start x (the width is the text length times char_width).
public class TextCentering : MonoBehaviour
{
	public float char_width = 0.3f;

	float start_x;
	bool is_init;

	public void Centering()
	{
		TextMesh tm = GetComponent<TextMesh>();
		if (tm == null) return;
		if (!is_init)
		{
			start_x = transform.localPosition.x;
			is_init = true;
		}
		Vector3 p = transform.localPosition;
		p.x = start_x - (tm.text ?? string.Empty).Length * char_width * 0.5f;
		transform.localPosition = p;
	}
}
