// Replacement of Anti-Cheat Toolkit's ObscuredInt (CodeStage, Unity Asset Store; no registry serves
// it), written from its callers in src/: an int kept in memory encrypted with a random key.
namespace CodeStage.AntiCheat.ObscuredTypes
{
	public struct ObscuredInt
	{
		readonly int key;
		readonly int hiddenValue;

		ObscuredInt(int value)
		{
			key = System.Random.Shared.Next(1, int.MaxValue);
			hiddenValue = value ^ key;
		}

		public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }

		public static implicit operator int(ObscuredInt value) { return value.hiddenValue ^ value.key; }

		public static ObscuredInt operator ++(ObscuredInt value) { return new ObscuredInt((int)value + 1); }

		public override string ToString() { return ((int)this).ToString(); }
	}
}
