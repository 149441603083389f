#define DEBUG
using System;
using System.Collections.Generic;
using QUARAREN;
using Jitter;
using Jitter.Collision.Shapes;
using Jitter.Dynamics;
using Jitter.LinearMath;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using System.Diagnostics;
using ProjectFluid.Statistics;
using ProjectFluid.Sounds;
using QUARAREN.IO;
using System.Threading;
using ProjectFluid.Util;
using Microsoft.Xna.Framework.Input;
using Jitter.Collision;
using ProjectFluid.Particles;

namespace ProjectFluid {
	public class FluidScene : SceneOctree {
		private static int SceneIDCounter = 0;

		public const float INITIAL_BLUR_TIME = 1.7f;
		public const float MIN_PPS = 60f;
		public const float MAX_PPS = 120f;
		public const int MIN_PDUR_MILLISECS = 8;

		public readonly int SceneID = SceneIDCounter++;

		public readonly uint Index;
		public readonly string Name;

		private IEntityCreator[] _loaded_blocks;
		private Vector3[] _loaded_blockBatchBodyCorners;
		private Vector3[] _loaded_blockBatchBodyCorners_ShotAccepting;
		private Vector3[] _loaded_pipeBatchBody;
		private Vector3[] _loaded_beamBatchBody;
		private Vector3[] _loaded_blockOcclusionBodyCorners;

		public readonly GravySpotManager GravySpotMgr;
		public readonly EntropySpotManager EntropySpotMgr;

		private readonly List<Entity> allEntities = new List<Entity>();
		private readonly HashSet<Entity> allEntitiesSet = new HashSet<Entity>();
		private readonly HashSet<Entity> allDynEntitiesSet = new HashSet<Entity>();
		private Entity[] allDynEntities_MainThread;
		private Entity[] allDynEntities_PhysicsThread;
		private readonly List<Entity> allEntitiesAlwaysVisible = new List<Entity>(); //editor only
		private int allDynEntityCount_MainThread = 0;
		private int allDynEntityCount_PhysicsThread = 0;
		private readonly Dictionary<string, HashSet<Entity>> entitiesByID; //editor only

		private long allEntitiesTimeStamp = 1;
		
		private object entitiesAddRemoveLock = new object();
		private object physicsStepLock = new object();
		private readonly List<Entity> entitiesToAddBuff = new List<Entity>();
		private readonly List<Entity> entitiesToRemBuff = new List<Entity>();
		private readonly List<Entity> entitiesToInitPhysicsBuff = new List<Entity>();
		private readonly List<Entity> entitiesToDisposePhysicsBuff = new List<Entity>();
		private readonly List<Entity> entitiesToUpdate = new List<Entity>();
		private long updateEntitiesTimeStamp = 0;

		public PlayerEntity CurrentPlayer;
		public PlayerMagicEntity CurrentPlayerMagic;

		private readonly SlowJobManager slowJobManager;
		public readonly ConductiveManager ConductiveManager = new ConductiveManager();
		public readonly SceneZone[] SceneZones;
		private Thread physicsThread;
		private bool isPhysicLoopRunning = false;
		private bool requestStopPhysicsLoop = false;
		private readonly List<Entity> collidingEntities = new List<Entity>();

		private readonly Entity[] AllEntitiesEver = new Entity[3000]; //editor requires full array
		private readonly Dictionary<short, Entity> entitiesDynByUniqueID = new Dictionary<short, Entity>();
		private readonly Dictionary<short, OrientedEntity> blockEntitiesByBlockID = new Dictionary<short, OrientedEntity>();

		//static & dynamic Stuff
		private const int bigStOct_MinSize = 5;
		private SceneOctree bigStaticOctree, smallStaticOctree;
		public Entity GetEntityByUniqueID(short entID) { return AllEntitiesEver[entID]; }
		public Entity GetDynamicEntityByUniqueID(short entID) { return entitiesDynByUniqueID[entID]; }
		public bool TryGetDynamicEntityByUniqueID(short entID, out Entity entity) { return entitiesDynByUniqueID.TryGetValue(entID, out entity); }
		public bool ContainsDynamicEntityByUniqueID(short entID) { return entitiesDynByUniqueID.ContainsKey(entID); }
		public OrientedEntity GetEntityByStaticID(short blockID) { return blockEntitiesByBlockID[blockID]; }
		public bool TryGetEntityByStaticID(short blockID, out OrientedEntity entity) { return blockEntitiesByBlockID.TryGetValue(blockID, out entity); }

		//TimeReverse
		bool timeReverse = false, wasRunningReverse = false;
		float timeForwardTime = 0;
		float timeReverseTime = 0;
		float ingameTimeFactor = 1;
		float timeSinceSavepoint = 0;
		bool goingBackToSavepoint = false;

		public bool TimeReverse { get { return timeReverse; } }
		public float TimeForwardTime { get { return timeForwardTime; } }
		public float TimeFactor { get { return ingameTimeFactor; } }

		// Scene states
		public bool Initialized { get { return initialized; } }
		bool initialized = false;
		public bool Disposed { get { return disposed; } }
		bool disposed = false;

		//---- Environment

		// Public Members
		public readonly float NearPlane = 0.1f;
		public readonly float FarPlane  = 100f;
		public readonly bool FogEnable;
		public readonly Vector3[] StaticLightDirs;
		public readonly Vector4[] StaticLightColors;
		public readonly bool EnableShadowMapping = true;

		public readonly bool EnableVolumetricFog;
		public float VolumetricFogDensity;
		public float VolumetricFogOffset;

		public float FogDistance;
		public Vector3 FogColor;
		public float HDRMiddleGray;
		public float HDRMaxLuminance;
		public readonly Vector3 AmbientLight;

		public readonly bool StartWithGravyGun = true;
		public readonly bool CanShootWithGravyGun = true;
		public readonly bool StartWithMagicConstraint;
		public readonly bool SlowFadeIn;
		public readonly bool SlowFadeOut;
		public readonly bool StartWithTimePad = true;

		public bool GameplayEnabled = true;

		//---- Undo ----
		public UndoStack Undo { get; private set; } // not thread-save 

		//---- Sounds Members
		SimpleSoundEffect timeReverseSound;

		readonly string musicList;


		//Members for looking on body
		public Jitter.Dynamics.ICollidableBodyParent BodyPlayerLookingOn { get; private set; }
		public Jitter.Dynamics.ICollidableBodyParent GravyGunTarget { get; private set; }
		public JVector BodyPointPlayerLookingOn { get; private set; }
		public JVector GravyGunTargetPoint { get; private set; }
		public JVector LastPlayerLookDir { get; private set; }
		public JVector LastPlayerEyePos { get; private set; }

		public World PhysicsSystem { get; private set; }

		public FluidPhysics FlPhysics { get; private set; }

		public Jitter.Collision.CollisionSystemPersistentSAP CollisionSystem { get; private set; }

		//---- RendRessources
		List<GraphicsResource> disposeList = new List<GraphicsResource>();

		public SceneZone ActiveZone { get; private set; }

		MiniFluidPool lavaMiniFluidPool, acidMiniFluidPool;
		public MiniFluidPool AcidMiniFluidPool { get { return acidMiniFluidPool; } }
		public MiniFluidPool LavaMiniFluidPool { get { return lavaMiniFluidPool; } }
		ExplodedBlockPool explBlockPool;
		public ExplodedBlockPool ExplBlockPool { get { return explBlockPool; } }
		int[] LAVA_MINIFLUID_POOL_SIZE = { 0,5, 10, 20, 20 };
		int[] ACID_MINIFLUID_POOL_SIZE = { 0,5, 10, 20, 20 };
		public readonly float AcceptShotEdgeScale = 1;
		public readonly float AcceptShotBaseColorScale = 1;

		public readonly bool EditorMode;
		public readonly bool IsDeveloperLevel;
		public readonly bool IsSpecialLevel;
		public uint VisibleZoneBits { get; private set; }

		//---- LevelStatistics ----

		public float Aver_PhysUpdTime { get; private set; }
		public float PhysUPS { get; private set; }

		public Vector3[] OcclusionBodies { get { return _loaded_blockOcclusionBodyCorners; } }
		public Vector3[] PhysicsBatchBodies { get { return _loaded_blockBatchBodyCorners; } }

		public float SceneRunningTime { get; private set; }

		public float SceneTime { get; private set; }

		public bool SceneGameplayStarted { get { return GameplayEnabled && SceneRunningTime > 2; } }

		public string SceneErrorString { get; private set; }

		public LevelStatisticsManager LevelStatsMgr { get; private set; }

		public DateTime LevelStartedTime { get; private set; }

		private const float MinForwardTime = 0.5f;
		private const float TimereverseSpeedUpDur = 0.3f;
		private const float TimereverseMinTime = 0.2f;

		private const float MinTimeReverseSpeed = 0.3f;
		private const float BaseTimeReverseSpeed = 1.2f;
		private const float MaxTimeReverseSpeed = 2.2f;
		private const float TimeReverseStartSpeedPower = 1.5f;
		private const float TimeReverseAcceleration = 0.25f; //for one second
		private const float TurboReverseFactor = 2.5f;
		private const float SavepointReverseSpeed = 32;


		public bool LevelFinished { get; private set; }

		public DateTime LevelFinishedTime { get; private set; }

		public void OnLevelFinished() {
			if (!LevelFinished) {
				LevelFinished = true;
				LevelFinishedTime = DateTime.Now;
			}
		}


		public string TesterLevelStatsSavePath { get; private set; }

		public static FluidScene LoadScene(uint index){
			LevelPlayStatistics stats;

			try {
				if (GameManager.FileStreamProvider.ExistsLevelStatFile(index)) {
					StreamOperator statStream = GameManager.FileStreamProvider.GetLevelStatsLoadStream(index);
					stats = new LevelPlayStatistics(statStream);
					statStream.Close();
				}
				else {
					GameManager.Logger.LogInformation("No statistics file, now use default values.");
					stats = null;
				}
			}
			catch(Exception e){
				GameManager.Logger.LogInformation("Unable to load last statistics, now use default values. Reason: " + e);
				stats = null;
			}

			bool special = index > 65000;
			StreamOperator stream = GameManager.FileStreamProvider.GetLevelLoadStream(index);

			var scene = new FluidScene(index, stream, stream.ReadInt32(), stats, special);

			stream.Close();

			return scene;
		}

		public struct FluidSceneHeader{
			public readonly uint Index;
			public readonly string Name;
			public readonly HashSet<uint> FollowingLevels;

			public readonly LevelBestPossibleStatistics BestPossibleStatistics;
			public readonly bool IsDeveloperLevel;

			public FluidSceneHeader(uint index, string name, HashSet<uint> followingLevels,
								 LevelBestPossibleStatistics bestStats, bool isDeveloperLevel) {
				Index = index;
				Name = name;
				FollowingLevels = followingLevels;
				BestPossibleStatistics = bestStats;
				IsDeveloperLevel = isDeveloperLevel;
			}

		}

		public static FluidSceneHeader LoadHeader(uint index) {
			StreamOperator stream = GameManager.FileStreamProvider.GetLevelLoadStream(index);
			// version number, then skip the min and max bounds
			var len = stream.ReadInt32();
			for (int i=0; i<6; i++) stream.ReadInt32();
			FluidSceneHeader header = LoadHeader(index, stream, len);
			stream.Close();
			return header;
		}

