/*
 * Maps block texture-set indexes 0 to 30 to color and normal map asset names and to material
 * settings. Each texture is loaded through GameManager.TextureManager the first time it is
 * requested and then cached in a static array. Indexes 0 to 27 form the palette, and 28 to 30 are
 * the sets returned by the copper gray, copper and accept-shot index getters. A static constructor
 * builds a name-to-index lookup. InitializeFromStream writes values read from the material stream
 * into the settings objects, which GetBlockMaterialSettings creates with defaults on first access;
 * one index addresses a color map, a normal map and a settings slot together, so both name arrays
 * must keep 31 entries in matching order.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid
{
    /// <summary>
    /// This class is the library of all block textures.
    /// </summary>
    public static class BlockTextureLibrary
    {
        /// <summary>
        /// The numbre of block textures.
        /// </summary>
        public const int NUM_BLOCK_TEXTURE_SETS = 31;

        /// <summary>
        /// The numbre of block paletty textures.
        /// </summary>
        public const int NUM_BLOCK_PALETTE_TEXTURE_SETS = 28;

        //-----!!!----- initialisation of color texture names -----!!!-----
        static string[] ColorMapNames = new string[]
        {
            
            "textures/concrete_walltile_bright",
            "levelup_tex",
            "textures/concrete_floortile_bright",
            "levelup_tex",
            "textures/wood",
            "levelup_tex",
            "textures/concrete_normal_dark",
			"textures/concrete_walltile",//Palette Index 7
			"textures/concrete_walltile_bright",
			"textures/concrete_floortile",
			"textures/concrete_wall_eroded",
			"textures/concrete_walltile_bright_riffles",
			"textures/concrete_walltile_eroded",//12
			"textures/concrete_walltile_knobs",
			"textures/concrete_walltile_knobs_dark",
			"textures/concrete-16",
			"textures/concrete-21",
			"textures/concrete-36",//17
			"textures/metal-plate-008",
			"textures/metal-plate-008_B",
			"textures/stone-16",
			"textures/concrete-19",
			"textures/tiles-021",//22
			"white",
			"black",
			"textures/concrete_walltile_knobs_dark_B",
			"textures/concrete_walltile_new",
			"textures/concrete_walltile_white_riffles",//27
			"copper_gray",
			"copper",
			"textures/concrete_walltile_knobs_dark",
		};

        //-----!!!----- initialisation of normal texture names -----!!!-----
        static string[] NormalMapNames = new string[]
        {
            "textures/concrete_walltile_NM",
            "textures/concrete_floortile_NM",
            "textures/concrete_floortile_NM",
            "textures/concrete_floortile_NM",
            "textures/wood_nm",
            "textures/concrete_floortile_NM",
            "textures/concrete_normal_dark_NM",
			"textures/concrete_walltile_NM",
			"textures/concrete_walltile_NM",
			"textures/concrete_floortile_NM",
			"textures/concrete_wall_eroded_NM",
			"textures/concrete_walltile_bright_riffles_NM",
			"textures/concrete_walltile_eroded_NM",
			"textures/concrete_walltile_knobs_NM",
			"textures/concrete_walltile_knobs_dark_NM",
			"textures/concrete-16_NM",
			"textures/concrete-21_NM",
			"textures/concrete-36_NM",
			"textures/metal-plate-008_NM",
			"textures/metal-plate-008_NM",
			"textures/stone-16_NM",
			"textures/concrete-19_NM",
			"textures/tiles-021_NM",
			"white_NM",
			"white_NM",
			"textures/concrete_walltile_knobs_dark_NM",
			"textures/concrete_walltile_NM",
			"textures/concrete_walltile_bright_riffles_NM",
			"copper_NM",
			"copper_NM",
			"textures/concrete_walltile_knobs_dark_NM",
        };


        /// <summary>
        /// One settings object per texture set, 31 slots matching the name arrays; slots start null
        /// and are filled on demand by GetBlockMaterialSettings, so reads should go through that
        /// method rather than this array.
        /// </summary>
        static MaterialSettings[] MaterialSettings = new MaterialSettings[NUM_BLOCK_TEXTURE_SETS];

        /// <summary>
        /// Effect technique names, ordered Low, Medium, High.
        /// </summary>
        public static string[] BlockTechniques =
            {
                "Technique_Low",
                "Technique_Medium",
                "Technique_High"
            };

        //information abaut checking for changes in streams
        public const int STREAM_VERSION = 2;

        //-----!!!----- textures -----!!!-----
        static Texture2D[] colorMaps = new Texture2D[NUM_BLOCK_TEXTURE_SETS];
        /// <summary>
        /// Texture caches indexed like the name arrays; a null slot means that texture has not been
        /// requested yet.
        /// </summary>
        static Texture2D[] normalMaps = new Texture2D[NUM_BLOCK_TEXTURE_SETS];

        /// <summary>
        /// Cached apart from the index-based caches: it holds the asset "block_acceptshot", not the
        /// name at GetBlockColorMap_AcceptShot_Index.
        /// </summary>
        static Texture2D colorAcceptShotMap = null;

        /// <summary>
        /// Filled once by the static constructor; maps a color map asset name to the first index
        /// that uses it.
        /// </summary>
        static Dictionary<string, int> colorMapIndices;

        static BlockTextureLibrary()
        {
            //create possibility to find indices of textures by their loading name
            colorMapIndices = new Dictionary<string, int>();
            for (int i = 0; i < ColorMapNames.Length; ++i)
            {
                // Several names repeat, and Dictionary.Add would throw ArgumentException on the
                // second "levelup_tex", failing the type initializer; with this check the first
                // index wins, so "levelup_tex" maps to 1, not 3 or 5, and
                // "textures/concrete_walltile_knobs_dark" maps to 14, not 30.
                if (!colorMapIndices.ContainsKey(ColorMapNames[i]))
                { 
                    colorMapIndices.Add(ColorMapNames[i], i); 
                }
            }
        }

        //-----!!!----- texture reference getters -----!!!-----
        /// <summary>
        /// Gets the color map index for a colormap name.
        /// </summary>
        /// <param name="colorMapName">Name of the color map.</param>
        /// <returns>Index of the color map.</returns>
        public static int getColorMapIndex(string colorMapName)
        {
            // The indexer throws KeyNotFoundException for a name not in ColorMapNames and
            // ArgumentNullException for null.
            return colorMapIndices[colorMapName];
        }

        /// <summary>
        /// Gets the name of the color map of a palette entry
        /// </summary>
        /// <param name="index">Index of the palette entry</param>
        /// <returns>Name of the color map at the palette index.</returns>
        public static String GetBlockColorMap_Name_Palette(int index)
        {
            // Restricts the lookup to palette slots 0 to 27, so 28 or above throws
            // InvalidOperationException even though the array holds 31 names.
            if (index < NUM_BLOCK_PALETTE_TEXTURE_SETS)
            {
                return ColorMapNames[index];
            }
            else
            {
                throw new InvalidOperationException("Index out of NUM_BLOCK_PALETTE_COLOR_TEXTURE_SETS");
            }
        }

        public static MaterialSettings GetBlockMaterialSettings(int index)
        {
            // Created lazily with default values, so any index 0 to 30 yields a non-null object,
            // and InitializeFromStream writes into these same instances; an index outside 0 to 30
            // throws IndexOutOfRangeException.
            if (MaterialSettings[index] == null)
            {
                MaterialSettings[index] = new ProjectFluid.MaterialSettings();
            }
            return MaterialSettings[index];
        }

        /// <summary>
        /// No range check of its own; the index must be 0 to 30 or the array access throws.
        /// </summary>
        public static String GetBlockColorMap_Name(int index)
        {
            return ColorMapNames[index];
        }
        public static String GetBlockNormalMap_Name(int index)
        {
            return NormalMapNames[index];
        }

        /// <summary>
        /// Gets the copper gray color map index.
        /// </summary>
        /// <returns>Index of copper gray color map</returns>
        public static int GetBlockColorMap_CopperGray_Index()
        {
            // With 31 names this is 28, "copper_gray"; this and the next two getters count on
            // those three names staying last in ColorMapNames.
            return ColorMapNames.Length - 3;
        }

        /// <summary>
        /// Gets the copper color map index.
        /// </summary>
        /// <returns>Index of copper color map</returns>
        public static int GetBlockColorMap_Copper_Index()
        {
            // With 31 names this is 29, "copper".
            return ColorMapNames.Length - 2;
        }

        /// <summary>
        /// Gets the color map index for filling the melted muckels.
        /// </summary>
        public static int GetBlockColorMap_AcceptShot_Index()
        {
            // With 31 names this is 30, the last entry of ColorMapNames.
            return ColorMapNames.Length - 1;
        }

        public static Texture2D GetBlockColorMap(int index)
        {
            // The first call for an index loads synchronously through LoadNoAsync and stores the
            // texture; later calls return the same cached object.
            if (colorMaps[index] == null)
            {
                Texture2D map = GameManager.TextureManager.LoadNoAsync<Texture2D>(ColorMapNames[index]);
                colorMaps[index] = map;
            }

            return colorMaps[index];
        }

        public static Texture2D GetBlockAcceptShotColorMap()
        {
            // Loaded synchronously on first use and reused afterwards.
            if (colorAcceptShotMap == null)
            {
                Texture2D map = GameManager.TextureManager.LoadNoAsync<Texture2D>("block_acceptshot");
                colorAcceptShotMap = map;
            }

            return colorAcceptShotMap;
        }

        public static Texture2D GetBlockNormalMap(int index)
        {
            if (normalMaps[index] == null)
            {
                Texture2D map = GameManager.TextureManager.LoadNoAsync<Texture2D>(NormalMapNames[index]);
                normalMaps[index] = map;
            }

            return normalMaps[index];
        }


        /// <summary>
        /// Stream layout: an Int32 version, an Int32 count, then five floats per palette material;
        /// from version 2 a second Int32 count and five floats per material for slots from 28
        /// upward.
        /// </summary>
        public static void InitializeFromStream()
        {
            try
            {
                var restream = GameManager.FileStreamProvider.GetMaterialStream();

                // Version 1 data has only the palette block; the second block is read only when
                // version is 2 or more.
                var version = restream.ReadInt32();

                var matCount = restream.ReadInt32();
                for (int i = 0; i < matCount; ++i)
                {
                    // Only slots 0 to 27 belong to the palette block; entries past that are not
                    // assigned.
                    if (i >= NUM_BLOCK_PALETTE_TEXTURE_SETS)
                        continue;
                    MaterialSettings mat = GetBlockMaterialSettings(i);
                    // The five floats are read in this fixed order, which has to match how the
                    // material stream was written.
                    mat.BumpStrength = restream.ReadSingle();
                    mat.Glossiness = restream.ReadSingle();
                    mat.ParallaxHeightOffset = restream.ReadSingle();
                    mat.ParallaxHeightScale = restream.ReadSingle();
                    mat.SpecularStrength = restream.ReadSingle();
                }

                if (version >= 2)
                {
                    matCount = restream.ReadInt32();
                    for (int i = 0; i < matCount; ++i)
                    {
                        // Second-block entry i goes to slot 28 + i, so only i = 0, 1 or 2 are
                        // stored: i = 2 gives slot 30, and i = 3 would give 31, past the end, and
                        // is skipped.
                        if (NUM_BLOCK_PALETTE_TEXTURE_SETS + i >= NUM_BLOCK_TEXTURE_SETS)
                            continue;
                        MaterialSettings mat = GetBlockMaterialSettings(i + NUM_BLOCK_PALETTE_TEXTURE_SETS);
                        mat.BumpStrength = restream.ReadSingle();
                        mat.Glossiness = restream.ReadSingle();
                        mat.ParallaxHeightOffset = restream.ReadSingle();
                        mat.ParallaxHeightScale = restream.ReadSingle();
                        mat.SpecularStrength = restream.ReadSingle();
                    }
                }



                restream.Close();
            }
            catch (Exception e)
            {
                // Any failure, such as a missing stream or reading past its end, is logged and
                // ends loading; slots already assigned keep their read values and the rest keep
                // defaults.
                GameManager.Logger.LogException("BlockTextureLibrary", "InitializeFromStream()", e);
            }
        }



    }
}
