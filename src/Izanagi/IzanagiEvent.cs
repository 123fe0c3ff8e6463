/*
 * Three small holder types wrap data for delivery elsewhere. EventInfo carries a ClientEvent,
 * RecvInfo carries an IzanagiPacket, and SendInfo pairs a byte size with a send id. Each type sets
 * its fields once in its constructor and exposes them only through read-only properties.
 */
using UnityEngine;
using Izanagi.Common;
using Jalsato.Service.Common;

namespace Izanagi {
	public class EventInfo 
	{
		private ClientEvent ev;
	
		public EventInfo( ClientEvent ev ){
			this.ev = ev;
		}	

	
		/// <summary>
		/// send to izanagi to message or connect etc..
		/// </summary>
		/// <value>
		/// The client event.
		/// </value>
		public ClientEvent Event {
			get {
				return ev;
			}
		}
	
	}


	public class RecvInfo 
	{

		private Izanagi.Common.IzanagiPacket pkt;
	
		public RecvInfo( Izanagi.Common.IzanagiPacket pkt )
		{
			this.pkt = pkt;
		}
	
		public Izanagi.Common.IzanagiPacket Pkt {
			get {
				return pkt;
			}
		}
	
	}


	public class SendInfo
	{
		private int size;

		private int sendId;

		public SendInfo( int size, int sendId ){
			this.size = size;
			this.sendId = sendId;
		}

		public int Size {
			get {
				return size;
			}
		}

		public int SendId {
			get {
				return sendId;
			}
		}

	}
}
