/*
 * Exposes the ticket table through the shared master wrapper, with string keys.
 */
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
	public class MasterTicket : MasterWrapperBase<Ticket, Ticket.Element, string>
	{
	}
}
