// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Graphics Effect, BasicEffect and the effect parameters, techniques and passes); own code, written from the callers in this repository.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// A blank effect (its shader file is not there): every parameter and technique asked for by name
    /// exists, each parameter keeps the value last set on it, and each technique has one pass.
    /// </summary>
    public class Effect : GraphicsResource
    {
        internal Effect()
        {
            Parameters = new EffectParameterCollection();
            Techniques = new EffectTechniqueCollection();
            CurrentTechnique = new EffectTechnique(string.Empty);
        }

        public EffectParameterCollection Parameters { get; private set; }

        public EffectTechniqueCollection Techniques { get; private set; }

        public EffectTechnique CurrentTechnique { get; set; }

        /// <summary>
        /// A copy with the same parameter values, whose own values then change apart from this one's.
        /// </summary>
        public Effect Clone()
        {
            Effect clone = new Effect();
            foreach (EffectParameter parameter in Parameters)
                clone.Parameters[parameter.Name].Value = parameter.Value;
            clone.CurrentTechnique = clone.Techniques[CurrentTechnique.Name];
            return clone;
        }
    }

    public class BasicEffect : Effect
    {
        public BasicEffect(GraphicsDevice device)
        {
        }
    }

    public sealed class EffectParameterCollection : IEnumerable<EffectParameter>
    {
        private readonly Dictionary<string, EffectParameter> parameters = new Dictionary<string, EffectParameter>();

        internal EffectParameterCollection()
        {
        }

        public EffectParameter this[string name]
        {
            get
            {
                EffectParameter parameter;
                if (!parameters.TryGetValue(name, out parameter))
                {
                    parameter = new EffectParameter(name);
                    parameters.Add(name, parameter);
                }
                return parameter;
            }
        }

        /// <summary>
        /// The parameters asked for so far.
        /// </summary>
        public IEnumerator<EffectParameter> GetEnumerator()
        {
            return new List<EffectParameter>(parameters.Values).GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// Keeps the value last set; reading a value of another type, or one never set, gives the default.
    /// </summary>
    public sealed class EffectParameter
    {
        internal object Value;

        internal EffectParameter(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public void SetValue(Texture value) { Value = value; }

        public void SetValue(float value) { Value = value; }

        public void SetValue(Vector2 value) { Value = value; }

        public void SetValue(Vector3 value) { Value = value; }

        public void SetValue(Vector4 value) { Value = value; }

        public void SetValue(Matrix value) { Value = value; }

        public void SetValue(Vector3[] value) { Value = value.Clone(); }

        public void SetValue(Vector4[] value) { Value = value.Clone(); }

        public float GetValueSingle()
        {
            return Value is float ? (float)Value : 0f;
        }

        public Vector2 GetValueVector2()
        {
            return Value is Vector2 ? (Vector2)Value : Vector2.Zero;
        }

        public Vector4 GetValueVector4()
        {
            return Value is Vector4 ? (Vector4)Value : Vector4.Zero;
        }
    }

    public sealed class EffectTechniqueCollection
    {
        private readonly Dictionary<string, EffectTechnique> techniques = new Dictionary<string, EffectTechnique>();

        internal EffectTechniqueCollection()
        {
        }

        public EffectTechnique this[string name]
        {
            get
            {
                EffectTechnique technique;
                if (!techniques.TryGetValue(name, out technique))
                {
                    technique = new EffectTechnique(name);
                    techniques.Add(name, technique);
                }
                return technique;
            }
        }
    }

    public sealed class EffectTechnique
    {
        internal EffectTechnique(string name)
        {
            Name = name;
            Passes = new EffectPassCollection();
        }

        public string Name { get; private set; }

        public EffectPassCollection Passes { get; private set; }
    }

    public sealed class EffectPassCollection
    {
        private readonly EffectPass pass = new EffectPass();

        internal EffectPassCollection()
        {
        }

        /// <summary>
        /// The technique's one pass (every caller asks for pass 0).
        /// </summary>
        public EffectPass this[int index]
        {
            get { return pass; }
        }
    }

    public sealed class EffectPass
    {
        /// <summary>
        /// Sets the pass's shaders on the device; nothing is drawn, so there is nothing to set.
        /// </summary>
        public void Apply()
        {
        }
    }
}
