// Replacement for the physics library that the game was written against, written from the game's
// calls: joints, solved on positions each substep (dynamic bodies welded together are instead
// moved by the world as one rigid piece).
using System;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics.Joints
{
    // One entry of a body's list of joints; Other is null for a joint on that body alone.
    public class JointEdge
    {
        internal Joint Joint;

        public Body Other { get; internal set; }

        public JointEdge Next { get; internal set; }
    }

    // Keeps an anchor point of two bodies together, their relative angle, or both, as they were
    // when it was made. Anchors are given in body B's own coordinates.
    public abstract class Joint
    {
        internal readonly Body BodyA, BodyB;
        private readonly JointEdge edgeA = new JointEdge(), edgeB = new JointEdge();
        private readonly Vector2 anchorA, anchorB;
        private readonly float reference;
        private readonly bool point, angle;

        internal Joint(Body a, Body b, Vector2 anchor, bool point, bool angle)
        {
            BodyA = a;
            BodyB = b;
            this.point = point;
            this.angle = angle;
            if (b != null)
            {
                anchorB = anchor;
                anchorA = Body.Rotate(Body.Rotate(anchor, b.Rotation) + b.Position - a.Position, -a.Rotation);
                reference = b.Rotation - a.Rotation;
            }
        }

        internal void Link()
        {
            Add(BodyA, edgeA, BodyB);
            if (BodyB != null)
            {
                Add(BodyB, edgeB, BodyA);
            }
        }

        internal void Unlink()
        {
            Remove(BodyA, edgeA);
            if (BodyB != null)
            {
                Remove(BodyB, edgeB);
            }
        }

        private void Add(Body body, JointEdge edge, Body other)
        {
            edge.Joint = this;
            edge.Other = other;
            edge.Next = body.JointList;
            body.JointList = edge;
        }

        // The removed edge keeps its Next, so that a loop walking the list goes on.
        private static void Remove(Body body, JointEdge edge)
        {
            if (body.JointList == edge)
            {
                body.JointList = edge.Next;
            }
            for (JointEdge e = body.JointList; e != null; e = e.Next)
            {
                e.Next = e.Next == edge ? edge.Next : e.Next;
            }
        }

        internal virtual void SolvePosition(float h)
        {
            Solid a = BodyA.S, b = BodyB.S;
            if (angle)
            {
                SolveAngle(a, b, BodyB.Rotation - BodyA.Rotation - reference, 0);
            }
            Vector2 ra = Arm(BodyA, anchorA), rb = Arm(BodyB, anchorB), d = b.C + rb - (a.C + ra);
            if (point && a != b && d.Length() > 1e-7f)
            {
                World.Correct(a, b, ra, rb, Vector2.Normalize(d), d.Length());
            }
        }

        internal virtual void SolveVelocity(float h)
        {
        }

        // An anchor (body coordinates, from its origin) as an arm from the centre of the body's
        // solid, in world orientation.
        private static Vector2 Arm(Body body, Vector2 anchor)
        {
            return Body.Rotate(body.Offset + Body.Rotate(anchor - body.LocalCenter, body.AngleOffset), body.S.A);
        }

        // Turns the solids (b may be null) so that error, b's angle less a's less the target,
        // shrinks to 0, or as far as the compliance lets it.
        internal static void SolveAngle(Solid a, Solid b, float error, float compliance)
        {
            float invB = b != null ? b.InvI : 0, w = a.InvI + invB + compliance;
            if (w > 0 && a != b)
            {
                a.A += a.InvI * error / w;
                if (b != null)
                {
                    b.A -= invB * error / w;
                }
            }
        }
    }

    // Keeps two bodies' relative place and angle: two dynamic ones become one rigid piece.
    public class WeldJoint : Joint
    {
        internal WeldJoint(Body a, Body b, Vector2 anchor) : base(a, b, anchor, true, true)
        {
        }
    }

    // Keeps an anchor point of two bodies together; they turn freely about it.
    public class RevoluteJoint : Joint
    {
        internal RevoluteJoint(Body a, Body b, Vector2 anchor) : base(a, b, anchor, true, false)
        {
        }
    }

    // Keeps two bodies' relative angle; they move freely.
    public class AngleJoint : Joint
    {
        internal AngleJoint(Body a, Body b) : base(a, b, Vector2.Zero, false, true)
        {
        }
    }

    // Keeps one body upright (angle 0). Softness 0 holds it rigidly, 1 not at all; in between it is
    // a damped angular spring of 20000 * (1 - Softness) / Softness newton metres per radian (0.993:
    // about 141, so that a steady torque of 20 tilts it by about 8 degrees).
    public class FixedAngleJoint : Joint
    {
        internal FixedAngleJoint(Body body) : base(body, null, Vector2.Zero, false, false)
        {
        }

        public float Softness { get; set; }

        private float Stiffness => 20000 * (1 - Softness) / Softness;

        internal override void SolvePosition(float h)
        {
            if (Softness < 1)
            {
                SolveAngle(BodyA.S, null, -BodyA.Rotation, Softness <= 0 ? 0 : 1 / (Stiffness * h * h));
            }
        }

        internal override void SolveVelocity(float h)
        {
            if (Softness > 0 && Softness < 1)
            {
                // Critical damping of the spring on the body's solid.
                BodyA.S.W /= 1 + h * 2 * (float)Math.Sqrt(Stiffness * BodyA.S.InvI);
            }
        }
    }
}
