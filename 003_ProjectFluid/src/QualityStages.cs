/*
 * Each class is one reversible quality step with Enter and Leave. Enter raises one renderer or
 * graphics setting to the step's level, and Leave sets it to one below, so undoing step n lands
 * where step n-1 left it. Steps are meant to be applied upward and removed downward in order.
 * Several Enter methods assert that earlier steps are active, such as post-processing being on or
 * bloom being above a level, so a sequence must enable those first. The asserts run only in debug
 * builds.
 */
namespace ProjectFluid
{
    /// <summary>
    /// Writes the shot level through GameManager.GameGraphics and keeps the renderer only to check
    /// bloom and post-processing in Enter.
    /// </summary>
    class QualityStage_ShotLevel : QualityStage
    {
        readonly int ShotLevel;
        readonly Renderer Renderer;

        public QualityStage_ShotLevel(int _ShotLevel, Renderer _Renderer)
        {
            this.ShotLevel = _ShotLevel;
            this.Renderer = _Renderer;
            // Valid levels run from 1 to the maximum; level 0 is what leaving level 1 restores.
            System.Diagnostics.Debug.Assert(ShotLevel > 0 && ShotLevel <= GameManager.GameGraphics.ShotMaximumQualityLevel);
        }

        public void Enter()
        {
            // Needs bloom at level 1 or more and post-processing on, so those steps must be
            // entered before this one.
            System.Diagnostics.Debug.Assert(Renderer.BloomQualityLevel > 0 && Renderer.PostProcessingEnabled);
            GameManager.GameGraphics.ShotQualityLevel = ShotLevel;
        }

        public void Leave()
        {
            GameManager.GameGraphics.ShotQualityLevel = ShotLevel - 1;
        }
    }

    class QualityStage_HDRLevel : QualityStage
    {
        readonly int HDRLevel;
        readonly Renderer Renderer;

        public QualityStage_HDRLevel(int _HDRLevel, Renderer _Renderer)
        {
            this.HDRLevel = _HDRLevel;
            this.Renderer = _Renderer;
            System.Diagnostics.Debug.Assert(HDRLevel > 0 && HDRLevel <= Renderer.HDRMaximumQualityLevel);
        }

        public void Enter()
        {
            // Needs bloom above 1, a stricter prerequisite than the shot step's.
            System.Diagnostics.Debug.Assert(Renderer.BloomQualityLevel > 1 && Renderer.PostProcessingEnabled);
            Renderer.HDRQualityLevel = HDRLevel;
        }

        public void Leave()
        {
            Renderer.HDRQualityLevel = HDRLevel - 1;
        }
    }

    class QualityStage_BloomLevel : QualityStage
    {
        readonly int BloomLevel;
        readonly Renderer Renderer;

        public QualityStage_BloomLevel(int _BloomLevel, Renderer _Renderer)
        {
            this.BloomLevel = _BloomLevel;
            this.Renderer = _Renderer;
            System.Diagnostics.Debug.Assert(BloomLevel > 0 && BloomLevel <= Renderer.BloomMaximumQualityLevel);
        }

        public void Enter()
        {
            System.Diagnostics.Debug.Assert(Renderer.PostProcessingEnabled);
            Renderer.BloomQualityLevel = this.BloomLevel;
        }

        public void Leave()
        {
            // Leaving level 1 sets bloom to 0, which is below what the HDR and shot steps require
            // when they are entered.
            Renderer.BloomQualityLevel = this.BloomLevel - 1;
        }
    }

    /// <summary>
    /// Uses one extra level past the SSAO maximum. Levels up to the maximum run SSAO at low
    /// resolution, and the extra level keeps maximum quality while switching to full resolution.
    /// </summary>
    class QualityStage_SSAOLevel : QualityStage
    {
        readonly int SSAOLevel;
        readonly Renderer Renderer;

        public QualityStage_SSAOLevel(int _SSAOLevel, Renderer _Renderer)
        {
            this.SSAOLevel = _SSAOLevel;
            this.Renderer = _Renderer;
            // The bound is the maximum plus one so that the full-resolution level is allowed.
            System.Diagnostics.Debug.Assert(SSAOLevel > 0 && SSAOLevel <= Renderer.SSAOMaximumQualityLevel + 1);
        }

