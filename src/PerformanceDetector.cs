/// <summary>
/// How capable the device is, set in the view; UNKNOWN until it is known.
/// </summary>
public class PerformanceDetector : SingletonMonoBehaviour<PerformanceDetector>
{
	public enum PerformanceLevel
	{
		UNKNOWN,
		LOW,
		MEDIUM,
		HIGH
	}

	public PerformanceLevel performanceLevel = PerformanceLevel.UNKNOWN;
}
