using System;
using System.Collections.Generic;
using System.Linq;
using Jitter.Dynamics;
using Jitter;
using Microsoft.Xna.Framework;
using QUARAREN;
using ProjectFluid.Util;

using Jitter.LinearMath;
using static ProjectFluid.TimeMachine;

namespace ProjectFluid
{
    /// <summary>
    /// Basic abstract entitiy
    /// </summary>
    public abstract class Entity : ICollidableBodyParent
    {
        /// <summary>
        /// Length of the collison buffer (recent collisions are stored for onCollided)
        /// </summary>
        protected const int collBufferLength = 10;

        /// <summary> Entity type </summary>
        public EntityType Type;
        /// <summary> Specifies if this entity draws per visualization cycle (expensive entities) or may use a cache mechanism (moved to octree) </summary>
        public readonly bool NeedUpdate;
        /// <summary> Specifies if this entity in most cases does not change it's state, i.e. 2nd called should exit early </summary>
        public readonly bool IsStatic;
        /// <summary> Specifies if this entity stores object collisions in a buffer </summary>
        public readonly bool CausesCollisions;
        /// <summary> Returns if this entity is an OcclusionBodyParent, i.e. draws multiplt slave occluders depending on blocked objects </summary>
        public readonly bool IsCollidableBodyParent;
        /// <summary> The position in which this entity was placed </summary>
        public readonly Vector3 InitialPosition;

        /// <summary> Scene which contains this entity</summary>
        public readonly FluidScene scene;

        #region hold by octree class
        /// <summary> Bitset which describes the zone status </summary>
        public uint ZoneBits;
        /// <summary> Octree which contains this entity, i.e. the farmost collections node </summary>
        public SceneOctree Parent;
        /// <summary> Temporary slot number (usually the value when ordered by plane if the entity needs drawn) </summary>
        public float TempSortSlot;
        /// <summary> Bitset used to store the PVS visibility </summary>
        public uint PVSTemp;
        /// <summary> Holds a temporary shadow volume effect ref number when calculating shadow visibility (i.e. sorting to draw efficiently) </summary>
        public int EffectFaderTemp;
        #endregion

        /// <summary> Receive a unique name to the entity such that it can be found by others, when null, no name is assigned </summary>
        public readonly string ID;


        /// <summary> Counter used for giving entities unique IDs </summary>
        private static int _idCounter = 1;
        /// <summary> Random number generator shared by entities </summary>
        protected static QUARAREN.ThreadSafeRandom rand = new QUARAREN.ThreadSafeRandom();
        /// <summary> Unique ID of this entity </summary>
        public readonly short UniqueID = (short)System.Threading.Interlocked.Increment(ref _idCounter);

        /// <summary> Resets the counter used for giving entities unique IDs </summary>
        public static void ResetIDCounter()
        {
            // Only reset between scene loads: UniqueID is cast to short, so after 32767
            // constructions without a reset the IDs wrap negative and Equals and GetHashCode may
            // treat two entities as one.
            _idCounter = 1;
        }

        /// <summary> Returns the current entity type, this is set in Constructor </summary>
        protected abstract EntityType _type { get; }
        /// <summary> Access to _NeedUpdate </summary>
        protected abstract bool _needUpdate { get; }
        /// <summary> Access to _IsStatic </summary>
        protected abstract bool _isStatic { get; }
        /// <summary> Access to _CausesCollisions </summary>
        protected abstract bool _causesCollisions { get; }
        /// <summary> Access to _IsCollidableBodyParent </summary>
        protected abstract bool _isCollidableBodyParent { get; }
        /// <summary> The position of the entity </summary>
        public abstract Vector3 Position { get; protected set; }
        /// <summary> The forward direction of the entity </summary>
        public abstract Vector3 Forward { get; }
        /// <summary> The up direction of the entity </summary>
        public abstract Vector3 Up { get; }
        /// <summary> The bounding box of the entity </summary>
        public abstract BoundingBox BoundingBox { get; }

