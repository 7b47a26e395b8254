/*
 * Blocks the SDK's interaction mode and later restores the mode that was active before blocking.
 * The blocked flag is static, so a second BlockInteraction from any instance is ignored until an
 * unblock. The saved mode is stored per instance.
 */
namespace Tobii.GazeSelection.TecSuiteInteraction
{
    using System;
    using System.ServiceModel;
    using Tobii.QuavaRia.Client;
    using ZalreRia.SharedComponents.Logging;

    public class TecSuiteInteractionModeControl
    {
        private static bool isTecClientInteractionBlocked;

        private InteractionMode _previousTecClientEyeControlInteractionMode;

        public void BlockInteraction()
        {
            try
            {
                if (!isTecClientInteractionBlocked)
                {
                    // The flag is set before the SDK calls. If they fail because the endpoint is
                    // missing, the control still counts as blocked and the saved mode keeps its
                    // earlier value.
                    isTecClientInteractionBlocked = true;
                    _previousTecClientEyeControlInteractionMode = TecClient.InteractionMode;
                    TecClient.InteractionMode = InteractionMode.Blocked;
                }
            }
            catch (Exception ex)
            {
                if (ex.InnerException is EndpointNotFoundException)
                {
                    Log.Warn("Failed to block client interaction, server process might be missing.", ex);
                }
                else
                {
                    Log.Error("Failed to block interaction", ex);
                    throw;
                }
            }
        }

        public void UnblockInteraction()
        {
            if (isTecClientInteractionBlocked)
            {
                try
                {
                    // Restoring Blocked would leave interaction blocked, so a saved Blocked
                    // becomes Enabled. A saved Paused is restored as Paused.
                    TecClient.InteractionMode = _previousTecClientEyeControlInteractionMode == InteractionMode.Blocked ? InteractionMode.Enabled : _previousTecClientEyeControlInteractionMode;
                }
                catch (Exception ex)
                {
                    if (ex.InnerException is EndpointNotFoundException)
                    {
                        Log.Warn("Failed to unblock client interaction, server process might be missing.", ex);
                    }
                    else
                    {
                        Log.Error("Failed to unblock interaction", ex);
                        throw;
                    }
                }

                // Cleared even when the server was unreachable, but not when another exception is
                // rethrown above.
                isTecClientInteractionBlocked = false;
            }
        }
    }
}
