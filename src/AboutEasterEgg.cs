/*
 * Empty MonoBehaviour component; the about-logo click handler enables it.
 */
using UnityEngine;

public class AboutEasterEgg : MonoBehaviour
{
}
