namespace GooglePlayGames
{
    /// <summary>
    /// Version info.
    /// </summary>
    public class PluginVersion
    {
        /// <summary>
        /// Each key names one plugin release. VersionKey below always points at the newest of them.
        /// </summary>
        public const string VersionKeyCPP = "00911";
        public const string VersionKeyU5 = "00915";
        public const string VersionKey27Patch = "00927a";
        public const string VersionKeyJarResolver = "00928";
        public const string VersionKeyNativeCRM = "00930";
        public const string VersionKeyJNIStats = "00934";
        public const string VersionKeyJarResolverDLL = "00935";
        public const int VersionInt = 2357;
        public const string VersionString = "0.9.35";
        /// <summary>
        /// If a later key is added, this alias has to be moved to it. Otherwise VersionKey keeps
        /// reporting the older release.
        /// </summary>
        public const string VersionKey = VersionKeyJarResolverDLL;

        // Minimum GmsCore version that Play Games requires.
        public const int MinGmsCoreVersionCode = 8487000;

        // Play Services version constraint that Play Games requires.
        public const string PlayServicesVersionConstraint = "9+";
    }

}
