/*
 * Models a shooter that fires small dynamic circle bodies along its item's rotation. It fires only
 * while not unloaded and only when given a positive interval. Update must run every frame: it
 * advances a timer, fires whenever the interval has passed and fewer than maxAmmo shots are live,
 * and spins every live shot. A shot's first contact with a body that is not ammo removes the shot
 * from the world and from the live list, raises AmmoCollissionEvent with the shooter's body and
 * the body it hit, and plays a hit sound.
 */
using System;
using System.Collections.Generic;

using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Joints;
using FarseerPhysics.Factories;
using FarseerPhysics.HelloWorld.Models;

using GLEED2D;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FarseerPhysics.HelloWorld.Models
{
    /// <summary>
    /// Attached as UserData to each shot body. The collision handler uses this type to tell shots
    /// apart from other bodies. Update increases Angle by 30 per second.
    /// </summary>
    public class Ammo
    {
        public float Angle;
        public float Scale;
    }

    public class Shooter
    {
        private const float scale = 0.1f;
        private World world;
        private List<Body> ammo = new List<Body>();
        public TextureItem item;
        private Body body;
        private float shootInterval;
        private int maxAmmo;
        private bool dead;
        private float elapsedTime;

        public Shooter(World world, TextureItem item, Body body, float shootInterval, int maxAmmo)
        {
            this.maxAmmo = maxAmmo;
            this.world = world;
            this.item = item;
            this.body = body;
            this.dead = false;
            this.shootInterval = shootInterval;
            var random = new Random();
            // Starts the timer between -5 and 0 so shooters do not fire in step. For example, with
            // NextDouble 0.4 and an interval of 3, the timer starts at -2 and the first shot comes
            // after 5 seconds.
            this.elapsedTime = -(float)random.NextDouble() * 5;
        }

        /// <summary>
        /// Stops new shots only. Live ammo stays in the world and Update keeps spinning it.
        /// </summary>
        public void Unload()
        {
            dead = true;
        }

        public void Update(float deltaT)
        {
            if (!dead && shootInterval > 0.0f)
            {
                elapsedTime += deltaT;

                // When the live count is at maxAmmo the timer keeps running, so the next shot
                // fires as soon as a slot frees. Resetting to 0 discards any overshoot.
                if (elapsedTime >= shootInterval && ammo.Count < maxAmmo)
                {
                    elapsedTime = 0;
                    Shoot();
                }
            }

            // Update ammo
            foreach (var ammoElement in ammo)
            {
                (ammoElement.UserData as Ammo).Angle += 30 * deltaT;
            }
        }

        /// <summary>
        /// When called directly this skips the interval and maxAmmo checks. Only an unloaded
        /// shooter is blocked.
        /// </summary>
        public void Shoot()
        {
            if (dead)
            {
                return;
            }

            var ammoBody = BodyFactory.CreateCircle(world, scale, 2f);
            ammoBody.UserData = new Ammo()
                                {
                                    Scale = scale
                                };

            ammoBody.SetTransform(body.Position, 0);
            // The shot ignores the shooter's body and every body jointed to it, so it does not hit
            // its own mount on spawn.
            ammoBody.IgnoreCollisionWith(body);

            for (JointEdge joint = body.JointList; joint != null; joint = joint.Next)
            {
                if (joint.Other != null)
                {
                    ammoBody.IgnoreCollisionWith(joint.Other);
                }
            }

            ammoBody.BodyType = BodyType.Dynamic;
            ammo.Add(ammoBody);
            ammoBody.OnCollision += ammoBody_OnCollision;
            // Impulse of 0.8 rotated by item.Rotation in radians. For example, 0 gives (0.8, 0)
            // and π/2 gives (0, 0.8).
            Vector2 shootDirection = Vector2.Transform(new Vector2(0.8f, 0), Matrix.CreateRotationZ(item.Rotation));
            ammoBody.ApplyLinearImpulse(shootDirection);
            Media.PlaySoundEffect(SoundEffectType.FireCanon);
        }

        private bool ammoBody_OnCollision(Fixture fixtureA, Fixture fixtureB, FarseerPhysics.Dynamics.Contacts.Contact contact)
        {
            // Takes fixture A's body as the shot if its UserData is Ammo, otherwise fixture B's.
            // Returning false for ammo-on-ammo contact disables that contact.
            var ammoBody = fixtureA.Body.UserData is Ammo ? fixtureA.Body : fixtureB.Body;
            var collider = ammoBody == fixtureA.Body ? fixtureB.Body : fixtureA.Body;

            if (collider.UserData is Ammo)
            {
                return false;
            }

            // A body that is no longer in the live list is ignored, so each shot is removed and
            // reported only once.
            if (!ammo.Contains(ammoBody))
            {
                return false;
            }

            ammo.Remove(ammoBody);
            world.RemoveBody(ammoBody);
            EventManager.FireEvent(new AmmoCollissionEvent(body, collider));
            Media.PlaySoundEffect(SoundEffectType.CanonHit);
            // Returning true keeps the contact active for this step.
            return true;
        }

        public IEnumerable<Body> GetAmmo()
        {
            // Returns the live list itself, not a copy, so callers see later additions and
            // removals.
            return ammo;
        }
    }
}
