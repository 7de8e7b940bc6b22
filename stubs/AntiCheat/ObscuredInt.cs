// Stand-in for Anti-Cheat Toolkit's ObscuredInt: an int kept in memory XOR'ed with a random key.
namespace CodeStage.AntiCheat.ObscuredTypes
{
	[System.Serializable]
	public struct ObscuredInt : System.IEquatable<ObscuredInt>
	{
		int key;
		int hidden;

		ObscuredInt(int value)
		{
			key = System.Random.Shared.Next(int.MinValue, int.MaxValue);
			hidden = value ^ key;
		}

		public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
		/// <summary>
		/// No tamper check here; the toolkit alerts its cheating detector on a mismatch.
		/// </summary>
		public static implicit operator int(ObscuredInt value) { return value.hidden ^ value.key; }

		public bool Equals(ObscuredInt other) { return (int)this == (int)other; }
		public override bool Equals(object obj) { return obj is ObscuredInt && Equals((ObscuredInt)obj); }
		public override int GetHashCode() { return ((int)this).GetHashCode(); }
		public override string ToString() { return ((int)this).ToString(); }
	}
}