        /// <summary> The center of the entity </summary>
        public virtual Vector3 Center
        {
            // Base default is the placement point; OrientedEntity overrides this with a
            // bounding-box based point.
            get { return Position; }
        }


        /// <summary> Containing octrees </summary>
        private readonly List<SceneOctree> containingOctrees = new List<SceneOctree>();

        /// <summary> Temporary variable used by the VIS (that another entity does not have to do again (used by master-occluder objects)). System.UInt32.MaxValue is the max key. </summary>
        public uint Octree_TimeStampTemp = 0;
        /// <summary>
        /// Order which is used in terms of temporal coherency, i.e. plane axis in which this entity needs to be turned
        /// </summary>
        public int Octree_TemporalCoherency_hintPlane = 0;
        /// <summary> Accumulated movement during the last frames </summary>
        private Vector3 octree_MovementTemp = Vector3.Zero;
        /// <summary> Temporary variable used by the VIS to determine if this entity has moved. Don't change. </summary>
        private Vector3 octree_LastPos_Temp = Vector3.Zero;


        #region rendering of the next frame: ActiveRenderStage

        /// <summary> 
        /// When <c>ThreadInfo.NumberOfRenderThreads</c> is greater than 1, only those stages will be set on the device 
        /// This is a technical restriction that can not be avoided easily in XNA, although it is possible in DX.
        /// Generally I expect not that much calls in entities that use the effect with associated parameters, so there shouldn't
        /// be a big performance difference if some single threaded objects are rendered in first pass.
        /// Classes that don't override <see cref="Draw"/> need not specify this.
        /// </summary>
        public int ActiveRenderStages { get; protected set; }


        /// <summary> list order which arranges entities for efficient drawing </summary>
        public int DrawOrder {
            get;
            protected set;
        }

        /// <summary> Returns if this entity will always be visible </summary>
        public virtual bool AlwaysVisible
        {
            get { return false; }
        }

        public List<SceneOctree> ContainingOctrees
        {
            get { return containingOctrees; }
        }

        /// <summary> Returns true if only one parent octree contains this entity </summary>
        public bool UniqueParentOctree
        {
            // False both when unregistered and when the entity straddles several octree cells.
            get { return containingOctrees.Count == 1; }
        }



        private int lastUpdateFrameIndex = -1;

        private int lastDrawFrameIndex = -1;

        #endregion


        #region entity is occlusion body

        /// <summary> Returns if this entity is an occlusion body (set in constructor), i.e. draws an occluder in itself </summary>
        public int OcclusionBodyRef
        {
            get;
            private set;
        }

        /// <summary> Returns if this entity is a potential master-occluder (important hierarchie for conductive blocks) </summary>
        public bool IsPotentialOccluder
        {
            get;
            protected set;
        }

        #endregion


        #region conductive

        /// <summary> Returns if this entity is conductive (Hierarchie level multiple occluders) </summary>
        public bool IsConductive
        {
            // Conductive is a flag bit of EntityType, so this stays true however many other flags
            // the type carries.
            get { return (this.Type & EntityType.Conductive) != 0; }
        }
        /// <summary> Returns a reference to a conductive component (complex entity) </summary>
        public virtual ConductiveComponent GetConductiveComp()
        {
            return null;
        }

        #endregion


        #region effector/pull entity movements

        /// <summary> Returns approximately the distance moved during the last frames </summary>
        public Vector3 Octree_MovementTemp
        {
            get { return octree_MovementTemp; }
        }


        /// <summary> Set the movement to zero (on visibility update) </summary>
        public void Reset_Octree_MovementTemp()
        {
            octree_MovementTemp = Vector3.Zero;
        }

        /// <summary> Set temporary movement to its maximum (gets computed in each draw cycle if greater) </summary>
        public void Restore_Octree_MovementTemp()
        {
            // Seeds each axis at 0.25 so that an entity whose movement is unknown still counts as
            // having moved; UpdateVisualization only adds to it.
            octree_MovementTemp = new Vector3(0.25f);
        }

        #endregion


        #region collision representation (other entities collide with this)

