/*
 * Shows a network failure as a message box without button prompts, turning the exception into a
 * resource string; every exception is first logged through Trace.
 */
using System;

using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

namespace rogue
{
    class NetworkErrorScreen : MessageBoxScreen
    {
        public NetworkErrorScreen(Exception exception)
            : base(GetErrorMessage(exception), false)
        {
        }
        
       static string GetErrorMessage(Exception exception)
       {
           System.Diagnostics.Trace.WriteLine("Network operation threw " + exception);
            
            if (exception is GamerPrivilegeException)
            {
                // Privilege failures get a different message in trial mode.
                if (Guide.IsTrialMode)
                    return Resources.ErrorTrialMode;
                
                else
                    return Resources.ErrorGamerPrivilege;
            }
            
            NetworkSessionJoinException sessionJoinException = exception as NetworkSessionJoinException;
            if (sessionJoinException != null)
            {
                // Other join errors fall through to the later type checks.
                switch (sessionJoinException.JoinError)
                {
                    case NetworkSessionJoinError.SessionFull:
                        return Resources.ErrorSessionFull;
                    
                    case NetworkSessionJoinError.SessionNotFound:
                        return Resources.ErrorSessionNotFound;
                    
                    case NetworkSessionJoinError.SessionNotJoinable:
                        return Resources.ErrorSessionNotJoinable;
                }
            }
            
            // Checked before NetworkException so this message wins when both tests match; anything
            // unmatched gets ErrorUnknown.
            if (exception is NetworkNotAvailableException)
                return Resources.ErrorNetworkNotAvailable;
            
            if (exception is NetworkException)
                return Resources.ErrorNetwork;

            return Resources.ErrorUnknown;
        }
    }

}