		private static FluidSceneHeader LoadHeader(uint index, StreamOperator stream, int streamVersion) {
			string name = stream.ReadString();

			var followingLevelsCt = stream.ReadInt32();
			var followingLevels = new HashSet<uint>();
			for (; followingLevelsCt > 0; followingLevelsCt--)
				followingLevels.Add(stream.ReadUInt32());

			LevelBestPossibleStatistics bestStats = new LevelBestPossibleStatistics(stream);

			bool isDeveloperLevel = true;
			if(streamVersion >= 112)
				isDeveloperLevel = stream.ReadBoolean();

			var header = new FluidSceneHeader(index, name, followingLevels, bestStats, isDeveloperLevel);

			return header;
		}

		private FluidScene(uint index, StreamOperator stream, int streamVersion, LevelPlayStatistics lastBestStatistics, bool isSpecialLevel)
				: base(new Integer3(stream), new Integer3(stream), null, false) {
			EditorMode = false;
			entitiesByID = new Dictionary<string, HashSet<Entity>>();
			Index = index;
			IsSpecialLevel = isSpecialLevel;


			if (streamVersion >= 111) {
				var header = LoadHeader(index, stream, streamVersion);

				Name = header.Name;
				IsDeveloperLevel = header.IsDeveloperLevel;
				LevelStatsMgr = new LevelStatisticsManager(lastBestStatistics, header.BestPossibleStatistics, header.IsDeveloperLevel, isSpecialLevel);
			}
			else
				Name = stream.ReadString();

			if (streamVersion >= 8) {
				FogEnable = stream.ReadBoolean();
				FogDistance = stream.ReadSingle();
				FogColor = new Vector3();
				FogColor.X = stream.ReadByte() / (float)0xff;
				FogColor.Y = stream.ReadByte() / (float)0xff;
				FogColor.Z = stream.ReadByte() / (float)0xff;
			}

			if (streamVersion >= 15) {
				var staticLightCt = Math.Min(stream.ReadInt32(), 3);
				StaticLightDirs = new Vector3[staticLightCt];
				StaticLightColors = new Vector4[staticLightCt];

				for (int i = 0; i < 3; i++) {
					var staticLightDir = new Vector3(stream.ReadSingle(), stream.ReadSingle(), stream.ReadSingle());
					var staticLightColor = new Vector4(
						stream.ReadByte() / (float)0xff,
						stream.ReadByte() / (float)0xff,
						stream.ReadByte() / (float)0xff, 0);

					if (i >= staticLightCt) continue;

					StaticLightDirs[i] = staticLightDir;
					StaticLightDirs[i].Normalize();
					StaticLightColors[i] = staticLightColor;
				}
			}
			if (streamVersion >= 25) {
				if(streamVersion >= 81) {
					NearPlane = stream.ReadSingle();
					FarPlane = stream.ReadSingle();
				}
				EnableVolumetricFog = stream.ReadBoolean();
				VolumetricFogDensity = stream.ReadSingle();
				VolumetricFogOffset = stream.ReadSingle();
				HDRMaxLuminance = stream.ReadSingle();
				HDRMiddleGray = stream.ReadSingle();
				AmbientLight = new Vector3(
					stream.ReadByte() / (float)0xff,
					stream.ReadByte() / (float)0xff,
					stream.ReadByte() / (float)0xff);
			}
			if (streamVersion >= 31) FogColor *= stream.ReadSingle();
			if (streamVersion >= 35) CanShootWithGravyGun = StartWithGravyGun = stream.ReadBoolean();
			if (streamVersion >= 35) StartWithTimePad = stream.ReadBoolean();
			if (streamVersion >= 119) CanShootWithGravyGun = stream.ReadBoolean();
			if (streamVersion >= 104) {
				StartWithMagicConstraint = stream.ReadBoolean();
				SlowFadeIn = stream.ReadBoolean();
				SlowFadeOut = stream.ReadBoolean();
			}

			if (streamVersion >= 41) {
				SceneZones = new SceneZone[stream.ReadInt32()];
				for (var i = 0; i < SceneZones.Length; i++) {
					SceneZones[i] = new SceneZone(stream);
				}
				if (streamVersion >= 42) {
					// need to run in a separate iteration, as objects from SceneZones[] are referenced
					for (var i = 0; i < SceneZones.Length; i++) {
						var z = SceneZones[i];
						var zones = new SceneZone[stream.ReadInt32()];
						for (var j = 0; j < zones.Length; j++) {
							zones[j] = SceneZones[stream.ReadInt32()];
						}
						z.SetVisibleZones(zones);
					}
				}
			}
			else {
				SceneZones = new SceneZone[0];
			}

			//--Load entities--
			_loaded_blocks = new IEntityCreator[stream.ReadInt32()];
			for (int i = 0; i < _loaded_blocks.Length; i++) {
				_loaded_blocks[i] = Tile.CreateFromStream(stream, streamVersion, false);
			}
			_loaded_blockBatchBodyCorners = new Vector3[stream.ReadInt32()];
			for (int i = 0; i < _loaded_blockBatchBodyCorners.Length; i += 2) {
				_loaded_blockBatchBodyCorners[i] = new Vector3(stream.ReadSingle(), stream.ReadSingle(), stream.ReadSingle());
				_loaded_blockBatchBodyCorners[i + 1] = new Vector3(stream.ReadSingle(), stream.ReadSingle(), stream.ReadSingle());
			}
			if (streamVersion >= 14) {
				_loaded_blockBatchBodyCorners_ShotAccepting = new Vector3[stream.ReadInt32()];
				for (int i = 0; i < _loaded_blockBatchBodyCorners_ShotAccepting.Length; i++) {
					_loaded_blockBatchBodyCorners_ShotAccepting[i] = new Vector3(stream.ReadSingle(), stream.ReadSingle(), stream.ReadSingle());
				}
			} else {
				_loaded_blockBatchBodyCorners_ShotAccepting = new Vector3[0];
			}
			if (streamVersion >= 59) {
				_loaded_pipeBatchBody = new Vector3[stream.ReadInt32()];
				for (int i = 0; i < _loaded_pipeBatchBody.Length; i++) {
					_loaded_pipeBatchBody[i] = new Vector3(stream.ReadSingle(), stream.ReadSingle(), stream.ReadSingle());
				}
				_loaded_beamBatchBody = new Vector3[stream.ReadInt32()];
				for (int i = 0; i < _loaded_beamBatchBody.Length; i++) {
					_loaded_beamBatchBody[i] = new Vector3(stream.ReadSingle(), stream.ReadSingle(), stream.ReadSingle());
				}
			}
			else {
				_loaded_pipeBatchBody = new Vector3[0];
				_loaded_beamBatchBody = new Vector3[0];
			}
			_loaded_blockOcclusionBodyCorners = new Vector3[stream.ReadInt32()];
			for (int i = 0; i < _loaded_blockOcclusionBodyCorners.Length; i++) {
				_loaded_blockOcclusionBodyCorners[i] = new Vector3(stream.ReadSingle(), stream.ReadSingle(), stream.ReadSingle());
			}
			if (streamVersion >= 56) {
				musicList = stream.ReadString();
			} else {
				musicList = "";
			}
			if (streamVersion >= 107) {
				AcceptShotBaseColorScale = stream.ReadSingle();
				AcceptShotEdgeScale = stream.ReadSingle();
			}
			if (streamVersion >= 109 && streamVersion < 111) {
				GameManager.Logger.LogWarning(ToString(), "ctor","Old FluidScene file format without header - statistics will not work properly" );
				//legacy loading
				var levels = new HashSet<int>();
				var starReqs = new HashSet<int>();
				var ct = stream.ReadInt32();
				for(;ct>0; ct--) {
					levels.Add(stream.ReadInt32());
				}
				ct = stream.ReadInt32();
				for (; ct > 0; ct--) {
					starReqs.Add(stream.ReadInt32());
				}

				var bestPossibleStats = new LevelBestPossibleStatistics(Index, new HashSet<string>(),0,0,0,0, 0, levels, starReqs);
				IsDeveloperLevel = true;
				LevelStatsMgr = new LevelStatisticsManager(lastBestStatistics, bestPossibleStats, true, isSpecialLevel);
			}
			else if (streamVersion < 109) {
				var bestPossibleStats = new LevelBestPossibleStatistics(Index, new HashSet<string>(),0,0,0,0, 0, new HashSet<int>(), new HashSet<int>());
				LevelStatsMgr = new LevelStatisticsManager(lastBestStatistics, bestPossibleStats, IsDeveloperLevel, isSpecialLevel);
			}

			GravySpotMgr =  new GravySpotManager(this, GameManager.Logger);
			EntropySpotMgr = new EntropySpotManager(this, GameManager.Logger);
			slowJobManager = new SlowJobManager(this, ConductiveManager);

			PreInitialize();
			InitZoneBits ();
		}
		
		
		public FluidScene(uint index, string name, Integer3 min, Integer3 max,
							IEntityCreator[] blocks, Vector3[] blockBatchBodyCorners,
							Vector3[] blockBatchBodyCorners_ShotAccepting, Vector3[] _loaded_pipeBatchBody, Vector3[] _loaded_beamBatchBody,
							Vector3[] blockOcclusionBodyCorners,
							float nearPlane, float farPlane, 
							bool _FogEnable, float _FogDistance, Vector3 _FogColor, 
							Vector3[] _StaticLightDirs, Vector4[] _StaticLightColors,
							bool _EnableVolumetricFog, float _VolumetricFogDensity, float _VolumetricFogOffset,
							float _HDRMiddleGray, float _HDRMaxLuminance, Vector3 _AmbientLight, bool _EnableShadowMapping, 
							bool startWithGravyGun, bool startWithTimePad, SceneZone[] zones, string musicList, bool startWithMagicConstraint, 
							bool slowFadeIn, bool slowFadeOut, float acceptShotEdgeScale, float acceptShotBaseColorScale,
							LevelPlayStatistics _lastBestStatistics, LevelBestPossibleStatistics _bestPossibleStatistics,
							bool editorMode, bool isDeveloperLevel, bool isSpecialLevel, bool canShootWithGraviGun)
				: base(min, max, null, false) {
			EditorMode = editorMode;
			Index = index;
			IsSpecialLevel = isSpecialLevel;
			Name = name;
			entitiesByID = new Dictionary<string, HashSet<Entity>>();

			Debug.Assert(_StaticLightColors.Length == _StaticLightDirs.Length);

			StaticLightDirs = _StaticLightDirs;
			StaticLightColors = _StaticLightColors;

			this.NearPlane = nearPlane;
			this.FarPlane = farPlane;
			this.FogEnable = _FogEnable;
			this.FogDistance = _FogDistance;
			this.FogColor = _FogColor;
			this.EnableVolumetricFog = _EnableVolumetricFog;
			this.VolumetricFogOffset = _VolumetricFogOffset;
			this.VolumetricFogDensity = _VolumetricFogDensity;
			this.HDRMiddleGray = _HDRMiddleGray;
			this.HDRMaxLuminance = _HDRMaxLuminance;
			this.AmbientLight = _AmbientLight;
			this.StartWithMagicConstraint = startWithMagicConstraint;
			this.SlowFadeIn = slowFadeIn;
			this.SlowFadeOut = slowFadeOut;

			this.EnableShadowMapping = _EnableShadowMapping;

			this._loaded_blocks = blocks;
			this._loaded_blockBatchBodyCorners = blockBatchBodyCorners;
			this._loaded_blockBatchBodyCorners_ShotAccepting = blockBatchBodyCorners_ShotAccepting;
			this._loaded_pipeBatchBody = _loaded_pipeBatchBody;
			this._loaded_beamBatchBody = _loaded_beamBatchBody;
			this._loaded_blockOcclusionBodyCorners = blockOcclusionBodyCorners;
			this.StartWithGravyGun = startWithGravyGun;
			this.StartWithTimePad = startWithTimePad;
			this.CanShootWithGravyGun = canShootWithGraviGun;
			this.musicList = musicList;
			AcceptShotEdgeScale = acceptShotEdgeScale;
			AcceptShotBaseColorScale = acceptShotBaseColorScale;

			GravySpotMgr = new GravySpotManager(this, GameManager.Logger);
			EntropySpotMgr = new EntropySpotManager(this, GameManager.Logger);
			LevelStatsMgr = new LevelStatisticsManager(_lastBestStatistics, _bestPossibleStatistics, isDeveloperLevel, isSpecialLevel);
			slowJobManager = new SlowJobManager(this, ConductiveManager);

			PreInitialize();
			this.SceneZones = zones;
			InitZoneBits ();
		}

