/// <summary>
/// Shuffles an array in place (Fisher-Yates), with Unity's random numbers.
/// </summary>
public static class Random_Shuffle
{
	public static void Shuffle<T>(T[] pArray)
	{
		for (int i = pArray.Length - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			T lSwap = pArray[i];
			pArray[i] = pArray[j];
			pArray[j] = lSwap;
		}
	}
}
