// Stand-in for the A* Pathfinding Project 2.x class AstarClasses.Node: one cell of the grid, with its position and walkability.
using UnityEngine;

namespace AstarClasses
{
	public class Node
	{
		public Int3 pos;
		public Vector3 vectorPos;
		public bool walkable = true;

		public Node(Int3 pos, Vector3 vectorPos, bool walkable)
		{
			this.pos = pos;
			this.vectorPos = vectorPos;
			this.walkable = walkable;
		}
	}
}
