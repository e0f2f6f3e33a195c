// Stand-in for the Triangulator library's triangle (not here): the three vertex indices of a triangle.
namespace Triangulator.Geometry
{
    /// <summary>
    /// A triangle given by three indices into the triangulated point list.
    /// </summary>
    public class Triangle
    {
        public int[] indices;
    }
}
