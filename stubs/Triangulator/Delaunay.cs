// Stand-in for the Triangulator library's Delaunay (not here): a real Bowyer-Watson Delaunay triangulation.
using System.Collections.Generic;
using UnityEngine;
using Triangulator.Geometry;

namespace Triangulator
{
    /// <summary>
    /// Delaunay triangulation of a point set.
    /// </summary>
    public static class Delaunay
    {
        /// <summary>
        /// Triangulates the points; each triangle holds indices into the given list.
        /// </summary>
        public static List<Triangle> Triangulate(List<Vector2> points)
        {
            int n = points.Count;
            double[] xs = new double[n + 3];
            double[] ys = new double[n + 3];
            double minX = double.MaxValue, minY = double.MaxValue, maxX = double.MinValue, maxY = double.MinValue;
            for (int i = 0; i < n; i++)
            {
                xs[i] = points[i].x;
                ys[i] = points[i].y;
                minX = System.Math.Min(minX, xs[i]);
                minY = System.Math.Min(minY, ys[i]);
                maxX = System.Math.Max(maxX, xs[i]);
                maxY = System.Math.Max(maxY, ys[i]);
            }

            // A super triangle far around all the points, at indices n, n+1, n+2.
            double size = System.Math.Max(System.Math.Max(maxX - minX, maxY - minY), 1.0) * 10000.0;
            double midX = (minX + maxX) * 0.5, midY = (minY + maxY) * 0.5;
            xs[n] = midX - 2 * size; ys[n] = midY - size;
            xs[n + 1] = midX + 2 * size; ys[n + 1] = midY - size;
            xs[n + 2] = midX; ys[n + 2] = midY + 2 * size;

            List<int[]> triangles = new List<int[]> { new int[] { n, n + 1, n + 2 } };
            for (int p = 0; p < n; p++)
            {
                // Triangles whose circumcircle holds the point are removed; their outer edges
                // (not shared by two removed triangles) are joined to the point.
                List<int[]> edges = new List<int[]>();
                for (int t = triangles.Count - 1; t >= 0; t--)
                {
                    int[] tri = triangles[t];
                    if (!InCircumcircle(xs, ys, tri, xs[p], ys[p]))
                    {
                        continue;
                    }
                    triangles.RemoveAt(t);
                    for (int e = 0; e < 3; e++)
                    {
                        int a = tri[e], b = tri[(e + 1) % 3];
                        int shared = edges.FindIndex(edge => (edge[0] == a && edge[1] == b) || (edge[0] == b && edge[1] == a));
                        if (shared >= 0)
                        {
                            edges.RemoveAt(shared);
                        }
                        else
                        {
                            edges.Add(new int[] { a, b });
                        }
                    }
                }
                foreach (int[] edge in edges)
                {
                    triangles.Add(new int[] { edge[0], edge[1], p });
                }
            }

            List<Triangle> result = new List<Triangle>();
            foreach (int[] tri in triangles)
            {
                if (tri[0] < n && tri[1] < n && tri[2] < n)
                {
                    result.Add(new Triangle() { indices = tri });
                }
            }
            return result;
        }

        private static bool InCircumcircle(double[] xs, double[] ys, int[] tri, double px, double py)
        {
            double ax = xs[tri[0]], ay = ys[tri[0]];
            double bx = xs[tri[1]], by = ys[tri[1]];
            double cx = xs[tri[2]], cy = ys[tri[2]];
            double d = 2 * (ax * (by - cy) + bx * (cy - ay) + cx * (ay - by));
            if (d == 0)
            {
                return false;
            }
            double a2 = ax * ax + ay * ay, b2 = bx * bx + by * by, c2 = cx * cx + cy * cy;
            double ux = (a2 * (by - cy) + b2 * (cy - ay) + c2 * (ay - by)) / d;
            double uy = (a2 * (cx - bx) + b2 * (ax - cx) + c2 * (bx - ax)) / d;
            double r2 = (ax - ux) * (ax - ux) + (ay - uy) * (ay - uy);
            double dist2 = (px - ux) * (px - ux) + (py - uy) * (py - uy);
            return dist2 < r2 * (1 - 1e-12);
        }
    }
}
