/*
 * Describes an oriented tile that holds two kill flags and a three-part area size. It saves and
 * reloads these after the base tile data, and becomes a single BuildblockKillerEntity when a scene
 * is built. The area size is kept in a plain Vector3 field, which is what Save reads. The editor
 * works on a Vector3Wrapper around that field, and an OnUpdated handler copies each edit from the
 * wrapper back into the field.
 */
using System;
using Microsoft.Xna.Framework;
using ProjectFluid.Util;
using System.ComponentModel;
using System.Collections.Generic;

namespace ProjectFluid
{
    /// <summary>
    /// Tile that kills a buildblock. To activate the killing, at least one flag must be set.
    /// </summary>
    public class BuildblockKillerTile : OrientedTile
    {
        protected Vector3 areaSize; // the actual member, of which AreaSize has the EditorTypeWrapper
        /// <summary>
        /// Attached to the wrapper's OnUpdated event in InitVectorWrappers; without it, editor
        /// changes to AreaSize would never reach areaSize and so would never be saved.
        /// </summary>
        private void AreaSizeUpdated()
        {
            this.areaSize = this.AreaSize.ToVector3();
        }



        /// <summary>
        /// The TileType of the Object
        /// </summary>
        public override TileType Type { get { return TileType.BuildblockKiller; } }

        public override bool MustBeExported { get { return true; } }


        public override bool IsIntransparent { get { return false; } }
        public override bool IsStaticSolid { get { return false; } }


        #region public editor wrappers
        [Description("Kill bluildblock when free fragemented buildblock"), Category("BuildblockKillerTile")]
        public bool KillWhenDynFree { get; set; }

        [Description("Kill bluildblock when magic bonded fragemented buildblock"), Category("BuildblockKillerTile")]
        public bool KillWhenDynBond { get; set; }
        #endregion
        #region WrappedForEditor
        [Description("Size (X,Y,Z) of killing area"), Category("BuildblockKillerTile")]
        public Vector3Wrapper AreaSize { get; private set; }
        #endregion


        #region ConstructorsAndDestructors

        /// <summary>
        /// Konstruktor
        /// </summary>
        public BuildblockKillerTile(uint x, uint y, uint z)
            : base(x, y, z)
        {
            this.KillWhenDynFree = true;
            this.KillWhenDynBond = false;
            // All three components start at 1.
            this.areaSize = new Vector3(1);
            InitVectorWrappers();
        }

        /// <summary>
        /// Konstruktor
        /// Stream Konstruktor
        /// </summary>
        public BuildblockKillerTile(QUARAREN.StreamOperator stream, int streamVersion)
            : base(stream, streamVersion)
        {
            // Reads in exactly the order Save writes: free flag, bond flag, then X, Y and Z of the
            // area size; reordering either side breaks loading of saved data.
            this.KillWhenDynFree = stream.ReadBoolean();
            this.KillWhenDynBond = stream.ReadBoolean();
            this.areaSize = new Vector3(stream.ReadSingle(), stream.ReadSingle(), stream.ReadSingle());
            InitVectorWrappers();
        }

        private void InitVectorWrappers()
        {
            // Built from the current areaSize, so both constructors must assign areaSize before
            // calling this.
            this.AreaSize = new Vector3Wrapper(this.areaSize);
            this.AreaSize.OnUpdated += new FloatXWrapperChanged(this.AreaSizeUpdated);
        }


        /// <summary>
        /// Speichert den Status
        /// </summary>
        public override void Save(QUARAREN.StreamOperator stream)
        {
            base.Save(stream);

            stream.Write(this.KillWhenDynFree);
            stream.Write(this.KillWhenDynBond);
            stream.Write(this.areaSize.X);
            stream.Write(this.areaSize.Y);
            stream.Write(this.areaSize.Z);
        }
        #endregion

        /// <summary>
        /// Erstellt die entsprechende statische Entität
        /// </summary>
        public override List<Entity> CreateEntity(FluidScene scene)
        {
            // The entity receives the tile itself rather than copies of its flag and size values.
            return new List<Entity>()
            {
                { new BuildblockKillerEntity(Position, scene, this) }
            };
        }
    }
}
