#define DEBUG

using System;
using System.Diagnostics;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid
{
    /// <summary>
    /// Batches per-instance values of T into a dynamic vertex buffer and draws them all with one
    /// instanced call. Subclasses supply the vertex declaration, whose layout must match T.
    /// </summary>
    public abstract class Instancer<T>
        where T : struct //Should enforce blittable
    {
        protected T[] Cache;
        protected VertexDeclaration instanceVertexDeclaration;
        protected DynamicVertexBuffer vb;

        protected int CacheSize;
        protected int Cursor;
        protected int CacheGrowSize;
        protected int DirtyStart;
        protected int LastCursor;

        protected Renderer Renderer;
        protected ProjFluidLogger Logger;

        protected abstract void InitInstanceVertexDeclaration(); //Called when initializing the vb

        public Instancer(Renderer _Renderer, ProjFluidLogger _Logger, int _CacheSize)
        {
            Renderer = _Renderer;
            CacheSize = _CacheSize;
            Logger = _Logger;
            Cursor = CacheGrowSize = DirtyStart = 0;
            Debug.Assert(CacheSize > 0);
        }

        /// <summary>
        /// Returns false when the cache is full. The overflow is counted in CacheGrowSize, and the
        /// caller is expected to draw that instance some other way.
        /// </summary>
        public bool Add(ref T instanceVal)
        {
            if (Cache == null) InitCache();
            // Growth only happens once the cursor is back at zero, so instances already added this
            // frame are never lost by reallocation.
            GrowAsNeeded();

            if (Cursor == CacheSize)
            {
                // Counts the missed instances so the next growth can make room for all of them.
                CacheGrowSize++;
                return false;
            }

            Cache[Cursor++] = instanceVal;
            return true;
        }

        public bool Add(T instanceVal)
        {
            return Add(ref instanceVal);
        }

        #region REFERENCE, BINDING AND RETRIEVAL

        /// <summary>
        /// Draws all the elements in the instance data cache collection.
        /// Does not cache or effect materials. Send along values to this, or manage it yourself.
        /// </summary>
        /// <param name="mvb">The VB that contains the instanced geometry (key point: per-model data)</param>
        /// <param name="mib">IB that contains the instanced geometry</param>
        /// <param name="startIndex">The index to start drawing from in the mesh. Should be zero-based. Used only if drawAllVerts is false.</param>
        /// <param name="numVertices">The number of vertices to draw from the mesh. Used only if drawAllVerts is false.</param>
        /// <param name="primitiveCount">The number of primitives to draw from the mesh. Used only if drawAllVerts is false.</param>
        /// <param name="clear">Clears the instance cache for the next frame if true, otherwise marks all as dirty.</param>
        /// <param name="drawAllVerts">True to ignore start/count offsets from the input mesh</param>
        public void Dispatch(
            VertexBuffer mvb,
            IndexBuffer mib,
            bool clear = true,
            bool drawAllVerts = true,
            int baseVertex = -1,
            int minVertexIndex = -1,
            int numVertices = -1,
            int startIndex = -1,
            int primitiveCount = -1,
            int instanceStreamOffset = 0, //stream-to-stream
            int instanceDrawCountOverride = -1
            )
        {
            // The instance buffer is created on first draw, or again after a resize or a lost
            // device.
            if (vb == null) InitInstanceVB();
            GraphicsDevice graphics = Renderer.GraphicsDevice;

            bool doDelayedSetData = GameManager.SystemSettings.DrawInstancesDelayed;
            // In delayed mode the draw uses the previous frame's upload, so the count must be
            // LastCursor and not Cursor.
            int instanceDrawCount = doDelayedSetData ? LastCursor : Cursor;

            //Part 1: reload data
            if (!doDelayedSetData && Cursor > DirtyStart)
            {
                // The buffer must be unbound before SetData, because XNA refuses to set data on a
                // buffer that is still bound to the device.
                graphics.SetVertexBuffer(null); //clear binding to re-bind it after.
                vb.SetData(Cache, 0, Cursor, SetDataOptions.Discard);
            }

            //Part 3: Draw instanced primitives
            if (instanceDrawCount > 0)
            {
                // Stream 0 holds the per-vertex mesh, and stream 1 steps once per instance
                // (frequency 1).
                graphics.SetVertexBuffers( //At this point, we MUST define vertex buffers all over again (verteices and indexing)
                    mvb, //No offsets here.
                    new VertexBufferBinding(vb, instanceStreamOffset, 1)
                );

                graphics.Indices = mib;
                // Counts Cursor as the stat even in delayed mode, where the draw itself uses
                // LastCursor.
                Renderer.PushInstancedDrawCalls(Cursor);

                if(drawAllVerts) graphics.DrawInstancedPrimitives(
                    PrimitiveType.TriangleList,
                    0, 0,
                    mvb.VertexCount,
                    0,
                    mib.IndexCount / 3,
                    instanceDrawCountOverride == -1 ? instanceDrawCount : instanceDrawCountOverride);
                else graphics.DrawInstancedPrimitives(
                    PrimitiveType.TriangleList,
                    baseVertex,
                    minVertexIndex,
                    numVertices,
                    startIndex,
                    primitiveCount,
                    instanceDrawCountOverride == -1 ? instanceDrawCount : instanceDrawCountOverride);
            }

            //Part 2: re-load data after draw
            if (doDelayedSetData && Cursor > DirtyStart)
            {
                graphics.SetVertexBuffer(null); //clear binding to re-bind it after.
                vb.SetData(Cache, 0, Cursor, SetDataOptions.Discard);
            }

            //Housekeeping
            LastCursor = Cursor;
            // With clear false the entries stay in the cache, and DirtyStart marks them as already
            // uploaded.
            if (clear) Clear();
            else DirtyStart = Cursor;
        }

        public void Clear()
        {
            Cursor = DirtyStart = 0;
        }

        public int GetCount()
        {
            return Cursor;
        }

        #endregion

        #region RESOURCE MANAGEMENT
        /// <summary>
        /// Reallocates only when the cache is empty and some overflow happened since the last
        /// growth. Both the cache and the VB are recreated at the new size.
        /// </summary>
        protected void GrowAsNeeded() {
            //Does the active set of blocks exceed the cache capacity?
            if (Cursor == 0 && CacheGrowSize > 0) //Don't do it if there are things in the list or if we didn't exceed the precalc amt
            {
                ResetCache();
                int oldSize = CacheSize;
                CacheSize = GetNewSize(CacheSize, CacheGrowSize);
                Logger.LogInformation("Instancer.Add: need to grow cache from " + oldSize + " to " + CacheSize, (int)LogTraceVerbosity.MEDIUM);
                CacheGrowSize = 0; //Reset grow size delta tracking for this polling endpoint
                InitCache();
                DirtyStart = 0;
            }
        }
        /// <summary>
        /// Example: a size of 16 with 4 misses gives max(16+6, 24) = 24, and with 20 misses gives
        /// max(16+30, 24) = 46.
        /// </summary>
        private int GetNewSize(int currentSize, int unscaledGrowSize)
        {
            return Math.Max(currentSize + unscaledGrowSize * 3 / 2, currentSize * 3 / 2); //Allow growth of 50% every time we exceed here
        }
        /// <summary>
        /// Initializes (or re-initializes) the cache to a fresh one the size of CacheSize
        /// </summary>
        private void InitCache() { Cache = new T[CacheSize]; }
        private void InitInstanceVB()
        {
            if (instanceVertexDeclaration == null) InitInstanceVertexDeclaration();
            vb = new DynamicVertexBuffer(
                Renderer.GraphicsDevice,
                instanceVertexDeclaration,
                CacheSize,
                BufferUsage.WriteOnly);
            vb.ContentLost += new EventHandler<EventArgs>(onContentLost);
        }

        /// <summary>
        /// Drops the cache and buffer so both are rebuilt lazily; the instances already in the
        /// cache are lost.
        /// </summary>
        private void onContentLost(object sender, EventArgs e)
        {
            ResetCache(); //Triggers lazy initialize
        }

        /// <summary>
        /// Called when the cache is outgrown and scaling one of the geometry params.
        /// </summary>
        private void ResetCache()
        {
            // vb may already be null, before the first Dispatch or after a lost device, and is
            // then left as it is.
            Cache = null;
            if (vb != null) vb.Dispose();
            vb = null;
        }
        #endregion
    }
}
