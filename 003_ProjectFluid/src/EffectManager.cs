/*
 * Loads shader effects by name from the content manager on first request and caches them. Later
 * requests for the same name return the same Effect instance. Nothing is ever evicted, and
 * swapping Content only affects names not yet cached.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid
{
    public class EffectManager
    {
        private readonly Dictionary<string, Effect> Cache;

        private readonly ProjFluidLogger Logger;

        private ContentManager content;

        public ContentManager Content
        {
            get { return content; }
            set { content = value; }
        }

        public EffectManager(ContentManager _Content, ProjFluidLogger _Logger)
        {
            Logger = _Logger;
            Content = _Content;
            Cache = new Dictionary<string, Effect>();
        }

        public Effect Get(string name)
        {
            // Only a cache miss loads; a failing load throws before anything is stored.
            if (!Cache.ContainsKey(name))
                Create(name);
            return Cache[name];
        }

        /// <summary>
        /// Just uses Get;
        /// </summary>
        public void Prefetch(string name)
        {
            Get(name);
        }

        private void Create(string name)
        {
            // Names are prefixed with the shaders folder, e.g. "ConductiveBlock" loads
            // "shaders/ConductiveBlock".
            Cache[name] = Content.Load<Effect>("shaders/"+name);
            Logger.LogInformation("Created effect: " + name, (int)ProjFluidLogCategory.Graphical);
        }
    }
}