		void PreInitialize() {
			timeReverseSound = GameManager.SoundManager.AddNewSimpleSound("time_reverse", 1f, 0f, true);
			bigStaticOctree = new SceneOctree(this.Min, this.Max, null, true);
			smallStaticOctree = new SceneOctree(this.Min, this.Max, null, true);
		}

		void InitZoneBits() {
			Debug.Assert(SceneZones.Length <= 32);
			VisibleZoneBits |= ~0U; // enable spawn zone w/o active zone
			uint iterBit = 1;
			for (int i = 0; i < SceneZones.Length; i++, iterBit <<= 1) {
				var zone = SceneZones[i];
				// allocate bit per zone
				zone.SetZoneBit(iterBit);
			}
		}

		//Load Dispose
		public void Initialize() {
			if (initialized) throw new InvalidOperationException("Scene already initialized");

			disposed = false;

			Undo = new UndoStack(GameManager.Logger);

			initialized = true;

			if (!IsSpecialLevel && GameManager.GameStatsMgr != null) {
				GameManager.GameStatsMgr.OnLevelStarted(Index);
			}

			ResetSceneObjects();
		}

		public void MarkPossiblySceneSpecificResource(GraphicsResource res) {
			disposeList.Add(res);
		}
		
		public void Dispose() {
			if (disposed) throw new InvalidOperationException("Scene already disposed");

			if (GameManager.GameStatsMgr != null) {
				GameManager.GameStatsMgr.SaveGameStats();
			}

			StopScene();

			initialized = false;
			Undo = null;

			bigStaticOctree.DisposeOctree();
			smallStaticOctree.DisposeOctree();
			DisposeOctree();

			PhysicsSystem.Clear();
			PhysicsSystem = null;
			CollisionSystem = null;
			
			foreach (var x in disposeList) {
				x.Dispose();
			}

			disposeList.Clear();

			disposed = true;

			slowJobManager.Dispose();
		}
		
		private void StopScene() {
			//Reset last level variables
			if(isPhysicLoopRunning)
				StopPhysicsThread();

			CurrentPlayer = null;
			CurrentPlayerMagic = null;

			ClearEntities();
			entitiesByID.Clear();

			entitiesToUpdate.Clear();
			updateEntitiesTimeStamp = 0;
			allEntitiesTimeStamp = 1;

			BodyPlayerLookingOn = null;

			Undo.Clear();

			GameManager.ParticleManager.Clear();

			GameManager.SoundManager.Clear();
			GameManager.MusicManager.StopMusic();
			GameManager.Renderer.Lighting.EffectLights.Clear();

			GameManager.CurrentDrawManager.Clear();

			GameManager.MagicChainManager.Clear();
			GameManager.Renderer.PostEffectLayerManager.Reset();

			timeReverse = false;
			timeForwardTime = 0;
			timeReverseTime = 0;
			ingameTimeFactor = 1;

			for (var i = 0; i < AllEntitiesEver.Length; i++) {
				AllEntitiesEver[i] = null;
			}
		}

		// Scene is running a complete update-draw cycle without patching
		public override void Update() {
			Debug.Assert(initialized && !disposed);

			RemovePhysicsDisposedEntities();
			AddPhysicsInitializeddEntities();
			base.Update();
		}

		public override void AddEntity(Entity entityToAdd, bool reAdding = false) {
			lock (entitiesAddRemoveLock) {
				if (entitiesToInitPhysicsBuff.Contains(entityToAdd)
					|| entitiesToAddBuff.Contains(entityToAdd)
					|| allEntitiesSet.Contains(entityToAdd)) return;
				if (entityToAdd.UniqueID >= AllEntitiesEver.Length) throw new Exception("To many Entities in scene");
				entitiesToInitPhysicsBuff.Add(entityToAdd);
			}
		}

		public override void AddEntities(IEnumerable<Entity> entsToAdd) {
			lock (entitiesAddRemoveLock) {
				foreach (var entityToAdd in entsToAdd) {
					if (entitiesToInitPhysicsBuff.Contains(entityToAdd)
						|| entitiesToAddBuff.Contains(entityToAdd)
						|| allEntitiesSet.Contains(entityToAdd)) continue;
					if (entityToAdd.UniqueID >= AllEntitiesEver.Length) throw new Exception("To many Entities in scene");
					entitiesToInitPhysicsBuff.Add(entityToAdd);
				}
			}
		}

		private void AddEntitiesReversing(Entity[] entsToAddBuf, short entsToAddCount) {
			lock (entitiesAddRemoveLock) {
				for (int i = 0; i < entsToAddCount; i++) {
					Entity entityToAdd = entsToAddBuf[i];

					if (!ContainsEntityOctreeScan(entityToAdd)) {
						if (!EntityAddPlanned(entityToAdd)) {
							if (IsPointInScene(entityToAdd.BoundingBox.Min) 
								|| IsPointInScene(entityToAdd.BoundingBox.Max)) {
								Debug.Assert(entityToAdd != CurrentPlayer);
								if (!entitiesToDisposePhysicsBuff.Contains(entityToAdd)
									&& !entitiesToRemBuff.Contains(entityToAdd)) {
									entitiesToInitPhysicsBuff.Add(entityToAdd);
								}
								else {
									if (entityToAdd is FluidEntity && (entityToAdd as FluidEntity).IsMiniFluid) {
										GameManager.Logger.LogWarning("FluidScene", "AddEntitiesReversing",
																	  "Tried to add minifluid to remove or dispose",
																	  (int) (LogOptions.DoNotLogTime | LogOptions.IgnoreOnDisplayRestrictions));
									}
									else {
										GameManager.Logger.LogWarning("FluidScene", "AddEntitiesReversing",
																	  "Tried to add entity to remove or dispose");
									}
									if (entitiesToDisposePhysicsBuff.Contains(entityToAdd))
										entitiesToDisposePhysicsBuff.Remove(entityToAdd);
									if (entitiesToRemBuff.Contains(entityToAdd))
										entitiesToRemBuff.Remove(entityToAdd);
								}
							}
							else {
								if (!GameManager.TimepadActive && (!(entityToAdd is FluidEntity) || !(entityToAdd as FluidEntity).IsMiniFluid)) {
									GameManager.Logger.LogWarning("FluidScene", "AddEntitiesReversing",
										"Tried to add entity out of scene",
										(int) LogOptions.IgnoreOnDisplayRestrictions);
#if DEBUG
									Debug.Assert(false); //this should not occur
#endif
								}
							}
						}
						else {
							GameManager.Logger.LogWarning("FluidScene", "AddEntitiesReversing",
														  "Tried to add entity already add planned",
														  (int) (LogOptions.DoNotLogTime | LogOptions.IgnoreOnDisplayRestrictions));
						}
					}
					else {
						GameManager.Logger.LogWarning("FluidScene", "AddEntitiesReversing",
													  "Tried to add entity already in scene or add planned",
													  (int) (LogOptions.DoNotLogTime | LogOptions.DoNotDisplay));
					}
				}
			}
			InitialilzePhysicsEntitiesToAdd();
			AddPhysicsInitializeddEntities();
		}

		private void InitialilzePhysicsEntitiesToAdd() {
			lock (entitiesAddRemoveLock) {
				while (entitiesToInitPhysicsBuff.Count > 0) {
					Entity entityToAdd = entitiesToInitPhysicsBuff[0];
					if (entityToAdd != null) {
						entityToAdd.InitializePhysics();
						entitiesToAddBuff.Add(entityToAdd);
						entitiesToInitPhysicsBuff.RemoveAt(0);
					}
				}
			}
		}

		private void AddPhysicsInitializeddEntities() {
			lock (entitiesAddRemoveLock) {
				try {
					if (entitiesToAddBuff.Count > 0) {
						var entsToAddBigStatic = new List<Entity>();
						var entsToAddStatic = new List<Entity>();
						var entsToAddDynamic = new List<Entity>();

						Entity entity;
						bool added = false;
						while (entitiesToAddBuff.Count > 0) {
							entity = entitiesToAddBuff[0];
							if (!allEntitiesSet.Contains(entity)) {
								//Add Entity to simulation
								allEntities.Add(entity);
								allEntitiesSet.Add(entity);
								if (entity.AlwaysVisible)
									allEntitiesAlwaysVisible.Add(entity); //editor only
								if (entity.UniqueID >= AllEntitiesEver.Length) throw new Exception("To many Entities in scene or Entity not registered");
								if (AllEntitiesEver[entity.UniqueID] == null) throw new Exception("All Entities must be added or registered at scene-reset");
								OrientedEntity orientedEntity = entity as OrientedEntity;
								if (orientedEntity != null && orientedEntity.BlockID != -1) {
									Debug.Assert(!blockEntitiesByBlockID.ContainsKey(orientedEntity.BlockID));
									blockEntitiesByBlockID.Add(orientedEntity.BlockID, orientedEntity);
								}
								if (entity.IsStatic && !entity.IsConductive) {
									if (Vector3.Distance(entity.BoundingBox.Min, entity.BoundingBox.Max) > 5) {
										entsToAddBigStatic.Add(entity);
									}
									else {
										entsToAddStatic.Add(entity);
									}
								}
								else {
									allDynEntitiesSet.Add(entity);
									entitiesDynByUniqueID.Add(entity.UniqueID, entity);
									entsToAddDynamic.Add(entity);
								}
								if (entity.CausesCollisions) collidingEntities.Add(entity);
								ConductiveManager.EntityAdded(entity);
								added = true;
							} else {
								GameManager.Logger.LogWarning(ToString(), "RemoveBufferedEntities()",
															  "Tried to add an Entity that already exists");
							}
							entitiesToAddBuff.RemoveAt(0);
						}
						if (added) {
							foreach (Entity addEntity in entsToAddBigStatic) {
								entity = addEntity;
								try {
									entity.InitializeEntity();
								} catch (Exception exec) {
									GameManager.Logger.LogException(ToString(), "InitializeEntity (bigstatic)", exec);
								}
							}
							foreach (Entity addEntity in entsToAddStatic) {
								entity = addEntity;
								try {
									entity.InitializeEntity();
								} catch (Exception exec) {
									GameManager.Logger.LogException(ToString(), "InitializeEntity (static)", exec);
								}
							}
							foreach (Entity addEntity in entsToAddDynamic) {
								entity = addEntity;
								try {
									entity.InitializeEntity();
								} catch (Exception exec) {
									GameManager.Logger.LogException(ToString(), "InitializeEntity (dynamic)", exec);
								}
							}
							foreach (Entity addEntity in entsToAddBigStatic) {
								entity = addEntity;
								try {
									entity.PrepareEntity();
								} catch (Exception exec) {
									GameManager.Logger.LogException(ToString(), "PrepareEntity (bigstatic)", exec);
								}
							}
							foreach (Entity addEntity in entsToAddStatic) {
								entity = addEntity;
								try {
									entity.PrepareEntity();
								} catch (Exception exec) {
									GameManager.Logger.LogException(ToString(), "PrepareEntity (static)", exec);
								}
							}
							foreach (Entity addEntity in entsToAddDynamic) {
								entity = addEntity;
								try {
									entity.PrepareEntity();
								} catch (Exception exec) {
									GameManager.Logger.LogException(ToString(), "PrepareEntity (dynamic)", exec);
								}
							}
							bigStaticOctree.AddEntities(entsToAddBigStatic);
							smallStaticOctree.AddEntities(entsToAddStatic);
							base.AddEntities(entsToAddDynamic);
							allEntitiesTimeStamp++;
						}
					}
				} catch (Exception e) {
					GameManager.Logger.LogException(ToString(), "AddBufferedEntities()", e);
				}
			}
		}

