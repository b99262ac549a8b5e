// Stand-in for UnityEngine.LayerMask (Unity 4 API): bit mask of layers, with the fixed layer table of the game's project.
using System;

namespace UnityEngine
{
	public struct LayerMask
	{
		// Unity's built-in layers plus the user layers the scripts name (through Global's layer and tag constants).
		static readonly string[] s_Layers = BuildTable();

		int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask mask;
			mask.m_Mask = intVal;
			return mask;
		}

		// -1 when no layer has this name.
		public static int NameToLayer(string layerName)
		{
			if (layerName == null)
				return -1;
			for (int i = 0; i < s_Layers.Length; i++)
				if (s_Layers[i] == layerName)
					return i;
			return -1;
		}

		// "" for a layer without a name.
		public static string LayerToName(int layer)
		{
			if (layer < 0 || layer >= s_Layers.Length || s_Layers[layer] == null)
				return "";
			return s_Layers[layer];
		}

		static string[] BuildTable()
		{
			string[] t = new string[32];
			t[0] = "Default";
			t[1] = "TransparentFX";
			t[2] = "Ignore Raycast";
			t[4] = "Water";
			t[8] = "Character";
			t[9] = "Enemy";
			t[10] = "Wall";
			t[11] = "Bg";
			t[12] = "UI";
			t[13] = "UIFG";
			return t;
		}
	}
}
