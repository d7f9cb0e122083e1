/// <summary>
/// One toast for ToastManager: its text, and the progress it reports, current of target.
/// </summary>
public class ToastMessageData
{
	public string m_Text;
	public int m_Target;
	public int m_Current;

	/// <summary>
	/// A mission's toast. The icon sprite is not shown (there is no art), and the three references between are
	/// passed as null by the callers.
	/// </summary>
	public static ToastMessageData CreateMessage(string pText, string pSpriteName, object pUnused1, object pUnused2, object pUnused3, int pTarget, int pCurrent)
	{
		ToastMessageData lMessage = new ToastMessageData();
		lMessage.m_Text = pText;
		lMessage.m_Target = pTarget;
		lMessage.m_Current = pCurrent;
		return lMessage;
	}

	/// <summary>
	/// A letter of the daily word: pDisplay is the letters collected, the colour marker, then those to come, so
	/// the progress is where the marker stands. No icon or sound is played.
	/// </summary>
	public static ToastMessageData CreateDailyWord(string pDisplay, string pWord, object pIcon, UnityEngine.AudioClip pSound)
	{
		int lCollected = pDisplay.IndexOf('[');
		return CreateMessage(pDisplay, null, null, null, null, pWord.Length, lCollected < 0 ? pWord.Length : lCollected);
	}

	/// <summary>
	/// An award's tier reached: the award's title, with no progress.
	/// </summary>
	public static ToastMessageData CreateAward(string pTitle)
	{
		return CreateMessage(pTitle, null, null, null, null, 0, 0);
	}
}