		public void ReAddToOctree(Entity entityToAdd) {
			Debug.Assert(allEntitiesSet.Contains(entityToAdd));
			if (!allEntitiesSet.Contains(entityToAdd)) return;
			lock (entitiesAddRemoveLock) {
				if (entityToAdd.IsStatic && !entityToAdd.IsConductive) {
					if (Vector3.Distance(entityToAdd.BoundingBox.Min, entityToAdd.BoundingBox.Max) > 5) {
						bigStaticOctree.AddEntity(entityToAdd,true);
					}
					else {
						smallStaticOctree.AddEntity(entityToAdd, true);
					}
				}
				else {
					base.AddEntity(entityToAdd, true);
				}
			}
		}

		public override void RemoveEntity(Entity entityToRemove) {
			lock (entitiesAddRemoveLock) {
				if (entitiesToDisposePhysicsBuff.Contains(entityToRemove)
					|| entitiesToRemBuff.Contains(entityToRemove)
					|| !allEntitiesSet.Contains(entityToRemove)) return;
				entitiesToRemBuff.Add(entityToRemove);
			}
		}

		public override void RemoveEntities(IEnumerable<Entity> entsToRemove) {
			lock (entitiesAddRemoveLock) {
				foreach (var entityToRemove in entsToRemove) {
					if (entitiesToDisposePhysicsBuff.Contains(entityToRemove)
						|| entitiesToRemBuff.Contains(entityToRemove)
						|| !allEntitiesSet.Contains(entityToRemove)) continue;
					entitiesToRemBuff.Add(entityToRemove);
				}
			}
		}

		private void RemoveEntitiesReversing(Entity[] entsToRemAddBuf, short entsToRemCount) {
			lock (entitiesAddRemoveLock) {
				for (int i = 0; i < entsToRemCount; i++) {
					Entity entity = entsToRemAddBuf[i];
					if (!EntityDeletePlanned(entity)) {
						Debug.Assert(entity != CurrentPlayer);
						if (allEntitiesSet.Contains(entity)) {
							entitiesToRemBuff.Add(entity);
							continue;
						} else if (entitiesToInitPhysicsBuff.Contains(entity) || entitiesToAddBuff.Contains(entity)) {
							if(entity is FluidEntity && (entity as FluidEntity).IsMiniFluid)
								GameManager.Logger.LogWarning("FluidScene", "RemoveEntitiesReversing", "Tried to remove minifluid to add or init",
															  (int) (LogOptions.DoNotLogTime | LogOptions.IgnoreOnDisplayRestrictions));
							else GameManager.Logger.LogWarning("FluidScene", "RemoveEntitiesReversing", "Tried to re,pve entity to add or init");
							continue;
						}
						else {
							GameManager.Logger.LogWarning("FluidScene", "RemoveEntitiesReversing",
														  "Tried to remove entity not added",
														  (int) (LogOptions.DoNotLogTime | LogOptions.IgnoreOnDisplayRestrictions));
							continue;
						}
					} else {
						GameManager.Logger.LogWarning("FluidScene", "RemoveEntitiesReversing",
													  "Tried to remove entity already planned to remove",
													  (int) (LogOptions.DoNotLogTime | LogOptions.IgnoreOnDisplayRestrictions));
					}
				}
			}
			DisposePhysicsEntitiesToRemove();
			RemovePhysicsDisposedEntities();
		}

		private void PrepareTimereverseEntityAddRemove() {
			lock (entitiesAddRemoveLock) {
				InitialilzePhysicsEntitiesToAdd();
				AddPhysicsInitializeddEntities();
				DisposePhysicsEntitiesToRemove();
				RemovePhysicsDisposedEntities();
			}
		}

		public void DisposePhysicsEntitiesToRemove() {
			lock (entitiesAddRemoveLock) {
				while (entitiesToDisposePhysicsBuff.Count > 0) {
					Entity entityToRemove = entitiesToDisposePhysicsBuff[0];
					if (entityToRemove != null) {
						entityToRemove.DisposePhysics();
						entitiesToDisposePhysicsBuff.RemoveAt(0);
					}
				}
			}
		}

		private void RemovePhysicsDisposedEntities() {
			lock (entitiesAddRemoveLock) {
				try {
					if (entitiesToRemBuff.Count > 0) {
						var entsToRemBigStatic = new List<Entity>();
						var entsToRemStatic = new List<Entity>();
						var entsToRemDynamic = new List<Entity>();
						bool removed = false;
						for (; entitiesToRemBuff.Count > 0; entitiesToRemBuff.RemoveAt(0)) {
							Entity entity = entitiesToRemBuff[0];

							if (allEntitiesSet.Contains(entity)) {
								allEntities.Remove(entity);
								allEntitiesSet.Remove(entity);
								if (allEntitiesAlwaysVisible.Contains(entity)) //editor only
									allEntitiesAlwaysVisible.Remove(entity); //editor only
								if (!entity.IsStatic || entity.IsConductive) allDynEntitiesSet.Remove(entity);
								OrientedEntity orientedEntity = entity as OrientedEntity;
								if (orientedEntity != null && orientedEntity.BlockID != -1) {
									Debug.Assert(blockEntitiesByBlockID.ContainsKey(orientedEntity.BlockID));
									blockEntitiesByBlockID.Remove(orientedEntity.BlockID);
								}
								if (entity.IsStatic && !entity.IsConductive) {
									if (Vector3.Distance(entity.BoundingBox.Min, entity.BoundingBox.Max) > 5) {
										entsToRemBigStatic.Add(entity);
									}
									else {
										entsToRemStatic.Add(entity);
									}
								}
								else {
									entitiesDynByUniqueID.Remove(entity.UniqueID);
									entsToRemDynamic.Add(entity);
								}
								if (entity.CausesCollisions) collidingEntities.Remove(entity);
								ConductiveManager.EntityRemoved(entity);
								entity.DisposeEntity(); //For Entity references. Jitter-references already removed since jitter remove body calls entity.OnRemovedFromSimulation()
								removed = true;
							} else {
								GameManager.Logger.LogWarning(ToString(), "RemoveBufferedEntities()",
															  "Tried to remove an Entity that doesnt exist");
							}
							lock (entitiesToDisposePhysicsBuff)
								entitiesToDisposePhysicsBuff.Add(entity);
						}
						if (removed) {
							bigStaticOctree.RemoveEntities(entsToRemBigStatic);
							smallStaticOctree.RemoveEntities(entsToRemStatic);
							base.RemoveEntities(entsToRemDynamic);
							allEntitiesTimeStamp++;
						}
					}
				} catch (Exception e) {
					GameManager.Logger.LogException(ToString(), "RemoveBufferedEntities()", e);
				}
			}
		}

		public void ClearEntities() {
			lock (entitiesAddRemoveLock) {
				try {
					lock (allEntities) {
						foreach (Entity entity in allEntities) {
							entity.ClearOctreeRegister();
							entity.DisposePhysics();
							entity.DisposeEntity();
						}
						allEntities.Clear();
						allEntitiesSet.Clear();
						allDynEntitiesSet.Clear();
					}
					allEntitiesAlwaysVisible.Clear(); //editor only
					allEntitiesTimeStamp++;
					bigStaticOctree.ClearOctree();
					smallStaticOctree.ClearOctree();
					ClearOctree();
					allDynEntities_MainThread = null;
					allDynEntityCount_MainThread = 0;
					allDynEntities_PhysicsThread = null;
					allDynEntityCount_PhysicsThread = 0;
					entitiesDynByUniqueID.Clear();
					blockEntitiesByBlockID.Clear();
					collidingEntities.Clear();
					entitiesToAddBuff.Clear();
					entitiesToInitPhysicsBuff.Clear();
					entitiesToRemBuff.Clear();
					entitiesToDisposePhysicsBuff.Clear();
					entitiesToUpdate.Clear();
					entitiesByID.Clear();
					entitiesDynByUniqueID.Clear();
					blockEntitiesByBlockID.Clear();
					for (int i = 0; i < AllEntitiesEver.Length; i++) {
						AllEntitiesEver[i] = null;
					}
					ConductiveManager.ClearEntities();
					GameManager.Logger.LogInformation("Entities cleared", (int) LogOptions.DoNotLogTime);
				} catch (Exception e) {
					GameManager.Logger.LogException(ToString(), "ClearEntities(1)-ClearDynEnts", e);
				}
			}
		}

		public List<Entity> AllSceneEntities {
			get {
				try {
					return allEntities;
				} catch (Exception e) {
					GameManager.Logger.LogException(ToString(), "AllEntities", e);
					return new List<Entity>();
				}
			}
		}

		//Not thread-save!
		public void RegisterEntityWithId(string id, Entity ent) {
			HashSet<Entity> ents;
			if (!entitiesByID.TryGetValue(id, out ents)) {
				ents = new HashSet<Entity>();
				entitiesByID.Add(id, ents);
			}
			ents.Add(ent);
		}

		//Not thread-save!
		public bool ContainsEntityId(string id) {
			return entitiesByID.ContainsKey(id);
		}

		//Not thread-save!
		public Entity GetFirstEntityWithId(string id) {
			var e = entitiesByID[id].GetEnumerator();
			bool found = e.MoveNext();
			Debug.Assert(found && e.Current != null);
			return e.Current;
		}

		//Not thread-save!
		public bool TryGetFirstEntityWithId(string id, out Entity value) {
			HashSet<Entity> ents;
			if (entitiesByID.TryGetValue(id, out ents)) {
				var e = ents.GetEnumerator();
				bool found = e.MoveNext();
				Debug.Assert(found && e.Current != null);
				value = e.Current;
				return true;
			}
			value = null;
			return false;
		}

