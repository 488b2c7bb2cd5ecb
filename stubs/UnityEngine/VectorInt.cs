// Stand-in for the Unity engine (values): written for this project, not Unity's code.
namespace UnityEngine
{
    public partial record struct Vector2Int(int x, int y)
    {
        public override string ToString() => $"({x}, {y})";
    }

    public partial record struct Vector3Int(int x, int y, int z)
    {
        public override string ToString() => $"({x}, {y}, {z})";
    }
}
