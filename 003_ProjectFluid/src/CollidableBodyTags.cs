namespace ProjectFluid
{
    // Masks tested against ICollidableBodyParent.CollidableBodyTag. An entity's tag is its
    // EntityType as int (Entity.CollidableBodyTag) and a batched block body has
    // EntityType.BatchedBlock, so every mask below is made of EntityType bits.

    /// <summary> Bodies the gravi-gun target ray passes through </summary>
    public static class CollisionBodyTags
    {
        public const int PARTICLE = (int)EntityType.ShotFluidEntity;
        public const int MAGIC = (int)EntityType.MagicFluidEntity;
        public const int NO_SOLID = (int)(EntityType.AcidFluidEntity | EntityType.LavaFluidEntity);
        public const int NO_RAY = (int)(EntityType.EndOfLevel | EntityType.InvisibleTrigger | EntityType.Centering);
    }

    /// <summary> Bodies tested by the gravi-shot anchor rays </summary>
    public static class CollidableBodyTags
    {
        public const int GraviGunMovement = (int)(EntityType.AcidFluidEntity | EntityType.LavaFluidEntity | EntityType.ShotFluidEntity);
        public const int BasicPhysics = (int)(EntityType.FreeBlockEntity | EntityType.MagicBuildBlock);
        public const int XSensor = (int)(EntityType.AcidSensor | EntityType.TemperatureSensor);
        public const int YSensor = (int)(EntityType.WeightTrigger | EntityType.AcidTrigger | EntityType.TemperatureTrigger);
        public const int ThroughGround = (int)EntityType.BatchedBlock;
    }

    /// <summary> Bodies that hurt the player on contact </summary>
    public static class EditableBodyTag
    {
        public const int Lava = (int)EntityType.LavaFluidEntity;
        public const int Acid = (int)EntityType.AcidFluidEntity;
        public const int Dangerous = (int)(EntityType.FreeBlockEntity | EntityType.MovableBlockEntity);
        public const int Conductive = (int)EntityType.Conductive;
    }

    public enum TrueJitterTags
    {
        /// <summary> Tag of the batched pipe bodies </summary>
        CollidableBodyChild = (int)EntityType.CurrentPipe,
    }
}
