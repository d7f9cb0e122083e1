// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredInt, which hides an int in memory from cheat tools: here
// a plain int, converted to and from int as the original is.
namespace CodeStage.AntiCheat.ObscuredTypes
{
	public struct ObscuredInt
	{
		int m_Value;

		public static implicit operator ObscuredInt(int value) { return new ObscuredInt { m_Value = value }; }
		public static implicit operator int(ObscuredInt value) { return value.m_Value; }

		public override string ToString() { return m_Value.ToString(); }
	}
}
