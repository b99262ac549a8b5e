// Stand-in for EZ GUI's SpriteFont and FontStore: the set of characters a font definition (BMFont text) holds.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A font read from its definition text (BMFont text format, lines "char id=N ..."). Only the set of
/// characters is kept. A font without a definition (no asset here) holds every printable character.
/// </summary>
public class SpriteFont
{
	HashSet<int> m_chars;

	public SpriteFont(TextAsset def)
	{
		if (def == null || string.IsNullOrEmpty(def.text))
		{
			return;
		}
		m_chars = new HashSet<int>();
		foreach (string line in def.text.Split('\n'))
		{
			string l = line.Trim();
			if (!l.StartsWith("char "))
			{
				continue;
			}
			foreach (string part in l.Split(' '))
			{
				int id;
				if (part.StartsWith("id=") && int.TryParse(part.Substring(3), out id))
				{
					m_chars.Add(id);
				}
			}
		}
	}

	public bool ContainsCharacter(char c)
	{
		if (m_chars == null)
		{
			return !char.IsControl(c) && !char.IsSurrogate(c);
		}
		return m_chars.Contains(c);
	}
}

/// <summary>
/// Loads each font definition once and hands out the same SpriteFont for it.
/// </summary>
public static class FontStore
{
	static Dictionary<TextAsset, SpriteFont> s_fonts = new Dictionary<TextAsset, SpriteFont>();
	static SpriteFont s_noDefinition;

	public static SpriteFont GetFont(TextAsset fontDef)
	{
		if (fontDef == null)
		{
			if (s_noDefinition == null)
			{
				s_noDefinition = new SpriteFont(null);
			}
			return s_noDefinition;
		}
		SpriteFont f;
		if (!s_fonts.TryGetValue(fontDef, out f))
		{
			f = new SpriteFont(fontDef);
			s_fonts[fontDef] = f;
		}
		return f;
	}
}
