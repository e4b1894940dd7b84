// Replacement for the physics library that the game was written against, written from the game's
// calls: axis-aligned boxes and the shape tests (circles and convex polygons).
using System;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Collision
{
    public struct AABB
    {
        public Vector2 LowerBound, UpperBound;

        public AABB(Vector2 min, Vector2 max)
        {
            LowerBound = Vector2.Min(min, max);
            UpperBound = Vector2.Max(min, max);
        }
    }

    // Where two fixtures touch, from their world shapes. Shapes closer than Margin count as
    // touching, so that resting bodies keep one steady contact.
    internal static class Narrowphase
    {
        internal const float Margin = 0.01f;

        internal static Contact Collide(Fixture a, Fixture b)
        {
            if (a.Radius > 0 && b.Radius > 0)
            {
                Vector2 d = b.Center - a.Center;
                float distance = d.Length();
                Vector2 n = distance > 1e-6f ? d / distance : new Vector2(0, -1);
                return distance > a.Radius + b.Radius + Margin ? null : Make(a, b, n, a.Center + a.Radius * n, b.Center - b.Radius * n, false);
            }
            if (a.Radius > 0 || b.Radius > 0)
            {
                Fixture circle = a.Radius > 0 ? a : b, poly = a.Radius > 0 ? b : a;
                Vector2 c = circle.Center, n, onPoly;
                int edge = Deepest(poly, new[] { c }, out float separation);
                if (separation > circle.Radius + Margin)
                {
                    return null;
                }
                if (separation < 1e-6f)
                {
                    n = poly.Normals[edge];
                    onPoly = c - separation * n;
                }
                else
                {
                    // Nearest point of the edge (its corners included).
                    Vector2 v = poly.Points[edge], e = poly.Points[(edge + 1) % poly.Points.Length] - v;
                    onPoly = v + e * MathHelper.Clamp(Vector2.Dot(c - v, e) / Math.Max(e.LengthSquared(), 1e-12f), 0, 1);
                    float distance = Vector2.Distance(c, onPoly);
                    if (distance > circle.Radius + Margin)
                    {
                        return null;
                    }
                    n = distance > 1e-6f ? (c - onPoly) / distance : poly.Normals[edge];
                }
                return Make(poly, circle, n, onPoly, c - circle.Radius * n, a == circle);
            }

            // Polygons: the face of most separation is the reference (A's wins near-ties, so it
            // does not flicker), the other's most opposed face is clipped to its sides.
            int edgeA = Deepest(a, b.Points, out float sepA), edgeB = Deepest(b, a.Points, out float sepB);
            if (sepA > Margin || sepB > Margin)
            {
                return null;
            }
            bool flip = sepB > sepA + 0.1f * Margin;
            Fixture reference = flip ? b : a, incident = flip ? a : b;
            int r = flip ? edgeB : edgeA, i = 0;
            Vector2 normal = reference.Normals[r], v1 = reference.Points[r], v2 = reference.Points[(r + 1) % reference.Points.Length];
            for (int k = 1; k < incident.Normals.Length; k++)
            {
                i = Vector2.Dot(normal, incident.Normals[k]) < Vector2.Dot(normal, incident.Normals[i]) ? k : i;
            }
            Vector2 p1 = incident.Points[i], p2 = incident.Points[(i + 1) % incident.Points.Length], t = Vector2.Normalize(v2 - v1);
            if (!Clip(ref p1, ref p2, -t, -Vector2.Dot(t, v1)) || !Clip(ref p1, ref p2, t, Vector2.Dot(t, v2)))
            {
                return null;
            }
            Contact contact = null;
            foreach (Vector2 p in new[] { p1, p2 })
            {
                float s = Vector2.Dot(normal, p - v1);
                if (s <= Margin)
                {
                    contact = Make(reference, incident, normal, p - s * normal, p, flip, contact);
                }
            }
            return contact;
        }

        // The edge of poly whose plane the points are farthest in front of (least behind).
        private static int Deepest(Fixture poly, Vector2[] points, out float separation)
        {
            int best = 0;
            separation = float.MinValue;
            for (int i = 0; i < poly.Points.Length; i++)
            {
                float min = float.MaxValue;
                foreach (Vector2 p in points)
                {
                    min = Math.Min(min, Vector2.Dot(poly.Normals[i], p - poly.Points[i]));
                }
                if (min > separation)
                {
                    separation = min;
                    best = i;
                }
            }
            return best;
        }

        // Adds a point pair to a contact (made if null) between first and second, whose normal n
        // points from first to second; swapped makes second the contact's A.
        private static Contact Make(Fixture first, Fixture second, Vector2 n, Vector2 onFirst, Vector2 onSecond, bool swapped, Contact contact = null)
        {
            contact = contact ?? (swapped ? new Contact(second, first, -n) : new Contact(first, second, n));
            if (swapped)
            {
                contact.AddPoint(onSecond, onFirst);
            }
            else
            {
                contact.AddPoint(onFirst, onSecond);
            }
            return contact;
        }

        // Keeps the part of the segment where Dot(normal, p) <= offset; false if none is left.
        private static bool Clip(ref Vector2 p1, ref Vector2 p2, Vector2 normal, float offset)
        {
            float d1 = Vector2.Dot(normal, p1) - offset, d2 = Vector2.Dot(normal, p2) - offset;
            Vector2 q1 = p1;
            if (d1 > 0)
            {
                p1 += (p2 - p1) * (d1 / (d1 - d2));
            }
            if (d2 > 0)
            {
                p2 += (q1 - p2) * (d2 / (d2 - d1));
            }
            return d1 <= 0 || d2 <= 0;
        }
    }
}
