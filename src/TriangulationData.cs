using System.Collections.Generic;
using UnityEngine;
using Triangulator;

/// <summary>
/// Stroke triangulation record with the stroke's name, animation timing, vertices and triangles.
/// </summary>
public class TriangulationData
{
    public string StrokeName;
    public int StrokeNameHash;

    public float AverageLocalZ;
    public float AnimFrame;
    public float AnimDuration;
    public float AnimFrameCount;

    public Vector2 [] Vertices;
    public Triangulator.Geometry.Triangle [] Triangles;

    /// <summary>
    /// Batsman's bake fills an entry field by field.
    /// </summary>
    public TriangulationData()
    {
    }

    /// <summary>
    /// An entry of the fixed table, from a contact point in the batsman's space (z toward the
    /// bowler, y up), the bat's facing, the clip's length in seconds and the contact frame at 30
    /// fps. The contact plane is at the point's z. The vertices are the bat tip over the blend grid
    /// in the order the bake uses, k = i * 3 + j for X = -1 + i and Y = 0.5 * j: 1 m across per
    /// step of X, and from the point's height up to 1.5 m above it over Y. The point's x and the
    /// facing have no field to go to. Batsman.InitialiseBattingStrokeData names the stroke.
    /// </summary>
    public TriangulationData(Vector3 contactPoint, Vector3 batDirection, float animDuration, int animFrame)
    {
        AverageLocalZ = contactPoint.z;
        AnimFrame = animFrame;
        AnimDuration = animDuration;
        AnimFrameCount = animDuration * 30.0f;

        List<Vector2> vertices = new List<Vector2>();

        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                vertices.Add(new Vector2(-1.0f + i, contactPoint.y + 0.75f * j));
            }
        }

        Vertices = vertices.ToArray();
        Triangles = Delaunay.Triangulate(vertices).ToArray();
    }
}
