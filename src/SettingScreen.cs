/*
 * Lets the player set music and sound-effect volume. The constructor reads the current
 * MediaPlayer.Volume and SoundEffect.MasterVolume, each 0 to 1, into two bar entries as whole
 * percentages, and LoadContent gives both bars the same frame and bar textures. HandleInput lets
 * the base menu move the selection first. It then turns a new Left or Right press into a step of
 * ten on the selected bar and writes the result straight back to the matching global volume, so
 * each change takes effect at once. The Back entry closes the screen through OnCancel.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Fishbowl
{
    /// <summary>
    /// Music and effect volume, each a bar from 0 to 100 that Left and Right move.
    /// </summary>
    class SettingScreen : MenuScreen
    {
        #region Fields

        /// <summary>
        /// How far one press moves a bar.
        /// </summary>
        const int VolumeStep = 10;

        BarMenuEntry musicMenuEntry;
        BarMenuEntry effectMenuEntry;

        #endregion

        #region Initialization

        public SettingScreen()
            : base(Resources.Settings)
        {
            musicMenuEntry = new BarMenuEntry(Resources.Music);
            effectMenuEntry = new BarMenuEntry(Resources.Effect);
            MenuEntry backMenuEntry = new MenuEntry(Resources.Back);

            // Rounding rather than casting keeps a stored 0.7 that is slightly under 0.7 from
            // truncating to 69; it shows as 70.
            musicMenuEntry.Volume = (int)Math.Round(MediaPlayer.Volume * 100);
            effectMenuEntry.Volume = (int)Math.Round(SoundEffect.MasterVolume * 100);

            backMenuEntry.Selected += OnCancel;

            MenuEntries.Add(musicMenuEntry);
            MenuEntries.Add(effectMenuEntry);
            MenuEntries.Add(backMenuEntry);
        }

        public override void LoadContent()
        {
            Texture2D frame = ScreenManager.Game.Content.Load<Texture2D>("frame");
            Texture2D bar = ScreenManager.Game.Content.Load<Texture2D>("bar");

            musicMenuEntry.Frame = effectMenuEntry.Frame = frame;
            musicMenuEntry.Bar = effectMenuEntry.Bar = bar;
        }

        #endregion

        #region Handle Input

        public override void HandleInput(InputState input)
        {
            base.HandleInput(input);

            PlayerIndex player;
            int step = 0;

            if (input.IsNewKeyPress(Keys.Left, ControllingPlayer, out player) ||
                input.IsNewButtonPress(Buttons.DPadLeft, ControllingPlayer, out player) ||
                input.IsNewButtonPress(Buttons.LeftThumbstickLeft, ControllingPlayer, out player))
                step = -VolumeStep;

            // When Left and Right are both new in the same frame, this later check wins and the
            // step is +10.
            if (input.IsNewKeyPress(Keys.Right, ControllingPlayer, out player) ||
                input.IsNewButtonPress(Buttons.DPadRight, ControllingPlayer, out player) ||
                input.IsNewButtonPress(Buttons.LeftThumbstickRight, ControllingPlayer, out player))
                step = VolumeStep;

            // The base call above has already moved selectedEntry this frame. The Back entry is
            // not a BarMenuEntry, so the cast gives null and Left and Right do nothing there.
            BarMenuEntry entry = MenuEntries[selectedEntry] as BarMenuEntry;

            if (step == 0 || entry == null)
                return;

            // At 95, a Right press gives 105, which clamps to 100; at 0, a Left press stays at 0.
            entry.Volume = MathHelper.Clamp(entry.Volume + step, 0, 100);

            // Only two BarMenuEntry objects are in the menu, so any bar that is not the music bar
            // is the effect bar. Dividing by 100f turns 70 back into 0.7.
            if (entry == musicMenuEntry)
                MediaPlayer.Volume = entry.Volume / 100f;
            else
                SoundEffect.MasterVolume = entry.Volume / 100f;
        }

        #endregion
    }
}
