/// <summary>
/// How a pickup was collected, as bit flags: a CollectXOfPickupY tier's paramZ is a mask of those it counts.
/// </summary>
[System.Flags]
public enum eAwardCollectType
{
	FBPokeOther = 1,
	FromFriends = 2
}
