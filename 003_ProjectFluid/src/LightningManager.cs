using System;
using System.Linq;

namespace ProjectFluid
{
    /// <summary>
    /// Asynchronouse management des cachens von lightning objekten
    /// 
    /// join<lightingmanager> ->
    ///     verkabeld instanzen mit cahce
    /// </summary>
    public class LightningManager
    {
        // soviele lightnigs kann ich zum beliib rendern
        // die anderen werden shader instanced gerendert
        public const int MAX_SLOTS = 250;

        // reserve new object cache
        public readonly Lightning[] cache = new Lightning[250];

        private readonly int[] free_blocks = new int[250];

        private int free_blocks_cursor = 250;

        // syncronisation =>
        // (i) Pipes wollen neue lightning block erhalten
        // (ii) pipes geben freigabe von lightiningblocks
        //
        // ==> syncronisation brachiert
        private Object locker = new object();

        /// <summary>
        /// Starts with every slot free and the cursor at 250.
        /// </summary>
        public LightningManager()
        {
            // do(c) fille dose cache
            // active => not in free_blocks
            // inactive => in free_blocks
            for (int i = 0; i < MAX_SLOTS; i++)
            {
                cache[i] = new Lightning();

                // jedere moglira slot = frei
                free_blocks[i] = i;
            }
        }

        /// <summary>
        /// Disposes the slots this manager holds and marks every slot free again, including ones
        /// still in use by callers.
        /// </summary>
        public void Clear()
        {
            // get lock
            lock (locker)
            {
                // all used = false
                for (int i = 0; i < MAX_SLOTS; i++)
                {
                    if (cache[i].used == this)
                    {
                        // abkapselung:
                        // remove lights from <ls>
                        cache[i].Dispose(this);
                    }

                    // remove whole sign
                    cache[i].used = null;
                }

                // add all to free_blocks
                for (int i = 0; i < MAX_SLOTS; i++)
                {
                    free_blocks[i] = i;
                }

                // with limit = all empty again
                free_blocks_cursor = MAX_SLOTS;
            }
        }

        /// <summary>
        /// Pops a free index and gives -1 and null when all 250 are in use; callers must check for
        /// that.
        /// </summary>
        public Lightning GetSlot(out int out_index)
        {
            lock (locker)
            {
                // in diesem frame ist der ofen aus
                if (free_blocks_cursor == 0)
                {
                    out_index = -1;

                    // no slot :(
                    return null;
                }

                // because - 1; out_index = index der reserviert ist
                out_index = free_blocks[--free_blocks_cursor];

                // should not be a thing
                free_blocks[free_blocks_cursor] = -1;

                // system ist supi fast
                // instanced optimization (:
                Lightning free = cache[out_index];

                // settin userr bit
                free.Acquire(this);

                // mir geht es gut :(
                return free;
            }
        }

        /// <summary>
        /// In: index
        /// </summary>
        /// <param name="index"></param>
        public void FreeSlot(int index)
        {
            lock (locker)
            {
                // sanity
                System.Diagnostics.Debug.Assert(cache[index].used == this);

                free_blocks[free_blocks_cursor++] = index;

                // remove users bit
                cache[index].Dispose(this);
            }
        }
    }
}
