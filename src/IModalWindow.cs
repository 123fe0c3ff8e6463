namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// Marks a modal window view controller.
	/// </summary>
	public interface IModalWindow
	{
	}
}
