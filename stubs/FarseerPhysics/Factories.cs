// Replacement for the physics library that the game was written against, written from the game's
// calls: making bodies (which start static) and joints, and adding them to the world.
using System.Collections.Generic;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Joints;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Factories
{
    public static class BodyFactory
    {
        // A circle around the body's origin, which starts at (0, 0).
        public static Body CreateCircle(World world, float radius, float density)
        {
            Body body = world.CreateBody();
            body.AddFixture(new Fixture(body, density, radius, null));
            return body;
        }

        // A rectangle whose centre is the body's origin, placed at position.
        public static Body CreateRectangle(World world, float width, float height, float density, Vector2 position)
        {
            Body body = world.CreateBody();
            float x = width / 2, y = height / 2;
            body.AddFixture(new Fixture(body, density, 0, new[] { new Vector2(-x, -y), new Vector2(x, -y), new Vector2(x, y), new Vector2(-x, y) }));
            body.SetTransform(position, 0);
            return body;
        }

        // One body of several convex pieces (body coordinates), with its origin at position. Pieces
        // with fewer than 3 corners are left out.
        public static Body CreateCompoundPolygon(World world, List<Vertices> list, float density, Vector2 position)
        {
            Body body = world.CreateBody();
            foreach (Vertices piece in list)
            {
                if (piece.Count >= 3)
                {
                    body.AddFixture(new Fixture(body, density, 0, piece));
                }
            }
            body.SetTransform(position, 0);
            return body;
        }
    }

    // Anchors are given in the second body's own coordinates (from its origin).
    public static class JointFactory
    {
        public static FixedAngleJoint CreateFixedAngleJoint(World world, Body body)
        {
            return Add(world, new FixedAngleJoint(body));
        }

        public static RevoluteJoint CreateRevoluteJoint(World world, Body bodyA, Body bodyB, Vector2 anchor)
        {
            return Add(world, new RevoluteJoint(bodyA, bodyB, anchor));
        }

        public static AngleJoint CreateAngleJoint(World world, Body bodyA, Body bodyB)
        {
            return Add(world, new AngleJoint(bodyA, bodyB));
        }

        public static WeldJoint CreateWeldJoint(World world, Body bodyA, Body bodyB, Vector2 anchor)
        {
            return Add(world, new WeldJoint(bodyA, bodyB, anchor));
        }

        private static T Add<T>(World world, T joint) where T : Joint
        {
            world.AddJoint(joint);
            return joint;
        }
    }
}
