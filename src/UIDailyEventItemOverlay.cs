using UnityEngine;

/// <summary>
/// The overlay on a locker tile that marks the day's event item; the tile holds it hidden until it is shown.
/// </summary>
public class UIDailyEventItemOverlay : MonoBehaviour
{
}