        public void Enter()
        {
            System.Diagnostics.Debug.Assert(Renderer.PostProcessingEnabled);
            // Example with a maximum of 3: level 4 sets quality 3 with low-res off, and level 2
            // sets quality 2 with low-res on.
            if (SSAOLevel == Renderer.SSAOMaximumQualityLevel + 1)
            {
                Renderer.SSAOQualityLevel = Renderer.SSAOMaximumQualityLevel;
                Renderer.LowResSSAO = false;
            }
            else
            {
                Renderer.SSAOQualityLevel = SSAOLevel;
                Renderer.LowResSSAO = true;
            }
        }

        /// <summary>
        /// Leaving the extra level keeps quality at the maximum and only turns low-res back on,
        /// which is the state entering the maximum level produces. Leaving any other level drops
        /// quality by one. With a maximum of 3, leaving 4 gives quality 3 with low-res on, and
        /// leaving 1 gives quality 0.
        /// </summary>
        public void Leave()
        {
            if (SSAOLevel == Renderer.SSAOMaximumQualityLevel + 1)
            {
                Renderer.SSAOQualityLevel = Renderer.SSAOMaximumQualityLevel;
                Renderer.LowResSSAO = true;
            }
            else
            {
                Renderer.SSAOQualityLevel = SSAOLevel - 1;
                Renderer.LowResSSAO = true;
            }
        }
    }

    /// <summary>
    /// On/off steps like this one set a flag in Enter and clear it in Leave.
    /// </summary>
    class QualityStage_FogColorTilt : QualityStage
    {
        readonly Renderer Renderer;

        public QualityStage_FogColorTilt(Renderer _Renderer)
        {
            this.Renderer = _Renderer;
        }

        public void Enter()
        {
            Renderer.FogColorTilt = true;
        }

        public void Leave()
        {
            Renderer.FogColorTilt = false;
        }
    }

    class QualityStage_SolidBlockBlur : QualityStage
    {
        readonly Renderer Renderer;

        public QualityStage_SolidBlockBlur(Renderer _Renderer)
        {
            this.Renderer = _Renderer;
        }

        public void Enter()
        {
            Renderer.SolidEdgeBlur = true;
        }

        public void Leave()
        {
            Renderer.SolidEdgeBlur = false;
        }
    }



    /// <summary>
    /// Several other steps assert in Enter that this flag is true, so this step must be entered
    /// before them.
    /// </summary>
    class QualityStage_PostProcessingYesNo : QualityStage
    {
        readonly Renderer Renderer;

        public QualityStage_PostProcessingYesNo(Renderer _Renderer)
        {
            this.Renderer = _Renderer;
        }

        public void Enter()
        {
            Renderer.PostProcessingEnabled = true;
        }

        public void Leave()
        {
            Renderer.PostProcessingEnabled = false;
        }
    }
    /// <summary>
    /// The level steps from here down to the fixed-flag steps write to GraphicsSettings instead of
    /// the renderer. They use the same level and level-minus-one pattern and have no prerequisite
    /// checks.
    /// </summary>
    class QualityStage_ShadowLevel : QualityStage
    {
        readonly int ShadowLevel;
        GraphicsSettings Settings;

        public QualityStage_ShadowLevel(int _ShadowLevel, GraphicsSettings _Settings)
        {
            ShadowLevel = _ShadowLevel;
            this.Settings = _Settings;
            System.Diagnostics.Debug.Assert(ShadowLevel > 0 && ShadowLevel <= Settings.ShadowMaximumQualityLevel);
        }

        public void Enter()
        {
            Settings.ShadowQualityLevel = ShadowLevel;
        }

        public void Leave()
        {
            Settings.ShadowQualityLevel = ShadowLevel - 1;
        }
    }

    class QualityStage_BlockLevel : QualityStage
    {
        readonly int BlockLevel;
        GraphicsSettings Settings;

        public QualityStage_BlockLevel(int _BlockLevel, GraphicsSettings _Settings)
        {
            BlockLevel = _BlockLevel;
            this.Settings = _Settings;
            System.Diagnostics.Debug.Assert(BlockLevel > 0 && BlockLevel <= Settings.BlockMaximumQualityLevel);
        }

        public void Enter()
        {
            Settings.BlockQualityLevel = BlockLevel;
        }

        public void Leave()
        {
            Settings.BlockQualityLevel = BlockLevel - 1;
        }
    }

    class QualityStage_FluidLevel : QualityStage
    {
        readonly int FluidLevel;
        GraphicsSettings Settings;

