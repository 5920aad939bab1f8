namespace IxmeRixStudioInstallerNew {
    /// <summary>
    /// Options given on the command line, set by App at startup.
    /// </summary>
    public static class globalVariables {
        /// <summary>
        /// Installs at once without showing the window (argument "instantInstall").
        /// </summary>
        public static bool instantInstallBool = false;
        /// <summary>
        /// Does not start the studio after installing (argument "doNotLaunch").
        /// </summary>
        public static bool doNotLaunchBool = false;
    }
}
