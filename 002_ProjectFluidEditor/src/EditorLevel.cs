/*
 * Keeps one editable level in memory: a 3D tile grid, level-wide lighting, fog, view and gameplay
 * settings, zones and best-possible statistics. It moves that level between four places: the
 * editor's .bin file, an in-memory undo stack of snapshots, the game's exported .level file, and a
 * live preview scene. Most property setters call RequestUpdateLevelDisplayAndSave, which starts a
 * worker thread. That thread waits until no change has arrived for about a second, then takes an
 * undo snapshot, saves and rebuilds the preview. Save and load share one field order guarded by a
 * version number, and the isLoading flag stops setters run by the loader from scheduling saves.
 * Both preview and export first number the oriented tiles and link neighbours and triggers by
 * those numbers, then merge blocks into boxes for physics, occlusion and drawing before the tiles
 * are used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using System.IO;
using ProjectFluid;
using System.Xml.Serialization;
using System.Drawing.Design;
using System.ComponentModel;
using QUARAREN;
using QUARAREN.IO;
using QUARAREN.Security;
using System.Threading;
using ProjectFluid.Statistics;
using System.Diagnostics;
using ProjectFluid.Util;
using ProjectFluidEditor.GUI;

namespace ProjectFluidEditor
{
    /// <summary>
    /// One instance stands for one level index for its whole life; Index names the editor file
    /// &lt;Index&gt;.bin, the exported &lt;Index&gt;.level and the preview &lt;Index&gt;.png.
    /// </summary>
    public class EditorLevel
    {
        public readonly uint Index;

        /// <summary>
        /// internalName is the editor-side title used in ToString and log lines; name is the menu
        /// title, and only name goes into the exported level file.
        /// </summary>
        private string internalName;
        private string name;
        [Category("Level Properties")]
        [Description("Internal working title of level")]
        public string InternalName
        {
            get
            {
                return internalName;
            }
            // Besides storing the value, the setter pushes it into the editor manager's name cache
            // under this Index, so that cache stays in step with the instance before the delayed
            // save runs.
            set
            {
                internalName = value;

                EditorManager.CacheLevelName(Index, internalName);

                RequestUpdateLevelDisplayAndSave();
            }
        }
        [Category("Level Properties")]
        [Description("Name of the level to be displayed in Menu")]
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;

                RequestUpdateLevelDisplayAndSave();
            }
        }
        /// <summary>
        /// Field initialisers give the values a new level starts with; files of version 35 or later
        /// overwrite the gun and time-reverse flags on load.
        /// </summary>
        private bool startWithGravyGun = true;
        [Category("Level Properties")]
        [Description("If true the player starts with the GravyGun")]
        public bool StartWithGravyGun
        {
            get
            {
                return startWithGravyGun;
            }
            set
            {
                // As with the other level settings, a change only schedules the delayed rebuild
                // and save; nothing is written until a one-second quiet period has passed.
                startWithGravyGun = value;
                RequestUpdateLevelDisplayAndSave();
            }
        }
        /// <summary>
        /// Files older than version 120 have no separate value for this; for versions 35 to 119 the
        /// loader copies the start-with-gun flag into it.
        /// </summary>
        private bool canShootWithGravyGun = true;
        [Category("Level Properties")]
        [Description("If true the player can shoot with the gravigun")]
        public bool CanShootWithGravigun
        {
            get
            {
                return canShootWithGravyGun;
            }
            set
            {
                canShootWithGravyGun = value;
                RequestUpdateLevelDisplayAndSave();
            }
        }
        private bool startWithTimereverseEnabled = true;
        [Category("Level Properties")]
        [Description("If true the level starts with timeverse enabled")]
        public bool StartWithTimereverseEnabled
        {
            get
            {
                return startWithTimereverseEnabled;
            }
            set
            {
                startWithTimereverseEnabled = value;
                RequestUpdateLevelDisplayAndSave();
            }
        }
        /// <summary>
        /// Read from files of version 104 onward, together with both fade flags; older files leave
        /// the current values in place.
        /// </summary>
        private bool startWithMagicConstraint = false;
        [Category("Level Properties")]
        [Description("If true the player starts bonded to the magic with a constraint")]
        public bool StartWithMagicConstraint
        {
            get
            {
                return startWithMagicConstraint;
            }
            set
            {
                startWithMagicConstraint = value;
                RequestUpdateLevelDisplayAndSave();
            }
        }
        /// <summary>
        /// With no initialiser this starts false for a new level.
        /// </summary>
        private bool slowFadeIn;
        [Category("Level Properties")]
        [Description("If true the level starts with a slow fade in")]
        public bool SlowFadeIn
        {
            get
            {
                return slowFadeIn;
            }
            set
            {
                slowFadeIn = value;
                RequestUpdateLevelDisplayAndSave();
            }
        }
        private bool slowFadeOut;
        [Category("Level Properties")]
        [Description("If true the level ends with a slow fade out")]
        public bool SlowFadeOut
        {
            get
            {
                return slowFadeOut;
            }
            set
            {
                slowFadeOut = value;
                RequestUpdateLevelDisplayAndSave();
            }
        }

        /// <summary>
        /// The fog fields are read only from files of version 8 or later; loading an older file
        /// leaves the values this instance already held.
        /// </summary>
        private bool fogEnable;
        [Category("Fog")]
        [Description("Fog Enable")]
        public bool FogEnable
        {
            get
            {
                return fogEnable;
            }
            set
            {
                fogEnable = value;
                RequestUpdateLevelDisplayAndSave();
            }
        }
        private float fogDistance;
        [Category("Fog")]
        [Description("Fog Distance")]
        public float FogDistance
        {
            get
            {
                return fogDistance;
            }
            set
            {
                fogDistance = value;
                RequestUpdateLevelDisplayAndSave();
            }
        }
        /// <summary>
        /// Only R, G and B are saved and loaded; the alpha byte is never stored.
        /// </summary>
        private Color fogColor;
        [Category("Fog")]
        [Description("Fog Color")]
        public Color FogColor
        {
            get
            {
                return fogColor;
            }
            set
            {
                fogColor = value;
                RequestUpdateLevelDisplayAndSave();
            }
        }
        /// <summary>
        /// Multiplies the fog colour when the preview scene is built: colour (255, 128, 0) with
        /// intensity 2 becomes roughly (2.0, 1.0, 0.0). The constructor sets it to 1, and files of
        /// version 31 or later supply their own value.
        /// </summary>
        private float fogColorIntensity;
        [Category("Fog")]
        [Description("Fog Color Luminance Scaling")]
        public float FogColorIntensity
        {
            get
            {
                return fogColorIntensity;
            }
            set
            {
                fogColorIntensity = value;
                RequestUpdateLevelDisplayAndSave();
            }
        }

        /// <summary>
        /// After loading a file of version 81 or later this field is 0.1 whatever the file stored;
        /// it can still be changed through the property afterwards.
        /// </summary>
        private float nearPlane = 0.1f;
        [Category("View")]
        [Description("Camera nearplane")]
        public float NearPlane
        {
            get
            {
                return nearPlane;
            }
            set
            {
                nearPlane = value;
                RequestUpdateLevelDisplayAndSave();
            }
        }
        /// <summary>
        /// Read only from files of version 81 onward, so older files keep the value of 100 for a
        /// new instance.
        /// </summary>
        private float farPlane = 100f;
        [Category("View")]
        [Description("Camera farplane")]
        public float FarPlane
        {
            get
            {
                return farPlane;
            }
            set
            {
                farPlane = value;
                RequestUpdateLevelDisplayAndSave();
            }
        }


        /// <summary>
        /// The volumetric fog, HDR and ambient values are read from files of version 25 onward.
        /// </summary>
        private bool enableVolumetricFog;
        [Category("Volumetric Fog")]
        [Description("Enable volumetric height fog")]
        public bool EnableVolumetricFog
        {
            get
            {
                return enableVolumetricFog;
            }
            set
            {
                enableVolumetricFog = value;
                RequestUpdateLevelDisplayAndSave();
            }
        }
        private float volumetricFogDensity;
        [Category("Volumetric Fog")]
        [Description("Volumetric Fog Density (lower == more dense)")]
        public float VolumetricFogDensity
        {
            get
            {
                return volumetricFogDensity;
            }
            set
            {
                volumetricFogDensity = value;
                RequestUpdateLevelDisplayAndSave();
            }
        }
        private float volumetricFogOffset;
        [Category("Volumetric Fog")]
        [Description("Volumetric Fog Height Offset (below which there is no fog)")]
        public float VolumetricFogOffset
        {
            get
            {
                return volumetricFogOffset;
            }
            set
            {
                volumetricFogOffset = value;
                RequestUpdateLevelDisplayAndSave();
            }
        }

        /// <summary>
        /// Both HDR values start at -1 for a new level and are passed unchanged to the preview
        /// scene and the export.
        /// </summary>
        private float hDRMiddleGray = -1f;
        [Category("HDR / Tonemapping")]
        [Description("Median Gray value for Reinhard Tonemapping")]
        public float HDRMiddleGray
        {
            get
            {
                return hDRMiddleGray;
            }
            set
            {
                hDRMiddleGray = value;
                RequestUpdateLevelDisplayAndSave();
            }
        }
        private float hDRMaxLuminance = -1f;
        [Category("HDR / Tonemapping")]
        [Description("Maximum Luminance value for Reinhard Tonemapping")]
        public float HDRMaxLuminance
        {
            get
            {
                return hDRMaxLuminance;
            }
            set
            {
                hDRMaxLuminance = value;
                RequestUpdateLevelDisplayAndSave();
            }
        }


        /// <summary>
        /// Path of the editor's working .bin file, set once by a constructor. The preview image
        /// path and the default target of Revert are derived from it.
        /// </summary>
        private readonly string levelFilePath;
        /// <summary>
        /// Grid indexed [x, layer, z]. After any constructor, load or resize every cell holds a
        /// tile, with empty tiles filling gaps, which the scans that read tile.IsEmpty or tile.Type
        /// depend on. Width, LayerCount and Depth read the array lengths, so the grid must exist
        /// before they are used.
        /// </summary>
        private Tile[,,] tiles = null;
        /// <summary>
        /// Debounce timer shared by the UI thread and the delay worker: while it runs a delayed
        /// save is pending, and every new request restarts it.
        /// </summary>
        private Stopwatch updateSW = new Stopwatch();
        /// <summary>
        /// Set to true after the first preview build that gets through; nothing here sets it back.
        /// </summary>
        private bool sceneUpdated = false;
        /// <summary>
        /// Quiet period in milliseconds that must pass after the last change before the delayed
        /// save runs.
        /// </summary>
        private const int UpdateDelay = 1000;

        /// <summary>
        /// Position of the current state in undoBackups; -1 means the stack is empty. Entry 0 is
        /// the oldest kept state, so undo is possible only when this is above 0.
        /// </summary>
        private int undoIndex = -1;
        private const int MAX_UNDOBACKUPS = 50;
        /// <summary>
        /// Each entry is a complete _SaveToStream snapshot held in memory and rewound to position
        /// 0, so _LoadFromStream can read it directly.
        /// </summary>
        private readonly List<MemoryStream> undoBackups = new List<MemoryStream>(MAX_UNDOBACKUPS);

        /// <summary>
        /// The order of this list matters: visibility links between zones are saved and exported as
        /// indices into it.
        /// </summary>
        public readonly List<EditorLevelZone> LevelZones = new List<EditorLevelZone> ();

        /// <summary>
        /// The constructor sets the ambient colour to 0.05 per channel, about 13 of 255 as bytes;
        /// loading a version 25+ file replaces it.
        /// </summary>
        private Color ambientLight;
        [Category("Global Lighting")]
        [Description("Ambient light")]
        public Color AmbientLight
        {
            get
            {
                return ambientLight;
            }
            set
            {
                ambientLight = value;
                RequestUpdateLevelDisplayAndSave();
            }
        }
        /// <summary>
        /// Decides how many of the three directional lights reach the preview. Counts 0 to 3 fill
        /// that many slots; above 3 the extra slots stay zero. A negative count makes the array
        /// allocation in UpdateLevelDisplay throw, which its catch logs.
        /// </summary>
        private int directionLightCount;
        [Category("Global Lighting")]
        [Description("Direction Light Count")]
        public int DirectionLightCount
        {
            get
            {
                return directionLightCount;
            }
            set
            {
                directionLightCount = value;
                RequestUpdateLevelDisplayAndSave();
            }
        }
        /// <summary>
        /// Each directional light keeps its direction twice: a Vector3 that the preview normalises,
        /// and a wrapper that the property grid edits and that save and export read. Edits inside
        /// the wrapper reach the vector through the OnUpdated handler below.
        /// </summary>
        private Vector3 dir0Dir;
        private Color dir0Color;
        private Vector3Wrapper _Dir0Dir { get; set; }
        /// <summary>
        /// Subscribed in the constructor and again after each load; it copies the wrapper's edited
        /// value into the vector that UpdateLevelDisplay uses.
        /// </summary>
        private void Dir0Updated ()
        {
            dir0Dir = _Dir0Dir.ToVector3();
        }

        /// <summary>
        /// Save and export write X, Y and Z from this wrapper, not from dir0Dir.
        /// </summary>
        [Category("Global Lighting I")]
        [Description("DirLight0 Direction")]
        public Vector3Wrapper Dir0Dir
        {
            get
            {
                return _Dir0Dir;
            }
            set
            {
                _Dir0Dir = value;
                RequestUpdateLevelDisplayAndSave();
            }
        }
        [Category("Global Lighting I")]
        [Description("DirLight0 Color")]
        public Color Dir0Color
        {
            get
            {
                return dir0Color;
            }
            set
            {
                dir0Color = value;
                RequestUpdateLevelDisplayAndSave();
            }
        }
        private Vector3 dir1Dir;
        private Color dir1Color;
        private Vector3Wrapper _Dir1Dir { get; set; }
        private void Dir1Updated ()
        {
            dir1Dir = _Dir1Dir.ToVector3();
        }

    [Category("Global Lighting II")]
        [Description("DirLight1 Direction")]
        public Vector3Wrapper Dir1Dir
        {
            get
            {
                return _Dir1Dir;
            }
            set
            {
                _Dir1Dir = value;
                RequestUpdateLevelDisplayAndSave();
            }
        }
        [Category("Global Lighting II")]
        [Description("DirLight1 Color")]
        public Color Dir1Color
        {
            get
            {
                return dir1Color;
            }
            set
            {
                dir1Color = value;
                RequestUpdateLevelDisplayAndSave();
            }
        }
        private Vector3 dir2Dir;
        private Color dir2Color;
        private Vector3Wrapper _Dir2Dir { get; set; }
        private void Dir2Updated ()
        {
            dir2Dir = _Dir2Dir.ToVector3();
        }

    [Category("Global Lighting III")]
        [Description("DirLight2 Direction")]
        public Vector3Wrapper Dir2Dir
        {
            get
            {
                return _Dir2Dir;
            }
            set
            {
                _Dir2Dir = value;
                RequestUpdateLevelDisplayAndSave();
            }
        }
        [Category("Global Lighting III")]
        [Description("DirLight2 Color")]
        public Color Dir2Color
        {
            get
            {
                return dir2Color;
            }
            set
            {
                dir2Color = value;
                RequestUpdateLevelDisplayAndSave();
            }
        }

        /// <summary>
        /// Free-form string that is passed unchanged to the preview scene and written to both file
        /// kinds; files before version 56 do not store it.
        /// </summary>
        private string musicList;
        [Category("Level Properties")]
        [Description("Music of the level")]
        public string MusicList
        {
            get
            {
                return musicList;
            }
            set
            {
                musicList = value;
                RequestUpdateLevelDisplayAndSave();
            }
        }
        /// <summary>
        /// The best-possible-statistics values are plain auto-properties, so changing them
        /// schedules no save; they reach disk with the next save. Export packs them into
        /// LevelBestPossibleStatistics, while the preview passes zeros.
        /// </summary>
        [Category("Level Properties - BestPossibleStats")]
        [Description("")]
        public int BPS_GraviShotsAnchored { get; set; }
        [Category("Level Properties - BestPossibleStats")]
        [Description("")]
        public float BPS_LevelPlayTime { get; set; }
        [Category("Level Properties - BestPossibleStats")]
        [Description("")]
        public float BPS_TimeReverseTime { get; set; }
        [Category("Level Properties - BestPossibleStats")]
        [Description("")]
        public float BPS_WalkedDistance { get; set; }
        [Category("Level Properties - BestPossibleStats")]
        [Description("")]
        public int BPS_Jumps { get; set; }

        /// <summary>
        /// Written first in every save and export. The loader refuses any file with a higher number
        /// and uses lower numbers to skip fields that older files lack.
        /// </summary>
        private static int LevelSaveVersion
        {
            get
            {
                return 125;
            }
        }

        /// <summary>
        /// Searches the disk on every call instead of returning levelFilePath, so it gives null
        /// while no file for this index exists; the constructor relies on that to choose between
        /// loading and creating.
        /// </summary>
        public string GetFilePath ()
        {
            return GetLevelFilePath (Index);
        }
        public static string GetLevelFilePath (uint Index)
        {
            // Level files are named by their index plus a four-character extension, so "12.bin" is
            // cut to "12" and parsed. A file whose remaining name is not a number makes
            // Convert.ToUInt32 throw, and when no file matches the result is null.
            foreach (FileInfo file in EditorManager.GetAllLevelFiles ())
            {
                uint ind = Convert.ToUInt32 (file.Name.Substring (0, file.Name.Length - 4));
                if (ind == Index)
                {
                    return file.FullName;
                }
            }

            return null;
        }

        private EditorForm editForm = null;

        /// <summary>
        /// Loads the level for this index when its file exists or a loadPath is given; otherwise it
        /// creates a new grid of the requested size and saves it. Lighting defaults and direction
        /// wrappers are set up first, so loading an older file that lacks those fields still leaves
        /// usable values.
        /// </summary>
        public EditorLevel(uint index, EditorForm editForm, bool updateLevelDisplay, string loadPath = null, string speciefiedName = null, bool showErrors = true, string name = "Unnamed", uint witdth = 4, uint layers = 4, uint depth = 4, string musicList = "")
        {
            this.editForm = editForm;

            this.Index = index;

            // The default light directions are the three unit axes. The wrappers are built from
            // them and subscribed, so that edits in the property grid flow back into the vectors.
            dir0Dir = Vector3.UnitX;
            dir1Dir = Vector3.UnitY;
            dir2Dir = Vector3.UnitZ;

            _Dir0Dir = new Vector3Wrapper(dir0Dir);
            _Dir0Dir.OnUpdated += Dir0Updated;
            _Dir1Dir = new Vector3Wrapper(dir1Dir);
            _Dir1Dir.OnUpdated += Dir1Updated;
            _Dir2Dir = new Vector3Wrapper(dir2Dir);
            _Dir2Dir.OnUpdated += Dir2Updated;

            ambientLight = new Color(0.05f, 0.05f, 0.05f);
            fogColorIntensity = 1f;

            this.musicList = musicList;

            try
            {
                levelFilePath = GetFilePath();

                // A loadPath lets the content come from another file while the instance stays
                // bound to this index's own file path.
                if (levelFilePath != null || loadPath != null)
                {
                    LoadFromBinary(showErrors, updateLevelDisplay, loadPath);
                }
                else
                {
                    // New levels go into the pack's Levels folder as <index>.bin, the naming that
                    // GetLevelFilePath parses back.
                    string levelpath = EditorManager.LevelpackMgr.LevelpackPath + "\\Levels";
                    if (!Directory.Exists(levelpath))
                    {
                        Directory.CreateDirectory(levelpath);
                    }

                    levelFilePath = levelpath + "\\" + index.ToString() + ".bin";
                    // Without a specified name the internal name becomes "Level_" plus the index,
                    // for example "Level_7".
                    internalName = speciefiedName != null ? speciefiedName : ("Level_" + index.ToString());
                    this.name = name;

                    // The grid is still null here, so no confirmation is asked and the requested
                    // size is only clamped to the allowed range.
                    ResizeLevel(witdth, layers, depth, false);

                    // Saving right away creates the .bin file and the first undo point, which is
                    // the state Undo can return to.
                    Save(true);
                    EditorManager.GetLogger().LogInformation("New Level created with default-values: " + this.ToString());
                }
            }
            catch (Exception e)
            {
                // Reached when loading throws (LoadFromBinary logs and rethrows) or when creating
                // the new file fails. The grid is then rebuilt empty at minimum size, and the file
                // is overwritten only if the user answers Yes; otherwise the unreadable file stays
                // on disk.
                EditorManager.GetLogger().LogInformation("Unable to load file: " + this.ToString() + ", creating new one with default contents:" + e.Message);
                bool overwrite = MessageboxHelper.ShowEditorWarnMessage("Unable to read existing level-file.\r\nOverwrite file?", System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes;
                tiles = null;
                // With the grid cleared, ResizeLevel builds a fresh all-empty grid without asking.
                ResizeLevel(GameConstants.MinLevelWidth, GameConstants.MinLevelDepth, GameConstants.MinLevelLayerCount, true);

                if (overwrite)
                {
                    Save(true);
                }
            }


        }

        /// <summary>
        /// Imports a level file under a new index. Index is assigned after loading, and the result
        /// is written to this index's .bin as the first undo point.
        /// </summary>
        public EditorLevel(string levelFile, uint index, EditorForm editForm)
        {
            this.editForm = editForm;
            string levelpath = EditorManager.LevelpackMgr.LevelpackPath + "\\Levels";
            if (!Directory.Exists(levelpath))
            {
                Directory.CreateDirectory(levelpath);
            }
            // The load runs with updateLevelDisplay false, so the editor form is not touched until
            // UpdateLevelDisplay at the end. Index has not been assigned yet, so log lines written
            // during the load name level 0.
            FileStreamOperator loadStream = FileStreamOperator.GetLoadStream(levelFile, EditorManager.GetLogger(), true);
            _LoadFromStream(loadStream, true, false);
            loadStream.Close();
            Index = index;
            levelFilePath = levelpath + "\\" + index.ToString() + ".bin";

            // Writes the imported content to the new index's file and starts the undo stack at
            // that state.
            Save(true);

            UpdateLevelDisplay(true);
        }
        /// <summary>
        /// The dimensions come from the grid's array lengths. The setter goes through ResizeLevel,
        /// which clamps the value and may ask for confirmation; a declined resize still schedules a
        /// save of the unchanged level.
        /// </summary>
        public uint Width
        {
            get
            {
                return (uint)tiles.GetLength(0);
            }
            set
            {
                ResizeLevel(value, LayerCount, Depth);

                RequestUpdateLevelDisplayAndSave();
            }
        }
        public uint LayerCount
        {
            get
            {
                return (uint)tiles.GetLength(1);
            }
            set
            {
                ResizeLevel(Width, value, Depth);

                RequestUpdateLevelDisplayAndSave();
            }
        }
        public uint Depth
        {
            get
            {
                return (uint)tiles.GetLength(2);
            }
            set
            {
                ResizeLevel(Width, LayerCount, value);

                RequestUpdateLevelDisplayAndSave();
            }
        }
        /// <summary>
        /// Layers form the outer loop, so with players on layers 2 and 5 the result is 2. No
        /// player, a null grid and a player on layer 0 all give 0.
        /// </summary>
        public int GetLayerWithPlayer ()
        {
            if (tiles != null)
            {
                for (int y = 0; y < tiles.GetLength(1); ++y)
                {
                    for (int x = 0; x < tiles.GetLength(0); ++x)
                    {
                        for (int z = 0; z < tiles.GetLength(2); ++z)
                        {
                            Tile tile = tiles[x, y, z];

                            if (tile != null && tile.Type == TileType.Player)
                            {
                                return y;
                            }
                        }
                    }
                }
            }

            return 0;
        }
        /// <summary>
        /// Returns false when any tile of the same kind already in the grid (FluidThrowTile or
        /// MagicBuildBlockTile) has the same statistics ID, and that includes the checked tile
        /// itself if it is placed. Unlike ValidateLevel, it ignores ThrowType and
        /// LevelStatisticsIgnore. Tiles of any other kind give true.
        /// </summary>
        public bool CheckIfTileIDsUnique(Tile tileToCheck)
        {
            if (tileToCheck is FluidThrowTile)
            {
                for (int y = 0; y < tiles.GetLength(1); ++y)
                {
                    for (int x = 0; x < tiles.GetLength(0); ++x)
                    {
                        for (int z = 0; z < tiles.GetLength(2); ++z)
                        {
                            Tile tile = tiles[x, y, z];

                            if (tile is FluidThrowTile && (tile as FluidThrowTile).LevelStatisticsID == (tileToCheck as FluidThrowTile).LevelStatisticsID)
                            {
                                return false;
                            }
                        }
                    }
                }
            }

            if (tileToCheck is MagicBuildBlockTile)
            {
                for (int y = 0; y < tiles.GetLength(1); ++y)
                {
                    for (int x = 0; x < tiles.GetLength(0); ++x)
                    {
                        for (int z = 0; z < tiles.GetLength(2); ++z)
                        {
                            Tile tile = tiles[x, y, z];

                            if (tile is MagicBuildBlockTile && (tile as MagicBuildBlockTile).LevelStatisticsID == (tileToCheck as MagicBuildBlockTile).LevelStatisticsID)
                            {
                                return false;
                            }
                        }
                    }
                }
            }

            return true;
        }
        /// <summary>
        /// Puts at most the first eight errors in the message: with ten errors the message holds
        /// eight lines followed by "...". The text is always logged; the dialog appears only when
        /// showErrorMessage is set.
        /// </summary>
        public void ValidateLevelShowErrors (bool showErrorMessage)
        {
            List<string> errors = ValidateLevel ();

            if (errors.Count > 0)
            {
                string ErrorString = "Validate level \"" + this.InternalName + "\" failed - " + errors.Count + " errors: ";

                for (int i = 0; i < 8 && i < errors.Count; ++i)
                {
                    ErrorString += "\r\n" + errors[i];
                }
                if (errors.Count > 8)
                {
                    ErrorString += "\r\n...";
                }

                if (showErrorMessage)
                {
                    MessageboxHelper.ShowEditorWarnMessage ("Level Validation Failure: " + ErrorString, System.Windows.Forms.MessageBoxButtons.OK);
                }

                EditorManager.GetLogger().LogInformation("Scene validation error: " + ErrorString);
            }
        }
        /// <summary>
        /// Duplicate IDs are looked for only among lava throwers and magic build blocks that are
        /// not excluded from statistics, and each kind has its own ID set, so a thrower and a build
        /// block may share an ID. Besides returning the list, it sets or clears the scene preview
        /// form's error banner about a missing player.
        /// </summary>
        public List<string> ValidateLevel ()
        {
            List<string> errors = new List<string>();

            HashSet<int> LavaFireThrowerIDs = new HashSet<int>();
            HashSet<int> MagicBuildBlockIDs = new HashSet<int>();

            bool PlayerFound = false;

            for (int y = 0; y < tiles.GetLength(1); ++y)
            {
                for (int x = 0; x < tiles.GetLength(0); ++x)
                {
                    for (int z = 0; z < tiles.GetLength(2); ++z)
                    {
                        Tile tile = tiles[x, y, z];

                        // Null cells fail every "is" test and are skipped.
                        if (tile is FluidThrowTile)
                        {
                            FluidThrowTile fluidThrower = tile as FluidThrowTile;

                            if (fluidThrower.ThrowType == FluidThrowEntity.FluidThrowType.Lava)
                            {
                                if (!fluidThrower.LevelStatisticsIgnore)
                                {
                                    if (LavaFireThrowerIDs.Contains(fluidThrower.LevelStatisticsID))
                                    {
                                        errors.Add("Duplicate LevelStatisticsID on LavaFluidThrowTile" + tile.Position);
                                    }
                                    else
                                    {
                                        LavaFireThrowerIDs.Add(fluidThrower.LevelStatisticsID);
                                    }
                                }
                            }
                        }

                        else if (tile is MagicBuildBlockTile)
                        {
                            MagicBuildBlockTile magicBuildTile = tile as MagicBuildBlockTile;

                            if (!magicBuildTile.LevelStatisticsIgnore)
                            {
                                if (MagicBuildBlockIDs.Contains(magicBuildTile.LevelStatisticsID))
                                {
                                    errors.Add("Duplicate LevelStatisticsID on MagicBuildBlockTile" + tile.Position);
                                }
                                else
                                {
                                    MagicBuildBlockIDs.Add(magicBuildTile.LevelStatisticsID);
                                }
                            }
                        }

                        else if (tile is PlayerTile)
                        {
                            PlayerFound = true;
                            continue;
                        }
                    }
                }
            }

            // Only the missing player reaches the preview banner; duplicate IDs show up only in
            // the returned list.
            if (!PlayerFound)
            {
                errors.Add("No player in scene");

                EditorManager.ScenePrevieForm.ShowSceneError ("No Player in Scene");
            }
            else
            {
                EditorManager.ScenePrevieForm.ShowSceneError (null);
            }

            return errors;
        }

        /// <summary>
        /// Collects tiles by type test; marker tiles count only when they are flagged as magic
        /// markers.
        /// </summary>
        public List<Tile> GetMagicRelatedTiles ()
        {
            List<Tile> ret = new List<Tile> ();

            for (int y = 0; y < tiles.GetLength(1); ++y)
            {
                for (int x = 0; x < tiles.GetLength(0); ++x)
                {
                    for (int z = 0; z < tiles.GetLength(2); ++z)
                    {
                        Tile tile = tiles[x, y, z];

                        if (tile is MagicTile || tile is MagicHangoutTile || tile is MagicBuildBlockTile || tile is MagicSpawnTile || (tile is MarkerTile && (tile as MarkerTile).IsMagicMarker))
                        {
                            ret.Add (tile);
                        }
                    }
                }
            }

            return ret;
        }
        /// <summary>
        /// Keeps only lava throwers that are not excluded from statistics; their IDs are the ones
        /// placed into the best-possible statistics.
        /// </summary>
        public HashSet<FluidThrowTile> GetStatisticFireThrowers()
        {
            HashSet<FluidThrowTile> ret = new HashSet<FluidThrowTile>();

            for (int y = 0; y < tiles.GetLength(1); ++y)
            {
                for (int x = 0; x < tiles.GetLength(0); ++x)
                {
                    for (int z = 0; z < tiles.GetLength(2); ++z)
                    {
                        Tile tile = tiles[x, y, z];

                        if (tile is FluidThrowTile)
                        {
                            FluidThrowTile fluidThrower = tile as FluidThrowTile;

                            if (fluidThrower.ThrowType == FluidThrowEntity.FluidThrowType.Lava && !fluidThrower.LevelStatisticsIgnore)
                            {
                                ret.Add(fluidThrower);
                            }
                        }
                    }
                }
            }

            return ret;
        }
        /// <summary>
        /// Duplicate IDs collapse in the set, so two throwers sharing ID 3 give a single entry.
        /// </summary>
        public HashSet<int> GetStatisticFireThrowTileIDs()
        {
            HashSet<int> ret = new HashSet<int>();

            foreach (FluidThrowTile t in GetStatisticFireThrowers())
            {
                ret.Add(t.LevelStatisticsID);
            }

            return ret;
        }

        /// <summary>
        /// Pairs each invisible trigger's whole AchievementTriggerID string with its grid cell,
        /// leaving out triggers whose ID is null or empty. The string is not split here, unlike in
        /// GetHiddenPaintingTriggerIDs.
        /// </summary>
        public HashSet<KeyValuePair<string, Integer3>> GetAchievementTriggers()
        {
            HashSet<KeyValuePair<string, Integer3>> ret = new HashSet<KeyValuePair<string, Integer3>>();

            for (int y = 0; y < tiles.GetLength(1); ++y)
            {
                for (int x = 0; x < tiles.GetLength(0); ++x)
                {
                    for (int z = 0; z < tiles.GetLength(2); ++z)
                    {
                        Tile tile = tiles[x, y, z];

                        if (tile is InvisibleTriggerTile)
                        {
                            InvisibleTriggerTile trigg = tile as InvisibleTriggerTile;

                            if (! string.IsNullOrEmpty(trigg.AchievementTriggerID))
                            {
                                ret.Add(new KeyValuePair<string, Integer3>(trigg.AchievementTriggerID, new Integer3(x, y, z)));
                            }
                        }
                    }
                }
            }

            return ret;
        }
        /// <summary>
        /// Splits each invisible trigger's achievement ID on ';' and keeps the parts that start
        /// with "pt". So "pt1;ach;pt7" contributes pt1 and pt7, and the empty parts produced by
        /// ";;" are dropped.
        /// </summary>
        public HashSet<string> GetHiddenPaintingTriggerIDs()
        {
            HashSet<string> ret = new HashSet<string>();

            for (int y = 0; y < tiles.GetLength(1); ++y)
            {
                for (int x = 0; x < tiles.GetLength(0); ++x)
                {
                    for (int z = 0; z < tiles.GetLength(2); ++z)
                    {
                        Tile tile = tiles[x, y, z];

                        if (tile is InvisibleTriggerTile)
                        {
                            InvisibleTriggerTile trigg = tile as InvisibleTriggerTile;

                            string[] ids = trigg.AchievementTriggerID.Split(';');

                            foreach (string id in ids)
                            {
                                if (! string.IsNullOrEmpty(id) && id.StartsWith("pt"))
                                {
                                    ret.Add(id);
                                }
                            }
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Same selection rule as GetStatisticFireThrowers, applied to magic build blocks of any
        /// kind.
        /// </summary>
        public HashSet<MagicBuildBlockTile> GetStatisticMagicBuildBlocks()
        {
            HashSet<MagicBuildBlockTile> ret = new HashSet<MagicBuildBlockTile>();

            for (int y = 0; y < tiles.GetLength(1); ++y)
            {
                for (int x = 0; x < tiles.GetLength(0); ++x)
                {
                    for (int z = 0; z < tiles.GetLength(2); ++z)
                    {
                        Tile tile = tiles[x, y, z];

                        if (tile is MagicBuildBlockTile)
                        {
                            MagicBuildBlockTile magicBlock = tile as MagicBuildBlockTile;

                            if (! magicBlock.LevelStatisticsIgnore)
                            {
                                ret.Add(magicBlock);
                            }
                        }
                    }
                }
            }

            return ret;
        }
        public HashSet<int> GetStatisticMagicBuildBlockTileIDs ()
        {
            HashSet<int> ret = new HashSet<int> ();

            foreach (MagicBuildBlockTile t in GetStatisticMagicBuildBlocks ())
            {
                ret.Add (t.LevelStatisticsID);
            }

            return ret;
        }

        /// <summary>
        /// Skipped during a load, because the loader assigns some values through setters and the
        /// level is only partly read at that point. With undoPoint set, the snapshot is taken
        /// before the file write. Errors while writing are logged inside _SaveToBinary and do not
        /// reach the caller.
        /// </summary>
        public void Save(bool undoPoint)
        {
            if (isLoading) return;

            if (undoPoint)
            {
                AddUndoPoint();
            }

            _SaveToBinary();

            EditorManager.GetLogger().LogInformation("Saved " + this.ToString());
        }
        /// <summary>
        /// Writes the game-format file to all target folders and then, unless disabled, copies the
        /// preview image next to it.
        /// </summary>
        public void Export(string[] packExportTagetFolders, bool exportPreview = true)
        {
            _ExportToBinary(packExportTagetFolders);

            if (exportPreview)
            {
                _ExportLevelPreview(packExportTagetFolders);
            }

            EditorManager.GetLogger().LogInformation("Exported " + this.ToString());
        }
        /// <summary>
        /// Writes to levelFilePath without touching the undo stack, which is why Undo and Redo use
        /// it: moving through history must not add history. The stream is closed in finally even
        /// when a write throws.
        /// </summary>
        private void _SaveToBinary()
        {
            StreamOperator saveStream = null;
            try
            {
                saveStream = FileStreamOperator.GetSaveStream(levelFilePath, EditorManager.GetLogger(), true);

                _SaveToStream(saveStream);

            }
            catch (Exception e)
            {
                EditorManager.GetLogger().LogException("EditorLevel", "_Save(1)", e);
            }
            finally
            {
                if (saveStream != null)
                {
                    saveStream.Close();
                }
            }
        }
        /// <summary>
        /// The order of writes here is the file format. _LoadFromStream reads the same fields in
        /// the same order behind version checks, so a change belongs in both methods and normally
        /// comes with a higher LevelSaveVersion.
        /// </summary>
        private void _SaveToStream(StreamOperator saveStream)
        {
            saveStream.Write(LevelSaveVersion);

            saveStream.Write(this.InternalName);
            saveStream.Write(this.Name);
            saveStream.Write(this.Width);
            saveStream.Write(this.LayerCount);
            saveStream.Write(this.Depth);

            // The static highest statistics IDs of both tile kinds are stored with the level, and
            // loading sets these static values back from the file.
            saveStream.Write (MagicBuildBlockTile.MaxLevelStatisticsID);
            saveStream.Write (FluidThrowTile.MaxLevelStatisticsID);

            saveStream.Write(FogEnable);
            saveStream.Write(FogDistance);
            saveStream.Write(FogColor.R);
            saveStream.Write(FogColor.G);
            saveStream.Write(FogColor.B);
            saveStream.Write(DirectionLightCount);
            // Directions are taken from the property-grid wrappers; colours are written as three
            // bytes.
            saveStream.Write(Dir0Dir.X);
            saveStream.Write(Dir0Dir.Y);
            saveStream.Write(Dir0Dir.Z);
            saveStream.Write(Dir0Color.R);
            saveStream.Write(Dir0Color.G);
            saveStream.Write(Dir0Color.B);
            saveStream.Write(Dir1Dir.X);
            saveStream.Write(Dir1Dir.Y);
            saveStream.Write(Dir1Dir.Z);
            saveStream.Write(Dir1Color.R);
            saveStream.Write(Dir1Color.G);
            saveStream.Write(Dir1Color.B);
            saveStream.Write(Dir2Dir.X);
            saveStream.Write(Dir2Dir.Y);
            saveStream.Write(Dir2Dir.Z);
            saveStream.Write(Dir2Color.R);
            saveStream.Write(Dir2Color.G);
            saveStream.Write(Dir2Color.B);
            saveStream.Write(NearPlane);
            saveStream.Write(FarPlane);
            saveStream.Write(this.EnableVolumetricFog);
            saveStream.Write(this.VolumetricFogDensity);
            saveStream.Write(this.VolumetricFogOffset);
            saveStream.Write(this.HDRMaxLuminance);
            saveStream.Write(this.HDRMiddleGray);
            saveStream.Write(this.AmbientLight.R);
            saveStream.Write(this.AmbientLight.G);
            saveStream.Write(this.AmbientLight.B);
            saveStream.Write(fogColorIntensity);

            // Written as start-with-gun, time reverse, then can-shoot. Files older than version
            // 120 lack the third value, and the loader fills it from the first.
            saveStream.Write(startWithGravyGun);
            saveStream.Write(startWithTimereverseEnabled);
            saveStream.Write(canShootWithGravyGun);
            saveStream.Write (startWithMagicConstraint);
            saveStream.Write(slowFadeIn);
            saveStream.Write(slowFadeOut);

            // All zones come first; then, for each zone, the zones it can see are written as
            // indices into LevelZones.
            saveStream.Write(LevelZones.Count);

            for (int i = 0; i < LevelZones.Count; ++i)
            {
                LevelZones[i].WriteToStream(saveStream);
            }

            for (int i = 0; i < LevelZones.Count; ++i)
            {
                EditorLevelZone zone = LevelZones[i];

                saveStream.Write (zone.VisibleZones.Count);

                foreach (EditorLevelZone visz in zone.VisibleZones)
                {
                    int index = LevelZones.IndexOf(visz);
                    
                    // A link to a zone no longer in LevelZones is still written, as -1, after a
                    // warning; the loader drops indices outside the list.
                    if (index == -1)
                    {
                        GameManager.Logger.LogWarning(this.ToString(), "_SaveToStream(1)", "Tried to save a broken zone-link");
                    }

                    saveStream.Write(index);
                }
            }

            // Only non-empty tiles are stored, each carrying its own coordinates; the loader fills
            // the other cells with empty tiles.
            List<Tile> blocks = GetBlocks();
            saveStream.Write (blocks.Count);
            for (int i = 0; i < blocks.Count; ++i)
            {
                blocks[i].Save(saveStream);
            }

            saveStream.Write(musicList);

            // The base-colour scale is written before the edge scale, the same order the loader
            // reads them in.
            saveStream.Write(AcceptShotBaseColorScale);
            saveStream.Write(AcceptShotEdgeScale);

            saveStream.Write (this.BPS_GraviShotsAnchored);
            saveStream.Write (this.BPS_LevelPlayTime);
            saveStream.Write (this.BPS_TimeReverseTime);
            saveStream.Write (this.BPS_WalkedDistance);
            saveStream.Write (this.BPS_Jumps);
        }
        /// <summary>
        /// Builds the game's .level file, whose layout differs from the editor .bin. Bounds, name,
        /// following levels and statistics come first, then lighting, zones, the exported tiles and
        /// precomputed box lists. The file is written once into the first folder and file-copied to
        /// the others; an exception anywhere is logged and ends the export of this level.
        /// </summary>
        private void _ExportToBinary(string[] packExportTagetFolders)
        {
            try
            {
                // The first folder receives the real write; an empty folder array makes this index
                // throw straight into the catch.
                string levelpath = packExportTagetFolders[0] + "\\" + Index.ToString() + ".level";

                foreach (string path in packExportTagetFolders)
                {
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                }

                FileStreamOperator targetStream = FileStreamOperator.GetSaveStream(levelpath, GameManager.Logger, true);

                targetStream.Write (LevelSaveVersion);

                // The bounds are in world units: (0,0,0) up to the grid size multiplied by
                // BlockSize.
                this.GetMin().WriteToStream(targetStream);
                this.GetMax().WriteToStream(targetStream);
                targetStream.Write(Name);

                // The number of distinct following levels is written before the level numbers
                // themselves.
                HashSet<uint> nextLevels = GetFollowingLevels ();
                targetStream.Write (nextLevels.Count);
                foreach (uint i in nextLevels)
                {
                    targetStream.Write (i);
                }

                // Unlike the preview, which passes zeros, export fills the statistics with the
                // stored best-possible values and with the current sets of painting, build-block
                // and thrower IDs.
                LevelBestPossibleStatistics stats = new LevelBestPossibleStatistics (
                    this.Index,
                    this.GetHiddenPaintingTriggerIDs (),
                    BPS_GraviShotsAnchored,
                    BPS_LevelPlayTime,
                    BPS_TimeReverseTime,
                    BPS_WalkedDistance,
                    BPS_Jumps,
                    GetStatisticMagicBuildBlockTileIDs (),
                    GetStatisticFireThrowTileIDs ());

                stats.SaveToStream (targetStream);
                

                // A constant true is written between the statistics and the lighting values.
                targetStream.Write (true);

                targetStream.Write(FogEnable);
                targetStream.Write(FogDistance);
                targetStream.Write(FogColor.R);
                targetStream.Write(FogColor.G);
                targetStream.Write(FogColor.B);
                targetStream.Write(DirectionLightCount);
                targetStream.Write(Dir0Dir.X);
                targetStream.Write(Dir0Dir.Y);
                targetStream.Write(Dir0Dir.Z);
                targetStream.Write(Dir0Color.R);
                targetStream.Write(Dir0Color.G);
                targetStream.Write(Dir0Color.B);
                targetStream.Write(Dir1Dir.X);
                targetStream.Write(Dir1Dir.Y);
                targetStream.Write(Dir1Dir.Z);
                targetStream.Write(Dir1Color.R);
                targetStream.Write(Dir1Color.G);
                targetStream.Write(Dir1Color.B);
                targetStream.Write(Dir2Dir.X);
                targetStream.Write(Dir2Dir.Y);
                targetStream.Write(Dir2Dir.Z);
                targetStream.Write(Dir2Color.R);
                targetStream.Write(Dir2Color.G);
                targetStream.Write(Dir2Color.B);
                targetStream.Write(NearPlane);
                targetStream.Write(FarPlane);
                targetStream.Write(this.EnableVolumetricFog);
                targetStream.Write(this.VolumetricFogDensity);
                targetStream.Write(this.VolumetricFogOffset);
                targetStream.Write(this.HDRMaxLuminance);
                targetStream.Write(this.HDRMiddleGray);
                targetStream.Write(this.AmbientLight.R);
                targetStream.Write(this.AmbientLight.G);
                targetStream.Write(this.AmbientLight.B);
                targetStream.Write(fogColorIntensity);

                targetStream.Write(startWithGravyGun);
                targetStream.Write(startWithTimereverseEnabled);
                targetStream.Write(CanShootWithGravigun);
                targetStream.Write (startWithMagicConstraint);
                targetStream.Write(slowFadeIn);
                targetStream.Write(slowFadeOut);

                // Zones are converted to SceneZone objects with their visibility already linked.
                // The index list that follows repeats the links, and a broken link is written as
                // -1 without a warning.
                SceneZone[] exportZones = GetSceneZones();

                targetStream.Write(exportZones.Length);
                for (int i = 0; i < exportZones.Length; ++i)
                {
                    exportZones[i].WriteToStream(targetStream);
                }

                for (int i = 0; i < LevelZones.Count; ++i)
                {
                    EditorLevelZone zone = LevelZones[i];

                    targetStream.Write (zone.VisibleZones.Count);

                    foreach (EditorLevelZone visz in zone.VisibleZones)
                    {
                        int index = LevelZones.IndexOf(visz);

                        targetStream.Write(index);
                    }
                }

                // The batching calls must run before the tiles are saved, because they set each
                // tile's occlusion reference and the batch-corner flag and scale that the tiles
                // then write. Physics uses all non-empty blocks, while only visible blocks that
                // must be exported are written as tiles. Block IDs and neighbour links read here
                // come from the last PrepareBlocks run, since export does not call it.
                List<Tile> blocks = GetBlocks();
                List<Tile> visBlocks = GetVisibleBlocks();
                List<Vector3> occCorners = GetBatchedOccluderBlocks(visBlocks);
                this.UpdateOcclusionBackrefs(visBlocks, occCorners);
                List<Vector3> solCorners = this.GetBatchedSolidBlocks(visBlocks);
                this.UpdateBatchedBlockBackrefs(visBlocks, solCorners);
                this.BatchIBeams(blocks);
                this.RemoveNotCreatingBlocks(visBlocks);

                targetStream.Write(visBlocks.Count);
                for (int i = 0; i < visBlocks.Count; ++i)
                {
                    visBlocks[i].Save(targetStream);
                }

                // Each box list is written as consecutive min/max corner pairs, after its Count,
                // which is the number of vectors and twice the box count. Three boxes write 6
                // followed by 18 floats.
                List<Vector3> staticPhysics = GetBatchedPhysicsBlocks(blocks, false);
                targetStream.Write (staticPhysics.Count);
                for (int i = 0; i < staticPhysics.Count; i += 2)
                {
                    targetStream.Write (staticPhysics[i].X);
                    targetStream.Write (staticPhysics[i].Y);
                    targetStream.Write (staticPhysics[i].Z);
                    targetStream.Write (staticPhysics[i + 1].X);
                    targetStream.Write (staticPhysics[i + 1].Y);
                    targetStream.Write (staticPhysics[i + 1].Z);
                }

                // Second physics list: only blocks that accept shots, kept apart so the game can
                // handle them separately.
                List<Vector3> staticAcceptingShotsPhysics = GetBatchedPhysicsBlocks(blocks, true);
                targetStream.Write(staticAcceptingShotsPhysics.Count);
                for (int i = 0; i < staticAcceptingShotsPhysics.Count; i += 2)
                {
                    targetStream.Write(staticAcceptingShotsPhysics[i].X);
                    targetStream.Write(staticAcceptingShotsPhysics[i].Y);
                    targetStream.Write(staticAcceptingShotsPhysics[i].Z);
                    targetStream.Write(staticAcceptingShotsPhysics[i + 1].X);
                    targetStream.Write(staticAcceptingShotsPhysics[i + 1].Y);
                    targetStream.Write(staticAcceptingShotsPhysics[i + 1].Z);
                }

                // Current pipes and I-beams are written as bounding boxes of connected groups,
                // using the neighbour links set by PrepareBlocks.
                List<Vector3> staticPAseudoPhysics = GetBatchedDirectionBlocks(blocks, TileType.CurrentPipe);
                targetStream.Write(staticPAseudoPhysics.Count);
                for (int i = 0; i < staticPAseudoPhysics.Count; i += 2)
                {
                    targetStream.Write(staticPAseudoPhysics[i].X);
                    targetStream.Write(staticPAseudoPhysics[i].Y);
                    targetStream.Write(staticPAseudoPhysics[i].Z);
                    targetStream.Write(staticPAseudoPhysics[i + 1].X);
                    targetStream.Write(staticPAseudoPhysics[i + 1].Y);
                    targetStream.Write(staticPAseudoPhysics[i + 1].Z);
                }

                List<Vector3> staticIBeams = GetBatchedDirectionBlocks(blocks, TileType.IBeam);
                targetStream.Write(staticIBeams.Count);
                for (int i = 0; i < staticIBeams.Count; i += 2)
                {
                    targetStream.Write(staticIBeams[i].X);
                    targetStream.Write(staticIBeams[i].Y);
                    targetStream.Write(staticIBeams[i].Z);
                    targetStream.Write(staticIBeams[i + 1].X);
                    targetStream.Write(staticIBeams[i + 1].Y);
                    targetStream.Write(staticIBeams[i + 1].Z);
                }

                // Occluder boxes come from the same visible-block batching whose indices were
                // stored in each tile's OcclusionBodyRef above.
                targetStream.Write (occCorners.Count);
                for (int i = 0; i < occCorners.Count; i += 2)
                {
                    targetStream.Write (occCorners[i].X);
                    targetStream.Write (occCorners[i].Y);
                    targetStream.Write (occCorners[i].Z);
                    targetStream.Write (occCorners[i + 1].X);
                    targetStream.Write (occCorners[i + 1].Y);
                    targetStream.Write (occCorners[i + 1].Z);
                }

                targetStream.Write(musicList);

                targetStream.Write(AcceptShotBaseColorScale);
                targetStream.Write(AcceptShotEdgeScale);

                targetStream.Close();

                // The other folders get a byte copy of the first file, overwriting any existing
                // one.
                for (int i = 1; i < packExportTagetFolders.Length; ++i)
                {
                    File.Copy (levelpath, packExportTagetFolders[i] + "\\" + Index.ToString () + ".level", true);
                }

            }
            catch (Exception e)
            {
                EditorManager.GetLogger().LogException(this.ToString(), "_ExportToBinary()-Saving", e);
            }
        }
        /// <summary>
        /// Copies the preview image, when one exists next to the level file, as &lt;Index&gt;.png
        /// into every target folder; a missing image is not an error.
        /// </summary>
        private void _ExportLevelPreview(string[] packExportTagetFolders)
        {
            if (levelFilePath != null)
            {
                string prevPath = GetPreviewPath ();
                if (File.Exists(prevPath))
                {
                    foreach (string path in packExportTagetFolders)
                    {
                        File.Copy(prevPath, path + "\\" + this.Index + ".png", true);
                    }
                }
            }
        }

        /// <summary>
        /// The preview image is looked for in the same folder as the level's .bin file and named
        /// after the index.
        /// </summary>
        public string GetPreviewPath ()
        {
            return new FileInfo(levelFilePath).DirectoryName + "\\" + Index + ".png";
        }



        /// <summary>
        /// Collects every distinct level that a LevelUp tile can lead to. Custom uses the tile's
        /// own index. LevelpackNext finds this level in the pack's game list and takes the entry
        /// after it. End is recorded as 65536. Any other mode throws.
        /// </summary>
        HashSet<uint> GetFollowingLevels ()
        {
            HashSet<uint> nextLevels = new HashSet<uint>();
            for (int y = 0; y < tiles.GetLength(1); ++y)
            {
                for (int x = 0; x < tiles.GetLength(0); ++x)
                {
                    for (int z = 0; z < tiles.GetLength(2); ++z)
                    {
                        Tile tile = tiles[x, y, z];

                        if (tile == null) continue;

                        if (tile is LevelUpTile)
                        {
                            int followingLevel;

                            switch ((tile as LevelUpTile).LevelUpMode)
                            {
                                case LevelUpTile.NextLevelMode.Custom:
                                    followingLevel = (tile as LevelUpTile).LevelUpCustomIndex;
                                    break;

                                case LevelUpTile.NextLevelMode.LevelpackNext:
                                    followingLevel = -1;

                                    List<uint> levels = EditorManager.LevelpackMgr.GetGameLevelList();
                                    // The loop stops one short of the end so that levels[i + 1]
                                    // stays in range: with the list [3, 8, 5] and Index 8 the
                                    // result is 5. When this level is last or absent, the value
                                    // stays -1 and nothing is added.
                                    for (int i = 0; i < levels.Count - 1; ++i)
                                    {
                                        if (levels[i] == this.Index)
                                        {
                                            followingLevel = (int)levels[i + 1]; 
                                        }
                                    }

                                    GameManager.Logger.LogWarning("EditorLevel", "GetFollowingLevels", "TODO");

                                    break;
                                case LevelUpTile.NextLevelMode.End:
                                    followingLevel = 65536;
                                    break;

                                default:
                                    throw new Exception("Illegal LevelUpMode: " + (tile as LevelUpTile).LevelUpMode);
                            }

                            if (followingLevel != -1)
                            {
                                // A Custom index of 0 fails this assertion in debug builds;
                                // release builds add it anyway.
                                Debug.Assert(followingLevel > 0);
                                nextLevels.Add((uint)followingLevel);
                            }
                        }
                    }
                }
            }

            return nextLevels;
        }

        /// <summary>
        /// After a successful read it copies the source file to LevelTemp.bin in the user's
        /// application-data folder, which Revert restores from. It then restarts the undo stack
        /// with the loaded state as its only entry. A failed copy is only logged; a failed read is
        /// logged and rethrown.
        /// </summary>
        private void LoadFromBinary(bool showErrors, bool updateLevelDisplay, string loadPath = null)
        {
            StreamOperator loadStream = null;
            try
            {
                if (loadPath == null)
                {
                    loadPath = levelFilePath;
                }

                loadStream = FileStreamOperator.GetLoadStream(loadPath, EditorManager.GetLogger(), true);

                _LoadFromStream(loadStream, showErrors, updateLevelDisplay);

                try
                {
                    if (! Directory.Exists(Helper.GetPath_ApplicationData() + "\\ProjectFluidEditor"))
                    {
                        Directory.CreateDirectory(Helper.GetPath_ApplicationData() + "\\ProjectFluidEditor");
                    }
                    // The copy is made from the file just read, so LevelTemp.bin holds the state
                    // as of the last load, not of the last save.
                    File.Copy(loadPath, Helper.GetPath_ApplicationData() + "\\ProjectFluidEditor\\LevelTemp.bin", true);
                }
                catch (Exception e)
                {
                    EditorManager.GetLogger().LogException(this.ToString(), "LoadFromBinary()-Making copy of level file", e);
                }


                // The history is discarded so that undo cannot step back into a level that was
                // loaded earlier.
                undoIndex = -1;
                undoBackups.Clear();
                AddUndoPoint();

            }
            catch (Exception e)
            {
                EditorManager.GetLogger().LogException("EditorLevel", "_LoadFromBinary", e);
                throw;
            }
            finally
            {
                if (loadStream != null)
                {
                    loadStream.Close();
                }
                isLoading = false;
            }
        }

        /// <summary>
        /// True while _LoadFromStream runs. Save and RequestUpdateLevelDisplayAndSave return early
        /// while it is set, because the loader assigns some values through property setters.
        /// </summary>
        private bool isLoading = false;

        private void _LoadFromStream(StreamOperator loadStream, bool showErrors, bool updateLevelDisplay)
        {
            try
            {
                isLoading = true;
                int version = loadStream.ReadInt32();

                // Only files newer than this code are rejected; every older version is accepted
                // and its missing fields are skipped below.
                if (version > LevelSaveVersion)
                {
                    throw new Exception("Unable to load level file - corrupt file format");
                }

                this.internalName = loadStream.ReadString();
                // Files before version 111 have no menu name and get "Unnamed".
                if (version >= 111)
                {
                    this.name = loadStream.ReadString();
                }
                else
                {
                    this.name = "Unnamed";
                }

                // The grid size is read now, but the grid itself is built only after all settings
                // and zones have been read, which is the order they appear in the file.
                uint width = loadStream.ReadUInt32();
                uint heigth = loadStream.ReadUInt32();
                uint depth = loadStream.ReadUInt32();

                if (version >= 108)
                {
                    MagicBuildBlockTile.MaxLevelStatisticsID = loadStream.ReadInt32();
                    FluidThrowTile.MaxLevelStatisticsID = loadStream.ReadInt32();
                }
                else
                {
                    MagicBuildBlockTile.MaxLevelStatisticsID = 0;
                    FluidThrowTile.MaxLevelStatisticsID = 0;
                }


                // Each version block leaves its fields untouched when the file predates it, so
                // those fields keep whatever this instance held before the load: defaults in a new
                // instance, or the current values during a revert.
                if (version >= 8)
                {
                    fogEnable = loadStream.ReadBoolean();
                    fogDistance = loadStream.ReadSingle();
                    fogColor = new Color();
                    fogColor.R = loadStream.ReadByte();
                    fogColor.G = loadStream.ReadByte();
                    fogColor.B = loadStream.ReadByte();
                }

                if (version >= 15)
                {
                    directionLightCount = loadStream.ReadInt32();
                    // Colour channels are set one by one on the existing struct, so the alpha byte
                    // keeps its previous value.
                    dir0Dir = new Vector3(loadStream.ReadSingle(), loadStream.ReadSingle(), loadStream.ReadSingle());
                    dir0Color.R = loadStream.ReadByte();
                    dir0Color.G = loadStream.ReadByte();
                    dir0Color.B = loadStream.ReadByte();
                    dir1Dir = new Vector3(loadStream.ReadSingle(), loadStream.ReadSingle(), loadStream.ReadSingle());
                    dir1Color.R = loadStream.ReadByte();
                    dir1Color.G = loadStream.ReadByte();
                    dir1Color.B = loadStream.ReadByte();
                    dir2Dir = new Vector3(loadStream.ReadSingle(), loadStream.ReadSingle(), loadStream.ReadSingle());
                    dir2Color.R = loadStream.ReadByte();
                    dir2Color.G = loadStream.ReadByte();
                    dir2Color.B = loadStream.ReadByte();

                    // The wrappers are recreated from the loaded vectors and resubscribed, so the
                    // property grid shows the file's directions and later edits flow back into the
                    // vectors.
                    _Dir0Dir = new Vector3Wrapper(dir0Dir);
                    _Dir0Dir.OnUpdated += Dir0Updated;
                    _Dir1Dir = new Vector3Wrapper(dir1Dir);
                    _Dir1Dir.OnUpdated += Dir1Updated;
                    _Dir2Dir = new Vector3Wrapper(dir2Dir);
                    _Dir2Dir.OnUpdated += Dir2Updated;
                }

                if (version >= 25)
                {
                    if (version >= 81)
                    {
                        // The stored near plane still has to be read to keep the stream aligned,
                        // but the field is then set to 0.1.
                        nearPlane = loadStream.ReadSingle();
                        nearPlane = 0.1f;
                        farPlane = loadStream.ReadSingle();
                    }
                    // These go through the property setters; isLoading is set, so the setters
                    // schedule nothing.
                    this.EnableVolumetricFog = loadStream.ReadBoolean();
                    this.VolumetricFogDensity = loadStream.ReadSingle();
                    this.VolumetricFogOffset = loadStream.ReadSingle();
                    this.HDRMaxLuminance = loadStream.ReadSingle();
                    this.HDRMiddleGray = loadStream.ReadSingle();
                    ambientLight.R = loadStream.ReadByte();
                    ambientLight.G = loadStream.ReadByte();
                    ambientLight.B = loadStream.ReadByte();
                }

                if (version >= 31)
                {
                    fogColorIntensity = loadStream.ReadSingle();
                }

                if (version >= 35)
                {
                    // Versions 35 to 119 store a single gun flag, used both for starting with the
                    // gun and for being able to shoot; version 120 adds the separate can-shoot
                    // value read next.
                    this.canShootWithGravyGun = startWithGravyGun = loadStream.ReadBoolean();
                    startWithTimereverseEnabled = loadStream.ReadBoolean();
                }
                if (version >= 120)
                {
                    this.canShootWithGravyGun = loadStream.ReadBoolean();
                }
                if (version >= 104)
                {
                    startWithMagicConstraint = loadStream.ReadBoolean();
                    slowFadeIn = loadStream.ReadBoolean();
                    slowFadeOut = loadStream.ReadBoolean();
                }

                // Cleared first so that repeated loads into the same instance (undo, redo, revert)
                // do not append zones.
                LevelZones.Clear();

                int lzCount;
                if (version >= 41)
                {
                    lzCount = loadStream.ReadInt32();

                    while (lzCount > 0)
                    {
                        // Each zone reads its own fields from the stream in its constructor.
                        this.LevelZones.Add(new EditorLevelZone(loadStream));

                        --lzCount;
                    }

                    // Visibility links exist from version 42 on; they are resolved only after all
                    // zones exist, because they refer to zones by position.
                    if (version >= 42)
                    {
                        for (int i = 0; i < LevelZones.Count; ++i)
                        {
                            EditorLevelZone zone = LevelZones[i];
                            lzCount = loadStream.ReadInt32();

                            while (lzCount > 0)
                            {
                                int index = loadStream.ReadInt32();
                                // Out-of-range indices, such as the -1 written for a broken link,
                                // are dropped with a warning, but the value is still consumed from
                                // the stream.
                                if (index >= 0 && index < LevelZones.Count)
                                {
                                    zone.VisibleZones.Add(LevelZones[index]);
                                }
                                else
                                {
                                    GameManager.Logger.LogWarning(this.ToString(), "_LoadFromStream", "Invalid zone index: " + index);
                                }
                                --lzCount;
                            }
                        }
                    }
                }




                // updateAllTiles tells the editor form whether the grid size changed: an unchanged
                // size gives false.
                bool updateAllTiles = true;
                if (tiles != null && tiles.GetLength(0) == width && tiles.GetLength(1) == heigth && tiles.GetLength(2) == depth)
                {
                    updateAllTiles = false;
                }
                // The grid is replaced in either case, so no tile from before the load survives,
                // even at the same size.
                tiles = new Tile[width, heigth, depth];

                int count;

                count = loadStream.ReadInt32();
                while (count > 0)
                {
                    // Each tile reads its own fields, using the file version to skip what older
                    // files lack.
                    Tile TMP = Tile.CreateFromStream(loadStream, version, false);
                    try
                    {
                        // A tile whose coordinates fall outside the grid is skipped. The
                        // remaining tiles and trailing fields are still read.
                        tiles[TMP.X, TMP.Y, TMP.Z] = TMP;
                    }
                    catch (Exception)
                    {
                        GameManager.Logger.LogWarning(this.ToString(), "_LoadFromStream", "Skipped tile outside the level bounds");
                    }
                    --count;
                }


                if (version >= 56)
                {
                    this.musicList = loadStream.ReadString();
                }

                if (version >= 107)
                {
                    _acceptShotBaseColorScale = loadStream.ReadSingle();
                    _acceptShotEdgeScale = loadStream.ReadSingle();
                }



                // Fills every cell the file did not list with an empty tile. This must come after
                // the tile loop, since that loop writes only the stored cells, and the later scans
                // expect a tile in every cell.
                for (uint x = 0; x < this.Width; ++x)
                {
                    for (uint y = 0; y < this.LayerCount; ++y)
                    {
                        for (uint z = 0; z < this.Depth; ++z)
                        {
                            if (tiles[x, y, z] == null)
                            {
                                tiles[x, y, z] = new EmptyTile(x, y, z);
                            }
                        }
                    }
                }

                if (version >= 111)
                {
                    this.BPS_GraviShotsAnchored = loadStream.ReadInt32();
                    this.BPS_LevelPlayTime = loadStream.ReadSingle();
                    this.BPS_TimeReverseTime = loadStream.ReadSingle();
                    this.BPS_WalkedDistance = loadStream.ReadSingle();
                    this.BPS_Jumps = loadStream.ReadInt32();
                }

                // The preview is rebuilt first; the editor form then refreshes either all tiles or
                // only the changed ones, depending on updateAllTiles.
                if (updateLevelDisplay)
                {
                    UpdateLevelDisplay(showErrors);

                    editForm.UpdateLevelDisplay (updateAllTiles);
                }

            }
            finally
            {
                isLoading = false;
            }
        }

        /// <summary>
        /// Clamps each size to the GameConstants range, builds a grid of empty tiles at that size,
        /// and copies the overlapping corner of the old grid into it, dropping tiles beyond the new
        /// size. Shrinking the width from 10 to 6 keeps x 0 to 5. The question is asked only when a
        /// grid exists, the clamped size differs and showWarning is set; answering No leaves the
        /// grid untouched.
        /// </summary>
        public void ResizeLevel(uint newWidth, uint newLayers, uint newDepth, bool showWarning = true)
        {
            newWidth = Math.Min(GameConstants.MaxLevelWidth, Math.Max(GameConstants.MinLevelWidth, newWidth));
            newLayers = Math.Min(GameConstants.MaxLevelLayerCount, Math.Max(GameConstants.MinLevelLayerCount, newLayers));
            newDepth = Math.Min(GameConstants.MaxLevelDepth, Math.Max(GameConstants.MinLevelDepth, newDepth));

            if (tiles != null && (newWidth != Width || newLayers != LayerCount || newDepth != Depth))
            {
                if (showWarning)
                {
                    if (MessageboxHelper.ShowEditorWarnMessage("Do you really want to change the size to " + newWidth + "/" + newLayers + "/" + newDepth + "?", System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.No)
                    {
                        return;
                    }
                }
            }

            // oldTiles holds the grid being built at the new size.
            Tile[,,] oldTiles = new Tile[newWidth, newLayers, newDepth];

            for (uint x = 0; x < newWidth; ++x)
            {
                for (uint y = 0; y < newLayers; ++y)
                {
                    for (uint z = 0; z < newDepth; ++z)
                    {
                        oldTiles[x, y, z] = new EmptyTile(x, y, z);
                    }
                }
            }
            if (tiles != null)
            {
                // Copied tiles keep their stored X, Y and Z, which stay correct because each one
                // goes to the same indices.
                for (int x = (int)(Math.Min(Width, newWidth)) - 1; x >= 0; --x)
                {
                    for (int y = (int)(Math.Min(LayerCount, newLayers)) - 1; y >= 0; --y)
                    {
                        for (int z = (int)(Math.Min(Depth, newDepth)) - 1; z >= 0; --z)
                        {
                            oldTiles[x, y, z] = tiles[x, y, z];
                        }
                    }
                }
            }

            tiles = oldTiles;
        }

        /// <summary>
        /// Places the tile and rewrites its coordinates to match the cell. No tile-set event is
        /// raised, unlike SetTile(Tile).
        /// </summary>
        public Tile SetTile(uint x, uint y, uint z, Tile t)
        {
            tiles[x, y, z] = t;
            t.X = x;
            t.Y = y;
            t.Z = z;

            return t;
        }
        public void SetTile(Tile t)
        {
            // Uses the tile's own coordinates, which must lie inside the grid. Placing the same
            // object again is ignored, so the event fires only when the cell really changes.
            if (tiles[t.X, t.Y, t.Z] != t)
            {
                tiles[t.X, t.Y, t.Z] = t;
                EditorManager.TriggerTileSetEvent(t);
            }
        }
        public Tile DeleteTile(uint x, uint y, uint z)
        {
            // The empty tile comes from the tile library with the editor's current texture brush,
            // the same way SetTiles(min, max, type) creates tiles.
            Tile t = TileLibrary.Create(TileType.Empty, x, y, z, EditorManager.CurrentTileTextureBrush);

            tiles[x, y, z] = t;

            return t;
        }

        /// <summary>
        /// Reports whether a preview build has completed at least once.
        /// </summary>
        public bool SceneUpdated
        {
            get
            {
                return sceneUpdated;
            }
        }

        /// <summary>
        /// Debounces changes: the first request starts the stopwatch and one worker thread, and
        /// each later request while it runs restarts the stopwatch and pushes the work back.
        /// Changes made 0.3 s apart therefore lead to one save, about a second after the last of
        /// them.
        /// </summary>
        public void RequestUpdateLevelDisplayAndSave()
        {
            if (isLoading) return;

            if (updateSW.IsRunning)
            {
                updateSW.Restart();
            }
            else
            {
                // Started here already, so a request right after this one finds it running and
                // starts no second worker.
                updateSW.Start();
                Thread updateThread = new Thread(UpdateLevelDisplayAndSave_Delayer);
                updateThread.Start();
            }
        }
        /// <summary>
        /// Runs on the worker thread. It polls once per UpdateDelay until the stopwatch shows a
        /// full quiet second, then prepares blocks, takes an undo snapshot, writes the file, resets
        /// the stopwatch and rebuilds the preview. The undo and redo buttons are updated through
        /// editForm.Invoke, which runs the delegates on the form's thread.
        /// </summary>
        public void UpdateLevelDisplayAndSave_Delayer()
        {
            // Start has no effect here, because the requester already started the stopwatch.
            updateSW.Start();
            while (updateSW.ElapsedMilliseconds < UpdateDelay)
            {
                // Each poll sleeps a whole second, so the work begins between one and about two
                // seconds after the last request.
                Thread.Sleep (UpdateDelay);
            }

            // While the editor is closing, block preparation is skipped, but the snapshot and save
            // below still run.
            if (! EditorManager.IsClosing)
            {
                PrepareBlocks();

            }

            // The snapshot and the save both happen before the stopwatch is reset. Undo waits
            // while the stopwatch runs, so it cannot step between them.
            CreateUndoPoint();

            // No further undo point is needed here, since the snapshot was taken just above.
            Save(false);

            updateSW.Reset();

            InvokeUndoPoint();

            UpdateLevelDisplay(true);
        }
        /// <summary>
        /// Builds a complete FluidScene from the current grid and settings and hands it to
        /// GameManager as the live preview. Every exception is logged and swallowed, so a failure
        /// before the scene is set leaves the previous scene in place.
        /// </summary>
        public void UpdateLevelDisplay(bool showErrors)
        {
            try
            {
                if (! EditorManager.IsClosing)
                {
                    // Block IDs and neighbour links must be set before batching and before the
                    // scene reads the tiles.
                    PrepareBlocks ();

                    // Occluder boxes are batched first and their indices stored on the tiles;
                    // solid-block batching then marks batch corners and scales, and I-beams are
                    // batched, all on the same visible-block list.
                    List<Tile> blocks = GetVisibleBlocks();
                    List<Vector3> occCorners = GetBatchedOccluderBlocks(blocks);
                    this.UpdateOcclusionBackrefs (blocks, occCorners);
                    List<Vector3> solCorners = this.GetBatchedSolidBlocks (blocks);
                    this.UpdateBatchedBlockBackrefs (blocks, solCorners);
                    BatchIBeams(blocks);

                    Vector3[] directionLightDirections = new Vector3[this.DirectionLightCount];
                    Vector4[] directionLightColors = new Vector4[this.DirectionLightCount];

                    if (this.DirectionLightCount > 0)
                    {
                        directionLightDirections[0] = this.dir0Dir;
                        // Normalize works on the array element, so the stored direction and its
                        // wrapper keep their length.
                        directionLightDirections[0].Normalize();
                        // Byte channels become 0..1 floats, so 255 gives 1.0 and 128 about 0.502;
                        // alpha is 0.
                        directionLightColors[0] = new Vector4(this.dir0Color.R / 255f, this.dir0Color.G / 255f, this.dir0Color.B / 255f, 0f);

                        if (this.DirectionLightCount > 1)
                        {
                            directionLightDirections[1] = this.dir1Dir;
                            directionLightDirections[1].Normalize();
                            directionLightColors[1] = new Vector4(this.dir1Color.R / 255f, this.dir1Color.G / 255f, this.dir1Color.B / 255f, 0f);

                            if (this.DirectionLightCount > 2)
                            {
                                directionLightDirections[2] = this.dir2Dir;
                                directionLightDirections[2].Normalize();
                                directionLightColors[2] = new Vector4(this.dir2Color.R / 255f, this.dir2Color.G / 255f, this.dir2Color.B / 255f, 0f);
                            }
                        }
                    }

                    // The player's position and view rotation are carried over only when the
                    // current scene has this level's index and a player, so rebuilding after an
                    // edit does not move the player.
                    bool SameLevel = GameManager.Scene != null && (GameManager.Scene.Index == Index && GameManager.Scene.CurrentPlayer != null);

                    Vector3 PlayerPos = SameLevel ? GameManager.Scene.CurrentPlayer.Position : Vector3.Zero;
                    Vector2 PlayPosRot = SameLevel ? GameManager.Scene.CurrentPlayer.PlayerLookRotation : Vector2.Zero;

                    EditorManager.GetLogger().LogInformation("Updating level display");

                    LevelPlayStatistics levelPlayStats = null;
                    // The preview uses zero best-possible values but real ID sets, so statistics
                    // lookups by ID still find their tiles.
                    LevelBestPossibleStatistics levelPlayStatsBPS = new LevelBestPossibleStatistics(
                        this.Index,
                        this.GetHiddenPaintingTriggerIDs(),
                        0,
                        0f,
                        0f,
                        0f,
                        0,
                        this.GetStatisticMagicBuildBlockTileIDs(),
                        this.GetStatisticFireThrowTileIDs ());

                    // Runs validation without a dialog; it still updates the preview banner and
                    // the log.
                    this.ValidateLevelShowErrors (false);

                    // Tiles that are not to be created are removed only after the occlusion and
                    // batch references have been set on them.
                    this.RemoveNotCreatingBlocks(blocks);
                    List<Tile> blocksOnly = this.GetBlocks();

                    

                    // Physics and direction boxes are built from all non-empty blocks, not only
                    // the visible ones. The fog colour is scaled by its intensity, and ambient
                    // light is converted to 0..1.
                    FluidScene scene = new FluidScene(this.Index, this.name,
                        GetMin(), GetMax(),
                        blocks.ToArray(), this.GetBatchedPhysicsBlocks(blocksOnly, false).ToArray(),
                        this.GetBatchedPhysicsBlocks(blocksOnly, true).ToArray(),
                        this.GetBatchedDirectionBlocks(blocksOnly, TileType.CurrentPipe).ToArray(),
                        this.GetBatchedDirectionBlocks(blocksOnly, TileType.IBeam).ToArray(),
                        occCorners.ToArray(),
                        NearPlane, FarPlane, FogEnable, FogDistance, new Vector3(FogColor.R / 255f, FogColor.G / 255f, FogColor.B / 255f) * FogColorIntensity, directionLightDirections,
                        directionLightColors, EnableVolumetricFog, VolumetricFogDensity, this.VolumetricFogOffset, this.HDRMiddleGray, this.HDRMaxLuminance,
                        new Vector3(this.AmbientLight.R / 255f, this.AmbientLight.G / 255f, this.AmbientLight.B / 255f), EditorManager.ShadowMapsEnabled, startWithGravyGun, startWithTimereverseEnabled,
                        this.GetSceneZones(), musicList, startWithMagicConstraint, slowFadeIn, slowFadeOut, this.AcceptShotEdgeScale, this.AcceptShotBaseColorScale,
                        levelPlayStats,
                        levelPlayStatsBPS,
                        true, true, false, this.CanShootWithGravigun);

                    // Info texts are reloaded before the scene is set, so the new scene sees the
                    // current texts.
                    GameManager.InfoTextManager.LoadInfoTexts();
                    
                    GameManager.SetScene(scene);
                    // A scene can be built and set while still reporting an error; that error is
                    // shown only when showErrors is set.
                    if (scene.SceneErrorString != null)
                    {
                        if (showErrors)
                        {
                            MessageboxHelper.ShowEditorErrorMessage("There is an error when creating scene for level \"" + this.InternalName + "\"" + Environment.NewLine + scene.SceneErrorString, System.Windows.Forms.MessageBoxButtons.OK);
                        }
                    }

                    if (SameLevel)
                    {
                        GameManager.Scene.CurrentPlayer.SetPosition(PlayerPos);
                        GameManager.Scene.CurrentPlayer.SetPlayerLookRotation(PlayPosRot);
                    }

                    sceneUpdated = true;
                }
            }
            catch (Exception e)
            {
                EditorManager.GetLogger().LogException("EditorLevel", "UpdateLevelDisplay()", e);
            }
        }

        /// <summary>
        /// Clears the current scene first, so the rebuild finds no scene for this level and does
        /// not carry the player's position and view rotation over.
        /// </summary>
        public void ResetLevelDisplay ()
        {
            GameManager.SetScene (null);

            this.UpdateLevelDisplay (true);
        }


        /// <summary>
        /// Takes a snapshot and then refreshes the form's undo and redo buttons.
        /// </summary>
        private void AddUndoPoint()
        {
            CreateUndoPoint();
            InvokeUndoPoint();
        }
        /// <summary>
        /// Drops every snapshot after undoIndex first, discarding redo history: with five snapshots
        /// and undoIndex 2, entries 3 and 4 go. Then it drops the oldest when more than
        /// MAX_UNDOBACKUPS remain, which keeps the list at 51 entries at most after the add.
        /// Finally it appends a fresh snapshot rewound to position 0 and points undoIndex at it.
        /// </summary>
        private void CreateUndoPoint()
        {
            while (undoBackups.Count > undoIndex + 1)
            {
                undoBackups.RemoveAt(undoIndex + 1);
            }

            if (undoBackups.Count > MAX_UNDOBACKUPS)
            {
                undoBackups.RemoveAt(0);
                --undoIndex;
            }

            MemoryStream backup = new MemoryStream();
            _SaveToStream(new StreamOperator(backup, true, EditorManager.GetLogger()));
            backup.Flush();
            // Rewinding lets _LoadFromStream read the snapshot from its start.
            backup.Position = 0;
            undoBackups.Add(backup);
            ++undoIndex;
        }
        private void InvokeUndoPoint ()
        {
            // Entry 0 is the oldest kept state, so undo is offered only above it; redo is offered
            // while newer snapshots remain.
            if (undoIndex > 0)
            {
                editForm.Invoke(editForm.Set_UndoPossible_Delegate);
            }
            else
            {
                editForm.Invoke (editForm.Set_UndoImpossible_Delegate);
            }

            if (undoIndex < undoBackups.Count - 1)
            {
                editForm.Invoke (editForm.Set_RedoPossible_Delegate);
            }
            else
            {
                editForm.Invoke (editForm.Set_RedoImpossible_Delegate);
            }
        }
        /// <summary>
        /// Spins until any pending delayed save has finished, so the latest edit is already on the
        /// stack before stepping back. It then loads the previous snapshot with a display update,
        /// rewinds it, and writes it to the .bin without adding an undo point.
        /// </summary>
        public void Undo()
        {
            while (updateSW.IsRunning)
            {
                Thread.Sleep(0);
            }

            if (undoIndex > 0)
            {
                --undoIndex;

                _LoadFromStream(new StreamOperator(undoBackups[undoIndex], true, EditorManager.GetLogger()), false, true);
                // The load moved the memory stream to its end; rewinding lets later undo or redo
                // steps read the same snapshot again.
                undoBackups[undoIndex].Position = 0;
                _SaveToBinary();

                if (undoIndex > 0)
                {
                    editForm.Invoke (editForm.Set_UndoPossible_Delegate);
                }
                else
                {
                    editForm.Invoke (editForm.Set_UndoImpossible_Delegate);
                }
                editForm.Invoke (editForm.Set_RedoPossible_Delegate);
            }
        }
        /// <summary>
        /// Mirrors Undo, but does not wait for a pending delayed save. When nothing newer remains,
        /// it only makes sure the redo button is disabled.
        /// </summary>
        public void Redo()
        {
            if (undoIndex < undoBackups.Count - 1)
            {
                ++undoIndex;

                _LoadFromStream (new StreamOperator (undoBackups[undoIndex], true, EditorManager.GetLogger()), false, true);
                undoBackups[undoIndex].Position = 0;
                _SaveToBinary ();

                editForm.Invoke (editForm.Set_UndoPossible_Delegate);

                if (undoIndex < undoBackups.Count - 1)
                {
                    editForm.Invoke (editForm.Set_RedoPossible_Delegate);
                }
                else
                {
                    editForm.Invoke (editForm.Set_RedoImpossible_Delegate);
                }

            }
            else
            {
                editForm.Invoke (editForm.Set_RedoImpossible_Delegate);
            }
        }
        /// <summary>
        /// The form's undo and redo buttons are left as they were; the next CreateUndoPoint starts
        /// again at index 0.
        /// </summary>
        public void ClearUndostack()
        {
            undoIndex = -1;
            undoBackups.Clear();
        }








        /// <summary>
        /// Copies LevelTemp.bin, the copy of the last loaded file, over the target and reloads it,
        /// which also resets the undo stack. If the temp copy is missing, File.Copy throws to the
        /// caller.
        /// </summary>
        public void Revert(bool updateLevelDisplay, string loadPath = null)
        {
            if (loadPath == null)
            {
                loadPath = levelFilePath;
            }

            File.Copy(Helper.GetPath_ApplicationData() + "\\ProjectFluidEditor\\LevelTemp.bin", loadPath, true);

            this.LoadFromBinary(false, updateLevelDisplay, loadPath);
        }

        /// <summary>
        /// Returns all non-empty tiles in x, then layer, then z order.
        /// </summary>
        private List<Tile> GetBlocks()
        {
            List<Tile> ret = new List<Tile>();

            for (uint x = 0; x < Width; ++x)
            {
                for (uint y = 0; y < LayerCount; ++y)
                {
                    for (uint z = 0; z < Depth; ++z)
                    {
                        if (! tiles[x, y, z].IsEmpty)
                        {
                            ret.Add(tiles[x, y, z]);
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// A tile counts as hidden when each of its six sides is either the grid edge or an
        /// intransparent neighbour, so the edge counts as covering. Only hidden solid blocks are
        /// dropped; every other non-empty type is kept even when enclosed. A solid block at x = 0
        /// whose other five neighbours are intransparent is dropped.
        /// </summary>
        private List<Tile> GetVisibleBlocks()
        {
            List<Tile> ret = new List<Tile>();

            for (uint x = 0; x < Width; ++x)
            {
                for (uint y = 0; y < LayerCount; ++y)
                {
                    for (uint z = 0; z < Depth; ++z)
                    {
                        if (!tiles[x, y, z].IsEmpty)
                        {
                            bool visible = !((x == 0 || tiles[x - 1, y, z].IsIntransparent) &&
                                (x == this.Width - 1 || tiles[x + 1, y, z].IsIntransparent) &&
                                (y == 0 || tiles[x, y - 1, z].IsIntransparent) &&
                                (y == this.LayerCount - 1 || tiles[x, y + 1, z].IsIntransparent) &&
                                (z == 0 || tiles[x, y, z - 1].IsIntransparent) &&
                                (z == this.Depth - 1 || tiles[x, y, z + 1].IsIntransparent));

                            if (!visible && tiles[x, y, z].Type == TileType.SolidBlock)
                            {
                                continue;
                            }

                            ret.Add (tiles [x, y, z]);
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// For each block, builds its box in world units (cell times BlockSize) and stores the
        /// index of the first occluder box that fully contains it, or -1 when none does. The index
        /// counts pairs, so pair j spans occCorners[2j] and occCorners[2j + 1].
        /// </summary>
        private void UpdateOcclusionBackrefs (List<Tile> blocks, List<Vector3> occCorners)
        {
            for (int i = 0; i < blocks.Count; ++i)
            {
                Vector3 min = new Vector3(blocks[i].X, blocks[i].Y, blocks[i].Z) * GameConstants.BlockSize;
                Vector3 max = new Vector3(blocks[i].X + 1, blocks[i].Y + 1, blocks[i].Z + 1) * GameConstants.BlockSize;

                int Index = -1;

                for (int j = 0; j < occCorners.Count / 2; ++j)
                {
                    Vector3 omin = occCorners[j * 2];
                    Vector3 omax = occCorners[j * 2 + 1];

                    if (omin.X <= min.X && omin.Y <= min.Y && omin.Z <= min.Z &&
                        omax.X >= max.X && omax.Y >= max.Y && omax.Z >= max.Z)
                    {
                        Index = j;
                        break;
                    }
                }

                blocks[i].OcclusionBodyRef = Index;
            }
        }

        /// <summary>
        /// Only solid blocks are examined, and the first containing box decides. A block is a batch
        /// corner when no box contains it, or when its min matches the box's min within a squared
        /// distance of 0.001; a corner gets the box's size as BatchScale. An uncontained block gets
        /// a scale of (1,1,1). A block inside a box but away from its min is not a corner and keeps
        /// its previous scale.
        /// </summary>
        private void UpdateBatchedBlockBackrefs (List<Tile> blocks, List<Vector3> occCorners)
        {
            for (int i = 0; i < blocks.Count; ++i)
            {
                if (blocks[i].Type == TileType.SolidBlock)
                {
                    Vector3 min = new Vector3(blocks[i].X, blocks[i].Y, blocks[i].Z) * GameConstants.BlockSize;
                    Vector3 max = new Vector3(blocks[i].X + 1, blocks[i].Y + 1, blocks[i].Z + 1) * GameConstants.BlockSize;

                    Vector3 scale = Vector3.One;
                    bool hit = false;
                    bool contained = false;

                    for (int j = 0; j < occCorners.Count / 2; ++j)
                    {
                        Vector3 omin = occCorners[j * 2];
                        Vector3 omax = occCorners[j * 2 + 1];

                        if (omin.X <= min.X && omin.Y <= min.Y && omin.Z <= min.Z &&
                            omax.X >= max.X && omax.Y >= max.Y && omax.Z >= max.Z)
                        {
                            contained = true;

                            if ((min - omin).LengthSquared() < 0.001f)
                            {
                                hit = true;
                                scale = omax - omin;
                            }
                            break;
                        }
                    }

                    SolidBlockTile block = blocks[i] as SolidBlockTile;
                    block.IsBatchCorner = !contained || hit;
                    if (block.IsBatchCorner)
                    {
                        block.BatchScale = scale;
                    }
                }
            }
        }

        /// <summary>
        /// Removes in place; i is stepped back after each removal so the element that shifted into
        /// slot i is checked too.
        /// </summary>
        private void RemoveNotCreatingBlocks (List<Tile> blocks)
        {
            for (int i = 0; i < blocks.Count; ++i)
            {
                if (!blocks[i].MustBeExported)
                {
                    blocks.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Selects static solid blocks and projectors for one of two physics lists, merges those
        /// fully inside the grid into larger boxes, and returns corner pairs. Blocks reaching
        /// outside the grid are added unmerged as their own boxes.
        /// </summary>
        private List<Vector3> GetBatchedPhysicsBlocks (List<Tile> blocks, bool acceptShots)
        {
            List<BlockDescReference> blockReferences = new List<BlockDescReference>();

            BlockDescReference[,,] blockGrid = new BlockDescReference[Width, LayerCount, Depth];

            List<Vector3> outVertices = new List<Vector3>();

            foreach (Tile block in blocks)
            {
                if (block.IsStaticSolid || block is ProjectorTile)
                {
                    SolidBlockTile solidBlock = block as SolidBlockTile;
                    // The skip condition works out to: without acceptShots, skip solid blocks that
                    // accept shots and keep everything else, projectors included; with
                    // acceptShots, keep only blocks that are SolidBlockTile with AcceptShot set.
                    bool skipBlock = (acceptShots || solidBlock != null && solidBlock.AcceptShot) &&
                                     (!acceptShots || solidBlock == null || !solidBlock.AcceptShot) &&
                                     (acceptShots || !(block is ProjectorTile));
                    if (!skipBlock)
                    {
                        if (IsBlockInsideLevelBounds(block))
                        {
                            BlockDescReference blockRefTMP = new BlockDescReference(block);

                            blockReferences.Add(blockRefTMP);

                            FillGridWithBlock(blockGrid, blockRefTMP);
                        }
                        else
                        {
                            // Out-of-bounds blocks cannot be put into the grid, so their own shape
                            // corners go straight to the output.
                            outVertices.Add(block.ShapeMin);
                            outVertices.Add(block.ShapeMax);
                        }
                    }
                }
            }

            // The batcher merges neighbouring grid cells that share references into larger boxes
            // and returns their corners, which follow any unmerged boxes already in the list.
            BlockBatcher batcher = new BlockBatcher(Width, Depth, LayerCount);
            outVertices.AddRange(batcher.GetBatchedBlocks(blockReferences, blockGrid, 500f));

            return outVertices;
        }
        /// <summary>
        /// Upper limit handed to the solid-geometry batcher in GetBatchedSolidBlocks.
        /// </summary>
        public const int SOLIDBLOCK_BATCHING_MAX_SIZE = 16;

        /// <summary>
        /// Marks every cell from ShapeMin inclusive to ShapeMax exclusive with the same reference,
        /// so a shape from (3,0,0) to (4,1,1) marks only cell (3,0,0), and a larger shape shares
        /// one reference across all its cells.
        /// </summary>
        private void FillGridWithBlock (BlockDescReference[,,] staticBlockGrid, BlockDescReference blockRefTMP)
        {
            for (int x = blockRefTMP.BlockShapeMin.X; x < blockRefTMP.BlockShapeMax.X; ++x)
            {
                for (int y = blockRefTMP.BlockShapeMin.Y; y < blockRefTMP.BlockShapeMax.Y; ++y)
                {
                    for (int z = blockRefTMP.BlockShapeMin.Z; z < blockRefTMP.BlockShapeMax.Z; ++z)
                    {

                        staticBlockGrid[x, y, z] = blockRefTMP;
                    }
                }
            }
        }

        /// <summary>
        /// Shape coordinates are in cells with an exclusive max, so a shape ending at ShapeMax.X
        /// equal to Width still fits.
        /// </summary>
        private bool IsBlockInsideLevelBounds (Tile block)
        {
            return (block.ShapeMin.X >= 0 && block.ShapeMin.Y >= 0 && block.ShapeMin.Z >= 0) &&
                   (block.ShapeMax.X <= Width && block.ShapeMax.Y <= LayerCount && block.ShapeMax.Z <= Depth);
        }

        /// <summary>
        /// Groups tiles of one direction type into connected sets by following the neighbour IDs
        /// set by PrepareBlocks, and returns one min/max pair of tile positions per set.
        /// </summary>
        private List<Vector3> GetBatchedDirectionBlocks (List<Tile> blocks, TileType tileType)
        {
            List<Vector3> outInt = new List<Vector3>();

            Dictionary<int, IDirectionBlockTile> dirPool = new Dictionary<int, IDirectionBlockTile>();
            List<IDirectionBlockTile> unsortedCPipes = new List<IDirectionBlockTile>();

            foreach (Tile block in blocks)
            {
                if (block.Type == tileType)
                {
                    IDirectionBlockTile actPipe = block as IDirectionBlockTile;

                    // Add throws on a repeated key, so block IDs from PrepareBlocks must be
                    // distinct among these tiles.
                    dirPool.Add(actPipe.GetBlockID(), actPipe);

                    unsortedCPipes.Add(actPipe);
                }
            }

            while (unsortedCPipes.Count > 0)
            {
                IDirectionBlockTile actPipe = unsortedCPipes[0];
                unsortedCPipes.RemoveAt(0);

                List<IDirectionBlockTile> batch = new List<IDirectionBlockTile>();

                // Flood fill from the first unsorted tile: pipes A-B-C in a row start at A, take B
                // from A's list, then C from B's list while A is already sorted, giving batch B,
                // C, A with a box from A to C.
                List<int> cPipes = new List<int>(actPipe.GetBodyBatchNeighbours());

                while (cPipes.Count > 0)
                {
                    int nIDX = cPipes[0];

                    IDirectionBlockTile p = dirPool[nIDX];

                    if (unsortedCPipes.Contains(p))
                    {
                        unsortedCPipes.Remove(p);

                        batch.Add(p);

                        cPipes.AddRange(p.GetBodyBatchNeighbours());
                    }

                    cPipes.RemoveAt(0);
                }

                // The starting tile is added last; it was removed from the unsorted list before
                // the fill, so the fill never adds it twice.
                batch.Add(actPipe);

                // The box spans tile positions, so a lone tile gives min equal to max.
                Vector3 blockMin = new Vector3(float.MaxValue);
                Vector3 blockMax = new Vector3(float.MinValue);

                foreach (IDirectionBlockTile ib in batch)
                {
                    blockMin.X = Math.Min(blockMin.X, ib.Position.X);
                    blockMin.Y = Math.Min(blockMin.Y, ib.Position.Y);
                    blockMin.Z = Math.Min(blockMin.Z, ib.Position.Z);
                    blockMax.X = Math.Max(blockMax.X, ib.Position.X);
                    blockMax.Y = Math.Max(blockMax.Y, ib.Position.Y);
                    blockMax.Z = Math.Max(blockMax.Z, ib.Position.Z);
                }

                outInt.Add(blockMin);
                outInt.Add(blockMax);
            }

            return outInt;
        }

        /// <summary>
        /// Like the physics batching, but only for static solid blocks that are also intransparent.
        /// </summary>
        private List<Vector3> GetBatchedOccluderBlocks (List<Tile> blocks)
        {
            List<BlockDescReference> blockReferences = new List<BlockDescReference>();

            BlockDescReference[,,] blockGrid = new BlockDescReference[Width, LayerCount, Depth];

            List<Vector3> outVertices = new List<Vector3>();

            foreach (Tile block in blocks)
            {
                if (block.IsStaticSolid && block.IsIntransparent)
                {
                    if (IsBlockInsideLevelBounds(block))
                    {
                        BlockDescReference blockRefTMP = new BlockDescReference(block);

                        blockReferences.Add(blockRefTMP);

                        FillGridWithBlock(blockGrid, blockRefTMP);
                    }
                    else
                    {
                        outVertices.Add(block.ShapeMin);
                        // Out-of-bounds occluders store ShapeMax minus one, unlike the physics
                        // list, which stores ShapeMax.
                        outVertices.Add(block.ShapeMax - Vector3.One);
                    }
                }
            }

            BlockBatcher batcher = new BlockBatcher(Width, Depth, LayerCount);
            outVertices.AddRange(batcher.GetBatchedBlocks(blockReferences, blockGrid, 500f));
            return outVertices;
        }

        /// <summary>
        /// Batches solid blocks separately per texture index, so a merged box never mixes textures.
        /// </summary>
        private List<Vector3> GetBatchedSolidBlocks (List<Tile> blocks)
        {
            List<BlockDescReference> blockReferences = new List<BlockDescReference>();

            List<Vector3> outVertices = new List<Vector3>(blocks.Count);

            // Texture indices 0 to 30 each get their own pass with a fresh grid; solid blocks with
            // an index of 31 or above are in no pass and produce no output.
            for (int j = 0; j < 31; ++j)
            {
                blockReferences.Clear();
                BlockDescReference[,,] blockGrid = new BlockDescReference[Width, LayerCount, Depth];

                foreach (Tile block in blocks)
                {
                    if (block.Type == TileType.SolidBlock && (block as SolidBlockTile).TextureIndex == j)
                    {
                        if (IsBlockInsideLevelBounds(block))
                        {
                            BlockDescReference blockRefTMP = new BlockDescReference(block);

                            blockReferences.Add(blockRefTMP);

                            FillGridWithBlock(blockGrid, blockRefTMP);
                        }
                        else
                        {
                            outVertices.Add(block.ShapeMin);
                            outVertices.Add(block.ShapeMax - Vector3.One);
                        }
                    }
                }

                SolidGeometryBatcher batcher = new SolidGeometryBatcher(Width, Depth, LayerCount, SOLIDBLOCK_BATCHING_MAX_SIZE);
                outVertices.AddRange(batcher.GetBatchedBlocks(blockReferences, blockGrid));
            }

            return outVertices;
        }

        /// <summary>
        /// Hands the I-beams to the I-beam batcher in three passes, one per axis, with a fresh grid
        /// each time. The local outInt list is never filled or returned.
        /// </summary>
        private void BatchIBeams (List<Tile> blocks)
        {
            List<Vector3> outInt = new List<Vector3>(blocks.Count);

            List<Direction> iBeamDir0 = new List<Direction>();
            iBeamDir0.Add(Direction.UP);
            iBeamDir0.Add(Direction.LEFT);
            iBeamDir0.Add(Direction.BACKWARD);
            List<Direction> iBeamDir1 = new List<Direction>();
            iBeamDir1.Add(Direction.DOWN);
            iBeamDir1.Add(Direction.RIGHT);
            iBeamDir1.Add(Direction.FORWARD);

            // Pass i takes the direction pair at index i: UP/DOWN, then LEFT/RIGHT, then
            // BACKWARD/FORWARD.
            for (int i = 0; i < 3; ++i)
            {
                BlockDescReference[,,] blockGrid = new BlockDescReference[Width, LayerCount, Depth];

                foreach (Tile block in blocks)
                {
                    if (block.Type == TileType.IBeam)
                    {
                        if (!IsBlockInsideLevelBounds(block))
                        {
                            // An I-beam outside the grid throws; preview and export both catch and
                            // log the exception, which ends that build or export.
                            throw new Exception("IBeam " + block + "is not inside the level bounds. This is forbidden");
                        }
                        else
                        {
                            Direction blockDir = (block as IBeamTile).Direction;
                            if (blockDir != iBeamDir0[i] && blockDir != iBeamDir1[i]) continue;

                            BlockDescReference blockRefTMP = new BlockDescReference(block);

                            FillGridWithBlock(blockGrid, blockRefTMP);
                        }
                    }
                }

                IBeamBatcher batcher = new IBeamBatcher(Width, Depth, LayerCount);
                batcher.BatchBeams(blockGrid, i);
            }
        }

        /// <summary>
        /// Builds one SceneZone per level zone first, then links each zone's visible zones to those
        /// same objects by their index in LevelZones.
        /// </summary>
        private SceneZone[] GetSceneZones ()
        {
            SceneZone[] retZones = new SceneZone[LevelZones.Count];

            for (int i = 0; i < retZones.Length; ++i)
            {
                retZones[i] = new SceneZone(LevelZones[i].Min, LevelZones[i].Max);
            }

            for (int i = 0; i < retZones.Length; ++i)
            {
                SceneZone[] visibleZones = new SceneZone[LevelZones[i].VisibleZones.Count];
                for (int j = 0; j < visibleZones.Length; ++j)
                {
                    int VisibleZoneIndex = this.LevelZones.IndexOf (LevelZones[i].VisibleZones[j]);
                    
                    // A link to a zone missing from LevelZones is logged and leaves a null slot in
                    // that zone's visible array.
                    if (VisibleZoneIndex == -1)
                    {
                        GameManager.Logger.LogWarning (this.ToString (), "GetSceneZones()", "Tried to get a broken zone link");
                    }
                    else
                    {
                        visibleZones[j] = retZones[VisibleZoneIndex];
                    }
                }

                retZones[i].SetVisibleZones (visibleZones);
            }

            return retZones;
        }



        


        /// <summary>
        /// Run before batching, preview or the delayed save. The first pass hands out block IDs;
        /// the second links neighbours and trigger targets by those IDs, so it must come after the
        /// first. An exception is logged, and links after the failing tile are not set.
        /// </summary>
        private void PrepareBlocks ()
        {
            try
            {
                // IDs run consecutively in x, layer, z order over oriented tiles; a tile that
                // needs several takes a range. Tiles needing 1, 3 and 1 IDs get 0, 1 and 4.
                short blockIDCounter = 0;

                for (uint x = 0; x < Width; ++x)
                {
                    for (uint y = 0; y < LayerCount; ++y)
                    {
                        for (uint z = 0; z < Depth; ++z)
                        {
                            OrientedTile tile = tiles[x, y, z] as OrientedTile;

                            if (tile != null)
                            {
                                tile.SetBlockID (blockIDCounter);

                                blockIDCounter += tile.GetBLockIDsToAllocate ();
                            }
                        }
                    }
                }

                for (uint x = 0; x < Width; ++x)
                {
                    for (uint y = 0; y < LayerCount; ++y)
                    {
                        for (uint z = 0; z < Depth; ++z)
                        {
                            Tile tile = tiles[x, y, z];

                            if (tile.IsEmpty) continue;

                            // Conductive blocks look for current pipes on all three axes; a
                            // current pipe looks only along its own axis.
                            if (tile.Type == TileType.ConductiveBlock)
                            {
                                (tile as ConductiveBlockTile).SetNieghbourCurrentPipes (this.FindNeighbourDirectionBlock (x, y, z, false, (Direction)(-1), TileType.CurrentPipe));
                            }

                            else if (tile.Type == TileType.CurrentPipe)
                            {
                                CurrentPipeBlockTile currentPipe = (CurrentPipeBlockTile) tile;

                                currentPipe.SetNieghbourCurrentPipes (this.FindNeighbourDirectionBlock (x, y, z, true, currentPipe.Direction, TileType.CurrentPipe));
                                currentPipe.SetNieghbourConductiveBlocks (this.FindNeighbourConductiveBlocks (x, y, z, true, currentPipe.Direction));
                            }

                            else if (tile.Type == TileType.IBeam)
                            {
                                IBeamTile iBeam = (IBeamTile) tile;

                                // These links are the body-batch neighbours that
                                // GetBatchedDirectionBlocks follows when grouping I-beams.
                                iBeam.SetBodyBatchNeighbours (this.FindNeighbourDirectionBlock (x, y, z, true, iBeam.Direction, TileType.IBeam));
                            }

                            else if (tile.Type == TileType.InvisibleTrigger)
                            {
                                InvisibleTriggerTile triggTile = (InvisibleTriggerTile) tile;

                                // Trigger targets are resolved from the trigger's target ID string
                                // to block IDs.
                                triggTile.SetTargetIDs (this.FindTriggerTargets (triggTile.TargetID, x, y, z));
                            }
                            else if (tile.Type == TileType.MovableBlockTrigger)
                            {
                                MovableBlockTriggerTile mbTile = (MovableBlockTriggerTile) tile;

                                // A movable-block trigger names up to five target IDs; their
                                // results are joined in order 0 to 4, and an empty or
                                // "$$"-prefixed ID adds nothing.
                                int[][] targets = new int[][]
                                {
                                    this.FindTriggerTargets (mbTile.MovableBlockID0, x, y, z),
                                    this.FindTriggerTargets (mbTile.MovableBlockID1, x, y, z),
                                    this.FindTriggerTargets (mbTile.MovableBlockID2, x, y, z),
                                    this.FindTriggerTargets (mbTile.MovableBlockID3, x, y, z),
                                    this.FindTriggerTargets (mbTile.MovableBlockID4, x, y, z)
                                };

                                mbTile.SetTargetIDs (targets[0].Concat (targets[1]).Concat (targets[2]).Concat (targets[3]).Concat (targets[4]).ToArray ());
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                EditorManager.GetLogger().LogException(this.ToString(), "PrepareBlocks()", e);
            }
        }

        private int[] FindTriggerTargets (string ID, uint xs, uint ys, uint zs)
        {
            // Null, empty and "$$"-prefixed IDs match nothing and return an empty array without
            // scanning the grid.
            if (ID == "" || ID == null || (ID.Length >= 2 && ID.Substring(0, 2) == "$$"))
            {
                return new int[] { };
            }

            List<MovableBlockTile> mbtiles = new List<MovableBlockTile> ();
            List<ProjectorTile> ptiles = new List<ProjectorTile> ();
            List<MagicTile> mtiles = new List<MagicTile>();
            List<BlockDispenserTile> btiles = new List<BlockDispenserTile>();
            List<MagicSpawnTile> mstiles = new List<MagicSpawnTile>();

            for (uint x = 0; x < this.Width; ++x)
            {
                for (uint y = 0; y < this.LayerCount; ++y)
                {
                    for (uint z = 0; z < this.Depth; ++z)
                    {
                        Tile tile = this.tiles[x, y, z];

                        // Tiles with a matching ID but of any other type are ignored. The order of
                        // the type tests decides the list for a tile matching more than one.
                        if (tile.ID == ID)
                        {
                            if (tile is MovableBlockTile)
                            {
                                mbtiles.Add (tile as MovableBlockTile);
                            }
                            else if (tile is ProjectorTile)
                            {
                                ptiles.Add (tile as ProjectorTile);
                            }
                            else if (tile is MagicTile)
                            {
                                mtiles.Add(tile as MagicTile);
                            }
                            else if (tile is BlockDispenserTile)
                            {
                                btiles.Add(tile as BlockDispenserTile);
                            }
                            else if (tile is MagicSpawnTile)
                            {
                                mstiles.Add(tile as MagicSpawnTile);
                            }
                        }
                    }
                }
            }

            // Only movable blocks are sorted; the other kinds stay in grid scan order. The result
            // lists movable blocks, projectors, magic tiles, dispensers, then magic spawns.
            mbtiles.Sort (new TargetTileSorter ());

            List<int> ret = new List<int> ();

            for (int i = 0; i < mbtiles.Count; ++i)
            {
                ret.Add (mbtiles[i].GetBlockID ());
            }
            for (int i = 0; i < ptiles.Count; ++i)
            {
                ret.Add(ptiles[i].GetBlockID ());
            }
            for (int i = 0; i < mtiles.Count; ++i)
            {
                ret.Add(mtiles[i].GetBlockID());
            }
            for (int i = 0; i < btiles.Count; ++i)
            {
                ret.Add(btiles[i].GetBlockID());
            }
            for (int i = 0; i < mstiles.Count; ++i)
            {
                ret.Add(mstiles[i].GetBlockID());
            }

            return ret.ToArray ();
        }

        /// <summary>
        /// Finds the conductive blocks next to a tile, along the same axes as
        /// FindNeighbourDirectionBlock: UP/DOWN along x, LEFT/RIGHT along y, BACKWARD/FORWARD
        /// along z. With fixedDirection false, all three axes are searched.
        /// </summary>
        private int[] FindNeighbourConductiveBlocks (uint x, uint y, uint z, bool fixedDirection, Direction dir)
        {
            List<Tile> candidates = new List<Tile> ();

            // Coordinates are unsigned, so the >= 1 checks prevent wrapping below zero.
            if (! fixedDirection || dir == Direction.DOWN || dir == Direction.UP)
            {
                if (x >= 1) candidates.Add (this.tiles[x - 1, y, z]);
                if (x + 1 < this.Width) candidates.Add (this.tiles[x + 1, y, z]);
            }
            if (! fixedDirection || dir == Direction.LEFT || dir == Direction.RIGHT)
            {
                if (y >= 1) candidates.Add (this.tiles[x, y - 1, z]);
                if (y + 1 < this.LayerCount) candidates.Add (this.tiles[x, y + 1, z]);
            }
            if (! fixedDirection || dir == Direction.BACKWARD || dir == Direction.FORWARD)
            {
                if (z >= 1) candidates.Add (this.tiles[x, y, z - 1]);
                if (z + 1 < this.Depth) candidates.Add (this.tiles[x, y, z + 1]);
            }

            // The candidates are checked in the order -x, +x, -layer, +layer, -z, +z, and that is
            // the order of the returned IDs.
            List<int> neighbour = new List<int> ();
            foreach (Tile nt in candidates)
            {
                if (nt.Type == TileType.ConductiveBlock)
                {
                    neighbour.Add (((ConductiveBlockTile) nt).GetBlockID ());
                }
            }
            return neighbour.ToArray ();
        }

        /// <summary>
        /// A neighbour counts only if it has tileType and points along the same axis as the offset
        /// to it, so a pipe at x + 1 facing LEFT is not linked. With fixedDirection false, all
        /// three axes are tried with that same test. The cast assumes that every tile of tileType
        /// implements IDirectionBlockTile.
        /// </summary>
        private int[] FindNeighbourDirectionBlock (uint x, uint y, uint z, bool fixedDirection, Direction dir, TileType tileType)
        {
            List<int> neighbour = new List<int> ();

            if (! fixedDirection || dir == Direction.DOWN || dir == Direction.UP)
            {
                if (x >= 1)
                {
                    Tile nt = this.tiles[x - 1, y, z];

                    if (nt.Type == tileType)
                    {
                        IDirectionBlockTile ndt = (IDirectionBlockTile)(nt);

                        if (ndt.Direction == Direction.DOWN || ndt.Direction == Direction.UP)
                        {
                            neighbour.Add(ndt.GetBlockID());
                        }
                    }
                }
                if (x + 1 < this.Width)
                {
                    Tile nt = this.tiles[x + 1, y, z];

                    if (nt.Type == tileType)
                    {
                        IDirectionBlockTile ndt = (IDirectionBlockTile)(nt);

                        if (ndt.Direction == Direction.DOWN || ndt.Direction == Direction.UP)
                        {
                            neighbour.Add(ndt.GetBlockID());
                        }
                    }
                }
            }

            if (!fixedDirection || dir == Direction.LEFT || dir == Direction.RIGHT)
            {
                if (y >= 1)
                {
                    Tile nt = this.tiles[x, y - 1, z];

                    if (nt.Type == tileType)
                    {
                        IDirectionBlockTile ndt = (IDirectionBlockTile)(nt);

                        if (ndt.Direction == Direction.LEFT || ndt.Direction == Direction.RIGHT)
                        {
                            neighbour.Add(ndt.GetBlockID());
                        }
                    }
                }
                if (y + 1 < this.LayerCount)
                {
                    Tile nt = this.tiles[x, y + 1, z];

                    if (nt.Type == tileType)
                    {
                        IDirectionBlockTile ndt = (IDirectionBlockTile)(nt);

                        if (ndt.Direction == Direction.LEFT || ndt.Direction == Direction.RIGHT)
                        {
                            neighbour.Add(ndt.GetBlockID());
                        }
                    }
                }
            }

            if (!fixedDirection || dir == Direction.BACKWARD || dir == Direction.FORWARD)
            {
                if (z >= 1)
                {
                    Tile nt = this.tiles[x, y, z -1];

                    if (nt.Type == tileType)
                    {
                        IDirectionBlockTile ndt = (IDirectionBlockTile)(nt);

                        if (ndt.Direction == Direction.BACKWARD || ndt.Direction == Direction.FORWARD)
                        {
                            neighbour.Add(ndt.GetBlockID());
                        }
                    }
                }
                if (z + 1 < this.Depth)
                {
                    Tile nt = this.tiles[x, y, z + 1];

                    if (nt.Type == tileType)
                    {
                        IDirectionBlockTile ndt = (IDirectionBlockTile)(nt);

                        if (ndt.Direction == Direction.BACKWARD || ndt.Direction == Direction.FORWARD)
                        {
                            neighbour.Add(ndt.GetBlockID());
                        }
                    }
                }
            }

            return neighbour.ToArray ();
        }

        /// <summary>
        /// The source region is copied before it is cleared, so overlapping moves such as shifting
        /// a region by one cell still paste the original tiles.
        /// </summary>
        public void MoveTiles (Integer3 min, Integer3 max, Integer3 moveAmount)
        {
            Tile[,,] clipboard = this.TilesToClipboard (min, max);
            this.SetTiles (min, max, TileType.Empty);
            this.SetTiles (min + moveAmount, max + moveAmount, clipboard);
        }

        /// <summary>
        /// Same as MoveTiles, but the source region is left in place.
        /// </summary>
        public void MoveCopyTiles (Integer3 min, Integer3 max, Integer3 moveAmount)
        {
            Tile[,,] clipboard = this.TilesToClipboard (min, max);
            this.SetTiles (min + moveAmount, max + moveAmount, clipboard);
        }

        public Tile[,,] TilesToClipboard (Integer3 min, Integer3 max)
        {
            // Bounds are inclusive: min (1,1,1) and max (2,3,1) give a 2 x 3 x 1 clipboard. Every
            // cell in the range must lie inside the grid.
            Tile[,,] clipboard = new Tile[max.X - min.X + 1, max.Y - min.Y + 1, max.Z - min.Z + 1];

            for (int x = min.X; x < max.X + 1; ++x)
            {
                for (int y = min.Y; y < max.Y + 1; ++y)
                {
                    for (int z = min.Z; z < max.Z + 1; ++z)
                    {
                        // Tiles are cloned, so later edits to the grid do not change the
                        // clipboard.
                        clipboard[x - min.X, y - min.Y, z - min.Z] = Tile.Clone (this.tiles[x, y, z], false);
                    }
                }
            }

            return clipboard;
        }

        public void SetTiles (Integer3 min, Integer3 max, Tile[,,] clipboard)
        {
            for (int x = min.X; x < max.X + 1; ++x)
            {
                for (int y = min.Y; y < max.Y + 1; ++y)
                {
                    for (int z = min.Z; z < max.Z + 1; ++z)
                    {
                        // Cells outside the grid are skipped, so pasting near an edge clips the
                        // clipboard instead of throwing.
                        if (x >= 0 && x < this.Width && y >= 0 && y < this.LayerCount && z >= 0 && z < this.Depth)
                        {
                            int xClip = x - min.X;
                            int yClip = y - min.Y;
                            int zClip = z - min.Z;

                            if (xClip < clipboard.GetLength (0) && yClip < clipboard.GetLength (1) && zClip < clipboard.GetLength (2))
                            {
                                // The second argument to Clone is true when the editor-wide ID
                                // check reports a clash.
                                bool blockLevelID = EditorManager.CheckIfTileIDsUnique (clipboard[xClip, yClip, zClip]);

                                // A fresh clone is made for each target cell, so pasting one
                                // clipboard twice does not share tile objects.
                                Tile newTile = Tile.Clone (clipboard[xClip, yClip, zClip], ! blockLevelID);

                                newTile.X = (uint) (x);
                                newTile.Y = (uint) (y);
                                newTile.Z = (uint) (z);
                                this.tiles[x, y, z] = newTile;
                            }
                        }
                    }
                }
            }
        }

        public void SetTiles (Integer3 min, Integer3 max, TileType type)
        {
            for (int x = min.X; x <= max.X; ++x)
            {
                for (int y = min.Y; y <= max.Y; ++y)
                {
                    for (int z = min.Z; z <= max.Z; ++z)
                    {
                        // Only the upper grid bounds are checked here; cells past them are
                        // skipped.
                        if (x < this.Width && y < this.LayerCount && z < this.Depth)
                        {
                            this.tiles[x, y, z] = TileLibrary.Create (type, (uint) x, (uint) y, (uint) z, EditorManager.CurrentTileTextureBrush);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first zone containing the cell, so with overlapping zones the earlier one in
        /// LevelZones wins, and -1 when no zone contains it.
        /// </summary>
        public int GetZoneIndex (int x, int y, int z)
        {
            for (int i = 0; i < this.LevelZones.Count; ++i)
            {
                if (LevelZones[i].Contains (x, y, z))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Indexes the grid directly, so coordinates outside it throw.
        /// </summary>
        public Tile GetTile (uint x, uint y, uint z)
        {
            return this.tiles[x, y, z];
        }

        private Integer3 GetMin ()
        {
            return new Integer3 (0, 0, 0);
        }
        /// <summary>
        /// World-space size of the level, matching the bounds written at the start of the export.
        /// </summary>
        private Integer3 GetMax ()
        {
            return new Integer3 ((int)(Width * GameConstants.BlockSize), (int)(LayerCount * GameConstants.BlockSize), (int)(Depth * GameConstants.BlockSize));
        }

        [Category ("Level Properties")]
        [Description ("AcceptShotEdgeScale")]
        public float AcceptShotEdgeScale
        {
            get
            {
                return this._acceptShotEdgeScale;
            }
            set
            {
                this._acceptShotEdgeScale = value;
                RequestUpdateLevelDisplayAndSave();
            }
        }

        [Category ("Level Properties")]
        [Description ("AcceptShotBaseColorScale")]
        public float AcceptShotBaseColorScale
        {
            get
            {
                return this._acceptShotBaseColorScale;
            }
            set
            {
                this._acceptShotBaseColorScale = value;
                RequestUpdateLevelDisplayAndSave();
            }
        }

        /// <summary>
        /// Both scales start at 1 and are read from files of version 107 or later; the loader
        /// assigns these fields directly, not through the setters.
        /// </summary>
        private float _acceptShotBaseColorScale = 1f;
        private float _acceptShotEdgeScale = 1f;

        /// <summary>
        /// This text prefixes the level's log and warning lines.
        /// </summary>
        public override string ToString()
        {
            return "EditorLevel " + Index + " (" + this.internalName + ")";
        }
    }
}
