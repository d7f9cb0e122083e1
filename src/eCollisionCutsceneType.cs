/// <summary>
/// The death cutscene an obstacle calls for (TrackObjectCollision.m_CutsceneType); None for the generic one.
/// </summary>
public enum eCollisionCutsceneType
{
	None,
	Car
}