        public QualityStage_FluidLevel(int _FluidLevel, GraphicsSettings _Settings)
        {
            FluidLevel = _FluidLevel;
            this.Settings = _Settings;
            System.Diagnostics.Debug.Assert(FluidLevel > 0 && FluidLevel <= Settings.FluidMaximumQualityLevel);
        }

        public void Enter()
        {
            Settings.FluidQualityLevel = FluidLevel;
        }

        public void Leave()
        {
            Settings.FluidQualityLevel = FluidLevel - 1;
        }
    }

    class QualityStage_FluidMeshLevel : QualityStage
    {
        readonly int FluidLevel;
        GraphicsSettings Settings;

        public QualityStage_FluidMeshLevel(int _FluidLevel, GraphicsSettings _Settings)
        {
            FluidLevel = _FluidLevel;
            this.Settings = _Settings;
            System.Diagnostics.Debug.Assert(FluidLevel > 0 && FluidLevel <= Settings.FluidMeshMaximumQualityLevel);
        }

        public void Enter()
        {
            Settings.FluidMeshQualityLevel = FluidLevel;
        }

        public void Leave()
        {
            Settings.FluidMeshQualityLevel = FluidLevel - 1;
        }
    }

    class QualityStage_ReflectionLevel : QualityStage
    {
        readonly int ReflectionLevel;
        GraphicsSettings Settings;

        public QualityStage_ReflectionLevel(int _ReflectionLevel, GraphicsSettings _Settings)
        {
            ReflectionLevel = _ReflectionLevel;
            this.Settings = _Settings;
            System.Diagnostics.Debug.Assert(ReflectionLevel > 0 && ReflectionLevel <= Settings.ReflectionMaximumQualityLevel);
        }

        public void Enter()
        {
            Settings.ReflectionQualityLevel = ReflectionLevel;
        }

        public void Leave()
        {
            Settings.ReflectionQualityLevel = ReflectionLevel - 1;
        }
    }

    class QualityStage_LightningLevel : QualityStage
    {
        readonly int LightningLevel;
        GraphicsSettings Settings;

        public QualityStage_LightningLevel(int _LightningLevel, GraphicsSettings _Settings)
        {
            LightningLevel = _LightningLevel;
            this.Settings = _Settings;
            System.Diagnostics.Debug.Assert(LightningLevel > 0 && LightningLevel <= Settings.LightningMaximumQualityLevel);
        }

        public void Enter()
        {
            Settings.LightningQualityLevel = LightningLevel;
        }

        public void Leave()
        {
            Settings.LightningQualityLevel = LightningLevel - 1;
        }
    }

    /// <summary>
    /// Inverted flag: entering this step turns low-resolution lighting off, which is the higher
    /// quality, and leaving turns it back on.
    /// </summary>
    class QualityStage_LowResLighting : QualityStage
    {
        readonly Renderer Renderer;
        public QualityStage_LowResLighting(Renderer _Renderer)
        {
            this.Renderer = _Renderer;
        }

        public void Enter()
        {
            Renderer.LowResLighting = false;
        }

        public void Leave()
        {
            Renderer.LowResLighting = true;
        }
    }

    /// <summary>
    /// Same inverted pattern as the lighting step, applied to refractions.
    /// </summary>
    class QualityStage_LowResRefractions : QualityStage
    {
        readonly Renderer Renderer;
        public QualityStage_LowResRefractions(Renderer _Renderer)
        {
            this.Renderer = _Renderer;
        }

        public void Enter()
        {
            Renderer.LowResRefractions = false;
        }

        public void Leave()
        {
            Renderer.LowResRefractions = true;
        }
    }

    /// <summary>
    /// Treats the mode as an integer level. The assert allows values 1 to 4, and Leave steps to the
    /// enum value one below, so the modes must have consecutive integer values. Example: leaving
    /// the mode with value 1 sets the mode with value 0.
    /// </summary>
    class QualityStage_EdgeAA : QualityStage
    {
        readonly Renderer.EdgeAAMode EdgeAA;
        readonly Renderer Renderer;

        public QualityStage_EdgeAA(Renderer.EdgeAAMode _EdgeAA, Renderer _Renderer)
        {
            this.EdgeAA = _EdgeAA;
            this.Renderer = _Renderer;
            System.Diagnostics.Debug.Assert((int)EdgeAA > 0 && (int)EdgeAA < 5);
        }

        public void Enter()
        {
            Renderer.EdgeAA = EdgeAA;
        }

        public void Leave()
        {
            Renderer.EdgeAA = (Renderer.EdgeAAMode)((int)EdgeAA - 1);
        }
    }
}