        /// <summary>  collision buffer </summary>
        protected int collisionCount = 0;
        /// <summary>  collision buffer </summary>
        int _collIndex = 0;
        /// <summary>  collision buffer </summary>
        protected readonly EntityCollision[] collisionBuffer = new EntityCollision[collBufferLength];

        /// <summary> Access to the last collisions ( contains always at least collBufferLength-1 entries ) their content may be undefined </summary>
        public EntityCollision[] Collisions { get { return this.collisionBuffer; } }
        /// <summary> Access to the number of collided objects </summary>
        public int CollisionCount { get { return this.collisionCount; } }

        /// <summary> Resets the collision array to be empty </summary>
        public void ClearCollisions()
        {
            // reset collision array
            lock (this.collisionBuffer)
            {
                // Entries are not cleared, only the count and index, so stale contacts stay in the
                // array; readers must stop at CollisionCount.
                this.collisionCount = 0;
                this._collIndex = 0;
            }
        }
        /// <summary> Called by other entities when this entity collides with them, called for each contact point!</summary>
        public void Collided(RigidBody ownBody, RigidBody otherBody, JVector normal, float penetration)
        {
            // check if this really causes collisions
            if (this.CausesCollisions)
            {
                // store
                lock (this.collisionBuffer)
                {
                    // The buffer fills once and does not wrap: after collBufferLength contacts,
                    // further ones are dropped until ClearCollisions runs. With length 10, the
                    // 11th contact of a frame is lost.
                    if (this.collisionCount < collBufferLength)
                    {
                        this.collisionBuffer[this._collIndex].OwnBody = ownBody;
                        // Velocities are copied at contact time, because the bodies keep moving
                        // before the buffer is read.
                        this.collisionBuffer[this._collIndex].OwnBodyVelocity = ownBody.LinearVelocity;
                        this.collisionBuffer[this._collIndex].OtherBody = otherBody;
                        this.collisionBuffer[this._collIndex].OtherBodyVelocity = otherBody.LinearVelocity;
                        this.collisionBuffer[this._collIndex].Normal = normal;
                        this.collisionBuffer[this._collIndex].Penetration = penetration;
                        
                        this.collisionCount++;
                        // _collIndex and collisionCount advance together and are reset together,
                        // so both always hold the same value.
                        this._collIndex++;
                    }
                }
            }
        }

        #endregion


        #region bullet collision

        /// <summary> Called by register/unregister by the containing octree class. Gives the octree a chance to update the bounding object of this entity </summary>
        internal void AddContainingOctree(SceneOctree octree)
        {
            this.containingOctrees.Add(octree);
        }
        /// <summary> Called by register/unregister by the containing octree class. Gives the octree a chance to update the bounding object of this entity </summary>
        internal void RemoveContainingOctree(SceneOctree octree)
        {
            this.containingOctrees.Remove(octree);
        }
        /// <summary> Called by register/unregister by the containing octree class. Gives the octree a chance to update the bounding object of this entity </summary>
        internal void ClearOctreeRegister()
        {
            this.containingOctrees.Clear();
        }
        /// <summary> Returns an enumerable instance to the parent octree collection without memory alloc. </summary>
        public IEnumerable<SceneOctree> GetContainingOctrees()
        {
            return this.containingOctrees;
        }


        /// <summary> Returns true if this entity is registered in any octree, otherwise false </summary>
        public bool IsInContaintingOctree
        {
            get { return this.containingOctrees.Count > 0; }
        }

        /// <summary> Called by entity management to update the octree entries </summary>
        protected void UpdateEntityOctreeEntries()
        {
            // update Parent octree, the others are automatically updated because they're connected to the octree cell path
            if (containingOctrees.Count > 0)
                containingOctrees[0].CheckEntityEntries(this);
        }

        #endregion


        #region physics engine

        /// <summary> Returns the collidable body tag (can be used to distinguish between contacts) </summary>
        public int CollidableBodyTag
        {
            // Reads the Type field set from _type in the constructor, so a subclass that rewrites
            // Type changes the tag.
            get { return (int)(ulong)this.Type; /* uses the actual type to prevent errors by inheritance (that would change the type) */ }
        }

