using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

namespace Fishbowl
{
    /// <summary>
    /// Makes sure the controlling pad has a profile signed in that is fit for the session type,
    /// asking the sign-in guide once if it has none. Raises ProfileSignedIn when satisfied;
    /// exits without it when the player gives up.
    /// </summary>
    class ProfileSignInScreen : GameScreen
    {
        #region Fields

        NetworkSessionType sessionType;
        bool haveShownGuide;

        #endregion

        #region Events

        public event EventHandler<EventArgs> ProfileSignedIn;

        #endregion

        #region Initialization

        public ProfileSignInScreen(NetworkSessionType sessionType)
        {
            this.sessionType = sessionType;

            IsPopup = true;
        }

        #endregion

        #region Update

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (IsExiting || !IsActive || Guide.IsVisible)
                return;

            SignedInGamer gamer = Gamer.SignedInGamers[ControllingPlayer.Value];
            bool online = NetworkSessionComponent.IsOnlineSessionType(sessionType);

            if (gamer != null && (!online || (gamer.IsSignedInToLive &&
                                              gamer.Privileges.AllowOnlineSessions)))
            {
                if (ProfileSignedIn != null)
                    ProfileSignedIn(this, EventArgs.Empty);

                ExitScreen();
            }
            else if (gamer == null && !haveShownGuide)
            {
                Guide.ShowSignIn(1, online);

                haveShownGuide = true;
            }
            else
            {
                // A profile without the online service or its privileges is told so.
                if (gamer != null)
                    ScreenManager.AddScreen(new MessageBoxScreen(Resources.ConfirmMarketplace, false),
                                            ControllingPlayer);

                ExitScreen();
            }
        }

        #endregion
    }
}
