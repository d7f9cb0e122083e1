using UnityEngine;

/// <summary>
/// Watches the network for the game. Primary is the monitor of the main view, null until it has woken, so that
/// what needs the network can wait for it.
/// </summary>
public class ConnectivityMonitor : MonoBehaviour
{
	public static ConnectivityMonitor Primary { get; private set; }

	void Awake()
	{
		Primary = this;
	}

	public bool CurrentlyOnline
	{
		get { return Application.internetReachability != NetworkReachability.NotReachable; }
	}
}
