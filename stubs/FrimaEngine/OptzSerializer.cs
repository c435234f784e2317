// Stand-in for the studio's binary serialization helper (not its code): reads and writes plain binary int, float and bool values.
using System;
using System.IO;

namespace OptimizedSerialization
{
	public static class OptzSerializer<T>
	{
		private static readonly Func<BinaryReader, T> s_Read;
		private static readonly Action<BinaryWriter, T> s_Write;

		static OptzSerializer()
		{
			object lRead = null;
			object lWrite = null;
			if (typeof(T) == typeof(int))
			{
				lRead = (Func<BinaryReader, int>)(a => a.ReadInt32());
				lWrite = (Action<BinaryWriter, int>)((a, v) => a.Write(v));
			}
			else if (typeof(T) == typeof(float))
			{
				lRead = (Func<BinaryReader, float>)(a => a.ReadSingle());
				lWrite = (Action<BinaryWriter, float>)((a, v) => a.Write(v));
			}
			else if (typeof(T) == typeof(bool))
			{
				lRead = (Func<BinaryReader, bool>)(a => a.ReadBoolean());
				lWrite = (Action<BinaryWriter, bool>)((a, v) => a.Write(v));
			}
			s_Read = (Func<BinaryReader, T>)lRead;
			s_Write = (Action<BinaryWriter, T>)lWrite;
		}

		public static void Read(BinaryReader aReader, ref T aValue)
		{
			aValue = Supported(s_Read)(aReader);
		}

		public static void Write(BinaryWriter aWriter, T aValue)
		{
			Supported(s_Write)(aWriter, aValue);
		}

		private static D Supported<D>(D aDelegate) where D : class
		{
			if (aDelegate == null)
			{
				throw new NotSupportedException("OptzSerializer handles int, float and bool, not " + typeof(T).Name);
			}
			return aDelegate;
		}
	}
}
