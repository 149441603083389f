/*
 * Keeps a set of magic chains and draws them as one drawable: each Update registers the manager in
 * the draw list under key 10, and Draw then draws every registered chain. Clear, Add and Remove
 * change which chains are drawn on the next Draw.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid
{
    public class MagicChainManager : ICustomDrawable
    {
        /// <summary>
        /// Used as a set: the keys matter and the values are always null.
        /// </summary>
        Dictionary<MagicChain, object> chains = new Dictionary<MagicChain, object>();

        public MagicChainManager()
        {
        }

        public void Clear()
        {
            chains.Clear();
        }

        public void Update(float elapsedSeconds, EntityDrawList Sorted)
        {
            Sorted.Add(10, this); // On First Stage: after bodies
        }

        public void Add(MagicChain chain)
        {
            // Indexer assignment makes adding a chain twice harmless; it stays a single entry.
            chains[chain] = null;
        }

        public void Remove(MagicChain chain)
        {
            chains.Remove(chain);
        }

        public void Draw(float elapsedSeconds, int stage)
        {
            foreach (var pair in chains)
            {
                pair.Key.Draw();
            }
        }
    }
}
