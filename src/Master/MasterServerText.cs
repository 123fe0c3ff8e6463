/*
 * Exposes the server text table through the shared master wrapper, with string keys.
 */
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
	public class MasterServerText : MasterWrapperBase<ServerText, ServerText.Element, string>
	{
	}
}
