namespace Velrevio.WellcomeScreen
{
    /// <summary>
    /// Values of UserSettings.SelectedStartupOption, in the order of the startup options offered:
    /// the welcome screen comes first.
    /// </summary>
    public static class StartupOptions
    {
        public const int ShowWellcomeScreen = 0;
    }
}
