using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

// One game, one window and one set of signed-in profiles at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Fishbowl.Tests
{
    /// <summary>
    /// The real game, driven a frame at a time with a fixed 1/60 s step; keys are put into
    /// MonoGame's own keyboard state, so the game's InputState reads them as a player's.
    /// </summary>
    class TestGame : FishbowlGame
    {
        /// <summary>
        /// The list of keys held down that each new game window hands MonoGame's keyboard.
        /// </summary>
        static List<Keys> keys
        {
            get
            {
                return (List<Keys>)typeof(Keyboard)
                    .GetField("_keys", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            }
        }

        static readonly TimeSpan frame = TimeSpan.FromSeconds(1 / 60.0);
        TimeSpan total;

        public TestGame()
        {
            keys.Clear();
            RunOneFrame();
        }

        public ScreenManager Screens
        {
            get { return Components.OfType<ScreenManager>().Single(); }
        }

        /// <summary>
        /// Updates every frame but draws only the last, as software rendering is slow.
        /// </summary>
        public void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
                Advance(i == frames - 1);
        }

        void Advance(bool draw)
        {
            total += frame;
            GameTime gameTime = new GameTime(total, frame);
            Update(gameTime);
            if (draw)
                Draw(gameTime);
        }

        public void Wait(double seconds)
        {
            Step((int)Math.Ceiling(seconds * 60));
        }

        /// <summary>
        /// Presses and releases a key, then lets the screens settle.
        /// </summary>
        public void Press(Keys key, double settleSeconds = 0.6)
        {
            keys.Add(key);
            Step();
            keys.Remove(key);
            Step(Math.Max(1, (int)Math.Ceiling(settleSeconds * 60)));
        }

        /// <summary>
        /// Steps until the condition holds, running eachFrame first in every frame (another
        /// machine's session, say); asynchronous network work takes real time.
        /// </summary>
        public void Until(Func<bool> condition, Action eachFrame = null, double seconds = 15)
        {
            System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();

            for (int i = 0; clock.Elapsed.TotalSeconds < seconds; i++)
            {
                if (eachFrame != null)
                    eachFrame();
                Advance(i % 10 == 0);
                if (condition())
                    return;
                System.Threading.Thread.Sleep(5);
            }

            Assert.Fail("timed out; the top screen is " + TopScreen.GetType().Name);
        }

        /// <summary>
        /// A new game past the splash screen, at the main menu.
        /// </summary>
        public static TestGame AtMainMenu()
        {
            TestGame game = new TestGame();
            game.Wait(0.6);
            game.Press(Keys.Enter);
            return game;
        }

        /// <summary>
        /// Moves the selection of the topmost menu to the entry with this text and selects it.
        /// </summary>
        public void Choose(string text, double settleSeconds = 0.6)
        {
            MenuScreen menu = Top<MenuScreen>();
            int index = EntryTexts(menu).IndexOf(text);
            Assert.True(index >= 0, text + " is not on " + menu.GetType().Name);

            for (int i = 0; i < 8 && Field<int>(menu, "selectedEntry") != index; i++)
                Press(Keys.Down, 0);
            Assert.Equal(index, Field<int>(menu, "selectedEntry"));

            Press(Keys.Enter, settleSeconds);
        }

        /// <summary>
        /// The topmost screen of this type still in the manager.
        /// </summary>
        public T Top<T>() where T : GameScreen
        {
            return Screens.GetScreens().OfType<T>().LastOrDefault();
        }

        public GameScreen TopScreen
        {
            get { return Screens.GetScreens().Last(); }
        }

        public static List<string> EntryTexts(MenuScreen menu)
        {
            return Field<List<MenuEntry>>(menu, "menuEntries").Select(e => e.Text).ToList();
        }

        /// <summary>
        /// A private field of the game's, for what no screen shows but its drawing.
        /// </summary>
        public static T Field<T>(object owner, string name)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
                if (field != null)
                    return (T)field.GetValue(owner);
            }

            throw new MissingFieldException(owner.GetType().Name, name);
        }
    }
}
