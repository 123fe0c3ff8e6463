namespace Jalsato.Service.Noraneco
{
    /// <summary>
    /// The UIManager view name of ModalWindowLController.
    /// </summary>
    public static class ModalWindowLVC
    {
        public const string CLASS_NAME = "modalWindowL";
    }
}
