// Replacement for the physics library that the game was written against, written from the game's
// calls: bodies, their shapes (fixtures), and the contact handed to collision handlers.
using System;
using System.Collections.Generic;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Dynamics.Joints;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics
{
    public enum BodyType
    {
        Static,
        Kinematic,
        Dynamic
    }

    // Raised when two bodies start to touch, the raising body's own fixture first; if a handler
    // returns false the two pass through each other until they have separated.
    public delegate bool OnCollisionEventHandler(Fixture fixtureA, Fixture fixtureB, Contact contact);

    // A circle around the body's origin (Radius > 0) or a convex polygon, in body coordinates.
    public class Fixture
    {
        internal readonly float Radius, Density, Area, Inertia;
        internal readonly Vector2 Centroid;
        internal readonly Vector2[] Local, Points, Normals;
        internal Vector2 Center, Min, Max;
        internal int Id;

        internal Fixture(Body body, float density, float radius, IList<Vector2> corners)
        {
            Body = body;
            Density = density;
            Radius = radius;
            Area = MathHelper.Pi * radius * radius;
            Inertia = Area * radius * radius / 2;
            if (radius > 0)
            {
                return;
            }
            Local = new Vector2[corners.Count];
            corners.CopyTo(Local, 0);
            if (PolygonTools.SignedArea(Local) < 0)
            {
                Array.Reverse(Local);
            }
            Points = new Vector2[Local.Length];
            Normals = new Vector2[Local.Length];
            for (int i = 0; i < Local.Length; i++)
            {
                Vector2 a = Local[i], b = Local[(i + 1) % Local.Length];
                float cross = PolygonTools.Cross(a, b);
                Area += cross / 2;
                Centroid += cross * (a + b) / 6;
                Inertia += cross * (a.LengthSquared() + Vector2.Dot(a, b) + b.LengthSquared()) / 12;
            }
            Centroid /= Area;
            Inertia -= Area * Centroid.LengthSquared();
        }

        public Body Body { get; private set; }

        internal void Update(Vector2 origin, float cos, float sin)
        {
            Center = Min = Max = origin;
            if (Radius > 0)
            {
                Min -= new Vector2(Radius);
                Max += new Vector2(Radius);
                return;
            }
            Min = new Vector2(float.MaxValue);
            Max = -Min;
            for (int i = 0; i < Local.Length; i++)
            {
                Points[i] = origin + Body.Rotate(Local[i], cos, sin);
                Min = Vector2.Min(Min, Points[i]);
                Max = Vector2.Max(Max, Points[i]);
            }
            for (int i = 0; i < Local.Length; i++)
            {
                Vector2 e = Points[(i + 1) % Local.Length] - Points[i];
                Normals[i] = Vector2.Normalize(new Vector2(e.Y, -e.X));
            }
        }
    }

    // What the solver moves: a body alone, or dynamic bodies welded together as one rigid piece.
    internal sealed class Solid
    {
        internal readonly List<Body> Members = new List<Body>();
        internal Vector2 C, V, PrevC, PreV;
        internal float A, W, PrevA, PreW, InvMass, InvI;
        internal BodyType Type;
    }

    public class Body
    {
        internal World World;
        internal readonly int Id;
        internal readonly List<Fixture> Fixtures = new List<Fixture>();
        internal readonly HashSet<Body> Ignored = new HashSet<Body>();
        internal bool Removed;
        internal Solid S = new Solid();
        internal Vector2 Offset, Min, Max;
        internal float AngleOffset, Inertia = 0.1f;
        private BodyType bodyType;
        private float mass = 1;
        private Vector2 localCenter;

        internal Body(World world, int id)
        {
            World = world;
            Id = id;
            Friction = 0.2f;
            S.Members.Add(this);
        }

        public event OnCollisionEventHandler OnCollision;

        public BodyType BodyType
        {
            get { return bodyType; }
            set
            {
                bodyType = value;
                Refresh();
            }
        }

        public bool IsStatic
        {
            get { return bodyType == BodyType.Static; }
            set { BodyType = value ? BodyType.Static : BodyType.Dynamic; }
        }

        // The body's origin, the point its shapes were given around (metres).
        public Vector2 Position => WorldCenter - Rotate(localCenter, Rotation);

        public float Rotation => S.A + AngleOffset;

        // The velocity of the centre of mass.
        public Vector2 LinearVelocity
        {
            get { return S.V + Perp(S.W, Rotate(Offset, S.A)); }
            set { S.V = S.Type == BodyType.Static ? S.V : value - Perp(S.W, Rotate(Offset, S.A)); }
        }

        // The shapes' area times their density until set; setting it scales the inertia as well.
        public float Mass
        {
            get { return mass; }
            set
            {
                if (Math.Abs(value) > 0)
                {
                    Inertia *= Math.Abs(value) / mass;
                    mass = Math.Abs(value);
                    Refresh();
                }
            }
        }

        public Vector2 LocalCenter => localCenter;

        public float Restitution { get; set; }

        public float Friction { get; set; }

        public float AngularDamping { get; set; }

        public object UserData { get; set; }

        // The first of the body's joints; a fixed-angle joint's entry has Other == null.
        public JointEdge JointList { get; internal set; }

        internal Vector2 WorldCenter => S.C + Rotate(Offset, S.A);

        // Places the body; one welded to others leaves their rigid group until the next step
        // regroups it where it is then.
        public void SetTransform(Vector2 position, float angle)
        {
            if (S.Members.Count > 1)
            {
                var solid = new Solid { V = LinearVelocity, W = S.W };
                S.Members.Remove(this);
                S = solid;
                S.Members.Add(this);
                Offset = Vector2.Zero;
                AngleOffset = 0;
                Refresh();
            }
            S.A = S.PrevA = angle;
            S.C = S.PrevC = position + Rotate(localCenter, angle);
            UpdateShapes();
        }

        public void ApplyLinearImpulse(Vector2 impulse)
        {
            S.V += impulse * S.InvMass;
            S.W += S.InvI * PolygonTools.Cross(Rotate(Offset, S.A), impulse);
        }

        public void ApplyAngularImpulse(float impulse)
        {
            S.W += impulse * S.InvI;
        }

        public void IgnoreCollisionWith(Body other)
        {
            if (other != null && other != this)
            {
                Ignored.Add(other);
                other.Ignored.Add(this);
            }
        }

        internal void AddFixture(Fixture fixture)
        {
            Vector2 origin = Position, moment = Vector2.Zero;
            fixture.Id = World.NewId();
            Fixtures.Add(fixture);
            float m = 0, i = 0;
            foreach (Fixture f in Fixtures)
            {
                m += f.Area * f.Density;
                moment += f.Area * f.Density * f.Centroid;
                i += f.Density * (f.Inertia + f.Area * f.Centroid.LengthSquared());
            }
            if (m > 0)
            {
                localCenter = moment / m;
                mass = m;
                Inertia = Math.Max(i - m * localCenter.LengthSquared(), 1e-6f);
            }
            Refresh();
            SetTransform(origin, Rotation);
        }

        // Brings a solid of this body alone up to date at once; the world regroups the others
        // before its next step.
        internal void Refresh()
        {
            if (S.Members.Count == 1)
            {
                bool dynamic = bodyType == BodyType.Dynamic;
                S.Type = bodyType;
                S.InvMass = dynamic ? 1 / mass : 0;
                S.InvI = dynamic ? 1 / Inertia : 0;
                S.V = dynamic || bodyType == BodyType.Kinematic ? S.V : Vector2.Zero;
                S.W = dynamic || bodyType == BodyType.Kinematic ? S.W : 0;
            }
            if (World != null)
            {
                World.Regroup = true;
            }
        }

        // Runs every handler, the body's own fixture first; false if any of them returned false.
        internal bool RaiseCollision(Fixture mine, Fixture other, Contact contact)
        {
            bool result = true;
            foreach (Delegate handler in OnCollision?.GetInvocationList() ?? new Delegate[0])
            {
                result &= ((OnCollisionEventHandler)handler)(mine, other, contact);
            }
            return result;
        }

        internal void UpdateShapes()
        {
            float angle = Rotation, cos = (float)Math.Cos(angle), sin = (float)Math.Sin(angle);
            Min = new Vector2(float.MaxValue);
            Max = -Min;
            foreach (Fixture f in Fixtures)
            {
                f.Update(WorldCenter - Rotate(localCenter, cos, sin), cos, sin);
                Min = Vector2.Min(Min, f.Min);
                Max = Vector2.Max(Max, f.Max);
            }
        }

        internal bool IsJointedTo(Body other)
        {
            for (JointEdge edge = JointList; edge != null; edge = edge.Next)
            {
                if (edge.Other == other)
                {
                    return true;
                }
            }
            return false;
        }

        internal static Vector2 Rotate(Vector2 v, float angle) => Rotate(v, (float)Math.Cos(angle), (float)Math.Sin(angle));

        internal static Vector2 Rotate(Vector2 v, float cos, float sin) => new Vector2(cos * v.X - sin * v.Y, sin * v.X + cos * v.Y);

        // The velocity of a point at r from a centre that turns at w.
        internal static Vector2 Perp(float w, Vector2 r) => new Vector2(-w * r.Y, w * r.X);
    }
}

namespace FarseerPhysics.Dynamics.Contacts
{
    // Where two fixtures touch: the normal from A to B and one or two points, kept on both sides in
    // the frames of the solids that move them.
    public class Contact
    {
        internal readonly Vector2 Normal;
        internal readonly Vector2[] LocalA = new Vector2[2], LocalB = new Vector2[2];
        internal readonly float[] Lambda = new float[2], Stale = new float[2];
        internal int Count;

        internal Contact(Fixture a, Fixture b, Vector2 normal)
        {
            FixtureA = a;
            FixtureB = b;
            Normal = normal;
        }

        public Fixture FixtureA { get; private set; }

        public Fixture FixtureB { get; private set; }

        internal void AddPoint(Vector2 onA, Vector2 onB)
        {
            Solid a = FixtureA.Body.S, b = FixtureB.Body.S;
            LocalA[Count] = Body.Rotate(onA - a.C, -a.A);
            LocalB[Count] = Body.Rotate(onB - b.C, -b.A);
            Vector2 before = a.PrevC + Body.Rotate(LocalA[Count], a.PrevA) - b.PrevC - Body.Rotate(LocalB[Count], b.PrevA);
            Stale[Count++] = Math.Max(0, Vector2.Dot(before, Normal));
        }
    }
}
