/// <summary>
/// Records the run on video through Everyplay.
/// </summary>
public class HugoVideoRecorder : SingletonMonoBehaviour<HugoVideoRecorder>
{
	public void StopRecording()
	{
		Everyplay.StopRecording();
	}
}
