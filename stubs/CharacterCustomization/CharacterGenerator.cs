// Stand-in for CharacterGenerator of Unity's character-customisation sample, as this game adapted it (Create, ReadyToUse, ChangeElements): keeps the chosen character and its element per category; the meshes it was given are in memory already, so it is ready at once.
using System.Collections.Generic;
using UnityEngine;

public class CharacterGenerator
{
	// Name of the character whose elements are chosen ("warrior", "girl", ...).
	string m_currentCharacter = string.Empty;

	// Chosen element per category ("hat", "upper", "pants").
	readonly Dictionary<string, string> m_currentElements = new Dictionary<string, string>();

	// The sample waits here for its asset bundles to download; these meshes are prefabs already in
	// memory, so they are ready at once.
	public static bool ReadyToUse(GameObject[] baseMeshes, GameObject[] torsoMeshes)
	{
		return true;
	}

	public static CharacterGenerator Create()
	{
		return new CharacterGenerator();
	}

	// "character" picks a character and clears its elements; "character|category|element" picks
	// the element of one category of that character.
	public void ChangeElements(string elements)
	{
		if (elements == null)
			return;
		string[] parts = elements.Split('|');
		if (parts[0] != m_currentCharacter)
		{
			m_currentCharacter = parts[0];
			m_currentElements.Clear();
		}
		if (parts.Length >= 3)
			m_currentElements[parts[1]] = parts[2];
	}
}
