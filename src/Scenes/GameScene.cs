/*
 * Builds a playable level by loading a GLEED2D level file and turning the items of its "Physics"
 * and "Static" layers into Farseer bodies held in itemBodyMap. Each Update copies the body
 * positions back onto the items, and Draw then renders the layers with a camera offset. Load
 * creates all bodies first and the joints in a later pass, because a joint looks up both endpoint
 * bodies in the map. World collisions and ammo-hit events from EventManager go through Combat and
 * CollectItem, which add up hits, remove bodies, start fade-out animations and change the shared
 * Game health and score. Update, Draw and Unload each take lock(this) on the scene.
 */
namespace FarseerPhysics.HelloWorld.Scenes
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Serialization;
    using Dynamics.Joints;
    using Dynamics;
    using FarseerPhysics.Common;
    using FarseerPhysics.Factories;

    using GLEED2D;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;

    using Texture2D = Microsoft.Xna.Framework.Graphics.Texture2D;
    using Controllers;

    using Game = HelloWorld.Game;
    using Media = HelloWorld.Models.Media;
    using Score = HelloWorld.Models.Score;
    using Shooter = HelloWorld.Models.Shooter;
    using HelloWorld.Models;
    using Collision;

    /// <summary>
    /// Expected lifecycle: one of the two constructors, then Load, then any number of Update and
    /// Draw calls, then Unload, which detaches the event handler and empties the physics world.
    /// </summary>
    public class GameScene : Scene
    {
        #region Public Methods and Operators
        /// <summary>
        /// Drawn at the top of the screen on every Draw, at scale 1, through DrawText.
        /// </summary>
        private const string HelpText = "Press A or D to navigate the ship - Use the mouse to aim and fire the canon";

        /// <summary>
        /// Constructor for levelPath
        /// <param name="content"></param>
        /// <param name="deviceManager"></param>
        /// <param name="levelPath">path of level to load</param>
        /// </summary>
        public GameScene(ContentManager content, GraphicsDeviceManager deviceManager, string levelPath) : base(content, deviceManager)
        {
            // An index of -1 stops Load from overwriting this path. It also means a chest
            // collected in such a level asks CollectItem for level index 0 next.
            this.levelPath = levelPath;
            this.levelIndex = -1;
            // Update and Draw both return early while this is false, so nothing runs before Load
            // finishes.
            this.loaded = false;
        }

        /// <summary>
        /// Constructor for levelIndex
        /// <param name="content"></param>
        /// <param name="deviceManager"></param>
        /// <param name="levelIndex">indiex of level to load</param>
        /// </summary>
        public GameScene(ContentManager content, GraphicsDeviceManager deviceManager, int levelIndex) : base(content, deviceManager)
        {
            // levelPath stays unset until Load builds it from this index, for example index 2
            // gives "level2.xml".
            this.levelIndex = levelIndex;
            this.loaded = false;
        }

        /// <summary>
        /// All bodies, joints and shooters are created here, and loaded is set only as the last
        /// step. Any failed lookup throws part-way through and leaves the scene unloaded.
        /// </summary>
        public override void Load()
        {
            // level index was given -> build dynamic path
            if (this.levelIndex >= 0)
                this.levelPath = String.Format("level{0}.xml", this.levelIndex);
            // make sure the game is not accidentially paused
            Game.Paused = false;
            // default status
            Game.Health = GameConfig.PlayerHealth;
            // Health and shot count are reset for each level, but Game.Score is not, so score
            // carries over from one level to the next.
            Game.ShotsFired = 0;

            // Unload removes this same handler again. Ammo hits reach EventManager_OnGameEvent
            // through this subscription.
            EventManager.OnGameEvent += this.EventManager_OnGameEvent;

            // Gravity is (0, 10), and screen Y grows downward, so bodies fall toward the bottom of
            // the screen.
            this.world = new World(this.gravity);

            this.ammoTexture = this.content.Load<Texture2D>("kugel");
            this.welle1 = this.content.Load<Texture2D>("Welle-1");
            this.welle2 = this.content.Load<Texture2D>("Welle-2");
            this.welle3 = this.content.Load<Texture2D>("Welle-3");

            // The level has to be loaded before the layer and item lookups below. Both "Physics"
            // and "Static" layers are expected to exist.
            this.level = Level.FromFile(levelPath, this.content);

            this.screenCenter = new Vector2(this.deviceManager.GraphicsDevice.Viewport.Width / 2.0f, this.deviceManager.GraphicsDevice.Viewport.Height / 2.0f);
            this.spriteBatch = new SpriteBatch(this.deviceManager.GraphicsDevice);
            this.spriteFont = this.content.Load<SpriteFont>("font");

            // 1) load Box2d elements
            Layer physicsLayer = this.level.getLayerByName("Physics");
            // First pass over the Physics layer: textured items become dynamic bodies. Joints are
            // left for a second pass because CreateJoint needs both joined bodies to be in
            // itemBodyMap already.
            foreach (var item in physicsLayer.Items)
            {
                if (item is PathItem)
                {
                    // skip
                    var pathItem = item as PathItem;
                    // A path carrying all three join keys is skipped here. Any other path item
                    // also creates nothing, since only the TextureItem branch builds a body.
                    if (pathItem.CustomProperties.ContainsKey("join") && pathItem.CustomProperties.ContainsKey("join1") && pathItem.CustomProperties.ContainsKey("join2"))
                    {
                        continue;
                    }
                }
                else
                    if (item is TextureItem)
                    {
                        var textureItem = item as TextureItem;
                        // CreateFreeformBody also stores the new body in itemBodyMap under this
                        // item, which is how every later lookup finds it.
                        Body body = this.CreateFreeformBody(textureItem, false);

                        // setup physic parameters
                        body.BodyType = BodyType.Dynamic;
                        // Runs after the body type is set. A "mass" custom property overrides the
                        // mass computed from the shape.
                        this.ParseBodyProperties(item, body);

                        // differentiate between hero and a enemy
                        if (item.Name == "hero")
                        {
                            // The hero and its canon get no body_OnCollision handler, so impacts
                            // on them cause no Combat through world collisions. Every other
                            // textured physics item does get one.
                            this.hero = textureItem;
                        }
                        else if (item.Name == "heroCanon")
                            this.heroCanon = textureItem;
                        else
                            body.OnCollision += this.body_OnCollision;

                        // create shooter for item
                        if (item.CustomProperties.ContainsKey("shooter"))
                        {
                            // Dynamic shooters are built with 1f and 4, while static ones below
                            // use 0.5f and 1. The Shooter class decides what these arguments
                            // control.
                            Shooter shooter = new Shooter(this.world, textureItem, body, 1f, 4);
                            this.shooters.Add(shooter);
                        }
                    }
            }

            // The level must also contain a textured "heroCanon" in this layer, because the next
            // lines look up its body as well.
            if (this.hero == null)
                throw new InvalidOperationException("This game needs the items called hero");

            // The hero body's angle is constrained by a fixed-angle joint with Softness 0.993,
            // which works against the angular impulses that HandleKeyboard applies.
            var fixedAngleJointHero = JointFactory.CreateFixedAngleJoint(this.world, this.itemBodyMap[this.hero]);
            fixedAngleJointHero.Softness = 0.993f;
            // The player's shooter is capped at GameConfig.SimultaneousPlayerShots. HandleMouse
            // refuses a new shot once that many ammo bodies exist.
            this.heroShooter = new Shooter(this.world, this.heroCanon, this.itemBodyMap[this.heroCanon], -1, GameConfig.SimultaneousPlayerShots);

            // Second pass: every body of the Physics layer now exists, so joint paths can resolve
            // both of their ends.
            foreach (var item in physicsLayer.Items)
            {
                if (item is PathItem)
                {
                    PathItem pathItem = item as PathItem;
                    this.CreateJoint(pathItem);
                }
            }

            // 2) load Box2d elements        
            Layer staticLayer = this.level.getLayerByName("Static");
            foreach (var item in staticLayer.Items)
            {
                if (item is RectangleItem)
                {
                    RectangleItem rectangleItem = item as RectangleItem;

                    // Water gets no body and never enters itemBodyMap, so Update never moves it.
                    // Its pixel rectangle is turned into a meter AABB for the buoyancy controller:
                    // a rectangle at (0,640) of size 1280x128 covers (0,10) to (20,12) m.
                    if (item.Name == "water")
                    {
                        this.water = rectangleItem;
                        var buoyancy = new BuoyancyController(new AABB(
                            item.Position / MeterInPixels, 
                            (item.Position + new Vector2(rectangleItem.Width, rectangleItem.Height))
                            / MeterInPixels), 2, 2, 2, this.gravity);
                        world.AddController(buoyancy);
                    }
                    else
                    {
                        // GLEED2D rectangle positions are top-left corners, while CreateRectangle
                        // takes a center. For example, position (128,640) with size 256x64 gives
                        // center (256,672)/64 = (4,10.5) m. Update later subtracts the half size
                        // to turn this back into a top-left corner.
                        Vector2 center = (rectangleItem.Position + new Vector2(rectangleItem.Width, rectangleItem.Height) / 2.0f) / MeterInPixels;
                        var body = BodyFactory.CreateRectangle(this.world, rectangleItem.Width / MeterInPixels, rectangleItem.Height / MeterInPixels, 1f, center);
                        body.IsStatic = true;
                        this.ParseBodyProperties(item, body);

                        // Mapping static rectangles lets joint paths reference them and lets
                        // Update keep their item positions in step.
                        this.itemBodyMap[item] = body;
                    }
                }
                else
                    if (item is TextureItem)
                    {
                        var textureItem = item as TextureItem;
                        Body body = this.CreateFreeformBody(textureItem, true);

                        // setup physic parameters
                        body.IsStatic = true;
                        this.ParseBodyProperties(item, body);

                        // create shooter for item
                        if (item.CustomProperties.ContainsKey("shooter"))
                        {
                            // Static shooters fire from an immovable body. They are removed again
                            // in DestroyItem if their item is destroyed.
                            Shooter shooter = new Shooter(this.world, textureItem, body, 0.5f, 1);
                            this.shooters.Add(shooter);
                        }
                    }
            }

            // Joint paths in the Static layer run after both layers are built, so they can join
            // static items to bodies from the Physics layer.
            foreach (var item in staticLayer.Items)
            {
                // add (optional) joint
                if (item is PathItem)
                {
                    PathItem pathItem = item as PathItem;
                    this.CreateJoint(pathItem);
                }
            }

            // prozess closely all the items of ship
            // special case for ship parts as the size and overlapping of them should be ignored
            var shipItems = new GLEED2D.Item[] {
                this.level.getItemByName("schiffFlagge"),
                this.level.getItemByName("schiffQuerbalken"),
                this.level.getItemByName("schiffTuch"),
                this.level.getItemByName("schiffKletterseil"),
                this.level.getItemByName("schiffMast"),
                this.level.getItemByName("heroCanon"),
                this.level.getItemByName("heroCanonBase"),
                this.level.getItemByName("schiffAussichtsturm"),
                this.level.getItemByName("schiffSpitzflagge"),
                this.level.getItemByName("schiffKugeln"),
                this.level.getItemByName("hero")
            };

            // Visits each unordered pair exactly once, 55 pairs for the eleven parts. The ship
            // parts then never collide with one another, and each part's mass is set to 0.4,
            // replacing any parsed "mass" property.
            for (int i = 0; i < shipItems.Count(); i++)
            {
                this.itemBodyMap[shipItems[i]].Mass = 0.4f;
                for (int j = i + 1; j < shipItems.Count(); j++)
                {
                    this.itemBodyMap[shipItems[i]].IgnoreCollisionWith(this.itemBodyMap[shipItems[j]]);
                }
            }
            // The loop above set the hero's mass to 0.4 as well, so it is raised back to 1
            // afterwards.
            this.itemBodyMap[this.hero].Mass = 1f;
            Media.PlayGameMusic();
            // Set last, so Update and Draw only start working once every body, joint and shooter
            // exists.
            loaded = true;
        }
        
        /// <summary>
        /// World collision callback for non-hero textured bodies. The item is found by a linear
        /// scan of itemBodyMap for the body of fixtureA, and the other body's speed sets the impact
        /// strength. Damage is other mass × 0.05 × speed, so a body of mass 2 hitting at 10 m/s
        /// deals 1 hit. Combat's result is returned, so a false value makes Farseer ignore this
        /// contact.
        /// </summary>
        private bool body_OnCollision(Fixture fixtureA, Fixture fixtureB, FarseerPhysics.Dynamics.Contacts.Contact contact)
        {
            TextureItem textureItem = this.itemBodyMap.FirstOrDefault(x => x.Value == fixtureA.Body).Key as TextureItem;
            float amount = fixtureB.Body.LinearVelocity.Length();

            if (textureItem != null)
            {
                if (!textureItem.CustomProperties.ContainsKey("collectable"))
                {
                    // response to impact
                    return this.Combat(textureItem, fixtureB.Body.Mass * 0.05f * amount);
                }
                else
                    if (amount > 0.5)
                    {
                        // collectables can be collected even slower than combat
                        int score = GameConfig.ChestScore;
                        // A "chest" value keeps score at ChestScore, and the short-circuit skips
                        // TryParse in that case. A numeric value such as "50" gives 50. Any other
                        // string fails TryParse, and the item is not collected.
                        if (textureItem.CustomProperties["collectable"].value as string == "chest" || int.TryParse(textureItem.CustomProperties["collectable"].value as string, out score))
                            this.CollectItem(textureItem, score);
                    }
            }
            // Contacts that are unmapped, or collectables hit at 0.5 m/s or slower, are kept as
            // normal physical collisions.
            return true;
        }

        /// <summary>
        /// Builds a joint only for a path that has "join", "join1" and "join2". join1 and join2
        /// hold the two items, and both must already have bodies. Revolute and weld joints are
        /// anchored at item2's LocalCenter, and a revolute joint also stops the two bodies
        /// colliding with each other. A "join" value other than revolute, angle or weld creates
        /// nothing.
        /// </summary>
        private void CreateJoint(PathItem pathItem)
        {
            // add (optional) joint
            if (pathItem.CustomProperties.ContainsKey("join") && pathItem.CustomProperties.ContainsKey("join1") && pathItem.CustomProperties.ContainsKey("join2"))
            {
                // join 2 items with this path
                var item1 = pathItem.CustomProperties["join1"].value as Item;
                var item2 = pathItem.CustomProperties["join2"].value as Item;

                var jointType = pathItem.CustomProperties["join"].value as string;
                if (jointType == "revolute")
                {
                    JointFactory.CreateRevoluteJoint(this.world, itemBodyMap[item1], itemBodyMap[item2], itemBodyMap[item2].LocalCenter);
                    itemBodyMap[item1].IgnoreCollisionWith(itemBodyMap[item2]);
                }
                else
                    if (jointType == "angle")
                    {
                        JointFactory.CreateAngleJoint(this.world, itemBodyMap[item1], itemBodyMap[item2]);
                    }
                    else
                        if (jointType == "weld")
                        {
                            JointFactory.CreateWeldJoint(this.world, itemBodyMap[item1], itemBodyMap[item2], itemBodyMap[item2].LocalCenter);
                        }
            }       
        }

        /// <summary>
        /// Handles ammo hits raised through EventManager. The hit body is mapped back to its item
        /// by a linear scan, and bodies with no item are ignored: water, ammo, collected or
        /// destroyed items.
        /// </summary>
        private void EventManager_OnGameEvent(EventArgs args)
        {

            if (args is AmmoCollissionEvent)
            {
                AmmoCollissionEvent ammoCollission = args as AmmoCollissionEvent;
                Item hitItem = this.itemBodyMap.FirstOrDefault(x => x.Value == ammoCollission.collissionBody).Key;
                if (hitItem == null)
                    return;
                
                //collectable?
                if (hitItem.CustomProperties.ContainsKey("collectable"))
                {
                    // A "chest" value scores GameConfig.ChestScore. A numeric string scores its
                    // number, and any other text scores 0, because TryParse leaves scoreInt at 0
                    // on failure.
                    var score = hitItem.CustomProperties["collectable"].value;
                    int scoreInt = 0;
                    int.TryParse(score as string, out scoreInt);
                    if (score as string == "chest")
                        scoreInt = GameConfig.ChestScore;
                    this.CollectItem(hitItem as TextureItem, scoreInt);
                } 
                else if (hitItem.CustomProperties.ContainsKey("enemy") && ammoCollission.shooterBody == this.itemBodyMap[this.heroCanon])
                {
                    // A false result means the canon was destroyed and a game-over scene was
                    // requested, so handling stops here.
                    if (!this.Combat(hitItem as TextureItem))
                        return;     
                }
                //hero or break something connected with hero => lose health
                else if (hitItem == this.hero)
                {
                    // A direct hit on the hero costs one health point whichever shooter fired, and
                    // the game-over scene is requested once health reaches 0.
                    Game.Health--;
                    if (Game.Health <= 0)
                        EventManager.FireEvent(new ShowSceneEvent(SceneType.GameOver,0));
                }
                else
                {
                    // An item joined to the canon, or the canon itself, damages the canon.
                    // Combat(heroCanon) adds 0.2 against a limit of 1, so about five such hits
                    // destroy it.
                    bool canonHit = false;
                    for (var jointEdge = this.itemBodyMap[this.heroCanon].JointList; jointEdge != null; jointEdge = jointEdge.Next)
                    {
                        if (this.itemBodyMap.FirstOrDefault(y => y.Value == jointEdge.Other).Key == hitItem)
                            canonHit = true;
                    }
                    canonHit |= hitItem == this.heroCanon;
                    if (canonHit)
                        this.Combat(this.heroCanon);

                    // Items joined directly to the hero take a normal shot's damage here. Items
                    // that are not joined to the hero or the canon take no damage from this hit.
                    bool heroPartHit = false;
                    for (var jointEdge = this.itemBodyMap[this.hero].JointList; jointEdge != null; jointEdge = jointEdge.Next)
                    {
                        if (this.itemBodyMap.FirstOrDefault(y => y.Value == jointEdge.Other).Key == hitItem)
                            heroPartHit = true;
                    }
                    if (heroPartHit)
                        this.Combat(hitItem as TextureItem);                        
                }
            }
        }

        /// <summary>
        /// Returns false only when both fixtures belong to the hero body, which suppresses contacts
        /// between the hero's own fixtures. All other contacts are kept.
        /// </summary>
        private bool Hero_OnCollision(Fixture fixtureA, Fixture fixtureB, FarseerPhysics.Dynamics.Contacts.Contact contact)
        {
            Body bodyA = fixtureA.Body;
            Body bodyB = fixtureB.Body;

            Body hero = this.itemBodyMap[this.hero];
            if (bodyA != hero && bodyB != hero) // the hero is not part of this collision -> ignore it
                return true;

            // hero collided with itself (canon collides w/ canon base for example)
            if (bodyA == hero && bodyB == hero) 
                return false;

            return true;
        }

        /// <summary>
        /// The canon takes 0.2 per hit, and every other item takes GameConfig.HitsPerShot.
        /// </summary>
        private bool Combat(TextureItem item)
        {   
            float amount = item == this.heroCanon ? 0.2f : GameConfig.HitsPerShot;
            return Combat(item, amount);
        }

        /// <summary>
        /// Adds hits to a running total per item and destroys the item once the total reaches its
        /// limit. The limit is 1 for the canon and GetMass for other items, so a body of mass 3
        /// joined to a mass-2 body needs 5 hits. The item must still be in itemBodyMap. The return
        /// value is false only when DestroyItem ends the game.
        /// </summary>
        private bool Combat(TextureItem item, float hits)
        {
            Body body = this.itemBodyMap[item];

            if (!this.itemHits.ContainsKey(item))
                itemHits[item] = 0;

            // Item limits come from physical mass, so a heavier structure survives more hits.
            float neededHits = item == this.heroCanon ? 1f : this.GetMass(body);
            this.itemHits[item] += hits;
            if (this.itemHits[item] >= neededHits) // item destroyed
            {
                return this.DestroyItem(item);
            }
            return true;
        }

        /// <summary>
        /// get the mass of this object and all connected objects until the hero
        /// </summary>
        /// <param name="body"></param>
        /// <returns></returns>
        private float GetMass(Body body)
        {
            // Joined masses are summed in joint-list order. If any joint leads to the hero, only
            // the body's own mass is returned, dropping whatever was already summed: own mass 1
            // with joints to a mass-2 body and then to the hero gives 1.
            float mass = body.Mass;
            for (var jointEdge = body.JointList;jointEdge != null; jointEdge = jointEdge.Next) 
            {
                // this object is connected to the hero
                if (jointEdge.Other == this.itemBodyMap[this.hero])
                    return body.Mass;

                if (jointEdge.Other != null)
                    mass += jointEdge.Other.Mass;
            }
            return mass;
        }

        /// <summary>
        /// Setup item physic parameters such as restution, friction, mass, etc.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="body"></param>
        private void ParseBodyProperties(Item item, Body body)
        {
            // Values are read with float.Parse, which uses the current culture's number format and
            // throws on text it cannot parse, aborting Load. When the property is missing, the
            // defaults are restitution 0.3, friction 0.5 and angular damping 0.5.
            if (item.CustomProperties.ContainsKey("restitution"))
                body.Restitution = float.Parse(item.CustomProperties["restitution"].value as string);
            else
                body.Restitution = 0.3f;

            if (item.CustomProperties.ContainsKey("friction"))
                body.Friction = float.Parse(item.CustomProperties["friction"].value as string);
            else
                body.Friction = 0.5f;

            // Mass has no default here, so the mass computed from the body's shape stays unless
            // this property is given.
            if (item.CustomProperties.ContainsKey("mass"))
                body.Mass = float.Parse(item.CustomProperties["mass"].value as string);

            if (item.CustomProperties.ContainsKey("angular damping"))
                body.AngularDamping = float.Parse(item.CustomProperties["angular damping"].value as string);
            else
                body.AngularDamping = 0.5f;
        }

        /// <summary>
        /// Holds the same lock as Update and Draw, so neither can run half-way through teardown.
        /// With loaded false and itemBodyMap empty, both return early afterwards.
        /// </summary>
        public override void Unload()
        {
            lock (this)
            {
                this.loaded = false;
                // unlink hero (will cause errors in unexpected time)
                this.hero = null;

                // remove event system registration
                EventManager.OnGameEvent -= this.EventManager_OnGameEvent;

                this.spriteBatch.Dispose();

                //dispose box2D stuff
                this.itemBodyMap.Clear();
                // Runs after the map is cleared, so no Item key is left referring to a body that
                // has already left the world.
                this.world.Clear();
            }
        }

        //Constants - Units
        private const float MeterInPixels = 64.0f;

        /// <summary>
        /// Runs inside the lock: the scene checks, then the hero velocity clamp, then a physics
        /// step and position copy when not paused, then the animation timers and input, which run
        /// even while paused.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // Update is not called on the main UI thread (because of windows.forms etc.) -> because of this do not load or unload anything here

            lock (this)
            {
                // An empty map means Load has not built anything yet or Unload has cleared it.
                if (!this.itemBodyMap.Any())
                    return;

                // player has bee destroyed -> do not update
                if (this.hero == null)
                    return;
                
                // The camera is an offset to the current display position of the object
                this.cameraPosition = MathHelper.Clamp( -this.hero.Position.X + 200 , float.MinValue, 0);

                // smooth the status update a little bit
                float deltaT = (float)gameTime.ElapsedGameTime.TotalSeconds;

                // Hack hern: as the hero's jumping on the waves -> calmp his velocity (or wonderwoman will be dancing on the waves)
                if (this.itemBodyMap[this.hero].LinearVelocity.Y > 0)
                {
                    Vector2 counterImpulse = new Vector2(0, -this.itemBodyMap[this.hero].LinearVelocity.Y);
                    this.itemBodyMap[this.hero].ApplyLinearImpulse(counterImpulse);
                }

                // do box2D physic calculations
                if (!this.loaded || Game.CurrentScene != this) 
                    return;

                if (!Game.Paused)
                {
                    // update Box2D world
                    this.world.Step(deltaT);

                    // render box2d positions in XNA
                    foreach (var itemBodyPair in this.itemBodyMap)
                    {
                        Item item = itemBodyPair.Key;
                        Body body = itemBodyPair.Value;

                        // Bodies are the source of truth: every mapped item is overwritten from
                        // its body each step. Removed items keep their last position, which the
                        // animations below then move by hand.
                        item.Position = body.Position * MeterInPixels;
                        if (item is TextureItem)
                        {
                            var textureItem = item as TextureItem;
                            textureItem.Rotation = body.Rotation;
                        }
                        else if (item is RectangleItem)
                        {
                            // rectangle bodies are created at the rectangle's center, its position is the top left
                            var rectangleItem = item as RectangleItem;
                            // Undoes the center placement from Load, turning the body center back
                            // into the rectangle's top-left corner.
                            item.Position -= new Vector2(rectangleItem.Width, rectangleItem.Height) / 2.0f;
                        }
                    }

                    // update all shooters new
                    foreach (Shooter shooter in this.shooters)
                    {
                        shooter.Update(deltaT);
                    }

                    this.heroShooter.Update(deltaT);
                }
                // perform item animation (scale, transparency)
                foreach (var itemAnim in this.itemAnimationMap.ToList())
                {
                    // Each entry is the number of seconds since the item was destroyed or
                    // collected, and it advances even while paused.
                    this.itemAnimationMap[itemAnim.Key] = itemAnim.Value + (float)gameTime.ElapsedGameTime.TotalSeconds;
                }
                // Destroyed items wobble, shrink and fade from white through red to transparent
                // for one second, and are then removed from their level layer. Their bodies are
                // already gone, so these position offsets add up frame after frame.
                foreach (var item in this.destroyedItems.ToList())
                {
                    float time = itemAnimationMap[item];
                    if (time > 1)
                    {
                        this.destroyedItems.Remove(item);
                        this.itemAnimationMap.Remove(item);
                        this.RemoveItem(item);
                    }
                    else
                    {
                        // The horizontal shake uses 15π·t and the vertical one 5π·t, so over one
                        // second x swings through 7.5 sine cycles and y through 2.5.
                        item.Position -= new Vector2((float) Math.Sin(time * 15 * Math.PI) * 0.1f * MeterInPixels ,(float)Math.Sin(time * 5 * Math.PI) * 0.05f * MeterInPixels);
                        // Scale shrinks by a factor of (1 - deltaT) each frame, about 1.7% per
                        // frame at 60 fps.
                        item.Scale *= (1 - 1 * deltaT);
                        time  = MathHelper.Clamp(1 - time, 0, 1);
                        item.TintColor = new Color(1f, time, time) * time;
                        
                    }
                }
                // Collected items drift upward by t × 6.4 px each frame, shrink and fade out over
                // one second before they are removed from the level.
                foreach (var item in this.collectedItems.ToList())
                {
                    float time = itemAnimationMap[item];
                    if (time > 1)
                    {
                        this.collectedItems.Remove(item);
                        this.itemAnimationMap.Remove(item);
                        this.RemoveItem(item);
                    }
                    else
                    {
                        item.Position -= new Vector2(0, time * 0.1f * MeterInPixels);
                        item.Scale *= (1 - 1 * deltaT);
                        time = MathHelper.Clamp(1 - time, 0, 1);
                        item.TintColor = Color.White * time;
                    }
                }

                // user input
                this.HandleMouse(deltaT);
                this.HandleKeyboard(deltaT);
            }
        }

        /// <summary>
        /// The canon only aims right and upward. The horizontal distance is clamped to 0 or more,
        /// and the canon is rotated by asin(dy/|d|), since the dot product of the negated unit
        /// vector with (0,-1) equals dy/|d|. Asin lies within ±π/2, so the clamp to [-7,0] leaves a
        /// range of -π/2 to 0. For a mouse 100 px right of and 100 px above the canon, the rotation
        /// is asin(-0.707) = -π/4.
        /// </summary>
        private void HandleMouse(float deltaT)
        {
            // The camera is an offset to the current display position of the box2d object
            this.viewMatrix = Microsoft.Xna.Framework.Matrix.CreateTranslation(new Vector3(this.cameraPosition, 0, 0));

            MouseState mouseState = Mouse.GetState();

            // The canon position is in level pixels; adding the camera translation gives screen
            // coordinates to compare with the mouse.
            var canonScreenPosition = Vector2.Transform(this.heroCanon.Position, this.viewMatrix);
            Vector2 distance = new Vector2(MathHelper.Clamp(mouseState.X - canonScreenPosition.X, 0, float.MaxValue), mouseState.Y - canonScreenPosition.Y);
            Vector2 mouseToCanon = Vector2.Normalize(distance) * -1;
            this.heroCanon.Rotation = MathHelper.Clamp((float)Math.Asin(Vector2.Dot(mouseToCanon, new Vector2(0, -1))), -7, 0);

            // Fires only on the frame the button goes down, by comparing with the previous state,
            // so holding the button fires once.
            if (mouseState.LeftButton == ButtonState.Pressed && this.oldMouseState.LeftButton == ButtonState.Released)
            {
                // next Fire!
                if (this.heroShooter.GetAmmo().Count() >= GameConfig.SimultaneousPlayerShots)
                {
                    // The state is still saved when a shot is refused, so the same press cannot
                    // fire later once ammo frees up.
                    this.oldMouseState = mouseState;
                    return;
                }

                // Every accepted shot counts against the chest bonus in CollectItem.
                Game.ShotsFired++;
                this.heroShooter.Shoot();
            }

            // save old states
            this.oldMouseState = mouseState;
        }

        /// <summary>
        /// Removing the item from its layer is what stops it being drawn; its body was removed
        /// earlier.
        /// </summary>
        private void RemoveItem(TextureItem item)
        {
            foreach (var layer in this.level.Layers)
            {
                if (layer.Items.Contains(item))
                    layer.Items.Remove(item);
            }
        }

        /// <summary>
        /// Each layer gets its own Begin/End with the camera offset multiplied by the layer's
        /// ScrollSpeed, giving parallax: a speed of 0.5 moves that layer half as far as the camera.
        /// The text overlay is drawn afterwards without any translation.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            lock (this)
            {
                // if loaded
                if (this.spriteBatch == null || this.loaded == false)
                    return;
                this.deviceManager.GraphicsDevice.Clear(Color.Transparent);

                // level not loaeded
                if (this.level == null)
                    return;

                // Draw every layer
                foreach (var layer in this.level.Layers)
                {
                    // Build scrolling background 
                    
                    this.viewMatrix = Microsoft.Xna.Framework.Matrix.CreateTranslation(new Vector3(layer.ScrollSpeed * new Vector2(this.cameraPosition, 0), 0));
                    // AlphaBlend is needed for the tint fades of the destroy and collect
                    // animations.
                    this.spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.AnisotropicClamp, DepthStencilState.None, RasterizerState.CullNone, null, this.viewMatrix);

                    // Ammo is drawn before the Physics layer's own items, so shots appear behind
                    // them.
                    if (layer.Name == "Physics")
                    {
                        // draw ammo
                        foreach (var shooter in this.shooters.Union(new List<Shooter>() { this.heroShooter}))
                        {
                            if (shooter == null)
                                continue;

                            foreach (var body in shooter.GetAmmo())
                            {
                                // The texture is scaled so its drawn width is 2 × Ammo.Scale
                                // meters: with a 32 px texture and Scale 0.25, the factor is
                                // 0.25·2·64/32 = 1, giving 32 px or 0.5 m.
                                var ammoSize = new Vector2(this.ammoTexture.Bounds.Width, this.ammoTexture.Bounds.Height);
                                TextureItem ammoItem = new TextureItem
                                {
                                    Visible = true,
                                    TintColor = Color.White,
                                    Texture = this.ammoTexture,
                                    Origin = ammoSize / 2,
                                    Position = body.Position * GameScene.MeterInPixels,
                                    Rotation = (body.UserData as Ammo).Angle,
                                    Scale = new Vector2((body.UserData as Ammo).Scale) * 2 * GameScene.MeterInPixels / ammoSize,
                                };
                                ammoItem.draw(this.spriteBatch);
                            }
                        }
                    }
                    // Layer items are drawn in layer order, so the background waves below sit in
                    // front of that layer's own items.
                    layer.draw(this.spriteBatch);

                    if (layer.Name == "Background")
                    {
                        // The background wave strip starts near x=-100 and sways ±50 px with a
                        // sine of game time, at a fixed height of 668 px.
                        TextureItem waves = new TextureItem
                        {
                            Visible = true,
                            TintColor = Color.White,
                            Texture = this.welle1,
                            Origin = new Vector2(0,0),
                            Position = new Vector2(-100 + (float)(Math.Sin(gameTime.TotalGameTime.TotalSeconds) * 50), 668),
                            Rotation = 0,
                            Scale = new Vector2(0.25f),
                        };
                        // background waves
                        for (int i = 0; i < 3 ; i++)
                        {
                            waves.draw(this.spriteBatch);
                            // Each copy is placed one scaled width to the right minus 5 px, so
                            // neighbours overlap slightly; four copies are drawn in total.
                            waves.Position = new Vector2(waves.Position.X + waves.Size.X * waves.Scale.X - 5 , waves.Position.Y);
                        }
                        waves.draw(this.spriteBatch);


                        
                    }
                    else
                        if (layer.Name == "Physics")
                        {
                            // The foreground waves use cosine, a quarter cycle out of phase with
                            // the background strip, and are drawn after the Physics layer's items
                            // so they cover the lower part of the ship.
                            TextureItem wave = new TextureItem
                            {
                                Visible = true,
                                TintColor = Color.White,
                                Texture = this.welle2,
                                Origin = new Vector2(0, 0),
                                Position = new Vector2(-100 + (float)(Math.Cos(gameTime.TotalGameTime.TotalSeconds) * 50), 668),
                                Rotation = 0,
                                Scale = new Vector2(0.25f),
                            };
                            // The second foreground strip moves opposite to the background one,
                            // using minus sine, and sits 10 px lower at y=678.
                            TextureItem wave2 = new TextureItem
                            {
                                Visible = true,
                                TintColor = Color.White,
                                Texture = this.welle3,
                                Origin = new Vector2(0, 0),
                                Position = new Vector2(-100 - (float)(Math.Sin(gameTime.TotalGameTime.TotalSeconds) * 50), 678),
                                Rotation = 0,
                                Scale = new Vector2(0.25f),
                            };
                            // foreground waves
                            for (int i = 0; i < 3; i++)
                            {
                                wave.draw(this.spriteBatch);
                                wave.Position = new Vector2(wave.Position.X + wave.Size.X * wave.Scale.X - 5, wave.Position.Y);
                            }
                            wave.draw(this.spriteBatch);
                            for (int i = 0; i < 3; i++)
                            {
                                wave2.draw(this.spriteBatch);
                                wave2.Position = new Vector2(wave2.Position.X + wave2.Size.X * wave2.Scale.X - 5, wave2.Position.Y);
                            }
                            wave2.draw(this.spriteBatch);
                        }

                    // Each layer's batch is closed here, so the next layer can start a batch with
                    // its own parallax matrix.
                    this.spriteBatch.End(); 
                }

                // draw remaining ammo count and points

                this.spriteBatch.Begin();
                // TextHelper keeps its own position and color; these are set before each text
                // block.
                TextHelper.InitialHeight = 10;
                DrawText(HelpText, 1);

                // draw scoring animation
                foreach (var item in this.scoreAnimation.ToList())
                {
                    // Timers advance in Draw rather than Update, so the score pop-ups run at the
                    // draw rate and last two seconds.
                    item.Time += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (item.Time > 2)
                        scoreAnimation.Remove(item);
                    else
                    {
                        // Score positions are in level pixels. The camera offset is added back,
                        // and the text rises 64 px per second of its lifetime.
                        var coord = item.Position - new Vector2(-cameraPosition, item.Time * GameScene.MeterInPixels);
                        // Alpha falls linearly from 1 to 0 over two seconds: at 0.5 s it is 0.75.
                        float alpha = 1 - item.Time / 2;
                        var color = Color.Black * alpha;
                        var color2 = Color.GreenYellow * alpha;

                        // A black copy 1 px down and to the right works as a drop shadow under the
                        // yellow-green number; both are drawn at scale 2.
                        this.spriteBatch.DrawString(this.spriteFont, item.Value.ToString(), coord + new Vector2(1), color, 0, new Vector2(), 2, SpriteEffects.None, 0);
                        this.spriteBatch.DrawString(this.spriteFont, item.Value.ToString(), coord, color2, 0, new Vector2(), 2, SpriteEffects.None, 0);
                    }
                }

                TextHelper.TextColor = Color.White;
                TextHelper.InitialHeight = this.deviceManager.GraphicsDevice.Viewport.Height - 20;
                // The status line is drawn 20 px above the bottom of the viewport.
                DrawText(String.Format("Health: {0} - Shots: {1} - Score: {2}", Game.Health, Game.ShotsFired, Game.Score));
                 
                this.spriteBatch.End();
            }
        }

        /// <summary>
        /// Outputs text with TextHelper.DrawText
        /// </summary>
        /// <param name="text"></param>
        /// <param name="scale"></param>
        private void DrawText(string text, float scale = 1)
        {
            // All screen text goes through this helper with the scene's batch, device and font.
            TextHelper.DrawText(this.spriteBatch, this.deviceManager.GraphicsDevice, this.spriteFont, text, scale);
        }

        /// <summary>
        /// CollectItem with a score animation and removing the corresponding item
        /// </summary>
        /// <param name="item"></param>
        /// <param name="score"></param>
        private void CollectItem(TextureItem item, int score)
        {
            // The item must have a "collectable" property, and both callers check for it. Removing
            // the body ends further collisions, and dropping the map entry stops Update from
            // overwriting the position that the collect animation moves.
            Body body = this.itemBodyMap[item];
            this.world.RemoveBody(body);
            this.itemBodyMap.Remove(item);
            this.collectedItems.Add(item);
            this.itemAnimationMap[item] = 0;

            // animation
            this.AddScore(item, score);

            // chest? -> level clear!
            if (item.CustomProperties["collectable"].value as string == "chest")
            {
                // check how many points the player can get for the chest
                int bonus = Math.Max(0, Game.Health * GameConfig.ScorePerHealth - Game.ShotsFired);

                // show level complete dialog
                string text = "Level complete!\n\n";
                text += String.Format("Remaining ship health: {0} x {1} = {2} points\n", Game.Health, GameConfig.ScorePerHealth, Game.Health * GameConfig.ScorePerHealth);
                text += String.Format("Penalty for fired shots: {0} points \n", Game.ShotsFired);
                text += String.Format("Total bonus score: {0}\n", bonus);
                Game.Score += bonus;

                // play music and display a chest collected msg
                Media.PlaySoundEffect(SoundEffectType.Chest);

                // The modal message box blocks this thread. Paused is set around it, so Update
                // calls on other threads do not step the physics while it is shown.
                Game.Paused = true;
                System.Windows.Forms.MessageBox.Show(text, GameConfig.GameName);
                Game.Paused = false;

                // start next level
                var nextLevelIndex = this.levelIndex + 1;
                // The outro is shown once the next index reaches TotalLevelCount; otherwise the
                // next level's scene is requested.
                if (nextLevelIndex == GameConfig.TotalLevelCount)
                    EventManager.FireEvent(new ShowSceneEvent(SceneType.Outro, 0));
                else
                {
                    // play sound 
                    Media.PlaySoundEffect(SoundEffectType.LevelWin);
                    // levelIndex + 1 is used, so a scene built from a path (index -1) asks for
                    // level 0.
                    EventManager.FireEvent(new ShowSceneEvent(SceneType.Game, nextLevelIndex));
                }

            }
            else
            {
                Media.PlaySoundEffect(SoundEffectType.Coin);
            }
        }
        
        /// <summary>
        /// Create an item scale down and fade out animation 
        /// and remove the corresponding item (and depending items as well)
        /// </summary>
        /// <param name="item"></param>
        private bool DestroyItem(TextureItem item)
        {
            // link hero: will cause problmes at next update
            if (item == null)
                return true;

            // already destroyed
            if (!this.itemBodyMap.ContainsKey(item))
                return true;

            // The hero is never removed. Destroying it only costs health, and at 0 health the
            // game-over scene is requested.
            if (item == this.hero)
            {
                Game.Health--;
                if (Game.Health <= 0)
                {
                    EventManager.FireEvent(new ShowSceneEvent(SceneType.GameOver, 0));
                }
            }
            else
            {
                // The map entry is removed before the recursion below, so a joint pointing back to
                // this body finds no item, and a cycle of joints cannot recurse forever.
                var body = this.itemBodyMap[item];
                this.itemBodyMap.Remove(item);

                // destroy all joints
                if (item != this.heroCanon)
                {
                    // Anything jointed to a destroyed item is destroyed as well, recursively. The
                    // canon does not cascade this way. A false result from the recursion (the
                    // canon was reached) stops this call.
                    for (var joint = body.JointList; joint != null; joint = joint.Next)
                    {
                        if (!DestroyItem(this.itemBodyMap.Where(x => x.Value == joint.Other).Select(x => x.Key).FirstOrDefault() as TextureItem))
                            return false;
                    }
                }
                this.destroyedItems.Add(item);
                this.itemAnimationMap[item] = 0;

                // remove shooter from list
                foreach (var shooter in this.shooters.ToList())
                {
                    // A shooter mounted on this item is unloaded and removed, so it stops firing.
                    if (shooter.item == item)
                    {
                        shooter.Unload();
                        this.shooters.Remove(shooter);
                    }
                }

                Media.PlaySoundEffect(SoundEffectType.DestroyObject);
                // game ended
                if (item == this.heroCanon)
                {
                    Game.Paused = true;
                    System.Windows.Forms.MessageBox.Show("The ship canon was destroyed! You are defenseless!", GameConfig.GameName);
                    Game.Paused = false;
                    EventManager.FireEvent(new ShowSceneEvent(SceneType.GameOver, 0));
                    
                    return false;
                }

                // calculate additional scoring for breaken canon
                bool connectedToHero = false;
                // Items still joined to the hero score nothing when destroyed. Free-standing ones
                // score by their body mass.
                var heroBody = this.itemBodyMap[this.hero];
                if (heroBody != null)
                {
                    for (var jointEdge = heroBody.JointList; jointEdge != null; jointEdge = jointEdge.Next)
                    {
                        if (jointEdge.Other == body)
                            connectedToHero = true;
                    }

                    // not connected to the hero -> show bonus
                    if (!connectedToHero)
                        this.AddScore(item, body);
                }
                // The body leaves the world last, after its joints were walked and its mass was
                // used for scoring.
                this.world.RemoveBody(body);
            }
            return true;
        }

        /// <summary>
        /// Create a score animation
        /// </summary>
        /// <param name="item"></param>
        /// <param name="body"></param>
        private void AddScore(TextureItem item, Body body)
        {
            // Rounded to a whole number: a mass of 0.4 with ScorePerMass 25 gives 10 points.
            int score = (int) Math.Round(body.Mass * GameConfig.ScorePerMass);
            this.AddScore(item, score);
        }

        /// <summary>
        /// Create a score animation (on hero side)
        /// </summary>
        /// <param name="item"></param>
        /// <param name="score"></param>
        private void AddScore(TextureItem item, int score)
        {
            // The position is stored in level pixels; Draw adds the camera offset back when it
            // shows the number.
            this.scoreAnimation.Add(new Score {Position = item.Position, Time = 0, Value = score});
            Game.Score += score;
        }
        /// <summary>
        /// Create a body out of a texture2D. This is quite time consuming due to the polygon generation. A good alternative is to createn all the bodies during loading process with LoadScreen
        /// </summary>
        /// <param name="textureItem"></param>
        private Body CreateFreeformBody(TextureItem textureItem, bool isStatic)
        {
            Body body = null;
            if (textureItem.CustomProperties.ContainsKey("type"))
            {
                if (textureItem.CustomProperties["type"].value as string == "circle")
                {
                    // The radius is half the scaled width in meters, because 128 = 2 × 64: a 128
                    // px wide texture at scale 0.5 gives a radius of 0.5 m. The body is then
                    // placed at the item position with the item rotation.
                    body = BodyFactory.CreateCircle(this.world, textureItem.Scale.X * textureItem.Size.X / 128f, 1f);
                    Vector2 pos = textureItem.Position / MeterInPixels;
                    body.SetTransform(pos, textureItem.Rotation);
                }
            }
            else
            {
                //Create an array to hold the data from the texture
                uint[] data = new uint[textureItem.Texture.Width * textureItem.Texture.Height];

                //Transfer the texture data to the array
                textureItem.Texture.GetData(data);

                // The outline polygon is traced from the texture's pixel data without hole
                // detection, then moved so the item's origin becomes the body's local (0,0).
                Vertices textureVertices = PolygonTools.CreatePolygon(data, textureItem.Texture.Width, false);
                textureVertices.Translate(-textureItem.Origin);

                // Scale the polygon vertices to physics units
                // Box2D doesn't use pixels
                Vector2 vectorScale = textureItem.Scale / MeterInPixels;
                // The vertices are scaled from pixels to meters using the item's scale, so a
                // scaled sprite gets a matching collision shape.
                textureVertices.Scale(ref vectorScale);
                // Farseer fixtures must be convex, so the traced outline is split into convex
                // pieces, which become one compound body with density 1.
                var vertices = FarseerPhysics.Common.Decomposition.BayazitDecomposer.ConvexPartition(textureVertices);
                Vector2 vectorPosition = textureItem.Position / MeterInPixels;
                body = BodyFactory.CreateCompoundPolygon(this.world, vertices, 1, vectorPosition);
                body.SetTransform(vectorPosition, textureItem.Rotation);
                // Mass is multiplied by Scale.X once more, on top of the area-based mass of the
                // scaled shape.
                body.Mass *= textureItem.Scale.X;
            }
            this.itemBodyMap[textureItem] = body;
            return body;

        }

        /// <summary>
        /// control hero with keys
        /// </summary>
        /// <param name="deltaT"></param>
        private void HandleKeyboard(float deltaT)
        {
            // Keys act for as long as they are held, with impulses scaled by frame time, so the
            // push per second does not depend on frame rate.
            KeyboardState keyState = Keyboard.GetState();

            if (this.hero == null)
                return;

            // no body found (because of destoryed item)
            if (!this.itemBodyMap.ContainsKey(this.hero))
                return;

            // The hero can lose its body mapping, for example after Unload clears the map, so
            // every lookup is guarded first.
            var heroBody = this.itemBodyMap[this.hero];
            if (heroBody == null)
                return;

            // control hero ship
            if (keyState.IsKeyDown(Keys.A)){
                // A turns the ship with +10·dt and pushes left with 20·dt, which is 1/3 of an
                // impulse per frame at 60 fps.
                this.itemBodyMap[this.hero].ApplyAngularImpulse(10.0f * deltaT);
                this.itemBodyMap[this.hero].ApplyLinearImpulse(new Vector2(-20 * deltaT,0));

            }
            if (keyState.IsKeyDown(Keys.D))
            {
                // D uses twice the turning impulse of A, -20·dt, and the same push of 20·dt to the
                // right.
                this.itemBodyMap[this.hero].ApplyAngularImpulse(-20.0f * deltaT);
                this.itemBodyMap[this.hero].ApplyLinearImpulse(new Vector2(20 * deltaT, 0));
            }
            // save states    
            this.oldKeyState = keyState;
        }

        #endregion

        #region Fields

        /// <summary>
        /// Ammo for the canon
        /// </summary>
        private Texture2D ammoTexture;

        /// <summary>
        /// Background waves image
        /// </summary>
        private Texture2D welle1;
        /// <summary>
        /// Texture of the first foreground wave strip, drawn after the Physics layer's items.
        /// </summary>
        private Texture2D welle2;
        /// <summary>
        /// Texture of the second foreground wave strip, drawn 10 px lower and swaying opposite to
        /// the background.
        /// </summary>
        private Texture2D welle3;


        // a mapping between game items and the corresponding box2d bodies
        private readonly Dictionary<Item, Body> itemBodyMap = new Dictionary<Item, Body>();
        // possible destoyable items and their hit count
        private readonly Dictionary<Item, float> itemHits = new Dictionary<Item, float>();
        // a list of destroyed items for animation
        private readonly Dictionary<Item, float> itemAnimationMap = new Dictionary<Item, float>();
        // a list of active scores
        private readonly List<Score> scoreAnimation = new List<Score>();
        // a list of collected items
        private readonly List<TextureItem> collectedItems = new List<TextureItem>();
        // a list of destroyed items
        private readonly List<TextureItem> destroyedItems = new List<TextureItem>();
        // a list of shooters
        private readonly List<Shooter> shooters = new List<Shooter>();

        // water body
        private RectangleItem water;
        // hero
        private Shooter heroShooter;
        // camera position (scrolling is just an offset to all item positions)
        private Microsoft.Xna.Framework.Matrix viewMatrix;

        // the XNA spritebath
        private SpriteBatch spriteBatch;
        // state object of the last keyboard input
        private KeyboardState oldKeyState;
        // state object of the last mouse input
        private MouseState oldMouseState;
        // spriteFont object for text output
        private SpriteFont spriteFont;

        // the box2d world object
        private World world;

        // my hero and his canon
        private TextureItem hero;
        /// <summary>
        /// The hero's canon aims with the mouse and fires the player's shots. Destroying it ends
        /// the game through DestroyItem.
        /// </summary>
        private TextureItem heroCanon;

        // current camera position relative to 0/0
        private float cameraPosition;
        // center of the screen
        private Vector2 screenCenter;
        // the loaded level from file
        private GLEED2D.Level level;
        // the path of the level xml file which should be loaded
        private string levelPath;
        // the index of the level which should be loaded
        private int levelIndex;
        // the physics parameters for box2d calculation
        private Vector2 gravity = new Vector2(0, 10);

        /// <summary>
        /// False until Load completes, and false again from Unload. Update and Draw check it to
        /// avoid touching a partly built or cleared scene.
        /// </summary>
        private bool loaded;

        #endregion
    }
}
