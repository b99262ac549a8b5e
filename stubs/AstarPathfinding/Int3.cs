// Stand-in for the A* Pathfinding Project 2.x struct AstarClasses.Int3: a node's integer grid position (x, grid index y, z).
namespace AstarClasses
{
	public struct Int3
	{
		public int x;
		public int y;
		public int z;

		public Int3(int x, int y, int z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public override string ToString()
		{
			return "(" + x + ", " + y + ", " + z + ")";
		}
	}
}
