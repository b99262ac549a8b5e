// Stand-in for the Unity Standard Assets image effect BlurEffect: state only (enabled), nothing is drawn.
using UnityEngine;

public class BlurEffect : MonoBehaviour
{
}
