/*
 * Builds the game's catalog before any device exists: it registers lighting materials, models that
 * look those materials up by name, two named particle systems and the first two screens. The
 * screen manager, the material, model and particle managers and the render manager load their
 * content after the base class has loaded its own. They unload after the base class has unloaded
 * its content manager. Each frame, the input helpers are polled first. Then either the particle
 * test screen, when the particles argument was given, or the screen manager receives the update
 * and render calls.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace JetOut
{
    public class MyGame : BaseGame
    {
        /// <summary>
        /// Created with the game, so screens can be added to it in the constructor before any
        /// graphics content exists.
        /// </summary>
        private ScreenManager screenManager = new ScreenManager();

        /// <summary>
        /// With the argument "particles" the particle test screen runs instead of the screens.
        /// </summary>
        private bool particleTest;
        /// <summary>
        /// Stays null unless particleTest is set. A non-null value replaces the screen manager in
        /// Update and RenderFrame.
        /// </summary>
        private IGameScreen particleTestScreen;

        public MyGame(string[] args) : base()
        {
            // The length check keeps an empty argument list from throwing on args[0]. Only an
            // exact, case-sensitive first argument of particles turns the test on.
            particleTest = args.Length > 0 && args[0] == "particles";

            // Shared ambient scales: the first three jet materials get half-strength white
            // ambient, and the rock, bridge and Pato materials get a quarter.
            float ambientStrength = 0.25f;
            float jetAmbientStrength = 0.5f;

            // Materials are registered first because the models below fetch them by name with
            // GetMaterial. Colors are white scaled on every channel, so White.ToVector4() * 0.85f
            // gives (0.85, 0.85, 0.85, 0.85), alpha included.
            MaterialManager.AddMaterial( new Material( "AarniJet1",
                                                       "ja_tex1",
                                                       "alus_normals",
                                                       "cubemap",
                                                       Color.White.ToVector4() * 0.85f,
                                                       Color.White.ToVector4() * jetAmbientStrength,
                                                       Color.White.ToVector4(),
                                                       100f,
                                                       0f ) );

            MaterialManager.AddMaterial( new Material( "AarniJet2",
                                                       "ja_tex2",
                                                       "alus_normals",
                                                       "cubemap",
                                                       Color.White.ToVector4() * 0.85f,
                                                       Color.White.ToVector4() * jetAmbientStrength,
                                                       Color.White.ToVector4(),
                                                       100f,
                                                       0f ) );

            MaterialManager.AddMaterial( new Material( "AarniJet3",
                                                       "ja_tex3",
                                                       "alus_normals",
                                                       "cubemap",
                                                       Color.White.ToVector4() * 0.85f,
                                                       Color.White.ToVector4() * jetAmbientStrength,
                                                       Color.White.ToVector4(),
                                                       100f,
                                                       0f ) );

            // Unlike the other jet materials, this one has a black ambient color and an
            // environment map amount of 0.25 instead of 0.
            MaterialManager.AddMaterial( new Material( "AarniJet4",
                                                       "ja_tex4",
                                                       "alus_normals",
                                                       "cubemap",
                                                       Color.White.ToVector4() * 0.85f,
                                                       Color.Black.ToVector4(),
                                                       Color.White.ToVector4(),
                                                       100f,
                                                       0.25f ) );

            // Specular power is 1000 here, against 500 for the second rock material and the
            // bridges.
            MaterialManager.AddMaterial( new Material( "RockMaterial",
                                                       "rock",
                                                       "rock_bump",
                                                       "cubemap",
                                                       Color.White.ToVector4(),
                                                       Color.White.ToVector4() * ambientStrength,
                                                       Color.White.ToVector4(),
                                                       1000f,
                                                       0.1f ) );

            MaterialManager.AddMaterial( new Material( "RockMaterial2",
                                                       "hmap9_rock",
                                                       "hmap9",
                                                       "cubemap",
                                                       Color.White.ToVector4(),
                                                       Color.White.ToVector4() * ambientStrength,
                                                       Color.White.ToVector4(),
                                                       500f,
                                                       0.1f ) );

            MaterialManager.AddMaterial( new Material( "Bridge1",
                                           "silta_tex1",
                                           "silta_normals",
                                           "cubemap",
                                           Color.White.ToVector4(),
                                           Color.White.ToVector4() * ambientStrength,
                                           Color.White.ToVector4(),
                                           500f,
                                           0.1f ) );

            MaterialManager.AddMaterial( new Material( "Bridge2",
                                           "silta_tex2",
                                           "silta_normals",
                                           "cubemap",
                                           Color.White.ToVector4(),
                                           Color.White.ToVector4() * ambientStrength,
                                           Color.White.ToVector4(),
                                           500f,
                                           0.1f ) );

            // Pato and Taulu take black specular colors and reuse the bridge normal texture. Taulu
            // also uses its own ambient scale of 0.5 and a specular power of 10.
            MaterialManager.AddMaterial( new Material( "Pato",
                               "pato",
                               "silta_normals",
                               "cubemap",
                               Color.White.ToVector4(),
                               Color.White.ToVector4() * ambientStrength,
                               Color.Black.ToVector4(),
                               500f,
                               0.1f ) );

            MaterialManager.AddMaterial( new Material( "Taulu",
                               "taulu_tex",
                               "silta_normals",
                               "cubemap",
                               Color.White.ToVector4(),
                               Color.White.ToVector4() * 0.5f,
                               Color.Black.ToVector4(),
                               10f,
                               0.1f ) );

            // models
            MyModel aarniJet2Model = new MyModel( "aarni_jet2", null, 
                Matrix.CreateScale( 2 ) * Matrix.CreateFromAxisAngle( Vector3.UnitX, 0.15f ) );
            // Material is the fallback. WorldObject.OnModelLoaded gives each mesh the Materials
            // entry named after its parent bone's parent, and this material when no entry matches.
            aarniJet2Model.Material = MaterialManager.GetMaterial( "AarniJet1" );
            aarniJet2Model.Materials["Runko"] = MaterialManager.GetMaterial( "AarniJet1" );
            // Lasi gets the AarniJet4 material, and both Potkuri entries share AarniJet3.
            aarniJet2Model.Materials["Lasi"] = MaterialManager.GetMaterial( "AarniJet4" );
            aarniJet2Model.Materials["Potkuri1"] = MaterialManager.GetMaterial( "AarniJet3" );
            aarniJet2Model.Materials["Potkuri2"] = MaterialManager.GetMaterial( "AarniJet3" );
            ModelManager.AddModel( aarniJet2Model );

            // Unlike the jet model, the rock passes a second asset name where the jet passes null,
            // uses an identity initial matrix and sets only the single fallback material.
            MyModel rockModel = new MyModel("rock", "rock_bounds", Matrix.Identity);
            rockModel.Material = MaterialManager.GetMaterial( "RockMaterial" );
            ModelManager.AddModel( rockModel );


            // Matrix products apply left to right in XNA, so the mesh is scaled by 20 first and
            // then moved down 7 units; the offset itself is not scaled.
            MyModel bridgeSmallModel = new MyModel( "jet_silta_small", "jet_silta_small_bounds", Matrix.CreateScale(20f) * Matrix.CreateTranslation(0,-7f,0) );
            bridgeSmallModel.Materials["Part1"] = MaterialManager.GetMaterial("Bridge1");
            bridgeSmallModel.Materials["Part2"] = MaterialManager.GetMaterial("Bridge2");
            ModelManager.AddModel( bridgeSmallModel );

            MyModel bridgeMediumModel = new MyModel("jet_silta_medium", "jet_silta_medium_bounds", Matrix.CreateScale(20f) * Matrix.CreateTranslation(0, -7f, 0));
            // The medium bridge assigns Bridge1 and Bridge2 to Part2 and Part1, the reverse of the
            // small and large bridges.
            bridgeMediumModel.Materials["Part2"] = MaterialManager.GetMaterial("Bridge1");
            bridgeMediumModel.Materials["Part1"] = MaterialManager.GetMaterial("Bridge2");
            ModelManager.AddModel( bridgeMediumModel );

            MyModel bridgeLargeModel = new MyModel( "jet_silta_large", "jet_silta_large_bounds", Matrix.CreateScale(20f) * Matrix.CreateTranslation(0, -7f, 0));
            bridgeLargeModel.Materials["Part1"] = MaterialManager.GetMaterial("Bridge1");
            bridgeLargeModel.Materials["Part2"] = MaterialManager.GetMaterial("Bridge2");
            ModelManager.AddModel( bridgeLargeModel );

            // Scaled by 80 and then moved down 8 units, by the same left-to-right rule as the
            // bridges.
            MyModel duckModel =new MyModel( "jet_pato", "jet_pato_bounds", Matrix.CreateScale( 80f) * 
                Matrix.CreateTranslation( 0, -8f, 0 ) );
            duckModel.Materials["pato"] = MaterialManager.GetMaterial( "Pato" );
            ModelManager.AddModel( duckModel );

            MyModel taulu = new MyModel( "taulu", "taulu_collision", Matrix.CreateScale( 10f ) );
            taulu.Materials["taulu"] = MaterialManager.GetMaterial( "Taulu" );
            ModelManager.AddModel( taulu );

            // particle systems that the players emit into
            ParticleSystemManager.AddParticleSystem( new ParticleSystem( new ParticleSystemSettings() ), "GroundParticles" );
            // Like the ground system, this one is registered under its own name with default
            // ParticleSystemSettings.
            ParticleSystemManager.AddParticleSystem( new ParticleSystem( new ParticleSystemSettings() ), "WaterParticles" );
            
            // Screens are added in this order, the background first and then the main menu.
            screenManager.AddScreen( new BackgroundScreen() );
            screenManager.AddScreen( new MainMenuScreen() );
        }
        
        protected override void Initialize()
        {
            // In XNA this call also triggers LoadGraphicsContent(true), so the managers' content
            // is loaded before the test screen is built. The test screen never receives
            // LoadGraphicsContent or UnloadGraphicsContent calls from this class.
            base.Initialize();

            // The test screen loads its particle system when built, so it waits for the device.
            if( particleTest )
            {
                particleTestScreen = new ParticleTestScreen();
            }
        }

        protected override void LoadGraphicsContent( bool loadAllContent )
        {
            // The base load runs first, so the fonts, the sprite batch and the BoundingModel
            // resources exist before the screens and managers load.
            base.LoadGraphicsContent( loadAllContent );

            if( loadAllContent )
            {
                // All manager loads are skipped on a partial reload, matching the base class,
                // which also reloads nothing then.
                screenManager.LoadGraphicsContent( loadAllContent );

                // Materials load their textures before the models load, and RenderManager receives
                // the flag after all of them.
                MaterialManager.LoadGraphicsContent();
                ModelManager.LoadGraphicsContent();
                ParticleSystemManager.LoadGraphicsContent();

                RenderManager.LoadGraphicsContent( loadAllContent );
            }
        }

        protected override void UnloadGraphicsContent( bool unloadAllContent )
        {
            // The base call unloads the shared content manager first, and the managers below then
            // release what they hold.
            base.UnloadGraphicsContent( unloadAllContent );

            if( unloadAllContent )
            {
                ModelManager.UnloadGraphicsContent();
                MaterialManager.UnloadGraphicsContent();
                ParticleSystemManager.UnloadGraphicsContent();
                
                screenManager.UnloadGraphicsContent( unloadAllContent );
            }
        }

        protected override void Update( GameTime gameTime )
        {
            // The base update advances the audio engine and the game components before any input
            // is read.
            base.Update( gameTime );

            // Input state is polled here, before any screen update, so the screens updated below
            // see this frame's input.
            KeyboardHelper.UpdateState();
            MouseHelper.UpdateState();
            GamePadHelper.UpdateState();
            
            // Only one of the two receives updates. While the test screen exists, the screen
            // manager is neither updated nor rendered.
            if( particleTestScreen != null )
            {
                particleTestScreen.Update( gameTime );
            }
            else
            {
                screenManager.Update( gameTime );
            }
        }

        /// <summary>
        /// Render each frame of the game
        /// </summary>
        protected override void RenderFrame( GameTime gameTime )
        {
            // The base hook is empty, so the chosen screen does all the drawing. Bloom, if
            // enabled, runs afterwards in BaseGame.Draw.
            base.RenderFrame( gameTime );
            if( particleTestScreen != null )
            {
                particleTestScreen.RenderFrame( gameTime );
            }
            else
            {
                screenManager.Render( gameTime );
            }
        }
    }
}