        /// <summary> Get a reference to the rigid body </summary>
        public virtual RigidBody Body { get { return null; } }

        /// <summary> Get the access to the position for the physics simulation, override if not identical with <c>Position</c> </summary>
        public JVector BodyPosition { 
            get 
            {
                // Read once into a local because Body is virtual and may be computed on each
                // access.
                RigidBody body = this.Body;
                if (body != null)
                    return body.Position;
                // Entities without a rigid body report their graphics Position in Jitter's vector
                // type.
                return JitterConvert.Convert(Position);
            } 
        }

        /// <summary> Called when the physics engine wakes this entity up </summary>
        public virtual void WakeUp()
        {
        }


        #endregion




        #region new cleaner method to manage init, prepare, disposal
        /// <summary> Checks if this has been initialized </summary>
        public bool __intializedEntity = false;
        /// <summary> Checks if this has been prepared </summary>
        bool __preparedEntity = false;

        /// <summary> Checks if this has been initialized (physics) </summary>
        public bool __intializedPhysics = false;

        /// <summary> Checks if this has been disposed </summary>
        public bool __disposedEntity = false;
        /// <summary> Checks if this has been disposed (physics) </summary>
        public bool __disposedPhysics = false;
        
        /// <summary> Empty constructor (but checks if initialized or prepared is called before, since the restore process is done after construction) </summary>
        public Entity(FluidScene scene, Vector3 position, int _OcclusionBodyRef = -1, string id = null)
        {
            // Construct Type and NeedsUpdate based on concrete class implementations
            this.Type = this._type;
            // The abstract _type, _needUpdate and similar properties are read here from the base
            // constructor, before any subclass constructor body runs; overrides must return
            // constants and must not read subclass fields.
            this.InitialPosition = position;
            this.NeedUpdate = this._needUpdate;
            this.IsStatic = this._isStatic;
            this.CausesCollisions = this._causesCollisions;
            this.IsCollidableBodyParent = this._isCollidableBodyParent;
            this.DrawOrder = 0;

            this.OcclusionBodyRef = _OcclusionBodyRef;

            this.Octree_TimeStampTemp = uint.MinValue;
            this.PVSTemp = 0;

            // the entity is not a potential occluder initially, that's set in the corresponding c'tor
            System.Diagnostics.Debug.Assert(this.OcclusionBodyRef >= -1);
            this.IsPotentialOccluder = false;


            // Value 3 is the default stage set; only entities that override Draw need to change
            // it.
            this.ActiveRenderStages = Renderer.RS_ZPRE | Renderer.RS_NORMAL;

            this.scene = scene;
            this.ID = id;

            // register
            if (id != null && id != "")
            {
                // Registration happens inside the base constructor, so the scene can see this
                // entity before subclass construction finishes. Both null and empty ids skip
                // registration.
                scene.RegisterEntityWithId(id, this);
            }
        }
        /// <summary> Initialize this entity, creates chilren e.g. or creates just a pointer instance. Must call at least <c>DisposeEntity</c>. </summary>
        public virtual void InitializeEntity()
        {
            System.Diagnostics.Debug.Assert(!__intializedEntity, "Entity already intialized: " + this.ToString());
            this.__intializedEntity = true;
            // Clearing the disposed flag lets a disposed entity be initialized again for reuse.
            this.__disposedEntity = false;
        }
        /// <summary> 
        /// Prepares this entity to be used
        /// Must call at least <c>InitializeEntity()</c> before, default implementation checks if <c>InitializeEntity()</c> was called and fails otherwise 
        /// </summary>
        public virtual void PrepareEntity()
        {
            System.Diagnostics.Debug.Assert(this.__intializedEntity, "Entity not intialized: " + this.ToString());
            System.Diagnostics.Debug.Assert(!__preparedEntity, "Entity already prepared: " + this.ToString());
            this.__preparedEntity = true;
            // Preparing requires a prior InitializeEntity; DisposeEntity clears both flags so the
            // next cycle must initialize first.
            this.__disposedEntity = false;
        }

