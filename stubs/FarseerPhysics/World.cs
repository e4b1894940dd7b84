// Replacement for the physics library that the game was written against, written from the game's
// calls: the world and its step. Dynamic bodies welded together move as one rigid solid. A step is
// cut into substeps of at most 1/600 s: solids move under gravity and their velocity, contacts and
// joints correct their positions, velocities follow from the positions, and contacts bounce and rub.
using System;
using System.Collections.Generic;
using FarseerPhysics.Collision;
using FarseerPhysics.Common;
using FarseerPhysics.Controllers;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Dynamics.Joints;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics
{
    public class World
    {
        private const int Iterations = 4;

        internal readonly Vector2 Gravity;
        internal readonly List<Body> Bodies = new List<Body>();
        internal bool Regroup;
        private readonly List<Joint> joints = new List<Joint>();
        private readonly List<Solid> solids = new List<Solid>();
        private readonly List<Controller> controllers = new List<Controller>();
        private readonly List<Contact> contacts = new List<Contact>();
        private readonly Dictionary<long, Vector2[]> pins = new Dictionary<long, Vector2[]>();
        private HashSet<long> touchedBefore = new HashSet<long>(), touchedNow = new HashSet<long>();
        private readonly HashSet<long> passing = new HashSet<long>(), pinned = new HashSet<long>();
        private bool stepping;
        private int nextId;

        public World(Vector2 gravity)
        {
            Gravity = gravity;
        }

        public void AddController(Controller controller)
        {
            controller.World = this;
            controllers.Add(controller);
        }

        // Takes the body and its joints out of the world; during a step, at its end (meanwhile it
        // raises no events and meets nothing new). Removing it again does nothing.
        public void RemoveBody(Body body)
        {
            if (body != null && body.World == this)
            {
                body.Removed = true;
                Purge();
            }
        }

        public void Clear()
        {
            Bodies.ForEach(body => body.Removed = true);
            controllers.Clear();
            Purge();
        }

        public void Step(float seconds)
        {
            if (stepping || !(seconds > 0))
            {
                return;
            }
            if (Regroup)
            {
                Rebuild();
            }
            stepping = true;
            try
            {
                int substeps = Math.Clamp((int)Math.Ceiling(seconds * 600 - 0.01f), 1, 40);
                touchedNow.Clear();
                pinned.Clear();
                for (int i = 0; i < substeps; i++)
                {
                    Substep(seconds / substeps);
                }
                (touchedBefore, touchedNow) = (touchedNow, touchedBefore);
                passing.IntersectWith(touchedBefore);
                foreach (long key in new List<long>(pins.Keys))
                {
                    if (!pinned.Contains(key))
                    {
                        pins.Remove(key);
                    }
                }
            }
            finally
            {
                stepping = false;
                Purge();
            }
        }

        internal int NewId() => nextId++;

        internal Body CreateBody()
        {
            var body = new Body(this, NewId());
            Bodies.Add(body);
            Regroup = true;
            return body;
        }

        internal void AddJoint(Joint joint)
        {
            joint.Link();
            joints.Add(joint);
            Regroup = true;
        }

        private void Purge()
        {
            foreach (Body body in stepping ? new List<Body>() : Bodies.FindAll(b => b.Removed))
            {
                for (JointEdge edge = body.JointList; edge != null; edge = edge.Next)
                {
                    edge.Joint.Unlink();
                    joints.Remove(edge.Joint);
                }
                body.World = null;
                Bodies.Remove(body);
                Regroup = true;
            }
        }

        // Groups the bodies into solids: dynamic bodies joined by welds share one, with their
        // summed mass and momentum, each keeping its place in it.
        private void Rebuild()
        {
            var group = new Dictionary<Body, Body>();
            Bodies.ForEach(body => group[body] = body);
            Func<Body, Body> find = null;
            find = body => group[body] == body ? body : (group[body] = find(group[body]));
            foreach (Joint joint in joints)
            {
                if (joint is WeldJoint && joint.BodyA.BodyType == BodyType.Dynamic && joint.BodyB.BodyType == BodyType.Dynamic)
                {
                    group[find(joint.BodyA)] = find(joint.BodyB);
                }
            }
            var members = new Dictionary<Body, List<Body>>();
            foreach (Body body in Bodies)
            {
                if (!members.TryGetValue(find(body), out List<Body> list))
                {
                    members[find(body)] = list = new List<Body>();
                }
                list.Add(body);
            }

            solids.Clear();
            foreach (List<Body> list in members.Values)
            {
                var s = new Solid { Type = list[0].BodyType, A = list[0].Rotation };
                float mass = 0, inertia = 0, momentum = 0;
                list.ForEach(body => mass += body.Mass);
                list.ForEach(body => s.C += body.Mass / mass * body.WorldCenter);
                list.ForEach(body => s.V += body.Mass / mass * body.LinearVelocity);
                foreach (Body body in list)
                {
                    Vector2 r = body.WorldCenter - s.C;
                    inertia += body.Inertia + body.Mass * r.LengthSquared();
                    momentum += body.Inertia * body.S.W + body.Mass * PolygonTools.Cross(r, body.LinearVelocity - s.V);
                    body.Offset = Body.Rotate(r, -s.A);
                    body.AngleOffset = body.Rotation - s.A;
                }
                s.W = momentum / inertia;
                s.InvMass = s.Type == BodyType.Dynamic ? 1 / mass : 0;
                s.InvI = s.Type == BodyType.Dynamic ? 1 / inertia : 0;
                s.PrevC = s.C;
                s.PrevA = s.A;
                list.ForEach(body => body.S = s);
                s.Members.AddRange(list);
                solids.Add(s);
            }
            pins.Clear();
            Regroup = false;
        }

        private void Substep(float h)
        {
            Bodies.ForEach(body => body.UpdateShapes());
            controllers.ForEach(controller => controller.Update(h));
            foreach (Solid s in solids)
            {
                float damping = 0;
                s.Members.ForEach(body => damping = Math.Max(damping, body.AngularDamping));
                s.PrevC = s.C;
                s.PrevA = s.A;
                s.V += s.Type == BodyType.Dynamic ? Gravity * h : Vector2.Zero;
                s.W /= s.Type == BodyType.Dynamic ? 1 + h * damping : 1;
                s.C += s.Type != BodyType.Static ? s.V * h : Vector2.Zero;
                s.A += s.Type != BodyType.Static ? s.W * h : 0;
            }
            Bodies.ForEach(body => { if (body.S.Type != BodyType.Static) body.UpdateShapes(); });
            FindContacts();
            for (int i = 0; i < Iterations; i++)
            {
                contacts.ForEach(SolvePosition);
                joints.ForEach(joint => joint.SolvePosition(h));
            }
            foreach (Solid s in solids)
            {
                s.PreV = s.V;
                s.PreW = s.W;
                s.V = s.Type == BodyType.Dynamic ? (s.C - s.PrevC) / h : s.V;
                s.W = s.Type == BodyType.Dynamic ? (s.A - s.PrevA) / h : s.W;
            }
            for (int i = 0; i < Iterations; i++)
            {
                contacts.ForEach(contact => SolveVelocity(contact, h, i == 0));
            }
            joints.ForEach(joint => joint.SolveVelocity(h));
        }

        private static bool Apart(Vector2 minA, Vector2 maxA, Vector2 minB, Vector2 maxB)
        {
            float m = Narrowphase.Margin;
            return maxA.X + m < minB.X || maxB.X + m < minA.X || maxA.Y + m < minB.Y || maxB.Y + m < minA.Y;
        }

        // Sweeps the bodies' bounds along X for pairs that may collide, tests their fixtures, and
        // raises the events of pairs that start to touch: A's handlers, then B's.
        private void FindContacts()
        {
            contacts.Clear();
            var sorted = Bodies.FindAll(body => !body.Removed);
            sorted.Sort((p, q) => p.Min.X.CompareTo(q.Min.X));
            for (int i = 0; i < sorted.Count; i++)
            {
                for (int j = i + 1; j < sorted.Count && sorted[j].Min.X <= sorted[i].Max.X + Narrowphase.Margin; j++)
                {
                    Body a = sorted[i].Id < sorted[j].Id ? sorted[i] : sorted[j], b = a == sorted[i] ? sorted[j] : sorted[i];
                    if (Apart(a.Min, a.Max, b.Min, b.Max) || a.S == b.S || a.Removed || b.Removed || a.Ignored.Contains(b)
                        || (a.BodyType != BodyType.Dynamic && b.BodyType != BodyType.Dynamic) || a.IsJointedTo(b) || b.IsJointedTo(a))
                    {
                        continue;
                    }
                    int start = contacts.Count;
                    foreach (Fixture fa in a.Fixtures)
                    {
                        foreach (Fixture fb in b.Fixtures)
                        {
                            Contact contact = Apart(fa.Min, fa.Max, fb.Min, fb.Max) ? null : Narrowphase.Collide(fa, fb);
                            if (contact != null)
                            {
                                contacts.Add(contact);
                            }
                        }
                    }
                    long key = ((long)a.Id << 32) | (uint)b.Id;
                    if (contacts.Count > start && touchedNow.Add(key) && !touchedBefore.Contains(key))
                    {
                        Contact first = contacts[start];
                        bool respond = a.RaiseCollision(first.FixtureA, first.FixtureB, first);
                        if (!b.Removed && !b.RaiseCollision(first.FixtureB, first.FixtureA, first) || !respond)
                        {
                            passing.Add(key);
                        }
                    }
                    if (passing.Contains(key))
                    {
                        contacts.RemoveRange(start, contacts.Count - start);
                    }
                }
            }
        }

        // Pushes the two solids apart along the normal (both points at once, so that a box lands
        // flat), then pins them against sliding: a point on each, where the contact began to stick,
        // is held together while the push that takes is within friction times the normal push; else
        // they slip and are pinned anew.
        private void SolvePosition(Contact contact)
        {
            Solid a = contact.FixtureA.Body.S, b = contact.FixtureB.Body.S;
            Vector2 n = contact.Normal;
            Span<Vector2> ra = stackalloc Vector2[2], rb = stackalloc Vector2[2];
            Span<float> depth = stackalloc float[2], push = stackalloc float[2];
            for (int k = 0; k < contact.Count; k++)
            {
                ra[k] = Body.Rotate(contact.LocalA[k], a.A);
                rb[k] = Body.Rotate(contact.LocalB[k], b.A);
                depth[k] = Math.Max(0, Vector2.Dot(a.C + ra[k] - b.C - rb[k], n));
            }
            NormalImpulses(a, b, ra, rb, n, contact.Count, depth, push, true);
            for (int k = 0; k < contact.Count; k++)
            {
                // Overlap there before this substep's motion (such as a body made inside another)
                // is undone in the previous place too, so it does not turn into speed.
                float stale = Math.Min(contact.Stale[k], depth[k]);
                contact.Stale[k] -= stale;
                Move(a, b, ra[k], rb[k], -n * push[k], 0);
                Move(a, b, ra[k], rb[k], -n * push[k] * (depth[k] > 0 ? stale / depth[k] : 0), 2);
                contact.Lambda[k] += push[k];
            }
            if (!Middle(contact, out Vector2 localA, out _, out float lambda))
            {
                return;
            }
            long key = ((long)contact.FixtureA.Id << 32) | (uint)contact.FixtureB.Id;
            if (!pins.TryGetValue(key, out Vector2[] pin) || Vector2.Distance(pin[0], localA) > Narrowphase.Margin)
            {
                pins[key] = pin = new[] { localA, Body.Rotate(a.PrevC + Body.Rotate(localA, a.PrevA) - b.PrevC, -b.PrevA) };
            }
            pinned.Add(key);
            Vector2 pa = Body.Rotate(pin[0], a.A), pb = Body.Rotate(pin[1], b.A), slide = a.C + pa - b.C - pb;
            slide -= Vector2.Dot(slide, n) * n;
            float length = slide.Length(), w = length > 1e-9f ? Weight(a, pa, slide / length) + Weight(b, pb, slide / length) : 0;
            if (w > 0 && length / w < Friction(contact) * lambda)
            {
                Move(a, b, pa, pb, -slide / w, 0);
            }
            else if (w > 0)
            {
                pin[0] = localA;
                pin[1] = Body.Rotate(a.C + Body.Rotate(localA, a.A) - b.C, -b.A);
            }
        }

        // Sliding friction at the middle of the pushed points (once a substep), then the bounce:
        // each pushed point's speed of approach before the substep, reversed and scaled by the
        // restitution; slow approaches, as in resting contact, stop without a bounce.
        private void SolveVelocity(Contact contact, float h, bool friction)
        {
            Solid a = contact.FixtureA.Body.S, b = contact.FixtureB.Body.S;
            Vector2 n = contact.Normal;
            if (!Middle(contact, out Vector2 localA, out Vector2 localB, out float lambda))
            {
                return;
            }
            Vector2 ma = Body.Rotate(localA, a.A), mb = Body.Rotate(localB, b.A), v = a.V + Body.Perp(a.W, ma) - b.V - Body.Perp(b.W, mb);
            Vector2 tangent = v - Vector2.Dot(v, n) * n;
            float speed = tangent.Length(), w = speed > 1e-9f ? Weight(a, ma, tangent / speed) + Weight(b, mb, tangent / speed) : 0;
            if (friction && w > 0)
            {
                Move(a, b, ma, mb, -tangent / speed * Math.Min(speed / w, Friction(contact) * lambda / h), 1);
            }

            Span<Vector2> ra = stackalloc Vector2[2], rb = stackalloc Vector2[2];
            Span<float> change = stackalloc float[2], impulse = stackalloc float[2];
            float restitution = Math.Max(contact.FixtureA.Body.Restitution, contact.FixtureB.Body.Restitution);
            int count = 0;
            for (int k = 0; k < contact.Count; k++)
            {
                if (contact.Lambda[k] > 0)
                {
                    ra[count] = Body.Rotate(contact.LocalA[k], a.A);
                    rb[count] = Body.Rotate(contact.LocalB[k], b.A);
                    float now = Vector2.Dot(a.V + Body.Perp(a.W, ra[count]) - b.V - Body.Perp(b.W, rb[count]), n);
                    float before = Vector2.Dot(a.PreV + Body.Perp(a.PreW, ra[count]) - b.PreV - Body.Perp(b.PreW, rb[count]), n);
                    change[count++] = (before > 2 * Gravity.Length() * h ? -restitution * before : 0) - now;
                }
            }
            NormalImpulses(a, b, ra, rb, n, count, change, impulse, false);
            for (int k = 0; k < count; k++)
            {
                Move(a, b, ra[k], rb[k], n * impulse[k], 1);
            }
        }

        // The pushes along n at one or two points that change their approach by c, both at once; if
        // positive, none may pull (then the larger alone is pushed).
        private static void NormalImpulses(Solid a, Solid b, Span<Vector2> ra, Span<Vector2> rb, Vector2 n, int count, Span<float> c, Span<float> x, bool positive)
        {
            float m = a.InvMass + b.InvMass, a0 = PolygonTools.Cross(ra[0], n), b0 = PolygonTools.Cross(rb[0], n);
            float a1 = PolygonTools.Cross(ra[1], n), b1 = PolygonTools.Cross(rb[1], n);
            float k00 = m + a.InvI * a0 * a0 + b.InvI * b0 * b0, k11 = m + a.InvI * a1 * a1 + b.InvI * b1 * b1;
            float k01 = m + a.InvI * a0 * a1 + b.InvI * b0 * b1, det = k00 * k11 - k01 * k01;
            x[0] = x[1] = 0;
            if (count == 2 && det > 1e-4f * k00 * k11)
            {
                x[0] = (k11 * c[0] - k01 * c[1]) / det;
                x[1] = (k00 * c[1] - k01 * c[0]) / det;
            }
            if (count == 2 && (!(det > 1e-4f * k00 * k11) || (positive && (x[0] < 0 || x[1] < 0))))
            {
                int k = Math.Abs(c[1]) > Math.Abs(c[0]) ? 1 : 0;
                x[0] = x[1] = 0;
                x[k] = c[k] / (k == 0 ? k00 : k11);
            }
            else if (count == 1 && k00 > 0)
            {
                x[0] = c[0] / k00;
            }
        }

        // The middle of the contact's pushed points (in the frames of A's and B's solids) and their
        // total push; false if none was pushed.
        private static bool Middle(Contact contact, out Vector2 localA, out Vector2 localB, out float lambda)
        {
            localA = localB = Vector2.Zero;
            lambda = 0;
            int count = 0;
            for (int k = 0; k < contact.Count; k++)
            {
                if (contact.Lambda[k] > 0)
                {
                    localA += contact.LocalA[k];
                    localB += contact.LocalB[k];
                    lambda += contact.Lambda[k];
                    count++;
                }
            }
            localA /= Math.Max(count, 1);
            localB /= Math.Max(count, 1);
            return count > 0;
        }

        private static float Friction(Contact contact)
        {
            return (float)Math.Sqrt(Math.Max(0, contact.FixtureA.Body.Friction * contact.FixtureB.Body.Friction));
        }

        // How easily a solid's point at r moves along the unit dir.
        private static float Weight(Solid s, Vector2 r, Vector2 dir)
        {
            float cross = PolygonTools.Cross(r, dir);
            return s.InvMass + s.InvI * cross * cross;
        }

        // Gives a the push p at its point ra, and b the opposite at rb: to their places (0), their
        // velocities (1) or their places before the substep (2).
        private static void Move(Solid a, Solid b, Vector2 ra, Vector2 rb, Vector2 p, int what)
        {
            (what == 1 ? ref a.V : ref what == 2 ? ref a.PrevC : ref a.C) += p * a.InvMass;
            (what == 1 ? ref a.W : ref what == 2 ? ref a.PrevA : ref a.A) += a.InvI * PolygonTools.Cross(ra, p);
            (what == 1 ? ref b.V : ref what == 2 ? ref b.PrevC : ref b.C) -= p * b.InvMass;
            (what == 1 ? ref b.W : ref what == 2 ? ref b.PrevA : ref b.A) -= b.InvI * PolygonTools.Cross(rb, p);
        }

        // Moves a's point (ra from its centre) along the unit dir and b's point against it, by
        // distance in all, shared by how easily each moves.
        internal static void Correct(Solid a, Solid b, Vector2 ra, Vector2 rb, Vector2 dir, float distance)
        {
            float w = Weight(a, ra, dir) + Weight(b, rb, dir);
            if (w > 0)
            {
                Move(a, b, ra, rb, dir * (distance / w), 0);
            }
        }
    }
}
