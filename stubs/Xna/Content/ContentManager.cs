// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Content.ContentManager); own code, written from the callers in this repository.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace Microsoft.Xna.Framework.Content
{
    /// <summary>
    /// The game's built content files are not there, so each asset is a blank placeholder of the
    /// type asked for: a 1x1 blank texture, an effect that has every parameter and technique, a font
    /// that measures text, a model with one empty mesh part, a silent song or sound. Like XNA's,
    /// a name loaded twice gives the same asset until Unload.
    /// </summary>
    public class ContentManager : IDisposable
    {
        private readonly Dictionary<string, object> loaded = new Dictionary<string, object>();

        public ContentManager(IServiceProvider serviceProvider)
            : this(serviceProvider, string.Empty)
        {
        }

        public ContentManager(IServiceProvider serviceProvider, string rootDirectory)
        {
            RootDirectory = rootDirectory;
        }

        public string RootDirectory { get; set; }

        public T Load<T>(string assetName)
        {
            object asset;
            if (!loaded.TryGetValue(assetName, out asset) || !(asset is T))
            {
                asset = CreateBlank(typeof(T), assetName);
                loaded[assetName] = asset;
            }
            return (T)asset;
        }

        public void Unload()
        {
            loaded.Clear();
        }

        public void Dispose()
        {
            Unload();
        }

        private static object CreateBlank(Type type, string assetName)
        {
            if (type == typeof(Texture) || type == typeof(Texture2D))
                return new Texture2D(null, 1, 1);
            if (type == typeof(Effect))
                return new Effect();
            if (type == typeof(SpriteFont))
                return new SpriteFont();
            if (type == typeof(Model))
                return new Model();
            if (type == typeof(Song))
                return new Song(Path.GetFileName(assetName.Replace('\\', '/')));
            if (type == typeof(SoundEffect))
                return new SoundEffect();
            throw new NotSupportedException("No blank asset of type " + type.Name + " for " + assetName);
        }
    }
}
