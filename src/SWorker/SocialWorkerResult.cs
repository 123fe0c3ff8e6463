/*
 * Gives three outcomes, with Success at zero, the enum's default value.
 */
namespace SWorker
{
	public enum SocialWorkerResult{
		Success,
		NotAvailable,
		Error
	}
}
