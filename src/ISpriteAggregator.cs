/*
 * Contract for gathering source textures into sprite frames and a packed material, with delegates
 * that map paths to GUIDs and load assets.
 */
using UnityEngine;

public interface ISpriteAggregator
{
	void Aggregate(PathFromGUIDDelegate guid2Path, LoadAssetDelegate load, GUIDFromPathDelegate path2Guid);

	Texture2D[] SourceTextures { get; }

	CSpriteFrame[] SpriteFrames { get; }

	Material GetPackedMaterial(out string errString);

	CSpriteFrame DefaultFrame { get; }

	void SetUVs(Rect uvs);

	GameObject gameObject { get; }

	bool DoNotTrimImages { get; }
}
