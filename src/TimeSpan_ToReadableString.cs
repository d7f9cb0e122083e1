using System;

public static class TimeSpan_ToReadableString
{
	/// <summary>
	/// Hours, minutes and seconds, as "05:03:09"; the hours count on past a day.
	/// </summary>
	public static string ToReadableString(this TimeSpan pSpan)
	{
		return string.Format("{0:00}:{1:00}:{2:00}", (int)pSpan.TotalHours, pSpan.Minutes, pSpan.Seconds);
	}
}
