/*
 * Sorts the scene's entities into one list per render stage index, plus one list per stage of
 * extra custom drawables, and then issues the draw calls one stage at a time. Comb reads each
 * entity's ActiveRenderStages bit mask and appends the entity to every stage list whose flag is
 * set. Reset clears all lists and combs again, so extras added with Add are lost on each Reset.
 * Draw and DrawReversedDrawOrder take a stage index n, pass the stage on as the bit 1 << n and
 * hand every call the frame's elapsedSeconds.
 */
using System.Collections.Generic;
using System.Linq;
using ProjectFluid;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace ProjectFluid
{
    /// <summary>
    /// Holds a form of the state of all visable entities in the scene.
    /// 
    /// Used by render to determine what and when to render. Filled by the scene.
    /// </summary>
    public class EntityDrawList
    {
        /// <summary>
        /// Indexed by stage. Comb writes up to index 14, so Renderer.NUM_RENDER_STAGES must be at
        /// least 15.
        /// </summary>
        protected List<Entity>[] ents;
        protected List<ICustomDrawable>[] extra;
        /// <summary>
        /// Passed unchanged to every Draw call made through this list. It is set by the constructor
        /// that takes entities and by Reset.
        /// </summary>
        public float elapsedSeconds;

        /// <summary>
        /// Creates an empty DrawList
        /// </summary>
        public EntityDrawList()
        {
            this.ents = new List<Entity>[Renderer.NUM_RENDER_STAGES];
            this.extra = new List<ICustomDrawable>[Renderer.NUM_RENDER_STAGES];
            for (int i = 0; i < this.ents.Length; i++)
            {
                this.ents[i] = new List<Entity>();
                this.extra[i] = new List<ICustomDrawable>();
            }
        }

        /// <summary>
        /// Creates a draw list from the given list of entities
        /// </summary>
        /// <param name="inents"></param>
        public EntityDrawList(List<Entity> inents, float _ElapsedSeconds)
            : this()
        {
            this.elapsedSeconds = _ElapsedSeconds;
            Comb(inents);
        }

        /// <summary>
        /// Resets the drawlist by scanning the given list
        /// </summary>
        /// <param name="inents"></param>
        public void Reset(List<Entity> inents, float _ElapsedSeconds)
        {
            this.elapsedSeconds = _ElapsedSeconds;
            Clear();
            Comb(inents);
        }

        /// <summary>
        /// Empties the draw list
        /// </summary>
        public void Clear()
        {
            for (int i = 0; i < ents.Length; i++)
            {
                this.ents[i].Clear();
                this.extra[i].Clear();
            }
        }

        /// <summary>
        /// Issues the draw calls
        /// </summary>
        /// <param name="iddraw"></param>
        public void Draw(int iddraw)
        {
            List<Entity> list = this.ents[iddraw];
            // List index n is drawn as stage bit n; for example, index 3 is drawn as stage 8.
            int stage = 1 << iddraw;
            for (int i = 0, len = list.Count; i < len; i++)
            {
                list[i].Draw(this.elapsedSeconds, stage, list, i);
            }

            // Custom drawables are drawn after all entities of the same stage. Only this method
            // draws them; DrawReversedDrawOrder skips them.
            List<ICustomDrawable> extraRef = this.extra[iddraw];
            for (int i = 0, len = extraRef.Count; i < len; i++)
            {
                extraRef[i].Draw(this.elapsedSeconds, stage);
            }
        }

        /// <summary>
        /// Draws the stage's entities in groups of equal DrawOrder, taking the groups from the end
        /// of the list backwards while keeping list order inside each group. Only adjacent entries
        /// form a group. Example with DrawOrders [1,1,2,2,2]: i = 4 scans back to index 2 and draws
        /// 2, 3 and 4. Then i becomes 2 and steps to 1, which scans back to 0 and draws 0 and 1.
        /// </summary>
        public void DrawReversedDrawOrder(int iddraw)
        {
            List<Entity> list = this.ents[iddraw];
            int stage = 1 << iddraw;
            for (int i = list.Count - 1; i >= 0; i--)
            {
                int actualDrawOrder = list[i].DrawOrder;
                int rangeBegin = i - 1;
                for (; rangeBegin >= 0; rangeBegin--)
                {
                    if(list[rangeBegin].DrawOrder != actualDrawOrder)
                    {
                        break;
                    }
                }
                // The scan stops either one entry before the run or at -1, so this step moves
                // forward onto the run's first entry.
                rangeBegin++;
                // After drawing a run, i is moved onto the run's start, so the next step of i
                // leaves the run and each entry is drawn once.
                for (int j = rangeBegin; j <= i; j++)
                {
                    list[j].Draw(this.elapsedSeconds, stage, list, j);
                }
                i = rangeBegin;
            }
        }

        /// <summary>
        /// Returns the total draw calls
        /// </summary>
        /// <returns></returns>
        public int TotalDrawCalls
        {
            // An entity combed into several stages is counted once per stage.
            get
            {
                int sum = 0;
                for (int i = 0; i < this.ents.Length; i++)
                {
                    sum += this.ents[i].Count;
                    sum += this.extra[i].Count;
                }
                return sum;
            }
        }

        public bool IsEmpty(int id)
        {
            return this.ents[id].Count == 0 &&
                this.extra[id].Count == 0;
        }

        /// <summary>
        /// Extras are not part of Comb, and Clear removes them, so they must be added again after
        /// every Reset.
        /// </summary>
        public void Add(int id, ICustomDrawable d)
        {
            this.extra[id].Add(d);
        }

        /// <summary>
        /// Appends without clearing, so calling it twice on the same list duplicates entries; Reset
        /// clears first. Each recognised flag adds the entity to its fixed stage list and is then
        /// masked off. The loop moves on to the next entity as soon as no bits are left, which
        /// skips the later checks. Bits outside these flags are ignored. Example: an entity with
        /// Ghost and SolidBumpMapped lands in lists 13 and 1 and stops after the SolidBumpMapped
        /// check.
        /// </summary>
        public void Comb(List<Entity> inents)
        {
            for (int i = 0; i < inents.Count; i++)
            {
                var ent = inents[i];
                var iddrawand = ent.ActiveRenderStages;

                if ((iddrawand & (int)GameRenderStages.Ghost) != 0)
                {
                    ents[13].Add(ent);
                    iddrawand &= ~(int)GameRenderStages.Ghost;
                }

                if ((iddrawand & (int)GameRenderStages.SolidBumpMapped) != 0)
                {
                    ents[1].Add(ent);
                    iddrawand &= ~(int)GameRenderStages.SolidBumpMapped;
                    if (iddrawand == 0) continue;
                }

                if ((iddrawand & (int)GameRenderStages.Liquid_In_RT) != 0)
                {
                    ents[8].Add(ent);
                    iddrawand &= ~(int)GameRenderStages.Liquid_In_RT;
                    if (iddrawand == 0) continue;
                }

                if ((iddrawand & (int)GameRenderStages.GeometryPrePass) != 0)
                {
                    ents[2].Add(ent);
                    iddrawand &= ~(int)GameRenderStages.GeometryPrePass;
                    if (iddrawand == 0) continue;
                }

                if ((iddrawand & (int)GameRenderStages.NormalDepth) != 0)
                {
                    ents[10].Add(ent);
                    iddrawand &= ~(int)GameRenderStages.NormalDepth;
                    if (iddrawand == 0) continue;
                }

                if ((iddrawand & (int)GameRenderStages.MainRT_Checker) != 0)
                {
                    ents[4].Add(ent);
                    iddrawand &= ~(int)GameRenderStages.MainRT_Checker;
                    if (iddrawand == 0) continue;
                }

                if ((iddrawand & (int)GameRenderStages.PP_Color) != 0)
                {
                    ents[5].Add(ent);
                    iddrawand &= ~(int)GameRenderStages.PP_Color;
                    if (iddrawand == 0) continue;
                }

                if ((iddrawand & (int)GameRenderStages.PP_Glow) != 0)
                {
                    ents[9].Add(ent);
                    iddrawand &= ~(int)GameRenderStages.PP_Glow;
                    if (iddrawand == 0) continue;
                }

                if ((iddrawand & (int)GameRenderStages.StandardDraw_LinearSampled) != 0)
                {
                    ents[11].Add(ent);
                    iddrawand &= ~(int)GameRenderStages.StandardDraw_LinearSampled;
                    if (iddrawand == 0) continue;
                }

                if ((iddrawand & (int)GameRenderStages.StandardDrawOrSrcColorScreenRT) != 0)
                {
                    ents[7].Add(ent);
                    iddrawand &= ~(int)GameRenderStages.StandardDrawOrSrcColorScreenRT;
                    if (iddrawand == 0) continue;
                }

                if ((iddrawand & (int)GameRenderStages.LightBlack) != 0)
                {
                    ents[3].Add(ent);
                    iddrawand &= ~(int)GameRenderStages.LightBlack;
                    if (iddrawand == 0) continue;
                }

                if ((iddrawand & (int)GameRenderStages.ShadowMap) != 0)
                {
                    ents[12].Add(ent);
                    iddrawand &= ~(int)GameRenderStages.ShadowMap;
                    if (iddrawand == 0) continue;
                }

                if ((iddrawand & (int)GameRenderStages.Custom) != 0)
                {
                    ents[14].Add(ent);
                    iddrawand &= ~(int)GameRenderStages.Custom;
                    if (iddrawand == 0) continue;
                }
            }
        }
    }
}
