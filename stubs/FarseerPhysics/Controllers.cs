// Replacement for the physics library that the game was written against, written from the game's
// calls: controllers that act on the world's bodies each substep, such as water.
using System;
using System.Collections.Generic;
using FarseerPhysics.Collision;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Controllers
{
    public abstract class Controller
    {
        internal World World;

        internal abstract void Update(float h);
    }

    // Water filling a box. A dynamic body gets a lift of density * submerged area * |gravity| at
    // the centroid of its part inside the box, whatever its mass, and drag on its velocity and spin
    // in proportion to that area: it floats if its mass is below density times its area (a body of
    // density 1 floats half under in water of density 2).
    public class BuoyancyController : Controller
    {
        private readonly AABB box;
        private readonly float density, linearDrag, rotationalDrag;
        private readonly Vector2 gravity;

        public BuoyancyController(AABB container, float density, float linearDragCoefficient, float rotationalDragCoefficient, Vector2 gravity)
        {
            box = container;
            this.density = density;
            linearDrag = linearDragCoefficient;
            rotationalDrag = rotationalDragCoefficient;
            this.gravity = gravity;
        }

        internal override void Update(float h)
        {
            Vector2 low = box.LowerBound, high = box.UpperBound;
            foreach (Body body in World.Bodies)
            {
                if (body.BodyType != BodyType.Dynamic || body.Max.X < low.X || body.Min.X > high.X || body.Max.Y < low.Y || body.Min.Y > high.Y)
                {
                    continue;
                }
                float area = 0;
                Vector2 moment = Vector2.Zero;
                foreach (Fixture fixture in body.Fixtures)
                {
                    var shape = new List<Vector2>();
                    for (int k = 0; k < 16 && fixture.Radius > 0; k++)
                    {
                        shape.Add(fixture.Center + fixture.Radius * new Vector2((float)Math.Cos(k * MathHelper.Pi / 8), (float)Math.Sin(k * MathHelper.Pi / 8)));
                    }
                    shape.AddRange(fixture.Points ?? new Vector2[0]);
                    shape = Clip(Clip(Clip(Clip(shape, -Vector2.UnitX, -low.X), Vector2.UnitX, high.X), -Vector2.UnitY, -low.Y), Vector2.UnitY, high.Y);
                    for (int k = 0; k < shape.Count; k++)
                    {
                        float cross = PolygonTools.Cross(shape[k], shape[(k + 1) % shape.Count]);
                        area += cross / 2;
                        moment += cross * (shape[k] + shape[(k + 1) % shape.Count]) / 6;
                    }
                }
                if (Math.Abs(area) > 1e-9f)
                {
                    Solid solid = body.S;
                    Vector2 lift = -density * Math.Abs(area) * gravity, r = moment / area - solid.C;
                    solid.V += lift * h * solid.InvMass;
                    solid.W += solid.InvI * PolygonTools.Cross(r, lift) * h;
                    solid.V /= 1 + linearDrag * Math.Abs(area) * h * solid.InvMass;
                    solid.W /= 1 + rotationalDrag * Math.Abs(area) * h * solid.InvMass;
                }
            }
        }

        // The part of a convex polygon where Dot(normal, p) <= offset.
        private static List<Vector2> Clip(List<Vector2> shape, Vector2 normal, float offset)
        {
            var result = new List<Vector2>();
            for (int k = 0; k < shape.Count; k++)
            {
                Vector2 a = shape[k], b = shape[(k + 1) % shape.Count];
                float da = Vector2.Dot(normal, a) - offset, db = Vector2.Dot(normal, b) - offset;
                if (da <= 0)
                {
                    result.Add(a);
                }
                if (da * db < 0)
                {
                    result.Add(a + (b - a) * (da / (da - db)));
                }
            }
            return result;
        }
    }
}
