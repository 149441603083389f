using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Linq;

namespace ProjectFluid
{
    /// <summary>
    /// A fixed ring of small block fragments made up front, the block counterpart of
    /// MiniFluidPool. Each request reuses the fragment that was handed out longest ago.
    /// </summary>
    public class ExplodedBlockPool
    {
        readonly FluidScene scene;
        readonly Queue<FreeBlockEntity> entities = new Queue<FreeBlockEntity>();

        private int blocksCreatedThisFrame = 0;
        const float EXPLODED_BLOCK_SCALE = 0.125f;

        public List<FreeBlockEntity> GetEntities() {
            return entities.ToList();
        }

        public ExplodedBlockPool(FluidScene _scene, int capacity)
        {
            this.scene = _scene;
            for (int i = 0; i < capacity; i++)
            {
                entities.Enqueue(new FreeBlockEntity(Vector3.Zero, scene, EXPLODED_BLOCK_SCALE, false, 0, false, false, isExplodedBlock: true));
            }
        }

        /// <summary>
        /// pos is the fragment centre. Within one frame each fragment is handed out at most once;
        /// past that, or with zero capacity, the result is null.
        /// </summary>
        public FreeBlockEntity GetFreeExplodedBlock(Vector3 pos, Vector3 vel)
        {
            if (blocksCreatedThisFrame >= entities.Count) return null;

            FreeBlockEntity entity = entities.Dequeue();
            entities.Enqueue(entity);

            entity.SetBodyPosVelActivate(pos - new Vector3(EXPLODED_BLOCK_SCALE * 0.5f), vel);

            if (!scene.ContainsEntityOrAddPlanned(entity))
            {
                if (scene.EntityDeletePlanned(entity))
                    return null;
                scene.AddEntity(entity, false);
            }

            blocksCreatedThisFrame++;
            return entity;
        }

        /// <summary>
        /// Must run once per frame; it resets the per-frame count.
        /// </summary>
        public void Update(float deltaSec)
        {
            blocksCreatedThisFrame = 0;
        }
    }
}
