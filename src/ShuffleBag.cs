/// <summary>
/// Draws its values in a random order: each comes once before any comes again, then the bag is shuffled anew.
/// </summary>
public class ShuffleBag<T>
{
	private readonly T[] m_Values;

	private int m_Next;

	public ShuffleBag(T[] pValues)
	{
		m_Values = (T[])pValues.Clone();
		m_Next = m_Values.Length;
	}

	public T Next()
	{
		if (m_Next >= m_Values.Length)
		{
			Random_Shuffle.Shuffle(m_Values);
			m_Next = 0;
		}
		return m_Values[m_Next++];
	}
}
