/// <summary>
/// Records the run on video through Everyplay.
/// </summary>
public class HugoVideoRecorder : SingletonMonoBehaviour<HugoVideoRecorder>
{
	public void StopRecording()
	{
		Everyplay.StopRecording();
	}

	public bool IsEveryplaySupported
	{
		get { return Everyplay.IsRecordingSupported(); }
	}

	public void ShowLastReplay()
	{
		Everyplay.PlayLastRecording();
	}
}
