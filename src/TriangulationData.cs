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
    public Geometry.Triangle [] Triangles;
}
