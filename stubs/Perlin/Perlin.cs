// Stand-in for the Unity Procedural Examples script Perlin: Ken Perlin's improved gradient noise in 3D, values about -1..1, the same for the same input on every run.
public class Perlin
{
	private const int PermutationSeed = 1;

	// The permutation of 0..255, twice over so lookups need no wrap.
	private readonly int[] m_perm = new int[512];

	public Perlin()
	{
		int[] values = new int[256];
		for (int i = 0; i < 256; i++)
		{
			values[i] = i;
		}
		System.Random random = new System.Random(PermutationSeed);
		for (int i = 255; i > 0; i--)
		{
			int j = random.Next(i + 1);
			int t = values[i];
			values[i] = values[j];
			values[j] = t;
		}
		for (int i = 0; i < 512; i++)
		{
			m_perm[i] = values[i & 255];
		}
	}

	public float Noise(float x, float y, float z)
	{
		int fx = (int)System.Math.Floor(x);
		int fy = (int)System.Math.Floor(y);
		int fz = (int)System.Math.Floor(z);
		int X = fx & 255;
		int Y = fy & 255;
		int Z = fz & 255;
		x -= fx;
		y -= fy;
		z -= fz;
		float u = Fade(x);
		float v = Fade(y);
		float w = Fade(z);

		int A = m_perm[X] + Y;
		int AA = m_perm[A] + Z;
		int AB = m_perm[A + 1] + Z;
		int B = m_perm[X + 1] + Y;
		int BA = m_perm[B] + Z;
		int BB = m_perm[B + 1] + Z;

		return Lerp(w,
			Lerp(v,
				Lerp(u, Grad(m_perm[AA], x, y, z), Grad(m_perm[BA], x - 1, y, z)),
				Lerp(u, Grad(m_perm[AB], x, y - 1, z), Grad(m_perm[BB], x - 1, y - 1, z))),
			Lerp(v,
				Lerp(u, Grad(m_perm[AA + 1], x, y, z - 1), Grad(m_perm[BA + 1], x - 1, y, z - 1)),
				Lerp(u, Grad(m_perm[AB + 1], x, y - 1, z - 1), Grad(m_perm[BB + 1], x - 1, y - 1, z - 1))));
	}

	private static float Fade(float t)
	{
		return t * t * t * (t * (t * 6f - 15f) + 10f);
	}

	private static float Lerp(float t, float a, float b)
	{
		return a + t * (b - a);
	}

	// One of 12 gradient directions (edges of a cube), picked by the low 4 bits of the hash.
	private static float Grad(int hash, float x, float y, float z)
	{
		int h = hash & 15;
		float u = h < 8 ? x : y;
		float v = h < 4 ? y : (h == 12 || h == 14 ? x : z);
		return ((h & 1) == 0 ? u : -u) + ((h & 2) == 0 ? v : -v);
	}
}
