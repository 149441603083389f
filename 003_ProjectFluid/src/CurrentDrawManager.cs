/*
 * Draws electric currents between connected conductive entities as camera-facing quads and drives
 * their lightning. Add and Remove only buffer pairs. Update registers the manager for draw stage
 * 3, where Draw first applies the buffers to the connection map. It then culls by zone bits and
 * visibility, draws full-strength links under one shared STRENGTH and weaker links one by one, and
 * finally lets visible links draw lightning. Begin, SetStrength and DrawSingleAssumeStateSet let
 * other code draw single links with the same effect, while DrawSingle sets up all state itself.
 */
using QUARAREN;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace ProjectFluid
{
    public class CurrentDrawManager : ICustomDrawable
    {
        /// <summary>
        /// Live connections, changed only in Draw and Clear, so the map is not modified by Add or
        /// Remove while Draw enumerates it.
        /// </summary>
        Dictionary<EntityPair, CurrentConnection> connections;

        public readonly Effect effect;

        private VertexPositionTexture[] verts;

        public static Vector3 DEFAULT_CURRENT_COLOR = new Vector3(2.1f, 2.1f, 3f);
        public static Vector3 STRESSED_CURRENT_COLOR = new Vector3(2.1f, 0.0f, 0.0f);

        public readonly LightningManager LightningManager;

        public CurrentDrawManager()
        {
            this.LightningManager = new LightningManager();
            this.connections = new Dictionary<EntityPair, CurrentConnection>();
            // One effect instance is shared by every method here, so a parameter set by one call
            // stays in place for the next.
            this.effect = GameManager.EffectManager.Get("Current");
            this.verts = new[]{
                    new VertexPositionTexture(Vector3.Zero, new Vector2(0 , 0)),
                    new VertexPositionTexture(Vector3.Zero, new Vector2(0 , 1)),
                    new VertexPositionTexture(Vector3.Zero, new Vector2(1 , 1)),
                    new VertexPositionTexture(Vector3.Zero, new Vector2(1 , 0)),
                };
        }

        /// <summary>
        /// Resets everything, including pending adds and removals, so nothing queued before the
        /// call is applied by the next Draw.
        /// </summary>
        public void Clear()
        {
            this.connections.Clear();

            this.LightningManager.Clear();

            this.tempConnectionsA.Clear();
            this.tempConnectionsB.Clear();

            this.connsToAdd.Clear();
            this.connsToRemove.Clear();
        }

        public void Update(float elapsedSeconds, EntityDrawList Sorted)
        {
            // Only registers this object at stage 3; all per-frame work happens in Draw.
            Sorted.Add(3, this);
        }

        public void SetStrength(float f)
        {
            this.effect.Parameters["STRENGTH"].SetValue(f);
            // The pass is applied again because a changed parameter reaches the device only when a
            // pass is applied.
            this.effect.CurrentTechnique.Passes[0].Apply();
        }

        /// <summary>
        /// Expects Begin or Draw to have set the technique and applied a pass. The side vector is
        /// the cross product of the camera-to-endpoint ray and the link direction, so it is
        /// perpendicular to both and the strip faces the camera. Offsets of plus and minus
        /// thickness make the strip 2 × thickness wide. If the camera lies on the link's line, the
        /// cross product is zero and normalizing it gives non-finite corners.
        /// </summary>
        public void DrawSingleAssumeStateSet(Vector3 centerA, Vector3 centerB, float thickness)
        {
            Vector3 cameraPos = GameManager.Camera.Position;
            Vector3 linkDir = centerA - centerB;

            Vector3 camToA = centerA - cameraPos;
            Vector3 HalfHor = Vector3.Cross(camToA, linkDir);
            HalfHor.Normalize();
            HalfHor *= thickness;

            // Computed again at B rather than reusing A's vector, so each end faces the camera
            // from its own position.
            Vector3 camToB = centerB - cameraPos;
            Vector3 HalfHorB = Vector3.Cross(camToB, linkDir);
            HalfHorB.Normalize();
            HalfHorB *= thickness;


            this.verts[0].Position = centerA + HalfHor; // -1, -1
            this.verts[1].Position = centerA - HalfHor; // +1, -1
            this.verts[2].Position = centerB - HalfHorB; // +1, +1
            this.verts[3].Position = centerB + HalfHorB; // -1, +1

            DebugRenderer R = GameManager.Renderer;
            GraphicsDevice GraphicsDevice = R.GraphicsDevice;
            GraphicsDevice.DrawUserIndexedPrimitives<VertexPositionTexture>(
                 PrimitiveType.TriangleList,
                 this.verts, 0, 4,
                 ArbitraryQuad.indices, 0, 2);
        }

        /// <summary>
        /// Tapered variant. For example, thicknessA 0.05 and thicknessB 0.01 give widths of 0.1 at
        /// A and 0.02 at B.
        /// </summary>
        public void DrawSingleAssumeStateSet(Vector3 centerA, Vector3 centerB, float thicknessA, float thicknessB)
        {
            Vector3 cameraPos = GameManager.Camera.Position;
            Vector3 linkDir = centerA - centerB;

            Vector3 camToA = centerA - cameraPos;
            Vector3 HalfHor = Vector3.Cross(camToA, linkDir);
            HalfHor.Normalize();
            HalfHor *= thicknessA;

            Vector3 camToB = centerB - cameraPos;
            Vector3 HalfHorB = Vector3.Cross(camToB, linkDir);
            HalfHorB.Normalize();
            HalfHorB *= thicknessB;


            this.verts[0].Position = centerA + HalfHor; // -1, -1
            this.verts[1].Position = centerA - HalfHor; // +1, -1
            this.verts[2].Position = centerB - HalfHorB; // +1, +1
            this.verts[3].Position = centerB + HalfHorB; // -1, +1

            DebugRenderer R = GameManager.Renderer;
            GraphicsDevice GraphicsDevice = R.GraphicsDevice;
            GraphicsDevice.DrawUserIndexedPrimitives<VertexPositionTexture>(
                 PrimitiveType.TriangleList,
                 this.verts, 0, 4,
                 ArbitraryQuad.indices, 0, 2);
        }

        public bool IsHighQuality()
        {
            // Level 0 selects the plain techniques, and any higher level selects the depth-aware
            // ones.
            return GameManager.GameGraphics.LightningQualityLevel > 0;
        }

        private void SetTechnique(bool bubble = false, bool lightning = false)
        {
            // When bubble and lightning are both set, bubble takes precedence.
            if (!this.IsHighQuality())
            {
                if (bubble)
                {
                    this.effect.CurrentTechnique = effect.Techniques["Technique_Bubble"];
                }
                else
                {
                    this.effect.CurrentTechnique = effect.Techniques[lightning ? "Technique_Lightning" : "Technique_Normal"];
                }
            }
            else
            {
                DebugRenderer Renderer = GameManager.Renderer;
                // The depth-aware techniques sample the "DepthG" target, so it must already be in
                // the renderer's semantic cache when drawing at high quality.
                RenderTarget2D depthGTarget = Renderer.SemanticTargetCache["DepthG"];
                this.effect.Parameters["DEPTHG_TEX"].SetValue(depthGTarget);

                if (bubble)
                {
                    this.effect.CurrentTechnique = effect.Techniques["Technique_Bubble_DepthAware"];
                }
                else
                {
                    this.effect.CurrentTechnique = effect.Techniques[lightning ? "Technique_Lightning_DepthAware" : "Technique_Normal_DepthAware"];
                }
            }
        }

        /// <summary>
        /// Initializes the effect  and sets up a few effect parameters.
        /// </summary>
        public void Begin(Vector3? color = null, bool bubble = false, bool lightning = false)
        {
            EffectParameters.SetupStandardEffectParameters_NoWorld(this.effect);
            // Without a color this uses (2.3, 2.3, 3), which differs from the
            // DEFAULT_CURRENT_COLOR that Draw uses.
            this.effect.Parameters["COLOR"].SetValue(
                color.GetValueOrDefault(new Vector3(2.3f, 2.3f, 3f)));
            this.SetTechnique(bubble, lightning);
            // Commits technique and parameters. Callers can then vary STRENGTH through SetStrength
            // and draw with DrawSingleAssumeStateSet.
            this.effect.CurrentTechnique.Passes[0].Apply();
        }

        /// <summary>
        /// Self-contained: it sets standard parameters, color, strength and technique and applies
        /// the pass on every call, so it needs no prior state but costs more per link than the
        /// Begin path.
        /// </summary>
        public void DrawSingle(Vector3 centerA, Vector3 centerB, float strength, float thickness, Vector3? color = null, bool bubble = false, bool lightning = false)
        {
            EffectParameters.SetupStandardEffectParameters_NoWorld(this.effect);

            Vector3 C = GameManager.Camera.Position;
            Vector3 ZZZ = centerA - centerB;

            Vector3 e10 = centerA - C;
            Vector3 HalfHor = Vector3.Cross(e10, ZZZ);
            HalfHor.Normalize();
            HalfHor *= thickness;

            Vector3 e22 = centerB - C;
            Vector3 HalfHorB = Vector3.Cross(e22, ZZZ);
            HalfHorB.Normalize();
            HalfHorB *= thickness;


            this.verts[0].Position = centerA + HalfHor; // -1, -1
            this.verts[1].Position = centerA - HalfHor; // +1, -1
            this.verts[2].Position = centerB - HalfHorB; // +1, +1
            this.verts[3].Position = centerB + HalfHorB; // -1, +1

            this.effect.Parameters["COLOR"].SetValue(
                color.GetValueOrDefault(new Vector3(2.3f, 2.3f, 3f)));
            this.effect.Parameters["STRENGTH"].SetValue(strength);

            this.SetTechnique(bubble, lightning);

            this.effect.CurrentTechnique.Passes[0].Apply();

            DebugRenderer R = GameManager.Renderer;
            GraphicsDevice GraphicsDevice = R.GraphicsDevice;
            GraphicsDevice.DrawUserIndexedPrimitives<VertexPositionTexture>(
                 PrimitiveType.TriangleList,
                 this.verts, 0, 4,
                 ArbitraryQuad.indices, 0, 2);
        }

        readonly List<CurrentConnection> tempConnectionsA = new List<CurrentConnection>();
        readonly List<CurrentConnection> tempConnectionsB = new List<CurrentConnection>();

        /// <summary>
        /// Disposes the connection before dropping it. A missing key returns without any effect.
        /// </summary>
        private void SafeRemoveConnection(EntityPair key)
        {

            CurrentConnection con;
            if(!this.connections.TryGetValue(key, out con))
            {
                return;
            }

            if(con != null)
            {
                con.Dispose();
            }

            this.connections.Remove(key);
        }

        public void Draw(float elapsedSeconds, int stage)
        {
            // Pending adds are applied first. If the same pair also waits for removal, the old
            // connection is disposed and the removal consumed before the new one is added. A
            // remove followed by a re-add in one frame therefore yields a fresh connection and no
            // duplicate key in Dictionary.Add.
            while(this.connsToAdd.Count > 0)
            {
                EntityPair connKey = this.connsToAdd[0];
                if (this.connsToRemove.Contains(connKey))
                {
                    this.SafeRemoveConnection(connKey);
                    this.connsToRemove.Remove(connKey);
                }

                this.connections.Add(connKey, new CurrentConnection(connKey.A, connKey.B));
                this.connsToAdd.RemoveAt(0);
            }

            // Remaining removals run after the adds; any removal consumed above is already gone
            // from the buffer.
            while(this.connsToRemove.Count > 0)
            {
                this.SafeRemoveConnection(this.connsToRemove[0]);
                this.connections.Remove(this.connsToRemove[0]);
                this.connsToRemove.RemoveAt(0);
            }

            EffectParameters.SetupStandardEffectParameters_NoWorld(this.effect);

            // Default arguments select the normal technique for the quads; lightning switches
            // technique later.
            this.SetTechnique();

            ThreadSafeRandom rand = GameManager.rand;

            bool anythingLightning = false;

            // Half-width of every quad drawn here.
            float thickness = 0.03f;


            float lightningFreq = 6f;
            // Per-frame chance of lightning on each eligible link. At 60 frames per second
            // elapsedSeconds is about 0.0167, giving about 0.1. A frame longer than 1/6 s pushes
            // the value above 1, so every eligible link then gets lightning.
            float chanceLightning = lightningFreq * elapsedSeconds;

            this.tempConnectionsA.Clear();
            this.tempConnectionsB.Clear();
            this.effect.Parameters["COLOR"].SetValue(DEFAULT_CURRENT_COLOR);
            foreach (KeyValuePair<EntityPair, CurrentConnection> kvp in this.connections)
            {
                float strength = kvp.Value.ConnectionStress;
                CurrentConnection con = kvp.Value;
                Entity A = con.Source;
                Entity B = con.Target;

                // Links already known to be visible are only zone-filtered. Other links also need
                // a frustum test, and only known-visible links can gain lightning.
                if (con.IsKnownVisible())
                {
                    // VisibleZoneBits of all ones means every zone is visible. Otherwise a link
                    // counts if either endpoint shares a zone bit with it.
                    if (GameManager.Scene.VisibleZoneBits == uint.MaxValue || (GameManager.Scene.VisibleZoneBits & (A.ZoneBits | B.ZoneBits)) != 0u)
                    {
                        Debug.Assert((A as ICurrentConnectionEnd) != null, "(A as ICurrentConnectionEnd) == null");
                        Debug.Assert((B as ICurrentConnectionEnd) != null, "(B as ICurrentConnectionEnd) == null");

                        if (con.CanHaveMoreLighting() && chanceLightning > rand.NextDouble())
                        {
                            con.AddLightning();
                        }

                        // Strength above 0.99 counts as full, so these links share a STRENGTH of 1
                        // instead of each getting its own value.
                        if (con.Strength > 0.99f)
                        {
                            tempConnectionsA.Add(con);
                        }
                        else
                        {
                            tempConnectionsB.Add(con);
                        }

                        // Only known-visible links can start the lightning pass below.
                        anythingLightning = anythingLightning || con.HasLighting();
                    }
                }
                else
                {
                    if (GameManager.Scene.VisibleZoneBits == uint.MaxValue || (GameManager.Scene.VisibleZoneBits & (A.ZoneBits | B.ZoneBits)) != 0u)
                    {
                        Vector3 VA = A.Position;
             Vector3 VB = B.Position;
             // Axis-aligned box spanning both entity positions. For example, (0,2,1) and (3,0,1)
             // give min (0,0,1) and max (3,2,1). The box uses Position, not the charge centers the
             // quads are drawn between.
             BoundingBox bBox = new BoundingBox(new Vector3(Math.Min(VA.X, VB.X), Math.Min(VA.Y, VB.Y), Math.Min(VA.Z, VB.Z)),
                                                     new Vector3(Math.Max(VA.X, VB.X), Math.Max(VA.Y, VB.Y), Math.Max(VA.Z, VB.Z)));
                        if (GameManager.Camera.CullFrustum.Intersects(bBox))
                        {
                            if (con.Strength > 0.99f)
                            {
                                tempConnectionsA.Add(con);
                            }
                            else
                            {
                                tempConnectionsB.Add(con);
                            }

                            //we dont add lightning here, this is just an early estimation
                        }
                    }
                }
            }

            {
                int n = this.tempConnectionsA.Count;
                if (n > 0)
                {
                    // One Apply covers all full-strength links, since nothing in the effect
                    // changes between their draws.
                    this.effect.Parameters["STRENGTH"].SetValue(1.0f);
                    this.effect.CurrentTechnique.Passes[0].Apply();

                    for (int i = 0; i < n; i++)
                    {
                        CurrentConnection con = this.tempConnectionsA[i];

                        Entity A = con.Source;
                        Entity B = con.Target;

                        this.DrawSingleAssumeStateSet(
                            ((ICurrentConnectionEnd)A).ChargeCenter,
                            ((ICurrentConnectionEnd)B).ChargeCenter,
                            thickness);
                    }
                }
            }
            {
                int n = this.tempConnectionsB.Count;
                if (n > 0)
                {
                    for (int i = 0; i < n; i++)
                    {
                        CurrentConnection con = this.tempConnectionsB[i];

                        Entity A = con.Source;
                        Entity B = con.Target;

                        // Each partial link sets its own strength and applies the pass again
                        // before drawing.
                        this.effect.Parameters["STRENGTH"].SetValue(con.Strength);
                        this.effect.CurrentTechnique.Passes[0].Apply();

                        this.DrawSingleAssumeStateSet(
                            ((ICurrentConnectionEnd)A).ChargeCenter,
                            ((ICurrentConnectionEnd)B).ChargeCenter,
                            thickness);
                    }
                }
            }

            // Emptied after use, so the lists hold no connection references until the next Draw.
            this.tempConnectionsA.Clear();
            this.tempConnectionsB.Clear();

            if (anythingLightning)
            {
                // The technique is switched here without applying a pass; the lightning drawing
                // itself happens in UpdateDrawLightning.
                this.effect.CurrentTechnique =
                    effect.Techniques[this.IsHighQuality() ? "Technique_Lightning_DepthAware" : "Technique_Lightning"];

                foreach (KeyValuePair<EntityPair, CurrentConnection> kvp in this.connections)
                {
                    CurrentConnection conn = kvp.Value;
                    // Lightning is updated and drawn only for known-visible links, even when other
                    // links passed the frustum test.
                    if (conn.IsKnownVisible())
                    {
                        conn.UpdateDrawLightning(elapsedSeconds, true);
                    }
                }
            }
        }

        /// <summary>
        /// Looks the pair up in the given order. A missing connection throws
        /// InvalidOperationException unless ignoreError is set. Pairs still in the add buffer are
        /// not yet in the map, so marking them before the next Draw fails.
        /// </summary>
        public void MarkVisible(Entity a, Entity b, bool ignoreError = false)
        {
            Debug.Assert(a.GetConductiveComp() != null && b.GetConductiveComp() != null);

            CurrentConnection con;
            if(this.connections.TryGetValue(new EntityPair(a, b), out con))
            {
                con.MarkVisible();
            }
            else
            {
                Debug.Assert(!this.connections.TryGetValue(new EntityPair(b, a), out con), "!connections.TryGetValue(new EntityPair(b, a), out con)");

                if (ignoreError)
                    return;

                throw new InvalidOperationException("connection doesn't exist");
            }
        }

        readonly List<EntityPair> connsToAdd = new List<EntityPair>();
        readonly List<EntityPair> connsToRemove = new List<EntityPair>();

        /// <summary>
        /// Only queues the pair, so the connection exists from the next Draw on. Adding a pair that
        /// is still live is allowed only while its removal is queued, and Draw turns that into a
        /// replacement.
        /// </summary>
        public void Add(Entity source, Entity target)
        {
            EntityPair entPair = new EntityPair(source, target);
            Debug.Assert(!this.connsToAdd.Contains(entPair), "Connection already in add-buffer");
            Debug.Assert(!this.connections.ContainsKey(entPair) ||
                         this.connsToRemove.Contains(entPair), "Connection already added and not in remove-buffer");
            this.connsToAdd.Add(entPair);
        }

        /// <summary>
        /// Removing a pair that is still only queued for adding cancels the add, so nothing is
        /// created or disposed. Otherwise the removal waits for the next Draw.
        /// </summary>
        public void Remove(Entity source, Entity target)
        {
            EntityPair entPair = new EntityPair(source, target);
            if (this.connsToAdd.Contains(entPair))
            {
                this.connsToAdd.Remove(entPair);
            }
            else
            {
                Debug.Assert(!this.connsToRemove.Contains(entPair), "Connection already in remove-buffer");
                Debug.Assert(this.connections.ContainsKey(entPair), "Connection not added");
                this.connsToRemove.Add(entPair);
            }
        }
    }
}