        /// <summary> Adds the rigid body to the simulation </summary>
        public virtual void InitializePhysics()
        {
            // Physics flags are tracked apart from entity flags and are not asserted, so repeated
            // calls are allowed.
            this.__intializedPhysics = true;
            this.__disposedPhysics = false;
        }

        /// <summary> Removes the entity and all of its register parts from graphics and game logic </summary>
        public virtual void DisposeEntity()
        {
            System.Diagnostics.Debug.Assert(this.__intializedEntity, "Entity not intialized: " + this.ToString());
            System.Diagnostics.Debug.Assert(!__disposedEntity, "Entity already disposed: " + this.ToString());
            this.__preparedEntity = false;
            this.__intializedEntity = false;
            this.__disposedEntity = true;
        }
        /// <summary> Removes the entity (rigid body) from physics simulation </summary>
        public virtual void DisposePhysics()
        {
            this.__intializedPhysics = false;
            this.__disposedPhysics = true;

            // Unlinks the body from this entity so that later contacts on a detached body don't
            // call back into it.
            if (Body != null)
                Body.Parent = null; /* clear backtrack link */
        }

        #endregion


        /// <summary> Get child entities (none included statically by default); the collection may be changed, but entries must not be changed (not checked). This may allocate memory! </summary>
        public virtual Entity[] GetChildrenEntities()
        {
            return null;
        }
        /// <summary> Get child entities (none included statically by default); must not be changed or freed. This does not need memory! </summary>
        public virtual Entity[] GetChildrenEntitiesNoAdd()
        {
            return null;
        }

        /// <summary> Helper method that updates the zones (and zone bits) this entity is in </summary>
        public void UpdateZones()
        {
            this.scene.UpdateZoneBitsForEntity(this);
        }

        #region entity method standards


        /// <summary> Computes the distance to the camera </summary>
        public float DistanceToCamera(ICamera cam)
        {
            return (this.Position - cam.Position).Length();
        }
        /// <summary> Computes the squared distance to the camera </summary>
        public float DistanceToCameraSqr(ICamera cam)
        {
            return (this.Position - cam.Position).LengthSquared();
        }

        /// <summary> Gets called when the level is complete </summary>
        public virtual void OnSceneComplete() { }
        /// <summary> Updates logic state of this entity </summary>
        public virtual void UpdateState(float deltaSec)
        {
            System.Diagnostics.Debug.Assert(this.__intializedEntity);
            System.Diagnostics.Debug.Assert(deltaSec >= 0);
        }
        /// <summary> Updates visualization resources </summary>
        public virtual void UpdateVisualization(float deltaSec)
        {
            // Records the frame of the last visualization update; the draw index is tracked
            // separately.
            this.lastUpdateFrameIndex = GameManager.FrameIndex; // set last update index

            // update movement distance
            this.octree_MovementTemp += this.Position - this.octree_LastPos_Temp;
            // save last position
            this.octree_LastPos_Temp = this.Position;
        }
        /// <summary> Called before the physics steps, controlspeeds of dynamic objects</summary>
        public virtual void PrePhysics(float deltaSec) { }
        /// <summary> Called after the physics steps, randomized objects should apply wind changes etc</summary>
        public virtual void PostPhysics(float deltaSec) { }
        /// <summary> Draw the entity (may use list of meshes for e.g. effects, always includes the camera itself) </summary>
        public virtual void Draw(float deltaSec, int stage, List<Entity> ents, int whoami)
        {
            System.Diagnostics.Debug.Assert(this.__intializedEntity);
            // Enforces a single Draw per frame; overrides must call the base or this check is
            // skipped.
            System.Diagnostics.Debug.Assert(this.lastDrawFrameIndex < GameManager.FrameIndex); // draw should be called once per entity and frame
            this.lastDrawFrameIndex = GameManager.FrameIndex;
        }
        /// <summary> Draw light space depth vectors in entity </summary>
        public virtual void DrawToShadowMap(ref Matrix lightViewProjection, Microsoft.Xna.Framework.Graphics.Effect defaultEffect)
        {
        }
        /// <summary> The string representation </summary>
        public override string ToString()
        {
            return "Entity " + Type.ToString() + "  UnID: " + UniqueID;
        }

