/*
 * Bundles four integers as one value type whose constructor sets x, y, z and w in order.
 */
namespace TriLibCore.General
{
    /// <summary>
    /// A vector of four integers.
    /// </summary>
    public struct Vector4Int
    {
        public int x;
        public int y;
        public int z;
        public int w;

        public Vector4Int(int x, int y, int z, int w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }
    }
}