		//Not thread-save!
		public HashSet<Entity> GetAllEntitiesWithId(string id) {
			HashSet<Entity> ents;
			entitiesByID.TryGetValue(id, out ents);
			return ents;
		}
		
		private HashSet<Entity> GetAllDynEntitiesSet() {
			return allDynEntitiesSet;
		}


		//Not thread-save!
		public bool TryGetAllEntitiesWithId(string id, out HashSet<Entity> value) {
			return entitiesByID.TryGetValue(id, out value);
		}

		public override int AllEntityOccurances {
			get {
				return bigStaticOctree.AllEntityOccurances + smallStaticOctree.AllEntityOccurances + base.AllEntityOccurances;
			}
		}

		public override void GetAllVisibleEntities(List<Entity> visEnts,BoundingFrustum viewFrustum) {
			if (CurrentPlayer != null) {
				visEnts.Add(CurrentPlayer);
				CurrentPlayer.Octree_TimeStampTemp = VisibleCullStamp;
			}
			if (ActiveZone != null) {
				bigStaticOctree.GetAllVisibleEntities(visEnts, viewFrustum,VisibleZoneBits);
				smallStaticOctree.GetAllVisibleEntities(visEnts, viewFrustum, VisibleZoneBits);
				base.GetAllVisibleEntities(visEnts, viewFrustum, VisibleZoneBits);
			} else {
				bigStaticOctree.GetAllVisibleEntities(visEnts, viewFrustum);
				smallStaticOctree.GetAllVisibleEntities(visEnts, viewFrustum);
				base.GetAllVisibleEntities(visEnts, viewFrustum);
			}
		}

		public override List<Entity> GetAllEntitiesToUpdate() {
			if (updateEntitiesTimeStamp != allEntitiesTimeStamp) {
				entitiesToUpdate.Clear();
				entitiesToUpdate.AddRange(bigStaticOctree.GetAllEntitiesToUpdate());
				entitiesToUpdate.AddRange(smallStaticOctree.GetAllEntitiesToUpdate());
				entitiesToUpdate.AddRange(base.GetAllEntitiesToUpdate());
				updateEntitiesTimeStamp = allEntitiesTimeStamp;
			}
			return entitiesToUpdate;
		}

		public override void GetEntitiesInRadius(List<Entity> ents, Vector3 pos, float radius, EntityType filter = EntityType.All) {
			bigStaticOctree.GetEntitiesInRadius(ents, pos, radius, filter);
			smallStaticOctree.GetEntitiesInRadius(ents, pos, radius, filter);
			try {
				base.GetEntitiesInRadius(ents, pos, radius, filter);
			} catch(Exception e) {
				GameManager.Logger.LogException(ToString(), "GetEntitiesInRadius(4)-GetDynEnts", e);
			}
		}

		public List<Entity> GetDynamicEntitiesInRadius(Vector3 pos, float radius, EntityType filter = EntityType.All) {
			List<Entity> output = new List<Entity>();
			GetDynamicEntitiesInRadius(output, pos, radius, filter);
			return output;
		}

		public int GetDynamicEntitiesInRadius<T>(T[] output, Vector3 pos, float radius, EntityType filter = EntityType.All) where T : class {
			try {
				return base.GetEntitiesInRadius(output, pos, radius, filter);
			}
			catch (Exception e) {
				GameManager.Logger.LogException(ToString(), "GetDynamicEntitiesInRadius(4)", e);
			}
			return 0;
		}

		public void GetDynamicEntitiesInRadius(List<Entity> ents, Vector3 pos, float radius, EntityType filter = EntityType.All) {
			try {
				base.GetEntitiesInRadius(ents, pos, radius, filter);
			} catch (Exception e) {
				GameManager.Logger.LogException(ToString(), "GetDynamicEntitiesInRadius(4)", e);
			}
		}

		public override bool ContainsEntityOctreeScan(Entity entity) {
			bool flag = bigStaticOctree.ContainsEntityOctreeScan(entity);
			if (!flag) flag = smallStaticOctree.ContainsEntityOctreeScan(entity);
			if (!flag) flag = base.ContainsEntityOctreeScan(entity);
			return flag;
		}

		public bool ContainsEntityOrAddPlanned(Entity ent) {
			lock (entitiesAddRemoveLock) {
				return allEntitiesSet.Contains(ent) || entitiesToInitPhysicsBuff.Contains(ent) || entitiesToAddBuff.Contains(ent);
			}
		}

		public bool ContainsEntityFast(Entity ent) {
			lock (entitiesAddRemoveLock) {
				return allEntitiesSet.Contains(ent);
			}
		}

		public bool EntityAddPlanned(Entity ent) {
			lock (entitiesAddRemoveLock) {
				return entitiesToInitPhysicsBuff.Contains(ent) || entitiesToAddBuff.Contains(ent);
			}
		}

		public bool EntityDeletePlanned(Entity ent) {
			lock (entitiesAddRemoveLock) {
				return entitiesToDisposePhysicsBuff.Contains(ent) || entitiesToRemBuff.Contains(ent);
			}
		}

		public override bool ContainsEntity(Entity entity, out SceneOctree firstContainingOctree) {
			bool flag = bigStaticOctree.ContainsEntity(entity, out firstContainingOctree);
			if (!flag) flag = smallStaticOctree.ContainsEntity(entity, out firstContainingOctree);
			if (!flag) flag = base.ContainsEntity(entity, out firstContainingOctree);
			return flag;
		}

		public override List<SceneOctree> ContainingOctrees(Entity entity) {
			List<SceneOctree> l = bigStaticOctree.ContainingOctrees(entity);
			if (l.Count == 0) {
				l = smallStaticOctree.ContainingOctrees(entity);
			}
			if (l.Count == 0) {
				l = base.ContainingOctrees(entity);
			}

			return l;
		}

		public void SetActiveZone(Vector3 camPos) {
			int currZone = -1;
			float currArea = 10E9f;
			for (int i = 0; i < SceneZones.Length; i++) {
				SceneZone zone = SceneZones[i];
				var min = zone.Min;
				var max = zone.Max;
				if (camPos.X >= min.X && camPos.Y >= min.Y && camPos.Z >= min.Z && camPos.X <= max.X && camPos.Y <= max.Y && camPos.Z <= max.Z) {
					if (zone.Area < currArea) {
						currArea = zone.Area;
						currZone = i;
					}
				}
			}
			if (currZone == -1) {
				ActiveZone = null;
				VisibleZoneBits |= ~0U; // enable spawn zone w/o active zone
			} else {
				var selectedZone = SceneZones[currZone];
				if (ActiveZone == selectedZone)//already done
				{
					return;
				}
				ActiveZone = selectedZone;
				VisibleZoneBits = ActiveZone.ZoneBit;
				for (int j = 0; j < selectedZone.VisibleZones.Length; j++) {
					VisibleZoneBits |= selectedZone.VisibleZones[j].ZoneBit;
				}
			}
		}

		public void UpdateZoneBitsForEntity(Entity ent) {
			ent.ZoneBits = 0;
			var box = ent.BoundingBox;
			var minVec = box.Min;
			var maxVec = box.Max;
			for (int i = 0; i < SceneZones.Length; i++) {
				var zone = SceneZones[i];
				uint zoneBit = SceneZones[i].ZoneBit;
				var min = zone.Min;
				var max = zone.Max;
				if (maxVec.X >= min.X && maxVec.Y >= min.Y && maxVec.Z >= min.Z && minVec.X <= max.X && minVec.Y <= max.Y && minVec.Z <= max.Z) { //collision
					ent.ZoneBits |= zoneBit;
				}
			}
		}

		public void DistributeZoneBits() {
			var allEnts = AllSceneEntities;
			for (int i = 0; i < SceneZones.Length; i++) {
				var zone = SceneZones[i];
				uint zoneBit = SceneZones[i].ZoneBit;
				var min = zone.Min;
				var max = zone.Max;
				for (int j = 0; j < allEnts.Count; j++) {
					var box = allEnts[j].BoundingBox;
					var minVec = box.Min;
					var maxVec = box.Max;
					if (maxVec.X >= min.X && maxVec.Y >= min.Y && maxVec.Z >= min.Z && minVec.X <= max.X && minVec.Y <= max.Y && minVec.Z <= max.Z) { //collision
						allEnts[j].ZoneBits |= zoneBit;
					}
				}
			}
			for (int j = 0; j < allEnts.Count; j++) {
				var ent = allEnts[j];
				var conts = ent.ContainingOctrees;
				for (int k = 0; k < conts.Count; k++) {
					var oct = conts[k];
					do {
						oct.AddZone(ent.ZoneBits);
						oct = oct.Parent;
					} while(oct!=null);
				}
			}
		}

		#region Reset Scene
		
		public void ResetSceneNow() {
			GameManager.Logger.LogInformation("Restarting scene now");

			if (GameManager.DetailedStatsMgr != null
					&& GameManager.DetailedStatsMgr.IsRecording) {
				GameManager.DetailedStatsMgr.RestartRecording();
			}

			ResetSceneObjects();
		}

