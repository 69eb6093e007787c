/*
 * Turns a networking exception into message text and shows it in a message box. The constructor
 * passes the exception through GetErrorMessage. That method traces it, then tests its type from
 * most to least specific and returns the first matching resource string. Unknown-error text is the
 * fallback.
 */
using System;
using System.Diagnostics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

namespace Fishbowl
{
    /// <summary>
    /// Helper for displaying a message screen if there is some sort
    /// of exception while trying to use the networking components.
    /// </summary>
    class NetworkErrorScreen : MessageBoxScreen
    {
        public NetworkErrorScreen(Exception exception) :base(GetErrorMessage(exception),false)
        {
        }


        /// <summary>
        /// Helper converts a networking exception into a message string.
        /// </summary>
        static string GetErrorMessage(Exception exception)
        {
            Trace.WriteLine("Network operation threw " + exception);

            // Privilege failures are split on trial mode: a trial gets the trial text, and a full
            // game gets the privilege text.
            if (exception is GamerPrivilegeException)
            {
                if (Guide.IsTrialMode)
                {
                    return Resources.ErrorTrialMode;
                }
                else
                {
                    return Resources.ErrorGamerPrivilege;
                }
            }

            NetworkSessionJoinException joinException =
                                        exception as NetworkSessionJoinException;

            if (joinException != null)
            {
                // Join errors other than these three fall through to the type checks below.
                switch (joinException.JoinError)
                {
                    case NetworkSessionJoinError.SessionFull:
                        return Resources.ErrorSessionFull;

                    case NetworkSessionJoinError.SessionNotFound:
                        return Resources.ErrorSessionNotFound;

                    case NetworkSessionJoinError.SessionNotJoinable:
                        return Resources.ErrorSessionNotJoinable;
                }
            }

            if (exception is NetworkNotAvailableException)
            {
                return Resources.ErrorNetworkNotAvailable;
            }

            // This must follow the NetworkNotAvailableException test, because as the broader
            // base-type check it would otherwise take that case too.
            if (exception is NetworkException)
            {
                return Resources.ErrorNetwork;
            }

            return Resources.ErrorUnknown;
        }
    }
}
