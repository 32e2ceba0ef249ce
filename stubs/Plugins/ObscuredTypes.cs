// Stand-in for CodeStage Anti-Cheat's obscured types: plain values that hide nothing.
namespace CodeStage.AntiCheat.ObscuredTypes
{
	public struct ObscuredInt
	{
		/// <summary>
		/// The value is stored as it is, while Anti-Cheat Toolkit stores it encrypted under a key
		/// and decrypts it on each read.
		/// </summary>
		int value;
		public static implicit operator ObscuredInt(int v) { return new ObscuredInt { value = v }; }
		public static implicit operator int(ObscuredInt o) { return o.value; }
		public override bool Equals(object obj) { return obj is ObscuredInt o && o.value == value; }
		public override int GetHashCode() { return value.GetHashCode(); }
		public override string ToString() { return value.ToString(); }
	}

	public struct ObscuredLong
	{
		long value;
		public static implicit operator ObscuredLong(long v) { return new ObscuredLong { value = v }; }
		public static implicit operator long(ObscuredLong o) { return o.value; }
		public override bool Equals(object obj) { return obj is ObscuredLong o && o.value == value; }
		public override int GetHashCode() { return value.GetHashCode(); }
		public override string ToString() { return value.ToString(); }
	}

	public struct ObscuredFloat
	{
		float value;
		public static implicit operator ObscuredFloat(float v) { return new ObscuredFloat { value = v }; }
		public static implicit operator ObscuredFloat(double v) { return new ObscuredFloat { value = (float)v }; }
		public static implicit operator float(ObscuredFloat o) { return o.value; }
		public override bool Equals(object obj) { return obj is ObscuredFloat o && o.value.Equals(value); }
		public override int GetHashCode() { return value.GetHashCode(); }
		public override string ToString() { return value.ToString(); }
	}

	public struct ObscuredBool
	{
		bool value;
		public static implicit operator ObscuredBool(bool v) { return new ObscuredBool { value = v }; }
		public static implicit operator bool(ObscuredBool o) { return o.value; }
		public override bool Equals(object obj) { return obj is ObscuredBool o && o.value == value; }
		public override int GetHashCode() { return value.GetHashCode(); }
		public override string ToString() { return value.ToString(); }
	}
}
