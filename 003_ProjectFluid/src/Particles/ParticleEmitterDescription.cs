/*
 * Holds the settings shared by every emitter kind: rendering flags, min/max ranges for lifetime,
 * size, rotation, direction, speed, acceleration and color, a spawn area, and a world matrix built
 * from position, rotation and scale. WriteToStream saves a description as a version, a type code
 * and then the fields in a fixed order. CreateEmitterDescription reads the version and type code
 * and passes the stream to the matching subclass constructor, which hands it to the base stream
 * constructor to read the rest. Reader and writer must keep the same field order. Subclasses
 * supply CreateParticleEmitter and GetTypeCode.
 */
using System;
using QUARAREN;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid.Particles
{
    /// <summary>
    /// パーティクルの作成に必要なデータを保持し、パーティクルの作成を行うクラス
    /// </summary>
    public abstract class ParticleEmitterDescription
    {
        /// <summary>
        /// This version is written at the head of each saved description; the stream constructor
        /// branches only for versions below 1, which carry an extra integer after
        /// ParticlesPerSecond.
        /// </summary>
        private const int CurrentVersion = 1;

        /// <summary>
        /// 半透明表示を行うかどうか
        /// </summary>
        public bool UseAlpha = false;

        /// <summary>
        /// パーティクルの生成量
        /// </summary>
        public int ParticlesPerSecond = 10;

        /// <summary>
        /// This value is saved and loaded right after ParticlesPerSecond; a description built from
        /// a texture name keeps the default of 1.0.
        /// </summary>
        public float OwnLightForce = 1.0f;

        /// <summary>
        /// パーティクルの明度
        /// </summary>
        public float Dullness = 0.8f;

        /// <summary>
        /// テクスチャ名
        /// </summary>
        public readonly string TextureName;

        #region 描画行列用。位置、回転、拡大

        /// <summary>
        /// 位置
        /// </summary>
        private Vector3 position;

        /// <summary>
        /// 回転
        /// </summary>
        private Vector3 rotation;

        /// <summary>
        /// 拡大
        /// </summary>
        private Vector3 scale;

        /// <summary>
        /// パーティクル空間の行列
        /// </summary>
        private Matrix worldMatrix;

        #endregion

        #region 各パーティクルデータ

        /// <summary>
        /// パーティクルが存在する時間、最小。
        /// </summary>
        public float ParticleMinLifeTime;

        /// <summary>
        /// パーティクルが存在する時間、最大。
        /// </summary>
        public float ParticleMaxLifeTime;

        /// <summary>
        /// パーティクルのスケール、最小。
        /// </summary>
        public float ParticleMinStartSize;

        /// <summary>
        /// パーティクルのスケール、最大。
        /// </summary>
        public float ParticleMaxStartSize;

        /// <summary>
        /// パーティクルが消える時のスケール、最小。
        /// </summary>
        public float ParticleMinEndSize;

        /// <summary>
        /// パーティクルが消える時のスケール、最大。
        /// </summary>
        public float ParticleMaxEndSize;

        /// <summary>
        /// パーティクルの回転速度、最小。
        /// </summary>
        public float ParticleMinRotateSpeed;

        /// <summary>
        /// パーティクルの回転速度、最大。
        /// </summary>
        public float ParticleMaxRotateSpeed;

        /// <summary>
        /// パーティクル出現時の、面回転（画像の回転制御向けに）、最小。
        /// </summary>
        public float ParticleMinStartRotation;

        /// <summary>
        /// パーティクル出現時の、面回転（画像の回転制御向けに）、最大。
        /// </summary>
        public float ParticleMaxStartRotation;

        /// <summary>
        /// パーティクルの出現方向 - 移動方向、最小。
        /// </summary>
        public Vector3 ParticleMinMoveDir;

        /// <summary>
        /// パーティクルの出現方向 - 移動方向、最大。
        /// </summary>
        public Vector3 ParticleMaxMoveDir;

        /// <summary>
        /// パーティクル出現時の速さ、最小。
        /// </summary>
        public float ParticleMinStartVelocity;

        /// <summary>
        /// パーティクル出現時の速さ、最大。
        /// </summary>
        public float ParticleMaxStartVelocity;

        /// <summary>
        /// パーティクルが消滅時の速さ、最小。
        /// </summary>
        public float ParticleMinEndVelocity;

        /// <summary>
        /// パーティクルが消滅時の速さ、最大。
        /// </summary>
        public float ParticleMaxEndVelocity;

        /// <summary>
        /// パーティクル空間ローカル座標系での、パーティクルの重力。
        /// </summary>
        public Vector3 ParticleAccelerationLocal;

        /// <summary>
        /// パーティクル空間グローバル座標系での、パーティクルの重力。
        /// </summary>
        public Vector3 ParticleAccelerationGlobal;

        /// <summary>
        /// パーティクル出現時の色、最小。
        /// </summary>
        public Vector4 ParticleMinStartColor;

        /// <summary>
        /// パーティクル出現時の色、最大。
        /// </summary>
        public Vector4 ParticleMaxStartColor;

        /// <summary>
        /// パーティクルが消滅時の色、最小。
        /// </summary>
        public Vector4 ParticleMinEndColor;

        /// <summary>
        /// パーティクルが消滅時の色、最大。
        /// </summary>
        public Vector4 ParticleMaxEndColor;

        #endregion

        #region エリア

        /// <summary>
        /// 領域を指定したパーティクルの生成を行うかどうか(領域は周囲360度でなくても可能）
        /// </summary>
        public bool UseClipping = false;

        /// <summary>
        /// パーティクルが生成される範囲の座標(最小値）
        /// </summary>
        public Vector3 ParticleAreaMin = Vector3.Zero;

        /// <summary>
        /// パーティクルが生成される範囲の座標(最大値）
        /// </summary>
        public Vector3 ParticleAreaMax = Vector3.One;

        #endregion

        /// <summary>
        /// パーティクルの充満度
        /// </summary>
        public float ParticleFixation = 1f;

        /// <summary>
        /// 推移指標
        /// </summary>
        public float ProgressionPower = 1.0f;

        /// <summary>
        /// パーティクルシステムを作成して返す
        /// </summary>
        public abstract ParticleEmitter CreateParticleEmitter();

        /// <summary>
        /// WriteToStream writes this value after the version, and CreateEmitterDescription matches
        /// it in its switch, so each subclass must return a distinct code from 1 to 6 that maps
        /// back to its own type.
        /// </summary>
        protected abstract short GetTypeCode();

        /// <summary>
        /// 名称付きコンストラクタ。
        /// </summary>
        /// <param name="textureName"></param>
        protected ParticleEmitterDescription(string textureName)
        {
            // The transform starts at zero position, zero rotation and unit scale, so the cached
            // world matrix is the identity until it is changed.
            this.TextureName = textureName;

            this.position = new Vector3(0f, 0f, 0f);
            this.rotation = new Vector3(0f, 0f, 0f);
            this.scale = new Vector3(1f, 1f, 1f);
            this.UpdateWorldMatrix();

            // Every range collapses to a single value, so particles are identical until fields are
            // set: lifetime, sizes and speeds are 1, movement is along +X and color is opaque
            // white; the rotation fields keep their default of 0.
            this.ParticleMinLifeTime = 1f;
            this.ParticleMaxLifeTime = 1f;
            this.ParticleMinStartSize = 1f;
            this.ParticleMaxStartSize = 1f;
            this.ParticleMinEndSize = 1f;
            this.ParticleMaxEndSize = 1f;
            this.ParticleMinMoveDir = new Vector3(1f, 0f, 0f);
            this.ParticleMaxMoveDir = new Vector3(1f, 0f, 0f);
            this.ParticleMinStartVelocity = 1f;
            this.ParticleMaxStartVelocity = 1f;
            this.ParticleMinEndVelocity = 1f;
            this.ParticleMaxEndVelocity = 1f;
            this.ParticleAccelerationLocal = new Vector3(0f, 0f, 0f);
            this.ParticleAccelerationGlobal = new Vector3(0f, 0f, 0f);
            this.ParticleMinStartColor = new Vector4(1f, 1f, 1f, 1f);
            this.ParticleMaxStartColor = new Vector4(1f, 1f, 1f, 1f);
            this.ParticleMinEndColor = new Vector4(1f, 1f, 1f, 1f);
            this.ParticleMaxEndColor = new Vector4(1f, 1f, 1f, 1f);
        }

        /// <summary>
        /// Field initializers run before this body, so every value read here replaces its default;
        /// reading starts after CreateEmitterDescription has already consumed the version and type
        /// code.
        /// </summary>
        protected ParticleEmitterDescription(StreamOperator stream, int version)
        {
            this.UseAlpha    = stream.ReadBoolean();
            this.ParticlesPerSecond = stream.ReadInt32();
            // Streams older than version 1 hold an extra integer at this point; it is read and
            // dropped so the following fields line up, and WriteToStream never writes it.
            if (version < 1)
            {
                int _maxPartcleNum = stream.ReadInt32();
            }

            this.OwnLightForce = stream.ReadSingle();
            this.Dullness = stream.ReadSingle();

            // TextureName is readonly, so only the constructors can set it.
            this.TextureName = stream.ReadString();

            this.position = Util.ValueReader.ReadVector3(stream);
            this.rotation = Util.ValueReader.ReadVector3(stream);
            this.scale = Util.ValueReader.ReadVector3(stream);
            // The matrix is cached rather than computed on access, so it is rebuilt once all three
            // transform parts have been read.
            this.UpdateWorldMatrix();

            // パーティクル情報。
            this.ParticleMinLifeTime = stream.ReadSingle();
            this.ParticleMaxLifeTime = stream.ReadSingle();
            this.ParticleMinStartSize = stream.ReadSingle();
            this.ParticleMaxStartSize = stream.ReadSingle();
            this.ParticleMinEndSize = stream.ReadSingle();
            this.ParticleMaxEndSize = stream.ReadSingle();
            this.ParticleMinRotateSpeed = stream.ReadSingle();
            this.ParticleMaxRotateSpeed = stream.ReadSingle();
            this.ParticleMinStartRotation = stream.ReadSingle();
            this.ParticleMaxStartRotation = stream.ReadSingle();
            this.ParticleMinMoveDir = Util.ValueReader.ReadVector3(stream);
            this.ParticleMaxMoveDir = Util.ValueReader.ReadVector3(stream);
            this.ParticleMinStartVelocity = stream.ReadSingle();
            this.ParticleMaxStartVelocity = stream.ReadSingle();
            this.ParticleMinEndVelocity = stream.ReadSingle();
            this.ParticleMaxEndVelocity = stream.ReadSingle();
            this.ParticleAccelerationLocal = Util.ValueReader.ReadVector3(stream);
            this.ParticleAccelerationGlobal = Util.ValueReader.ReadVector3(stream);
            
            this.ParticleMinStartColor = Util.ValueReader.ReadVector4(stream);
            this.ParticleMaxStartColor = Util.ValueReader.ReadVector4(stream);
            this.ParticleMinEndColor = Util.ValueReader.ReadVector4(stream);
            this.ParticleMaxEndColor = Util.ValueReader.ReadVector4(stream);

            // The clipping flag and spawn area follow the four colors, matching the write order.
            this.UseClipping = stream.ReadBoolean();

            this.ParticleAreaMin = Util.ValueReader.ReadVector3(stream);
            this.ParticleAreaMax = Util.ValueReader.ReadVector3(stream);

            this.ParticleFixation = stream.ReadSingle();
            this.ProgressionPower = stream.ReadSingle();
        }

        /// <summary>
        /// ファイル出力を行う。
        /// </summary>
        /// <param name="stream"></param>
        public virtual void WriteToStream(StreamOperator stream)
        {
            // The version and type code go first because CreateEmitterDescription needs them to
            // choose a subclass; an override must call this method before writing anything else so
            // these two values still lead the record.
            stream.Write(CurrentVersion);
            stream.Write(this.GetTypeCode());
            stream.Write(this.UseAlpha);
            stream.Write(this.ParticlesPerSecond);
            stream.Write(this.OwnLightForce);
            stream.Write(this.Dullness);
            stream.Write(this.TextureName);

            Util.ValueWriter.Write(stream, this.position);
            Util.ValueWriter.Write(stream, this.rotation);
            Util.ValueWriter.Write(stream, this.scale);

            // パーティクル情報。
            stream.Write(this.ParticleMinLifeTime);
            stream.Write(this.ParticleMaxLifeTime);
            stream.Write(this.ParticleMinStartSize);
            stream.Write(this.ParticleMaxStartSize);
            stream.Write(this.ParticleMinEndSize);
            stream.Write(this.ParticleMaxEndSize);
            stream.Write(this.ParticleMinRotateSpeed);
            stream.Write(this.ParticleMaxRotateSpeed);
            stream.Write(this.ParticleMinStartRotation);
            stream.Write(this.ParticleMaxStartRotation);
            Util.ValueWriter.Write(stream, this.ParticleMinMoveDir);
            Util.ValueWriter.Write(stream, this.ParticleMaxMoveDir);
            stream.Write(this.ParticleMinStartVelocity);
            stream.Write(this.ParticleMaxStartVelocity);
            stream.Write(this.ParticleMinEndVelocity);
            stream.Write(this.ParticleMaxEndVelocity);
            Util.ValueWriter.Write(stream, this.ParticleAccelerationLocal);
            Util.ValueWriter.Write(stream, this.ParticleAccelerationGlobal);
            
            Util.ValueWriter.Write(stream, this.ParticleMinStartColor);
            Util.ValueWriter.Write(stream, this.ParticleMaxStartColor);
            Util.ValueWriter.Write(stream, this.ParticleMinEndColor);
            Util.ValueWriter.Write(stream, this.ParticleMaxEndColor);

            stream.Write(this.UseClipping);
            Util.ValueWriter.Write(stream, this.ParticleAreaMin);
            Util.ValueWriter.Write(stream, this.ParticleAreaMax);

            stream.Write(this.ParticleFixation);
            stream.Write(this.ProgressionPower);
        }

        /// <summary>
        /// Rebuilds a description from a record written by WriteToStream; for example, a record
        /// starting with version 1 and code 4 becomes a ParticleLineDescription. Any code outside 1
        /// to 6 logs an error and returns null.
        /// </summary>
        public static ParticleEmitterDescription CreateEmitterDescription(StreamOperator stream)
        {
            int ver = stream.ReadInt32();

            // The code is read as a 16-bit value to match the short that GetTypeCode returns and
            // WriteToStream writes.
            short typeCode = stream.ReadInt16();
            switch (typeCode)
            {
                case 1:
                    return new ParticleSprayerDescription(stream, ver);
                case 2:
                    return new ParticleRingDescription(stream, ver);
                case 3:
                    return new ParticleSphereDescription(stream, ver);
                case 4:
                    return new ParticleLineDescription(stream, ver);
                case 5:
                    return new ParticlePolygonDescription(stream, ver);
                case 6:
                    return new ParticleCircleDescription(stream, ver);
                default:
                    GameManager.Logger.LogError("ParticleEmitterDescription", "CreateEmitterDescription(1)", "Invalid Type", 0);
                    return null;
            }
        }

        /// <summary>
        /// Rotation components are in turns and are scaled by 2π, so 0.25 on X is a quarter turn.
        /// With XNA row vectors, a point is scaled, then turned about X, Y and Z in that order, and
        /// then moved to the position.
        /// </summary>
        private void UpdateWorldMatrix()
        {
            this.worldMatrix = 
                Matrix.CreateScale(this.scale) *
                Matrix.CreateRotationX((float)((this.rotation.X) * 2 * Math.PI)) *
                Matrix.CreateRotationY((float)((this.rotation.Y) * 2 * Math.PI)) *
                Matrix.CreateRotationZ((float)((this.rotation.Z) * 2 * Math.PI)) * 
                Matrix.CreateTranslation(this.position);
        }

        /// <summary>
        /// Sets all three parts and rebuilds the matrix once, instead of three times through the
        /// property setters.
        /// </summary>
        public void SetWorldMatrix(Vector3 position, Vector3 rotation, Vector3 scale)
        {
            this.position = position;
            this.rotation = rotation;
            this.scale = scale;
            this.UpdateWorldMatrix();
        }

        public Vector3 Position
        {
            get { return position; }
            // Each setter rebuilds worldMatrix, so WorldMatrix always matches the current
            // position, rotation and scale.
            set
            {
                position = value;
                UpdateWorldMatrix();
            }
        }
        public Vector3 Rotation
        {
            get { return rotation; }
            set
            {
                rotation = value;
                UpdateWorldMatrix();
            }
        }
        public Vector3 Scale
        {
            get { return scale; }
            set
            {
                scale = value;
                UpdateWorldMatrix();
            }
        }

        /// <summary>
        /// This property is read-only; change the matrix through Position, Rotation, Scale or
        /// SetWorldMatrix.
        /// </summary>
        public Matrix WorldMatrix
        {
            get { return worldMatrix; }
        }

        /// <summary>
        /// Makes GetTypeCode public, so this is the same value that is written into saved records.
        /// </summary>
        public short TypeCode
        {
            get { return this.GetTypeCode(); }
        }
    }
}
