using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid
{
    /// <summary>
    /// Spawner that owns a fixed pool of worker entities and releases one at a random interval
    /// while enabled, up to a spawn limit.
    /// </summary>
    public class MagicSpawnEntity : OrientedEntity
    {
        public const int DRAWORDER = 1001;

        protected readonly MagicSpawnTile entityParameters;
        private Entity[] childSpawnMagics;
        private short totalSpawnNumber;
        public bool IsEnabled;

        protected BoundingBox boundingBox;

        protected override bool _isCollidableBodyParent { get { return false; } }
        protected override EntityType _type { get { return EntityType.None; } }
        protected override bool _needUpdate { get { return true; } }
        protected override bool _isStatic { get { return false; } }
        protected override bool _causesCollisions { get { return false; } }

        public override Vector3 Position {
            get { return _pos; }
            protected set
            {
                _pos = value;
                // Box scales with Scale here, whereas the constructor builds it unscaled.
                boundingBox = new BoundingBox(_pos, _pos + new Vector3(GameConstants.BlockSize) * Scale);
            }
        }

        public void SetPos(Vector3 pos) {            
            Position = pos;
        }

        public override BoundingBox BoundingBox {
            get { return boundingBox; }
        }

        //Stuff for managing magic spawning
        private float timeToNextMagic = 0;
        private LinkedList<IMagicEntity> magicSpawnBuffer = new LinkedList<IMagicEntity>();

        public MagicSpawnEntity(Vector3 _pos, FluidScene scene, MagicSpawnTile entityParameters, short blockId)
            : base(_pos, scene, null, 1, null, -1, blockId, null) {

            this.boundingBox = new BoundingBox(_pos, _pos + new Vector3(1, 1, 1) * GameConstants.BlockSize);
            this.entityParameters = entityParameters;
            totalSpawnNumber = 0;

            //Create our magic spawn buffer
            this.childSpawnMagics = new Entity[entityParameters.MaxActiveMagics + entityParameters.ExtraSpawnBuffer];
            for (int i = 0; i < childSpawnMagics.Length; i++)
            {
                WorkerMagicEntity newMagic = new WorkerMagicEntity(
                    this.Position, scene, entityParameters.Path, -1, WorkerMagicEntity.ConstructionMagicState.Dead);

                // Dying workers are moved to the back of the buffer, which makes the free scan
                // prefer the ones that have been dead longest.
                newMagic.OnDied += new MagicFluidEntityEvent(OnMagicDied);

                childSpawnMagics[i] = newMagic;

                // Spawnbuffer starts as completly free
                magicSpawnBuffer.AddFirst(newMagic);
            }

            ActiveRenderStages = 4;
            DrawOrder = DRAWORDER;

            IsEnabled = entityParameters.StartEnabled;
        }

        public override Entity[] GetChildrenEntities()
        {
            return childSpawnMagics;
        }

        public override void UpdateState(float deltaSec) {
            //Check if we're enabled and able to spawn any more
            if (IsEnabled && (entityParameters.MaxSpawns == -1 || totalSpawnNumber < entityParameters.MaxSpawns))
            { 
                timeToNextMagic -= deltaSec;
                // The timer starts at 0, so the first spawn happens on the first enabled update.
                // While the active limit blocks spawning, the timer keeps going negative and a
                // spawn fires as soon as a slot frees.
                if (timeToNextMagic <= 0)
                {
                    //Check if we have enough active magics to spawn new one(won't ever be the case unless we're sitting on one desactivated for a while)
                    if (GetActiveMagicCount() < entityParameters.MaxActiveMagics)
                    {
                        //Grab next free magic
                        WorkerMagicEntity nextMagic = PollNextFreeFluid();

                        //Magic exist in buffer
                        if (nextMagic != null) {

                            //Relocate magic
                            nextMagic.Reset(this.Position);
                            // Reset before OnSpawned, and added to the scene only after both.
                            nextMagic.OnSpawned();
                            
                            //Add to active
                            scene.AddEntity(nextMagic);
                            // Counts only successful spawns; a frame with no free worker neither
                            // counts nor restarts the timer.
                            totalSpawnNumber++;

                            //We're just spawned one, set to wait for another magic
                            timeToNextMagic = QUARAREN.Helper.GetRandomSingle(entityParameters.MinSpawnFrequency, entityParameters.MaxSpawnFrequency); 
                        } 
                    }
                }
            }

            base.UpdateState(deltaSec);
        }

        /// <summary>
        /// Keeps track of all the magic children
        /// if Smaller than what we want, we can use the magic here
        /// </summary>
        private WorkerMagicEntity PollNextFreeFluid()
        {
            //If we reach here, we have enough magics available to spawn one fluid
            foreach (WorkerMagicEntity magic in magicSpawnBuffer)
            {
                // Free means both not spawned and Dead; a worker that is despawned but still dying
                // is not reused yet.
                if (!magic.IsSpawned && magic.CurrentMagicState == WorkerMagicEntity.ConstructionMagicState.Dead)
                {
                    return magic;
                }
            }

            return null;
        }

        /// <summary>
        /// Grab the number of active magics we currently have children of
        /// </summary>
        /// <returns></returns>
        private int GetActiveMagicCount() 
        {
            int numberOfActives = 0;
            foreach (WorkerMagicEntity magic in magicSpawnBuffer)
            {
                // Counterpart of the free test: anything spawned or not Dead counts as active.
                if (magic.IsSpawned || magic.CurrentMagicState != WorkerMagicEntity.ConstructionMagicState.Dead)
                {
                    numberOfActives++;
                }
            }

            return numberOfActives;
        }

        private void OnMagicDied(IMagicEntity deadEntity)        
        {
            // Remove and AddLast on a linked list is O(n) for the lookup; it reorders the buffer
            // and never changes its size.
            magicSpawnBuffer.Remove(deadEntity);
            magicSpawnBuffer.AddLast(deadEntity);
        }

        protected override short GetShortLogicStateCount()
        {
            // One short slot, used for the spawn count.
            return 1; // total spawn #
        }

        protected override void SaveLogicStates(bool[] boolStates, short[] shortStates, float[] floatStates,
            int boolOffset, int shortOffset, int floatOffset)
        {
            shortStates[shortOffset] = totalSpawnNumber;
            base.SaveLogicStates(boolStates, shortStates, floatStates, boolOffset, shortOffset, floatOffset);
        }

        protected override void SetLogicStates(float frame2Weight, bool[] boolStates, short[] shortStates, float[] floatStates, int boolOffsetF1, int boolOffsetF2, int shortOffsetF1, int shortOffsetF2, int floatOffsetF1, int floatOffsetF2)
        {
            // Restores only the first frame's value; a count is not interpolated between frames.
            totalSpawnNumber = shortStates[shortOffsetF1];
            base.SetLogicStates(frame2Weight, boolStates, shortStates, floatStates, boolOffsetF1, boolOffsetF2, shortOffsetF1, shortOffsetF2, floatOffsetF1, floatOffsetF2);
        }
    }
}
