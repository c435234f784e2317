// Stand-in for the Unity engine's Color, Color32 and Gradient (not the engine's code): colours and colour ramps.
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float aR, float aG, float aB, float aA)
		{
			r = aR;
			g = aG;
			b = aB;
			a = aA;
		}

		public Color(float aR, float aG, float aB) : this(aR, aG, aB, 1f)
		{
		}

		public static Color white
		{
			get { return new Color(1f, 1f, 1f, 1f); }
		}

		public static implicit operator Color(Vector4 aV)
		{
			return new Color(aV.x, aV.y, aV.z, aV.w);
		}

		internal static Color LerpUnclamped(Color aA, Color aB, float aT)
		{
			return new Color(aA.r + (aB.r - aA.r) * aT, aA.g + (aB.g - aA.g) * aT, aA.b + (aB.b - aA.b) * aT, aA.a + (aB.a - aA.a) * aT);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
		}
	}

	public struct Color32
	{
		public byte r;
		public byte g;
		public byte b;
		public byte a;

		public Color32(byte aR, byte aG, byte aB, byte aA)
		{
			r = aR;
			g = aG;
			b = aB;
			a = aA;
		}

		public override string ToString()
		{
			return "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")";
		}
	}

	public sealed class Gradient
	{
		private Color[] m_Colors = new Color[0];
		private float[] m_Times = new float[0];

		/// <summary>Stand-in addition (the engine sets keys through its own key types): colour keys (alpha included) at times 0..1.</summary>
		public void SetKeys(Color[] aColors, float[] aTimes)
		{
			if (aColors.Length != aTimes.Length)
			{
				throw new ArgumentException("SetKeys needs one time per colour.");
			}
			m_Colors = (Color[])aColors.Clone();
			m_Times = (float[])aTimes.Clone();
			Array.Sort(m_Times, m_Colors);
		}

		/// <summary>The colour at the time (clamped to the first and last keys), blended between neighbouring keys; white when there are no keys.</summary>
		public Color Evaluate(float aTime)
		{
			if (m_Colors.Length == 0)
			{
				return Color.white;
			}
			if (aTime <= m_Times[0])
			{
				return m_Colors[0];
			}
			for (int i = 1; i < m_Times.Length; i++)
			{
				if (aTime <= m_Times[i])
				{
					float lSpan = m_Times[i] - m_Times[i - 1];
					return Color.LerpUnclamped(m_Colors[i - 1], m_Colors[i], lSpan <= 0f ? 1f : (aTime - m_Times[i - 1]) / lSpan);
				}
			}
			return m_Colors[m_Colors.Length - 1];
		}
	}
}