		private void ResetSceneObjects() {

			LevelStartedTime = DateTime.Now;

			if (GameManager.FileStreamProvider.GetGamedataDir() != null)
				TesterLevelStatsSavePath = null; // normal
			else
				TesterLevelStatsSavePath = ""; // disable saving stats

			if (disposed) {
				SceneErrorString = "No ResetScene possible: Scene is disposed";
				throw new InvalidOperationException("No ResetScene possible: Scene is disposed");
			}
			if (!initialized) {
				SceneErrorString = "No ResetScene possible: Scene not initialized";
				throw new InvalidOperationException("No ResetScene possible: Scene not initialized");
			}

			SceneErrorString = null;

			StopScene();
			GameManager.Sorted.Clear();
			GC.Collect();

			LevelStatsMgr = new LevelStatisticsManager(LevelStatsMgr.LastBestStatistics, LevelStatsMgr.BestPossibleStatistics, IsDeveloperLevel, IsSpecialLevel);
			Entity.ResetIDCounter();

			try {
				InitializePhysics();
				//Load Scene-Entities
				List<Entity> allEntsToAdd = new List<Entity>();
				List<Entity> allEntsForPoolsAdded = new List<Entity>();

				int entCounter = 0;
				foreach (var ec in _loaded_blocks) {
					try {
						var ents = ec.CreateEntity(this);
						if (ents != null) {
							for (int i = 0; i < ents.Count; i++) {
								entCounter++;
								if (entCounter > AllEntitiesEver.Length)
									throw new Exception("To many Entities in scene");
								Entity ent = ents[i];
								allEntsToAdd.Add(ent);
							}
						}
					} catch (Exception e) {
						SceneErrorString = "Unable to create Entity: " + ec.GetType().ToString() + "     " + e.Message;
						GameManager.Logger.LogError(ToString(), "ResetScene()",
													"Unable to create Entity: " + ec.GetType().ToString() +
													"     " + e.Message);
						GameManager.Logger.LogException(ToString(), "ResetScene()", e);
						if (e.Message == "Player already created in this scene") {
							GameManager.Logger.LogWarning(ToString(), "ResetScene()",
														  "You could not set more than one player spawn point");
						}
						break; //stop creating entities to add
					}
				}

				SceneRunningTime = 0;
				SceneTime = 0;

				acidMiniFluidPool = new MiniFluidPool(this, ACID_MINIFLUID_POOL_SIZE[GameManager.PcQualityLevel], false);
				lavaMiniFluidPool = new MiniFluidPool(this, LAVA_MINIFLUID_POOL_SIZE[GameManager.PcQualityLevel], true);
				explBlockPool = new ExplodedBlockPool(this, 64);

				allEntsForPoolsAdded.AddRange(acidMiniFluidPool.GetEntities());
				allEntsForPoolsAdded.AddRange(lavaMiniFluidPool.GetEntities());
				allEntsForPoolsAdded.AddRange(explBlockPool.GetEntities());

				short boolLogicStateCt = 0, shortLogicStateCt = 0, floatLogicStateCt = 0,
					boolPhysicsStateCt = 0, floatPhysicsStateCt = 0;

				int entCounter2 = 0, dynamicEntityCounter = 0;

				LinkedList<Entity> entsToAdd = new LinkedList<Entity>();
				for (int i = 0; i < allEntsToAdd.Count; i++) {
					var ent = allEntsToAdd[i];
					RegisterEntityInScene(ent, true, entsToAdd, ref entCounter2, ref dynamicEntityCounter,
										  ref boolLogicStateCt, ref shortLogicStateCt, ref floatLogicStateCt,
										  ref boolPhysicsStateCt, ref floatPhysicsStateCt);
				}
				// POOL ENTITIES added last, for up-to-date references with the rest of entities array.
				// Only Blocks have a referencing order issue that prevents a fully random order in the array
				for (int i = 0; i < allEntsForPoolsAdded.Count; i++) {
					var ent = allEntsForPoolsAdded[i];
					RegisterEntityInScene(ent, false, entsToAdd, ref entCounter2, ref dynamicEntityCounter,
						ref boolLogicStateCt, ref shortLogicStateCt, ref floatLogicStateCt,
						ref boolPhysicsStateCt, ref floatPhysicsStateCt);
				}

				lock(entitiesToInitPhysicsBuff) {
					entitiesToInitPhysicsBuff.Clear();
					entitiesToInitPhysicsBuff.AddRange(entsToAdd);
				}

				GameManager.Logger.LogInformation(entCounter2 + " Entities intially created", (int) LogOptions.DoNotLogTime);

				GameManager.TimepadEnabled = StartWithTimePad;
				if (boolLogicStateCt > 690) {
					GameManager.Logger.LogError(ToString(), "ResetScene()", "To many bool-LogicStates this frame");
					GameManager.TimepadEnabled = false;
					SceneErrorString = "To many bool-LogicStates this frame";
					GameManager.Logger.LogInformation("Timepad disabled");
				}
				if (shortLogicStateCt > 1350) {
					GameManager.Logger.LogError(ToString(), "ResetScene()", "To many short-LogicStates this frame");
					GameManager.TimepadEnabled = false;
					SceneErrorString = "To many short-LogicStates this frame";
					GameManager.Logger.LogInformation("Timepad disabled");
				}
				if (floatLogicStateCt > 1570) {
					GameManager.Logger.LogError(ToString(), "ResetScene()", "To many float-LogicStates this frame");
					GameManager.TimepadEnabled = false;
					SceneErrorString = "To many float-LogicStates this frame";
					GameManager.Logger.LogInformation("Timepad disabled");
				}
				if (boolPhysicsStateCt > 580) {
					GameManager.Logger.LogError(ToString(), "ResetScene()", "To many bool-PhysicsStates this frame");
					GameManager.TimepadEnabled = false;
					SceneErrorString = "To many bool-PhysicsStates this frame";
					GameManager.Logger.LogInformation("Timepad disabled");
				}
				if (floatPhysicsStateCt > 2900) {
					GameManager.Logger.LogError(ToString(), "ResetScene()", "To many float-PhysicsStates this frame");
					GameManager.TimepadEnabled = false;
					SceneErrorString = "To many bool-float-PhysicsStates this frame";
					GameManager.Logger.LogInformation("Timepad disabled");
				}
				GameManager.Logger.LogInformation("Entity-States: " + boolLogicStateCt + "/" + 680
					+ "  " + shortLogicStateCt + "/" + 1350 + "   " + floatLogicStateCt + "/" + 1570
					+ "  " + boolPhysicsStateCt + "/" + 580 + "  " + floatPhysicsStateCt + "/" + 2900);

				allDynEntities_MainThread = new Entity[dynamicEntityCounter * 11 / 10 + 40];
				allDynEntities_PhysicsThread = new Entity[dynamicEntityCounter * 11 / 10 + 40];

				UpdatePhysics(0);
				AddPhysicsInitializeddEntities();

				DistributeZoneBits ();
				//Generate batched loaded-block bodys 
				for (int i = 0; i < _loaded_blockBatchBodyCorners.Length; i += 2) {
					Vector3 minVec = _loaded_blockBatchBodyCorners[i];
					Vector3 maxVec = _loaded_blockBatchBodyCorners[i + 1];
					Jitter.Collision.Shapes.Shape shape
						= new BoxShape(JitterConvert.Convert(maxVec - minVec));
					var bb = new BatchedBlockBodyParent(false);
					var body = new RigidBody(shape, GameConstants.MATERIAL_BLOCK_SURFACE, bb);
					bb.SetBody(body);
					body.Position = JitterConvert.Convert(minVec + (maxVec - minVec) / 2);
					body.IsStatic = true;
					PhysicsSystem.AddBody(body);
				}
				for (int i = 0; i < _loaded_blockBatchBodyCorners_ShotAccepting.Length; i += 2) {
					Vector3 minVec = _loaded_blockBatchBodyCorners_ShotAccepting[i];
					Vector3 maxVec = _loaded_blockBatchBodyCorners_ShotAccepting[i + 1];
					Jitter.Collision.Shapes.Shape shape
						= new BoxShape(JitterConvert.Convert(maxVec - minVec));
					var bb = new BatchedBlockBodyParent(true);
					var body = new RigidBody(shape, GameConstants.MATERIAL_BLOCK_SURFACE, bb);
					bb.SetBody(body);
					body.Position = JitterConvert.Convert(minVec + (maxVec - minVec) / 2);
					body.IsStatic = true;
					PhysicsSystem.AddBody(body);
				}

				for (int i = 0; i < _loaded_pipeBatchBody.Length; i += 2) {
					Vector3 minVec = _loaded_pipeBatchBody[i];
					Vector3 maxVec = _loaded_pipeBatchBody[i + 1];
					JMatrix orientMat;
					Jitter.Collision.Shapes.Shape shape;
					if (minVec.X != maxVec.X) {
						shape = new CylinderShape(maxVec.X - minVec.X + GameConstants.BlockSize, GameConstants.PIPE_RADIUS);
						orientMat = JMatrix.CreateRotationZ((float)(Math.PI / 2));
					}
					else if (minVec.Y != maxVec.Y) {
						shape = new CylinderShape(maxVec.Y - minVec.Y + GameConstants.BlockSize, GameConstants.PIPE_RADIUS);
						orientMat = JMatrix.Identity;
					}
					else {
						shape = new CylinderShape(maxVec.Z - minVec.Z + GameConstants.BlockSize, GameConstants.PIPE_RADIUS);
						orientMat = JMatrix.CreateRotationX((float)(Math.PI / 2));
					}

					var bb = new BatchedPipeBodyParent();
					var body = new RigidBody(shape, GameConstants.MATERIAL_BLOCK_SURFACE, bb);
					bb.SetBody(body);
					body.Position = JitterConvert.Convert(minVec + (maxVec - minVec) / 2) + new JVector(GameConstants.HalfBlockSize);
					body.Orientation = orientMat;
					body.IsStatic = true;
					PhysicsSystem.AddBody(body);
				}

				for (int i = 0; i < _loaded_beamBatchBody.Length; i += 2) {
					Vector3 minVec = _loaded_beamBatchBody[i];
					Vector3 maxVec = _loaded_beamBatchBody[i + 1];
					Jitter.Collision.Shapes.Shape shape;
					if (minVec.X != maxVec.X) {
						shape = new BoxShape(maxVec.X - minVec.X + GameConstants.BlockSize, maxVec.Y - minVec.Y + GameConstants.IBEAM_SIZE, maxVec.Z - minVec.Z + GameConstants.IBEAM_SIZE);
					}
					else if (minVec.Y != maxVec.Y) {
						shape = new BoxShape(maxVec.X - minVec.X + GameConstants.IBEAM_SIZE, maxVec.Y - minVec.Y + GameConstants.BlockSize, maxVec.Z - minVec.Z + GameConstants.IBEAM_SIZE);
					}
					else {
						shape = new BoxShape(maxVec.X - minVec.X + GameConstants.IBEAM_SIZE, maxVec.Y - minVec.Y + GameConstants.IBEAM_SIZE, maxVec.Z - minVec.Z + GameConstants.BlockSize);
					}
					var bb = new BatchedPipeBodyParent();
					var body = new RigidBody(shape, GameConstants.MATERIAL_BLOCK_SURFACE, bb);
					bb.SetBody(body);
					body.Position = JitterConvert.Convert(minVec + (maxVec - minVec) / 2) + new JVector(GameConstants.HalfBlockSize);
					body.IsStatic = true;
					PhysicsSystem.AddBody(body);
				}

				var blurLayer = new TimedPostEffectLayer(1, INITIAL_BLUR_TIME, false, true, true);
				GameManager.Renderer.PostEffectLayerManager.SetTimedLayer(EffectLayer.Blur, blurLayer);
				GameManager.TimeMachine_LogicStates.Reset(AllEntitiesEver);
				GameManager.TimeMachine_PhysicsStates.Reset(AllEntitiesEver);
			} catch (Exception e) {
				SceneErrorString = "Exception when ResetScene: " + e;
				GameManager.Logger.LogException(ToString(), "ResetScene()-CreateNewScene", e);
			}
			GameManager.Logger.LogInformation("New scene created", (int) LogOptions.DoNotLogTime);
			ResetLevelStatsOverlay();

			GC.Collect();
			SceneRunningTime = 0;
			GameManager.MusicManager.ShuffleSongQueue(musicList);
			StartPhysicsThread();
			GameManager.Logger.LogInformation("New scene started", (int) LogOptions.IgnoreOnDisplayRestrictions);

			timeSinceGraviburst = 0;
			timeSinceLavashot1 = 0;
			timeSinceLavashot2 = 0;
			timeSinceLavashot3 = 0;
			timeSinceDeath = 0;

			GameManager.SoundManager.SceneReseted();
		}

		private void ResetLevelStatsOverlay() {
			foreach (var statsOvl in GameManager.ActiveLeveStatsOverlays) {
				if (statsOvl.Value.LevelIndex != Index) continue;

				foreach (var point in statsOvl.Value.OverlayPoints) {
					GameManager.ParticleManager.AddSpot(
						GameManager.ParticleManager.CreateSimpleEmitter(point.Position, point.Direction, point.Force,
																		point.Color, 0, true), true);
				}
			}
		}

