using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;

namespace Fishbowl
{
    public class FishbowlGame : Game
    {

        GraphicsDeviceManager graphics;
        ScreenManager screenManager;
        public FishbowlGame()
            : base()
        {
            Content.RootDirectory = "Content";

            // With a variable timestep and no vsync, Update and Draw run as often as possible.
            // Timed code must scale by ElapsedGameTime.
            IsFixedTimeStep = false;
            graphics = new GraphicsDeviceManager(this);
            graphics.SynchronizeWithVerticalRetrace = false;
            graphics.GraphicsProfile = GraphicsProfile.Reach;
            graphics.PreferMultiSampling = true;
            // MonoGame asks for 32 samples before a device exists; GL visuals offer at most 4.
            graphics.PreparingDeviceSettings += (sender, e) => e.GraphicsDeviceInformation.PresentationParameters.MultiSampleCount = 4;
            // These set the preferred 1280x720 back buffer.
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;


            // Create the screen factory and add it to the Services
            screenManager = new ScreenManager(this);
            // Components are added in order: screens, then messages, then gamer services.
            Components.Add(screenManager);
            Components.Add(new MessageDisplayComponent(this));

            // Create the Gamer Services component.
            Components.Add(new GamerServicesComponent(this));

            // Activate the first screens.
            screenManager.AddScreen(new SplashScreen(), null);

            // Hook up an event so that whenever an invite arrives, the
            // NetworkSessionComponent can show it on the screen.
            NetworkSession.InviteAccepted +=
                (sender, e) => NetworkSessionComponent.InviteAccepted(screenManager, e);

        }


        protected override void Draw(GameTime gameTime)
        {
            // Cleared to black before the components draw over it.
            graphics.GraphicsDevice.Clear(Color.Black);

            base.Draw(gameTime);

        }
    }
}
