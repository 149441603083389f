using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using QUARAREN;

namespace ProjectFluid
{
    /// <summary>
    /// Controls various aspects of game behaviour
    /// </summary>
    public class SystemSettings
    {
        public bool OccluderDrawEnabled = false;

        public bool DrawOSD = false;
        public bool DrawFPS = true;

        public bool GodMode = false;

        /// <summary>
        /// Interval between culling updates; 1 means every update.
        /// </summary>
        public int CullUpdateFrequency = 1;

        public bool DrawInstancesDelayed = false;

        public bool UseSeparateInstancersForBlocks = false;

        public bool TargetDrawEnabled = false;

        /// <summary>
        /// Whether editor meshes should be visualized or not
        /// </summary>
        public bool MeshDrawEnabled = true;

        /// <summary>
        /// Master toggle for the use of jitter physics
        /// </summary>
        public bool PhysicsEnabled = false;

        /// <summary>
        /// Collision Skin draw mode, 0: none, 1: active entities only, 2: all
        /// </summary>
        public int CollSkinDrawMode = 0;

        /// <summary>
        /// Enables or disables writing tangents to meshes. 
        /// Disabling this may result in problems with specific 
        /// entities, but will ensure compatibility with older 
        /// graphics cards. 
        /// </summary>
        public bool IncludeTangentsInVB = true;
    }
}
