// Stand-in for the Colorful image-effects package (no rendering here): the vintage camera effect component.
namespace Colorful
{
	public class VintageFast : UnityEngine.MonoBehaviour { }
}
