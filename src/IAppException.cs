namespace Jalsato.Service.Noraneco
{
    /// <summary>
    /// Marks the application's own exceptions.
    /// </summary>
    public interface IAppException
    {
    }
}
