// Stand-in for UnityEngine.Random (Unity 4 API): seedable xorshift128 generator; int Range excludes max, float Range includes it.
using System;

namespace UnityEngine
{
	public sealed class Random
	{
		static readonly object s_Lock = new object();
		static int s_Seed;
		static uint s_X, s_Y, s_Z, s_W;

		static Random()
		{
			InitState((int)(DateTime.UtcNow.Ticks ^ Environment.TickCount));
		}

		// Setting the seed restarts the sequence: the same seed gives the same numbers on every peer.
		public static int seed
		{
			get { lock (s_Lock) return s_Seed; }
			set { InitState(value); }
		}

		// A float in [0, 1], both ends included.
		public static float value { get { return (NextUInt() & 0x7FFFFFu) / 8388607f; } }

		public static float Range(float min, float max) { return min + (max - min) * value; }

		// An int in [min, max) (or (max, min] when max < min); min when they are equal.
		public static int Range(int min, int max)
		{
			if (min == max)
				return min;
			if (min < max)
				return (int)(min + NextUInt() % (uint)((long)max - min));
			return (int)(min - NextUInt() % (uint)((long)min - max));
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				Vector3 dir = OnUnitSphere();
				return dir * (float)Math.Pow(value, 1.0 / 3.0);
			}
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				double angle = value * 2.0 * Math.PI;
				double r = Math.Sqrt(value);
				return new Vector2((float)(r * Math.Cos(angle)), (float)(r * Math.Sin(angle)));
			}
		}

		// A uniformly distributed rotation.
		public static Quaternion rotation
		{
			get
			{
				double u1 = value, u2 = value * 2.0 * Math.PI, u3 = value * 2.0 * Math.PI;
				double a = Math.Sqrt(1.0 - u1), b = Math.Sqrt(u1);
				return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
			}
		}

		static Vector3 OnUnitSphere()
		{
			double z = value * 2.0 - 1.0;
			double angle = value * 2.0 * Math.PI;
			double r = Math.Sqrt(Math.Max(0.0, 1.0 - z * z));
			return new Vector3((float)(r * Math.Cos(angle)), (float)(r * Math.Sin(angle)), (float)z);
		}

		static void InitState(int seed)
		{
			lock (s_Lock)
			{
				s_Seed = seed;
				s_X = (uint)seed;
				s_Y = s_X * 1812433253u + 1u;
				s_Z = s_Y * 1812433253u + 1u;
				s_W = s_Z * 1812433253u + 1u;
			}
		}

		static uint NextUInt()
		{
			lock (s_Lock)
			{
				uint t = s_X ^ (s_X << 11);
				s_X = s_Y;
				s_Y = s_Z;
				s_Z = s_W;
				s_W = s_W ^ (s_W >> 19) ^ t ^ (t >> 8);
				return s_W;
			}
		}
	}
}
