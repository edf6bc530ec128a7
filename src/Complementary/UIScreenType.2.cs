namespace TelmeLor.Complementary
{
    public enum UIScreenType
    {
        /// <summary>
        /// Values are implicit, from StatusDebugScreen = 0 to UnlockableDisplayScreen = 27, so
        /// inserting a screen anywhere renumbers every later one.
        /// </summary>
        StatusDebugScreen,
        MainScreen,

        StoryMenuScreen,

        ChallengeRetryScreen,
        ChallengeMenuScreen,

        TitleScreen,

        MovieScreen,
        WhiteScreen,
        SplitEffectScreen,
        TutorialScreen,
        TutorialScreenMobile,
        LoadingScreen,
        PauseScreen,
        OptionScreen,
        VolumeSettingsScreen,
        ControlSettingsScreen,
        BootScreen,
        CreditScreen,
        ChapterTitleScreen,
        AutoSaveScreen,
        TagLineScreen,
        LeaderboardScreen,

        StoryHudScreen,
        ChallengeHudScreen,

        DialogOKScreen,
        DialogYesNoScreen,
        
        UnlockableScreen,
        UnlockableDisplayScreen,
    }
}
