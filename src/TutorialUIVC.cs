namespace Jalsato.Service.Noraneco
{
    /// <summary>
    /// The UIManager view name of TutorialFrameController.
    /// </summary>
    public static class TutorialUIVC
    {
        public const string CLASS_NAME = "tutorialFrame";
    }
}