        #endregion



        #region equality


        /// <summary> Compare with other objects </summary>
        public override bool Equals(object obj)
        {
            Entity o = obj as Entity;
            if (o != null)
                return this.UniqueID == o.UniqueID;
            return false;
        }
        /// <summary> Get hashcode </summary>
        public override int GetHashCode()
        {
            // Two entities with the same UniqueID are equal, so hashing matches Equals.
            return this.UniqueID;
        }

        #endregion


        #region deserialization/edit support and detailed stats


        /// <summary> Returns true if this entity provides detailed stats </summary>
        public virtual bool DetailedStatsObserve
        {
            get { return false; }
        }
        /// <summary> Override to write detailed stats </summary>
        public virtual void WriteObservStats(QUARAREN.StreamOperator stream)
        {
        }

        /// <summary>
        /// Stats of an entity
        /// </summary>
        public abstract class EntityDetailedStats
        {
            /// <summary> Returns the associated entity type </summary>
            public abstract EntityType EntType { get; }
        }

        /// <summary> Helper to retrieve entities </summary>
        public static EntityDetailedStats ReadObserveStats(StreamOperator stream, EntityType entType)
        {
            // Only these types can be read back; any other type throws, so a new stats-writing
            // type needs a case here.
            switch (entType)
            {
                case EntityType.Info: return InfoBlockEntity.ReadInfoblockObserveStats(stream);
                case EntityType.InvisibleTrigger: return InvisibleTriggerEntity.ReadInvTriggerObserveStats(stream);
                case EntityType.AchievementTrigger: return AchievementTriggerEntity.ReadInvTriggerObserveStats(stream);
                case EntityType.MovableBlockTrigger: return MovableBlockTriggerEntity.ReadInvTriggerObserveStats(stream);
                case EntityType.AcidTrigger: return AcidityTriggerEntity.ReadTriggerObserveStats(stream);
                case EntityType.WeightTrigger: return WeightTriggerEntity.ReadTriggerObserveStats(stream);
                case EntityType.TemperatureTrigger: return TemperatureTriggerEntity.ReadTriggerObserveStats(stream);
                case EntityType.ShotFluidEntity: return ShotFluidEntity.ReadShotObserveStats(stream);
                default:
                    throw new Exception("Unsupported entity type: " + entType);
            }
        }



        #endregion


        #region TIME TRAVEL


        /// <summary> Returns the number of bool saving slots </summary>
        public short GetBoolStateCount(StateType stateType)
        {
            switch (stateType)
            {
                case StateType.LogicState: return this.GetBoolLogicStateCount();
                case StateType.PhysicsState: return this.GetBoolPhysicsStateCount();
            }
            // Types without a case, and short or physics combinations that have no short slots,
            // report zero slots.
            return 0;
        }
        /// <summary> Returns the number of short saving slots </summary>
        public short GetShortStateCount(StateType stateType)
        {
            switch (stateType)
            {
                case StateType.LogicState: return this.GetShortLogicStateCount();
            }
            return 0;
        }
        /// <summary> Returns the number of float saving slots </summary>
        public short GetFloatStateCount(StateType stateType)
        {
            switch (stateType)
            {
                case StateType.LogicState: return this.GetFloatLogicStateCount();
                case StateType.PhysicsState: return this.GetFloatPhysicsStateCount();
            }
            return 0;
        }