		private void RegisterEntityInScene(Entity entity, bool addNow, LinkedList<Entity> allEntsToAdd,
			ref int entsCt, ref int dynEntsCt,
			ref short logicBoolStates, ref short logicShortStates, ref short logicFloatStates,
			ref short physBoolStates, ref short physFloatStates) {
			if (entity.UniqueID >= AllEntitiesEver.Length)
				throw new Exception("Entity ID out of range - propably to many Entities created in scene");

			if (AllEntitiesEver[entity.UniqueID] != null) return;

			if (addNow) {
				allEntsToAdd.AddFirst(entity);
			}
			entsCt++;
			if (!entity.IsStatic || entity.IsConductive) dynEntsCt++;
			if (entsCt >= AllEntitiesEver.Length) throw new Exception("To many Entities created in scene");
			AllEntitiesEver[entity.UniqueID] = entity;
			logicBoolStates += entity.GetBoolStateCount(TimeMachine.StateType.LogicState);
			logicShortStates += entity.GetShortStateCount(TimeMachine.StateType.LogicState);
			logicFloatStates += entity.GetFloatStateCount(TimeMachine.StateType.LogicState);
			physBoolStates += entity.GetBoolStateCount(TimeMachine.StateType.PhysicsState);
			physFloatStates += entity.GetFloatStateCount(TimeMachine.StateType.PhysicsState);

			var toAdd = entity.GetChildrenEntities();
			if (toAdd != null) {
				for (int j = 0; j < toAdd.Length; j++) {
					RegisterEntityInScene(toAdd[j], true, allEntsToAdd, ref entsCt, ref dynEntsCt, ref logicBoolStates,
						ref logicShortStates, ref logicFloatStates, ref physBoolStates, ref physFloatStates);
				}
			}
			var toAddNoAdd = entity.GetChildrenEntitiesNoAdd();
			if (toAddNoAdd != null) {
				for (int j = 0; j < toAddNoAdd.Length; j++) {
					RegisterEntityInScene(toAddNoAdd[j], false, allEntsToAdd, ref entsCt, ref dynEntsCt, ref logicBoolStates,
						ref logicShortStates, ref logicFloatStates, ref physBoolStates, ref physFloatStates);
				}
			}
		}

		public bool IsPointInScene(Vector3 point) {
			return point.X >= this.Min.X && point.Y >= this.Min.Y && point.Z >= this.Min.Z && point.X <= this.Max.X && point.Y <= this.Max.Y && point.Z <= this.Max.Z;
		}

		#endregion Reset Scene

		#region Physics

		private void InitializePhysics() {
			GravySpotMgr.ClearSpots();

			if(PhysicsSystem != null)
				PhysicsSystem.Clear();

			CollisionSystem = new Jitter.Collision.CollisionSystemPersistentSAP();
			CollisionSystem.CollisionDetected += BodyCollisionDetected;
			PhysicsSystem = new World(CollisionSystem);
			FlPhysics = new FluidPhysics();

			PhysicsSystem.ContactSettings.AllowedPenetration = .01f;
			PhysicsSystem.ContactSettings.BiasFactor = .04f;
			PhysicsSystem.ContactSettings.MaximumBias = .55f;
			PhysicsSystem.AllowDeactivation = true;
		}


		private void StartPhysicsThread() {
			if(!isPhysicLoopRunning) {
				physicsThread = new Thread(UpdatePhysicsLoop);
				physicsThread.Name = "UpdatePhysicsLoop-Thread";
				pps_Time.Start();
				phFrame_Time.Start();
				isPhysicLoopRunning = true;
				physicsThread.Start();
				GameManager.Logger.LogInformation("Physics-Loop started", (int) LogOptions.DoNotLogTime);
			}
		}

		private void StopPhysicsThread() {
			if(isPhysicLoopRunning) {
				requestStopPhysicsLoop = true;
				int i = 0;
				while(isPhysicLoopRunning && i < 500) {
					Thread.Sleep(1);
					i++;
				}

				if(isPhysicLoopRunning) {
					GameManager.Logger.LogWarning(ToString(), "StopPhysics()", "Failed to stop physics");
					try {
						physicsThread.Abort();
					}
					catch(Exception e) {
						GameManager.Logger.LogException(ToString(), "StopPhysics()-ShutDown physics", e);
					}
					isPhysicLoopRunning = false;
				}

				requestStopPhysicsLoop = false;
			}
		}

		#region Physics Thread

		private readonly Stopwatch pps_Time = new Stopwatch();
		private readonly Stopwatch phFrame_Time = new Stopwatch();
		private int pps_Counter = 0;

		public void UpdatePhysicsLoop() {
			while (!disposed && !requestStopPhysicsLoop) {
				if (GameManager.PhysicsEnabled) {
					if(!pps_Time.IsRunning)
						pps_Time.Start();
					while(phFrame_Time.ElapsedMilliseconds < MIN_PDUR_MILLISECS)
						Thread.Sleep(0);
					phFrame_Time.Reset();
					phFrame_Time.Start();

					pps_Counter++;
					if (pps_Time.ElapsedMilliseconds >= 100) {
						pps_Time.Stop();
						Aver_PhysUpdTime = pps_Time.Elapsed.Ticks / (10000000f /*from ticks to secs*/ );
						Aver_PhysUpdTime /= pps_Counter;

						PhysUPS = 1 / Aver_PhysUpdTime;
						pps_Counter = 0;
						pps_Time.Reset();
						pps_Time.Start();
					}

					bool lockTaken = false;
					try {
						Monitor.Enter(physicsStepLock, ref lockTaken);
						UpdatePhysics(Aver_PhysUpdTime);
					}
					finally {
						if (lockTaken) Monitor.Exit(physicsStepLock);
					}
				}
				else {
					if (pps_Time.IsRunning)
						pps_Time.Reset();
					PhysUPS = 0;
					Thread.Sleep(5);
				}
			}
			isPhysicLoopRunning = false;
			GameManager.Logger.LogInformation("Physics-Loop finished", (int) LogOptions.DoNotLogTime);
		}

		#endregion Physics Thread

		public void UpdatePhysics(float deltaSecs) {
			Debug.Assert(initialized && !disposed);

			float physicsDeltaSecs = Math.Min(deltaSecs, 1 / 60f) * TimeFactor * GameManager.PhysicsTimeFactorConfig * GameManager.AdditionalTimeFactor;

			if (CurrentPlayer != null) {
				try {
					lock (entitiesToInitPhysicsBuff) {
						DisposePhysicsEntitiesToRemove();
						InitialilzePhysicsEntitiesToAdd();
					}
					if (allDynEntities_PhysicsThread.Length <= base.AllAddedEntities.Count) throw new Exception("To many dynamic Entities added to scene");
					GetAllEntitiesCopy(allDynEntities_PhysicsThread,out allDynEntityCount_PhysicsThread);

					if (!timeReverse) {
						if (CurrentPlayer != null && !CurrentPlayer.HealthController.DeathSignaled) {
							UpdatePhysicsComponents(physicsDeltaSecs);
						}
						else {
							for (int i = 0; i < collidingEntities.Count; i++)
								collidingEntities[i].ClearCollisions();
						}
					}
					if (SceneGameplayStarted && GameManager.TimepadActive && !GameManager.GameSettingsTbl.MenuMode && GameManager.PhysicsEnabled) {
						if (!timeReverse) {
							if (CurrentPlayer != null && !CurrentPlayer.HealthController.DeathSignaled) {
								SceneTime += physicsDeltaSecs;
								GameManager.TimeMachine_PhysicsStates.UpdateStateRecording(physicsDeltaSecs, SceneTime, allDynEntities_PhysicsThread, allDynEntityCount_PhysicsThread);
							}
						}
					}
				} catch (Exception e) {
					if (!disposed) {
						GameManager.Logger.LogException(ToString(), "UpdatePhysics(1)", e);
					}
				}
			}
		}

		private void UpdatePhysicsComponents(float deltaSecs) {
			for (int i = 0; i < allDynEntityCount_PhysicsThread; i++)
				allDynEntities_PhysicsThread[i].PrePhysics(deltaSecs);

			FlPhysics.DoRequestedRaycasts();
			ConductiveManager.UpdateConnections(deltaSecs);

			if (CurrentPlayer != null) {
				JVector playerHelmetPos = JitterConvert.Convert(CurrentPlayer.EyePosition);
				LastPlayerLookDir = JVector.Normalize(JitterConvert.Convert(CurrentPlayer.GetTiltedLookDirPlayer()));
				LastPlayerEyePos = JitterConvert.Convert(CurrentPlayer.GetTiltedEyePosition());
				RigidBody outBody;
				JVector normal;
				float fraction;
				PhysicsSystem.CollisionSystem.Raycast(playerHelmetPos, LastPlayerLookDir, UpdatePhysics_Player_BodyLookingOn_RaycastCallback, out outBody, out normal, out fraction);
				BodyPlayerLookingOn = outBody == null ? null : outBody.Parent;
				BodyPointPlayerLookingOn = playerHelmetPos + fraction * LastPlayerLookDir;

				PhysicsSystem.CollisionSystem.Raycast(playerHelmetPos, LastPlayerLookDir, UpdatePhysics_Player_GravyGunTarget_RaycastCallback, out outBody, out normal, out fraction);
				GravyGunTarget = outBody == null ? null : outBody.Parent;
				GravyGunTargetPoint = playerHelmetPos + fraction * LastPlayerLookDir;
			}

			GravySpotMgr.ApplyGravity(deltaSecs);
			EntropySpotMgr.ApplyEntropy(deltaSecs);
			FlPhysics.UpdateGravityPhysics(deltaSecs, allDynEntities_PhysicsThread, allDynEntityCount_PhysicsThread);
			for (int i = 0; i < collidingEntities.Count; i++) {
				var entity = collidingEntities[i];
				if (entity != null)
					entity.ClearCollisions();
			}
			try {
				PhysicsSystem.Step(deltaSecs, true);
			} catch (Exception exc) {
				GameManager.Logger.LogException(ToString(), "UpdatePhysicsComponents(1)-World.Step", exc);
			}

			for (int i = 0; i < allDynEntityCount_PhysicsThread; i++)
				allDynEntities_PhysicsThread[i].PostPhysics(deltaSecs);
		}

		void BodyCollisionDetected(RigidBody body1, RigidBody body2,
									JVector point1, JVector point2, JVector normal,
									float penetration) {
			try {
				if (body1.Parent != null && body2.Parent != null) {
					body1.Parent.Collided(body1, body2, normal, penetration);
					body2.Parent.Collided(body2, body1, normal, penetration);
				}
			}
			catch (Exception e) {
				GameManager.Logger.LogException("FluidScene", "BodyCollisionDetected(6)", e);
			}
		}

		public bool UpdatePhysics_Player_BodyLookingOn_RaycastCallback(RigidBody body, JVector normal, float fraction) {
			return !(body.Parent == CurrentPlayer);
		}

		public bool UpdatePhysics_Player_GravyGunTarget_RaycastCallback(RigidBody body, JVector normal, float fraction) {
			return body.Parent != null && body.Parent != CurrentPlayer
				&& (body.Parent.CollidableBodyTag & CollisionBodyTags.PARTICLE) == 0
				&& (body.Parent.CollidableBodyTag & CollisionBodyTags.MAGIC) == 0
				&& (body.Parent.CollidableBodyTag & CollisionBodyTags.NO_SOLID) == 0
				&& (body.Parent.CollidableBodyTag & CollisionBodyTags.NO_RAY) == 0;
		}

		#endregion Pyhsics

