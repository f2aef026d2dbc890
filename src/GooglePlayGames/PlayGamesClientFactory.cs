#if UNITY_ANDROID

namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;
    using GooglePlayGames.OurUtils;
    using UnityEngine;

    internal class PlayGamesClientFactory
    {
        /// <summary>
        /// Gets the platform-specific Play Games client.
        /// </summary>
        /// <returns>The platform-specific Play Games client.</returns>
        internal static IPlayGamesClient GetPlatformPlayGamesClient(PlayGamesClientConfiguration config)
        {
            if (Application.isEditor)
            {
                OurUtils.Logger.d("Creating IPlayGamesClient in editor, using DummyClient.");
                // We are running in the Unity editor, and thus don't actually have
                // access to the Android packages which the Android implementation requires.
                // In order to still be able to initialize and authenticate, we use a dummy
                // implementation of IPlayGamesClient, rather than the Android implementation.
                return new DummyClient();
            }
            else
            {
                OurUtils.Logger.d("Creating Android IPlayGamesClient Client");
                return new Native.NativeClient(config, new Android.AndroidClient());
            }
        }
    }
}
#endif
