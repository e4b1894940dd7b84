// Replacement for the physics library that the game was written against, written from the game's
// calls: polygon outlines, the outline of a texture, and their split into convex pieces.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Common
{
    public class Vertices : List<Vector2>
    {
        public Vertices()
        {
        }

        public Vertices(IEnumerable<Vector2> points) : base(points)
        {
        }

        public void Translate(Vector2 offset)
        {
            for (int i = 0; i < Count; i++)
            {
                this[i] += offset;
            }
        }

        public void Scale(ref Vector2 scale)
        {
            for (int i = 0; i < Count; i++)
            {
                this[i] *= scale;
            }
        }
    }

    public static class PolygonTools
    {
        // The outline of a texture's pixels whose alpha (the top byte of the packed colour) is not
        // 0, in pixel coordinates: their convex hull, cut down to at most 12 corners. Holes are not
        // looked for; a texture without such pixels gives its whole rectangle.
        public static Vertices CreatePolygon(uint[] data, int width, bool holeDetection)
        {
            var points = new List<Vector2>();
            int height = data.Length / Math.Max(width, 1);
            for (int y = 0; y < height; y++)
            {
                int left = Array.FindIndex(data, y * width, width, pixel => pixel >> 24 != 0) - y * width;
                int right = Array.FindLastIndex(data, y * width + width - 1, width, pixel => pixel >> 24 != 0) - y * width + 1;
                if (left >= 0)
                {
                    points.AddRange(new[] { new Vector2(left, y), new Vector2(left, y + 1), new Vector2(right, y), new Vector2(right, y + 1) });
                }
            }
            if (points.Count == 0)
            {
                points.AddRange(new[] { Vector2.Zero, new Vector2(width, 0), new Vector2(width, height), new Vector2(0, height) });
            }
            Vertices hull = ConvexHull(points);
            while (hull.Count > 12)
            {
                // Dropping a corner keeps a convex polygon convex: drop the one that costs least area.
                int best = 0;
                for (int i = 1; i < hull.Count; i++)
                {
                    best = Corner(hull, i) < Corner(hull, best) ? i : best;
                }
                hull.RemoveAt(best);
            }
            return hull;
        }

        private static float Corner(Vertices p, int i)
        {
            Vector2 prev = p[(i + p.Count - 1) % p.Count], next = p[(i + 1) % p.Count];
            return Math.Abs(Cross(p[i] - prev, next - p[i]));
        }

        // The convex hull of the points, with a positive signed area and no collinear corners.
        internal static Vertices ConvexHull(IList<Vector2> input)
        {
            var points = new List<Vector2>(input);
            points.Sort((p, q) => p.X != q.X ? p.X.CompareTo(q.X) : p.Y.CompareTo(q.Y));
            var hull = new Vertices();
            for (int pass = 0; pass < 2; pass++)
            {
                int start = hull.Count;
                for (int n = 0; n < points.Count; n++)
                {
                    Vector2 p = points[pass == 0 ? n : points.Count - 1 - n];
                    while (hull.Count >= start + 2 && Cross(hull[hull.Count - 1] - hull[hull.Count - 2], p - hull[hull.Count - 1]) <= 0)
                    {
                        hull.RemoveAt(hull.Count - 1);
                    }
                    hull.Add(p);
                }
                hull.RemoveAt(hull.Count - 1);
            }
            return hull;
        }

        internal static float SignedArea(IList<Vector2> p)
        {
            float area = 0;
            for (int i = 0; i < p.Count; i++)
            {
                area += Cross(p[i], p[(i + 1) % p.Count]) / 2;
            }
            return area;
        }

        internal static float Cross(Vector2 a, Vector2 b) => a.X * b.Y - a.Y * b.X;
    }
}

namespace FarseerPhysics.Common.Decomposition
{
    public static class BayazitDecomposer
    {
        // Convex pieces that together cover the polygon: here one, its convex hull (the polygon
        // itself when it is convex already).
        public static List<Vertices> ConvexPartition(Vertices vertices)
        {
            Vertices hull = PolygonTools.ConvexHull(vertices);
            return hull.Count >= 3 ? new List<Vertices> { hull } : new List<Vertices>();
        }
    }
}
