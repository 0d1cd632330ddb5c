/*
 * Holds the texture names and lighting values for one surface and turns the names into textures on
 * demand. Names come from the full constructor or the write-only setters. Load resolves each
 * non-null name under the base texture folder through BaseGame.Content. Unload only drops the
 * references, because that content manager owns the textures and frees them in
 * BaseGame.UnloadGraphicsContent.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace JetOut
{
    public class Material
    {
        /// <summary>
        /// Prefix for every texture name: a name of rock loads the asset at Content\Textures\rock.
        /// </summary>
        private const string BaseTexturePath = "Content\\Textures\\";
        private string materialName;
        private string diffuseTextureName;
        private string normalTextureName;
        private string envTextureName;

        private Texture2D diffuseTexture = null;
        private Texture2D normalTexture = null;
        private TextureCube envTexture = null;

        /// <summary>
        /// Defaults used when only a name is given are white diffuse, black ambient and specular, a
        /// specular power of 100 and an environment map amount of 0.5.
        /// </summary>
        private Vector4 diffuseColor = new Vector4( 1, 1, 1, 1 );
        private Vector4 ambientColor = new Vector4( 0, 0, 0, 1 );
        private Vector4 specularColor = new Vector4( 0, 0, 0, 1 );
        private float specularPower = 100;
        private float envMapAmount = 0.5f;

        public Material( string name )
        {
            // Leaves all texture names null, so Load loads nothing until the name setters supply
            // some.
            materialName = name;
        }

        /**
         * Constructor that takes the texture names, colors,
         * specular power and environment map amount as parameters.
         */
        public Material( string name,
                         string texture,
                         string bump,
                         string envMap,
                         Vector4 diffuseColor,
                         Vector4 ambientColor,
                         Vector4 specularColor,
                         float specularPower,
                         float envmapAmount )
            : this( name )
        {
            // Runs after this(name), so these values replace the defaults.
            diffuseTextureName = texture;
            normalTextureName = bump;
            envTextureName = envMap;
            this.diffuseColor = diffuseColor;
            this.ambientColor = ambientColor;
            this.specularColor = specularColor;
            this.specularPower = specularPower;
            envMapAmount = envmapAmount;
        }

        /**
         * Load the physical textures from the files
         */
        public void Load()
        {

            // Each texture is optional, and a null name leaves its texture null.
            if( diffuseTextureName != null )
            {
                diffuseTexture = BaseGame.Content.Load<Texture2D>( BaseTexturePath + diffuseTextureName);
            }

            if (normalTextureName != null)
            {
                normalTexture = BaseGame.Content.Load<Texture2D>(BaseTexturePath + normalTextureName);
            }

            if (envTextureName != null)
            {
                // Loaded as a cube texture, unlike the two 2D textures above.
                envTexture = BaseGame.Content.Load<TextureCube>(BaseTexturePath + envTextureName);
            }
        }

        /**
         * Unload the textures
         */
        public void Unload()
        {
            // Only clears the references. The textures are released when the content manager
            // unloads, and a later Load fetches them again.
            diffuseTexture = null;
            normalTexture = null;
            envTexture = null;
        }


        #region Properties
        public string Name
        {
            get { return materialName; }
        }

        /// <summary>
        /// The name setters load nothing themselves; a new name takes effect on the next Load.
        /// </summary>
        public string DiffuseTextureName
        {
            set { diffuseTextureName = value; }
        }

        public string NormalTextureName
        {
            set { normalTextureName = value; }
        }

        public string EnvTextureName
        {
            set { envTextureName = value; }
        }

        public Texture2D DiffuseTexture
        {
            get { return diffuseTexture; }
        }

        public Texture2D NormalTexture
        {
            get { return normalTexture; }
        }

        public TextureCube EnvironmentTexture
        {
            get { return envTexture; }
        }

        public Vector4 DiffuseColor
        {
            set { diffuseColor = value; }
            get { return diffuseColor; }
        }

        public Vector4 AmbientColor
        {
            set { ambientColor = value; }
            get { return ambientColor; }
        }

        public Vector4 SpecularColor
        {
            set { specularColor = value; }
            get { return specularColor; }
        }

        public float SpecularPower
        {
            set { specularPower = value; }
            get { return specularPower; }
        }

        public float EnvMapAmount
        {
            set { envMapAmount = value; }
            get { return envMapAmount; }
        }
        #endregion
    }
}
