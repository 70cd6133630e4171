using UnityEngine;

// A rating tab; its rating_tab child is the tap.
public class TabItem : MonoBehaviour
{
	public int id;
}
