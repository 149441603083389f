/*
 * Reuses a fixed set of small lava or acid fluid entities, all created in the constructor, instead
 * of allocating new ones. GetFreeMiniFluid rotates the queue so the entity handed out least
 * recently is recycled, puts it back into the scene or resets it, and places it beside its parent.
 * Spawning is capped at 10 per frame and 20 per rolling three seconds. Update must run once per
 * frame to reset the per-frame count and drop timestamps older than three seconds.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Linq;

namespace ProjectFluid
{
    public class MiniFluidPool
    {
        readonly FluidScene scene;
        readonly Queue<FluidEntity> entities = new Queue<FluidEntity>();
    
        private int minisCreatedThisFrame = 0;
        const float MINI_ADDITIONAL_SPAWN_DIST = 0.2f;
        const float MINI_FLUID_MASS = 0.1f;
        /// <summary>
        /// Scene times of recent spawns, oldest first; its length is the count used for the
        /// 20-per-window cap.
        /// </summary>
        Queue<float> fluidSpawnTimestamps = new Queue<float>();

        public List<FluidEntity> GetEntities() {
            return entities.ToList();
        }

        public MiniFluidPool(FluidScene _scene, int capacity, bool lava)
        {
            this.scene = _scene;
            for (int i = 0; i < capacity; i++)
            {
                if (lava) entities.Enqueue(new LavaFluidEntity(Vector3.Zero, scene, MINI_FLUID_MASS, false, 1.0f, false, true));
                else entities.Enqueue(new AcidFluidEntity(Vector3.Zero, scene, MINI_FLUID_MASS, false, 1.0f, false, true));
            }
        }

        public FluidEntity GetFreeMiniFluid(Vector3 miniPos, Vector3 miniPosDir, float parentScale, Vector3 miniVel, float newFactor)
        {
            // Returns null once 10 minis were spawned since the last Update, or 20 in the last
            // three scene seconds.
            if (minisCreatedThisFrame >= 10 || fluidSpawnTimestamps.Count >= 20) return null;

            if (entities.Count == 0) return null;

            // Dequeue then enqueue moves the entity to the back, so the next call takes the one
            // used longest ago, even if it is still live in the scene.
            FluidEntity entity = entities.Dequeue();
            entities.Enqueue(entity);

            GameManager.Renderer.Lighting.EffectLights.AbandonEffectLight(entity);

            entity.Factor = newFactor;
            entity.SetPosition(miniPos);

            // An entity not yet in the scene is added, unless it still has a delete pending, in
            // which case no mini is returned.
            if (!scene.ContainsEntityOrAddPlanned(entity))
            {
                if (scene.EntityDeletePlanned(entity))
                    return null;
                scene.AddEntity(entity, false);
            }
            else
            {
                // Already in the scene: it is reset and woken rather than added a second time.
                entity.MiniFluidDisappearEffect();
                entity.WakeUp();
            }

            entity.UpdateVisualization(0.001f);
            
            // Offsets the body from miniPos along miniPosDir by both scales plus 0.2; e.g. scale
            // 0.3 and parentScale 1 give 1.5 times miniPosDir.
            entity.SetBodyPosVel(miniPos + miniPosDir * (entity.Scale+parentScale+MINI_ADDITIONAL_SPAWN_DIST), miniVel);
            entity.SetBodyMass(MINI_FLUID_MASS);

            minisCreatedThisFrame++;
            fluidSpawnTimestamps.Enqueue(scene.SceneRunningTime);
            return entity;
        }

        public void Update(float deltaSec)
        {
            minisCreatedThisFrame = 0;
            while (fluidSpawnTimestamps.Count > 0 && scene.SceneRunningTime - fluidSpawnTimestamps.Peek() > 3f)
                fluidSpawnTimestamps.Dequeue();
        }
    }
}
