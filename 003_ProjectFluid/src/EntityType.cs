namespace ProjectFluid
{
	/// <summary>
	/// Bit flags stored in a ulong. Each type is a single bit so types can be combined and
	/// masked, and a new type needs an unused power of two. The members after AchievementTrigger
	/// are other names and masks made of these bits.
	/// </summary>
	public enum EntityType : ulong
	{
		None = 0,
		SolidBlockEntity = 1,
		FireEntity = 2,
		PlayerEntity = 4,
		AcidFluidEntity = 8,
		LavaFluidEntity = 16,
		ShotFluidEntity = 32,
		FreeBlockEntity = 64,
		GraviTilt = 128,
		MagicBuildBlock = 256,
		Grass = 512,
		EndOfLevel = 1024,
		MagicFluidEntity = 4096,
		Dragable = 8192,
		CurrentSource = 16384,
		MovableBlockEntity = 32768,
		Conductive = 65536,
		BatchedBlock = 131072,
		CurrentPipe = 262144,
		AcidTrigger = 524288,
		TemperatureSensor = 1048576,
		AcidSensor = 2097152,
		TemperatureTrigger = 4194304,
		WeightTrigger = 8388608,
		LightAnchor = 16777216,
		Projector = 33554432,
		Pool = 67108864,
		Info = 134217728,
		Centering = 268435456,
		FluidThrowEntity = 536870912,
		InvisibleTrigger = 1073741824,
		MovableBlockTrigger = 2147483648,
		/// <summary>
		/// Bit 32 needs the 64-bit underlying type.
		/// </summary>
		AchievementTrigger = 4294967296,
		/// <summary>
		/// Full-size lava; mini lava clears it.
		/// </summary>
		Collidable = 2048,

		Player = PlayerEntity,
		NPC = MagicFluidEntity,
		SolidBlock = SolidBlockEntity,
		ConductiveBlock = Conductive,
		ConductiveEntity = Conductive,
		ConnectionEnd = Conductive,
		LightningFluidEntity = MagicFluidEntity,
		Fluid = AcidFluidEntity | LavaFluidEntity,
		AnyFluid = Fluid,
		/// <summary>
		/// What a weight pad weighs: fluids and the player.
		/// </summary>
		WeightSensor = Fluid | PlayerEntity,
		FluidEntityMini = Fluid,
		FluidEntityNonMini = Fluid,
		FluidEntity_DynamicMass = Fluid,
		Balls = Fluid,
		PhysBalls = Fluid,
		Blocks = FreeBlockEntity | MagicBuildBlock,
		PhysBlocks = Blocks,
		/// <summary>
		/// Base flags of an acid blob; mini acid clears ConductiveEntity.
		/// </summary>
		FluidResusables = ConductiveEntity,
		/// <summary>
		/// What acid reacts with nearby: other acid, fire and burning grass.
		/// </summary>
		WaterResiduables = AcidFluidEntity | FireEntity | Grass,
		/// <summary>
		/// All bits set, so it matches every type.
		/// </summary>
		All = 0xFFFFFFFFFFFFFFFF
	}

	public enum DamageKind
	{
		FallDown,
		Current,
		Lava,
		Acid,
		Crushed
	}
}
