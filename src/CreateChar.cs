using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Builds the body of a character. LevelInfo sets up the generator once the meshes are ready
/// (ConfigReady), the callers pick the character and its armour with generator.ChangeElements,
/// and CreateGameObject places the body meshes, which the caller parents under the character.
/// </summary>
public static class CreateChar
{
	public static bool ConfigReady = false;
	public static CharacterGenerator generator = null;

	/// <summary>
	/// A copy of the body mesh, named Global.MESH_CHILD_NAME, and of the torso mesh when the
	/// character has one, named Global.MESH_CHILD_TORSO_NAME (the names AnimationManager looks up).
	/// </summary>
	public static GameObject[] CreateGameObject(GameObject baseMesh, GameObject torsoMesh, Vector3 pos, Quaternion rot)
	{
		List<GameObject> meshes = new List<GameObject>();
		if (baseMesh)
		{
			GameObject body = (GameObject)Object.Instantiate(baseMesh, pos, rot);
			body.name = Global.MESH_CHILD_NAME;
			meshes.Add(body);
		}
		if (torsoMesh)
		{
			GameObject torso = (GameObject)Object.Instantiate(torsoMesh, pos, rot);
			torso.name = Global.MESH_CHILD_TORSO_NAME;
			meshes.Add(torso);
		}
		return meshes.ToArray();
	}
}