        /// <summary> Saves the current state into the storage arrays </summary>
        public void SaveState(StateType stateType,
            bool[] boolStates, short[] shortStates, float[] floatStates,
            int boolOffset, int shortOffset, int floatOffset)
        {
            switch (stateType)
            {
                case StateType.LogicState: this.SaveLogicStates(boolStates, shortStates, floatStates, boolOffset, shortOffset, floatOffset); break;
                // Physics state has no short slots, so the short arrays and offsets are not passed
                // on.
                case StateType.PhysicsState: this.SavePhysicsStates(boolStates, floatStates, boolOffset, floatOffset); break;
            }
        }
        /// <summary> Interpolates and sets the state using the values of the two input arrays </summary>
        public void SetState(StateType stateType, float frame2Weight,
            bool[] boolStates, short[] shortStates, float[] floatStates,
            int boolOffsetF1, int boolOffsetF2, int shortOffsetF1, int shortOffsetF2, int floatOffsetF1, int floatOffsetF2)
        {
            switch (stateType)
            {
                case StateType.LogicState: this.SetLogicStates(frame2Weight, boolStates, shortStates, floatStates, boolOffsetF1, boolOffsetF2, shortOffsetF1, shortOffsetF2, floatOffsetF1, floatOffsetF2); break;
                // F1 and F2 offsets point to the two saved frames; frame2Weight blends between
                // them.
                case StateType.PhysicsState: SetPhysicsStates(frame2Weight, boolStates, floatStates, boolOffsetF1, boolOffsetF2, floatOffsetF1, floatOffsetF2); break;
            }
        }

        /// <summary> Returns the number of bool saving slots </summary>
        protected virtual short GetBoolLogicStateCount() { return 0; }
        /// <summary> Returns the number of short saving slots </summary>
        protected virtual short GetShortLogicStateCount() { return 0; }
        /// <summary> Returns the number of float saving slots </summary>
        protected virtual short GetFloatLogicStateCount() { return 0; }

        /// <summary> Saves the current state into the storage arrays </summary>
        protected virtual void SaveLogicStates(bool[] boolStates, short[] shortStates, float[] floatStates,
            int boolOffset, int shortOffset, int floatOffset) { }
        /// <summary> Interpolates and sets the state using the values of the two input arrays </summary>
        protected virtual void SetLogicStates(float frame2Weight,
            bool[] boolStates, short[] shortStates, float[] floatStates,
            int boolOffsetF1, int boolOffsetF2, int shortOffsetF1, int shortOffsetF2, int floatOffsetF1, int floatOffsetF2) { }

        /// <summary> Returns the number of bool saving slots </summary>
        protected virtual short GetBoolPhysicsStateCount() { return 0; }
        /// <summary> Returns the number of float saving slots </summary>
        protected virtual short GetFloatPhysicsStateCount() { return 0; }

        /// <summary> Saves the current state into the storage arrays </summary>
        protected virtual void SavePhysicsStates(bool[] boolStates, float[] floatStates,
            int boolOffset, int floatOffset) { }
        /// <summary> Interpolates and sets the state using the values of the two input arrays </summary>
        protected virtual void SetPhysicsStates(float frame2Weight,
            bool[] boolStates, float[] floatStates,
            int boolOffsetF1, int boolOffsetF2, int floatOffsetF1, int floatOffsetF2) { }

        /// <summary> Interpolates helper </summary>
        public static float Interpolate(float val1, float val2, float pos)
        {
            // Linear blend: pos 0 gives val1 and pos 1 gives val2. For example, 2 and 6 at pos
            // 0.25 give 3. Pos outside 0..1 extrapolates.
            return val1 * (1 - pos) + val2 * (pos);
        }
        /// <summary> Interpolates helper </summary>
        public static Vector3 Interpolate(Vector3 val1, Vector3 val2, float pos)
        {
            return val1 * (1 - pos) + val2 * (pos);
        }

        #endregion

        /// <summary> Catch bad entity exceptions </summary>
        public virtual void OnPhysicEngineFault(PhysicEngineFaultType faultType)
        {
            GameManager.Logger.LogError(this.ToString(), "", "Unhandled PhysicEngineFault: " + faultType, 0);
            // Subclasses that expect faults should override this, since the base logs and asserts
            // for every fault.
            System.Diagnostics.Debug.Assert(false, "Unhandled  PhysicEngineFault " + faultType + " for " + this.Type.ToString() + "-Entity " + this.ToString());
        }
    }
}
