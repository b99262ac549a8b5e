/*
 * Option sets for a pathfinding grid: coordinate handedness, debug display, cost formula, graph
 * source, height sampling, neighbour count, link kinds, node placement, physics checks and path
 * simplification.
 */
namespace AstarClasses
{
	public enum CoordinateSystem
	{
		LeftHanded,
		RightHanded
	}

	public enum DebugMode
	{
		Areas,
		Angles,
		H,
		G,
		F
	}

	public enum Formula
	{
		HG,
		H,
		G
	}

	public enum GridGenerator
	{
		Grid,
		Texture,
		Mesh,
		Bounds,
		List,
		Procedural
	}

	public enum Height
	{
		Flat,
		Terrain,
		Raycast
	}

	public enum IsNeighbour
	{
		Eight,
		Four
	}

	public enum LinkType
	{
		Link,
		NodeDisabler,
		NodeEnabler,
		Disabler
	}

	public enum MeshNodePosition
	{
		Edge,
		Center
	}

	public enum PhysicsType
	{
		OverlapSphere,
		TouchSphere,
		TouchCapsule,
		Raycast
	}

	public enum Simplify
	{
		None,
		Full,
		Simple
	}

	public enum UpDown
	{
		Up,
		Down
	}
}
