using UnityEngine;

// The race scene's finish object.
public class Finish : MonoBehaviour
{
	public FinishType type;
}
