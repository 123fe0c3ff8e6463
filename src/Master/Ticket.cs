/*
 * Master row for a ticket keyed by a string id. It holds the days, the first and default Hc
 * amounts and the exchange type as ints.
 */
using Jalsato.Master;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco.Master
{
    public class Ticket : MasterBase<Ticket, Ticket.Element, string> {

        [System.Serializable]
        public class Element : IMasterElement<string>
        {
		    /// ticket itemのid
            public string id;
            public int days;
            public int firstHc;
            public int defaultHc;
            public int exchangeType;

            public string GetKey()
            {
                return id;
            }
        }
    }
}
