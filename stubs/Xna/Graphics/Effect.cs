// Stand-in for the XNA Framework 1.0 API (see README): effects that answer any parameter or technique name and remember set values. Nothing is rasterised.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Graphics
{
    public class Effect
    {
        private EffectParameterCollection parameters = new EffectParameterCollection();
        private EffectTechniqueCollection techniques = new EffectTechniqueCollection();
        private EffectTechnique currentTechnique;

        internal Effect()
        {
            // XNA starts on the effect's first technique; here the start is a technique named
            // Default, which the collection's lookup creates on the spot.
            currentTechnique = techniques["Default"];
        }

        public EffectParameterCollection Parameters
        {
            get { return parameters; }
        }

        public EffectTechniqueCollection Techniques
        {
            get { return techniques; }
        }

        public EffectTechnique CurrentTechnique
        {
            get { return currentTechnique; }
            set { currentTechnique = value; }
        }

        public void Begin()
        {
        }

        public void End()
        {
        }

        public void CommitChanges()
        {
        }
    }

    /// <summary>
    /// Every name answers with a parameter, created on first use and then kept.
    /// </summary>
    public class EffectParameterCollection
    {
        private Dictionary<string, EffectParameter> parameters = new Dictionary<string, EffectParameter>();

        internal EffectParameterCollection()
        {
        }

        /// <summary>
        /// XNA gives null for a name the effect does not define, but here any name yields a
        /// parameter, so a misspelt name goes unnoticed.
        /// </summary>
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
    }

    public class EffectParameter
    {
        private string name;
        internal object Value;

        internal EffectParameter(string name)
        {
            this.name = name;
        }

        public string Name
        {
            get { return name; }
        }

        public void SetValue(float value)
        {
            // The value is only kept in Value for inspection; XNA passes it to the effect for the
            // next draw.
            Value = value;
        }

        public void SetValue(float[] value)
        {
            Value = value;
        }

        public void SetValue(Vector2 value)
        {
            Value = value;
        }

        public void SetValue(Vector2[] value)
        {
            Value = value;
        }

        public void SetValue(Vector3 value)
        {
            Value = value;
        }

        public void SetValue(Vector4 value)
        {
            Value = value;
        }

        public void SetValue(Matrix value)
        {
            Value = value;
        }

        public void SetValue(Texture value)
        {
            Value = value;
        }

    }

    /// <summary>
    /// Every name answers with a technique, created on first use and then kept.
    /// </summary>
    public class EffectTechniqueCollection
    {
        private Dictionary<string, EffectTechnique> techniques = new Dictionary<string, EffectTechnique>();

        internal EffectTechniqueCollection()
        {
        }

        /// <summary>
        /// Any name yields a technique here too, where XNA gives null for an unknown one.
        /// </summary>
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

    /// <summary>
    /// Has one pass.
    /// </summary>
    public class EffectTechnique
    {
        private string name;
        private EffectPassCollection passes;

        internal EffectTechnique(string name)
        {
            this.name = name;
            passes = new EffectPassCollection(new EffectPass[] { new EffectPass("P0") });
        }

        public string Name
        {
            get { return name; }
        }

        public EffectPassCollection Passes
        {
            get { return passes; }
        }
    }

    public class EffectPassCollection : ReadOnlyCollection<EffectPass>
    {
        internal EffectPassCollection(IList<EffectPass> passes)
            : base(passes)
        {
        }
    }

    public class EffectPass
    {
        private string name;

        internal EffectPass(string name)
        {
            this.name = name;
        }

        public string Name
        {
            get { return name; }
        }

        public void Begin()
        {
        }

        public void End()
        {
        }
    }
}