		public void UpdateInput(float deltaSecs) {
			//Get Input
			if (CurrentPlayer != null)
				CurrentPlayer.HandleInput(deltaSecs);
		}
		
		float timeSinceGraviburst = ACHIEVMENT_BURST_BUBBLE_TIME;
		float timeSinceLavashot1 = 0;
		float timeSinceLavashot2 = 0;
		float timeSinceLavashot3 = 0;
		float timeSinceDeath = 0;
		float timeSinceLastTimepadStart = 0;

		public bool AchievmentBurstBubbleActive { get { return timeSinceGraviburst <= ACHIEVMENT_BURST_BUBBLE_TIME; } }

		public void OnGraviBurst() {
			timeSinceGraviburst = 0;
		}

		public void OnLavashotTrigger() {
			if(timeSinceLavashot1 >= timeSinceLavashot2 && timeSinceLavashot1 >= timeSinceLavashot3)
				timeSinceLavashot1 = 0;
			else if(timeSinceLavashot2 >= timeSinceLavashot3)
				timeSinceLavashot2 = 0;
			else
				timeSinceLavashot3 = 0;
		}

		public void OnDie() {
			timeSinceDeath = 0;
		}

		public const float ACHIEVMENT_BURST_BUBBLE_TIME = 3;
		public const float ACHIEVMENT_FIREWORKS_TRIGGER_TIME = 15;
		public const float ACHIEVMENT_FIREWORKS_SURVIVE_TIME = 5;

		public void UpdateScene(float deltaSecs, List<Entity> entitiesToUpdate, bool firstFrameForScene) {
			Debug.Assert(initialized && !disposed);

			SceneRunningTime += deltaSecs;

			timeSinceGraviburst += deltaSecs;
			timeSinceLavashot1 += deltaSecs;
			timeSinceLavashot2 += deltaSecs;
			timeSinceLavashot3 += deltaSecs;
			timeSinceDeath += deltaSecs;

			float timeMinLavashot = Math.Min(timeSinceLavashot1, Math.Min(timeSinceLavashot2, timeSinceLavashot3));

			if(timeSinceLavashot1 <= ACHIEVMENT_FIREWORKS_TRIGGER_TIME
					&& timeSinceLavashot2 <= ACHIEVMENT_FIREWORKS_TRIGGER_TIME
					&& timeSinceLavashot3 <= ACHIEVMENT_FIREWORKS_TRIGGER_TIME
					&& timeSinceDeath >= ACHIEVMENT_FIREWORKS_TRIGGER_TIME
					&& timeMinLavashot >= ACHIEVMENT_FIREWORKS_SURVIVE_TIME
					&& GameManager.GameStatsMgr != null) {
				GameManager.GameStatsMgr.OnFireworksAchievement();
			}

			bool runReverse = GameManager.InputManager.KeyDown_UseTimepad;
			if (runReverse && CurrentPlayer != null && CurrentPlayer.HealthController.DeathSignaled) {//death
				timeForwardTime = MinForwardTime;
			}
			if (!runReverse && wasRunningReverse && timeReverseTime <= TimereverseMinTime) {
				//still backregister currently
			} else {
				if (goingBackToSavepoint) {
					float timeReverseDelta = deltaSecs * SavepointReverseSpeed;
					if ((timeSinceSavepoint - timeReverseDelta) < 0) {
						timeSinceSavepoint = 0;
						goingBackToSavepoint = false;
					} else {
						ingameTimeFactor = SavepointReverseSpeed;
						timeSinceSavepoint -= timeReverseDelta;
						timeReverse = true;
						wasRunningReverse = true;
					}
				}

				if (!goingBackToSavepoint) {
					timeReverse = GameManager.TimepadActive && !GameManager.GameSettingsTbl.MenuMode
						&& runReverse && timeForwardTime >= MinForwardTime
						&& GameManager.TimeMachine_LogicStates.FrameCount > 2 && GameManager.TimeMachine_PhysicsStates.FrameCount > 2;

					if (wasRunningReverse && !timeReverse) {
						timeForwardTime = 0;
						ingameTimeFactor = 1;
					}
					if (!wasRunningReverse && timeReverse) {
						ingameTimeFactor = 1;
					}
					if (!timeReverse) {
						timeReverseTime = 0;
					}
					wasRunningReverse = timeReverse;
				}
			}

			//Update-Tests
			acidMiniFluidPool.Update(deltaSecs * TimeFactor);
			lavaMiniFluidPool.Update(deltaSecs * TimeFactor);
			explBlockPool.Update(deltaSecs * TimeFactor);
			//Update-Entities-Loop
			int count = entitiesToUpdate.Count;
			for (int i = 0; i < count; i++) {
				Entity entity = entitiesToUpdate[i];
				try {
					if (timeReverse || goingBackToSavepoint) {
						entity.UpdateVisualization(-deltaSecs * TimeFactor);
					} else {
						if (CurrentPlayer != null && !CurrentPlayer.HealthController.DeathSignaled) {
							entity.UpdateState(deltaSecs * TimeFactor);
						} else if (CurrentPlayer != null && entity == CurrentPlayer) {
							CurrentPlayer.UpdateState(deltaSecs * TimeFactor);
						}

						entity.UpdateVisualization(deltaSecs * TimeFactor);
					}
				} catch (Exception e) {
					GameManager.Logger.LogException("FluidScene", "UpdateScene-EntityUpdating", e);
				}
			}

			FlPhysics.UpdateGravity(deltaSecs * TimeFactor);

			//Update TimeReverseSound
			if (timeReverse || goingBackToSavepoint) {
				if (timeReverseSound.State != SoundState.Playing) {
					timeReverseSound.Play();
				}
				if (goingBackToSavepoint) {
					timeReverseSound.Volume = 1;
					timeReverseSound.Pitch = 1;
					GameManager.SoundManager.GlobalPitch = 0.5f;
				} else {
					if (ingameTimeFactor > 1) {
						timeReverseSound.Volume = Math.Max(0, Math.Min(1, ingameTimeFactor / MaxTimeReverseSpeed * TimereverseSpeedUpDur + (1 - TimereverseSpeedUpDur)));
						timeReverseSound.Pitch = Math.Max(-1, Math.Min(1, ingameTimeFactor / MaxTimeReverseSpeed));
					} else {
						timeReverseSound.Volume = Math.Max(0, Math.Min(1, ingameTimeFactor * 0.5f + TimereverseMinTime));
						timeReverseSound.Pitch = 0;
					}
					GameManager.SoundManager.GlobalPitch = 0.5f * Math.Max(0, Math.Min(1, ingameTimeFactor / MaxTimeReverseSpeed));
				}
			} else {
				timeSinceSavepoint += deltaSecs;
				if (timeReverseSound.State == SoundState.Playing) {
					timeReverseSound.Stop();
				}
				GameManager.SoundManager.GlobalPitch = 0;
			}
			
			if (allDynEntities_MainThread.Length <= base.AllAddedEntities.Count) throw new Exception("To many dynamic Entities added to scene");
			GetAllEntitiesCopy(allDynEntities_MainThread, out allDynEntityCount_MainThread);
			if (SceneGameplayStarted && GameManager.TimepadActive && !GameManager.GameSettingsTbl.MenuMode && GameManager.PhysicsEnabled) {
				if (!firstFrameForScene) {
					if (timeReverse || goingBackToSavepoint) {
						SetTimepadOverlay();

						timeReverseTime += deltaSecs;
						timeSinceLastTimepadStart += deltaSecs;
						if(goingBackToSavepoint) {
							ingameTimeFactor = SavepointReverseSpeed;
						} else {
							float turboFactor = GameManager.InputManager.KeyDown_FastReverse ? TurboReverseFactor : 1;
							if(timeReverseTime > TimereverseSpeedUpDur) {
								float add = TimeReverseAcceleration * (timeReverseTime - TimereverseSpeedUpDur);
								ingameTimeFactor = Math.Min(MaxTimeReverseSpeed, BaseTimeReverseSpeed + add) * turboFactor;
							}
							else {
								float val = (float)Math.Pow(BaseTimeReverseSpeed * (timeReverseTime / TimereverseSpeedUpDur), TimeReverseStartSpeedPower);
								ingameTimeFactor = Math.Max(MinTimeReverseSpeed, val) * turboFactor;
							}
						}

						float deltaScaledSecs = deltaSecs * TimeFactor;
						if(GameManager.CurrentGameState == GameState.INGAME && !LevelFinished) {
							LevelStatsMgr.RecordingStatistics.TimeReverseTime += deltaScaledSecs;
							if(GameManager.GameStatsMgr != null) {
								GameManager.GameStatsMgr.OnTimeReversed(deltaScaledSecs);
							}
						}
						SceneTime = Math.Max(0, SceneTime - deltaSecs * TimeFactor);
						Undo.Undo(-deltaScaledSecs);
						Undo.SetCurrentGameTime(SceneTime);

						PrepareTimereverseEntityAddRemove();
						lock (physicsStepLock) {
							GameManager.TimeMachine_LogicStates.TimeReverse(SceneTime,
								AddEntitiesReversing, RemoveEntitiesReversing, GetAllDynEntitiesSet);
							GameManager.TimeMachine_PhysicsStates.TimeReverse(SceneTime, null, null, GetAllDynEntitiesSet);
						}
					}
					else {
						ClearTimepadOverlay();
						timeSinceLastTimepadStart = 0f;
						if (CurrentPlayer != null && !CurrentPlayer.HealthController.DeathSignaled) {
							timeForwardTime += deltaSecs;
							ingameTimeFactor = 1;
							Undo.SetCurrentGameTime(SceneTime);
							GameManager.TimeMachine_LogicStates.UpdateStateRecording(deltaSecs * TimeFactor, SceneTime, allDynEntities_MainThread, allDynEntityCount_MainThread);
						}
						else {
							ingameTimeFactor = 1;
						}
					}
				} else {
					ingameTimeFactor = 1;
				}
			}
			if(GameManager.CurrentGameState == GameState.INGAME && !LevelFinished) {
				LevelStatsMgr.OnTimeElapsed(deltaSecs);
			}
		}

		private void SetTimepadOverlay() {
			if(GameManager.InputManager.KeyDown_FastReverse) {
				ClearTimepadOverlay();
				return;
			}
			else if(timeSinceLastTimepadStart < 4)
				return;

			OverlayManager overlays = GameManager.OverlayManager;

			if(overlays.Get("timepad_speed_hint") != null)
				return;

			var font = GameManager.GameContentManager.Load<SpriteFont>("fonts/all/PlaySmall");
			overlays.Set("timepad_speed_hint", new TextOverlay("Press [" + KeyNameFormatter.Format(GameManager.GameSettingsTbl.KeyFastReverse) + "] to rewind faster.", new Vector2(0.5f, 0.3f), new Color(1,1,1,0.3f), true, font, true, -1, 1.0f, 0.5f));
		}

		private void ClearTimepadOverlay() {
			GameManager.OverlayManager.Set("timepad_speed_hint", null);
		}

		public void SavepointNow() {
			timeSinceSavepoint = 0;
			goingBackToSavepoint = false;
		}

		public void BackToLastSavepoint() {
			goingBackToSavepoint = true;
		}

		public override string ToString() {
			return "FluidScene [" + Index +"], " + SceneID;
		}

	}
}
