using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace ProjectFluid
{
    /// <summary>
    /// A texture manager can do exactly two things:
    /// -give the caller the default texture
    /// -give the callee a texture, a default texture if no texture is found
    /// </summary>
    public class TextureManager
    {
        /// <summary>
        /// Only ever read by ContainsKey and given null values in the shown code.
        /// </summary>
        private Dictionary<string, object> names = new Dictionary<string, object>();

        private Texture2D defaultTexture;

        private GraphicsDevice dev;
        private ContentManager content;
        private ProjFluidLogger logger;

        /// <summary>
        /// Threading is asserted off, so loading is always synchronous.
        /// </summary>
        public TextureManager(GraphicsDevice gr, ContentManager con, ProjFluidLogger log,
                              // multithreading texture loading schmu
                              bool _use_threading = false)
        {
            System.Diagnostics.Debug.Assert(!_use_threading);
            dev = gr;
            content = con;
            logger = log;

            // Allocate weiß texture
            GetDefaultTexture<Texture2D>();
            System.Diagnostics.Debug.Assert(defaultTexture != null);
        }

        /// <summary>
        /// called by gamemanager only
        /// </summary>
        /// <param name="textureResolution"></param>
        public void SetQualityLevel(int textureResolution)
        {
            // Only checks the range 0 to 2; LoadNoAsync reads GameManager.TextureResolution, not
            // this argument.
            System.Diagnostics.Debug.Assert(textureResolution >= 0 &&
                                            textureResolution <= 2);
        }

        /// <summary>
        /// --------------- normal loading ------------
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="name"></param>
        /// <param name="source"></param>
        /// <returns></returns>
        public T LoadNoAsync<T>(string name, ContentManager source = null)
            where T : class
        {
            // texture quality decider
            if (GameManager.TextureResolution == 0)
            {
                name = name.Replace("textures", "textures_lowres");
            }
            else if (GameManager.TextureResolution != 2)
            {
                System.Diagnostics.Debug.Assert(GameManager.TextureResolution == 1);
                name = name.Replace("textures", "textures_midres");
            }

            Texture tex = null;

            try {

                tex = (source ?? content).Load<Texture>(name);

            }
            catch (Exception ex) {
                logger.LogInformation(
                    "Failure loading texture: " + name + " @ " + ex.ToString(), 3);

                // Fail safety
                tex = GetDefaultTexture<Texture2D>();

                System.Diagnostics.Debug.Assert(tex != null);
            }

            if(names.ContainsKey(name)){
                // mark un async sign
                names[name] = null;
                logger.LogInformation(
                    "Loaded Texture: " + name + " (sync)", 3);
            }

            // With "as", a T that does not match the loaded texture gives null instead of
            // throwing.
            return tex as T;
            
        }

        /// <summary>
        /// normale methode
        /// versucht die textur zu holen wenn noch nicht vorhanden
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="tex_out"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public T GetSetTexture<T>(ref T tex_out, string name)
            where T : class
        {
            if (tex_out != null)
            {
                return tex_out;
            }

            tex_out = LoadNoAsync<T>(name);

            return tex_out;
        }

        /// <summary>
        /// the default dispose
        /// </summary>
        public void Dispose()
        {
            this.defaultTexture.Dispose();
            this.defaultTexture = null;
        }

        // default texture ----------------

        public T GetDefaultTexture<T>()
            where T : class
        {
            if (defaultTexture == null)
            {
                // 2x2 opaque white, so sampling it leaves the material colour unchanged.
                defaultTexture = new Texture2D(this.dev, 2, 2, false, SurfaceFormat.Color);
                defaultTexture.SetData(new Color[] {
                    new Color(1f, 1f, 1f, 1f),
                    new Color(1f, 1f, 1f, 1f),
                    new Color(1f, 1f, 1f, 1f),
                    new Color(1f, 1f, 1f, 1f),
                });
            }

            return defaultTexture as T;
        }
    }
}
