using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Audio;
namespace ProjectFluid
{
    /// <summary>
    /// Enter and Leave are expected to come in pairs as a quality stage becomes active and then
    /// inactive.
    /// </summary>
    public interface QualityStage
    {

        /// <summary>
        /// Called when the stage is entered
        /// </summary>
       void Enter();


        /// <summary>
        /// Called when the stage is left
        /// </summary>
        void Leave();
    }


    /// <summary>
    /// noW tells the setter that the matrix W is not to be used.
    /// </summary>
    public delegate void ParameterSetterDelegate(ref Matrix W, bool noW , ParameterSharedState shared);



    /// <summary>
    /// An 8-byte HalfVector4 plus a 16-byte Vector4 make 24 bytes, the stride the instance
    /// declaration reads.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 24, Pack = 4)]
    public struct BillboardInstanceData
    {
        public Microsoft.Xna.Framework.Graphics.PackedVector.HalfVector4 ViewPos;
        public Vector4 Payload;
    }
    public enum IngameState
    { 
        NONE,
        LEVEL_BEGIN,
        LEVEL,
        LEVEL_END
    }

       /// <summary>
       /// Field order keeps each Vector3 next to a float, giving two 16-byte groups.
       /// </summary>
       public struct PointShadowCasterStub
        {
            public Vector3 pos;
            public float outer_angle;
            public Vector3 dir;
            public float range;
        }
}
