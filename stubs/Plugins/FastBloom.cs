// Stand-in for the mobile bloom image effect on the main camera. Nothing is drawn: it holds only whether it is on.
using UnityEngine;

public class FastBloom : MonoBehaviour { }
