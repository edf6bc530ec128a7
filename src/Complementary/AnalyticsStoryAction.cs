/*
 * Names the story events sent to analytics, from begin through mode changes to finish.
 */
namespace TelmeLor.Complementary
{
    public enum AnalyticsStoryAction
    {
        Begin,
        NormalMode,
        StarMode,
        DragonMode,
        SwitchPhase,
        Restart,
        Quit,
        Finish
    };
}
