using System;

namespace Izanagi.Common
{
	/// <summary>
	/// One frame: the header fields and the payload that IzanagiProtocol packs and unpacks.
	/// Packets are pooled, so Init and Clear reset every field.
	/// </summary>
	public class IzanagiPacket
	{
		public uint MessageID { get; set; }
		public ushort CommandType { get; set; }
		public ushort CommandGroup { get; set; }
		public uint CommandCode { get; set; }
		public ulong PlayerID { get; set; }
		public ushort DataType { get; set; }

		// UnPack copies into it, so it is always allocated.
		public byte[] Serial { get; private set; }

		// Data may be a larger buffer; DataLength is how much of it is payload.
		public byte[] Data { get; set; }
		public int DataLength { get; set; }

		/// <summary>
		/// The payload length field: the data plus the length and type fields themselves.
		/// </summary>
		public int PayloadLength {
			get {
				return DataLength + IzanagiProtocol.IzanagiPayloadLenSize + IzanagiProtocol.IzanagiPayloadTypeSize;
			}
		}

		/// <summary>
		/// The whole frame: the header plus the payload.
		/// </summary>
		public int PacketLength {
			get {
				return IzanagiProtocol.IzanagiHeaderSize + PayloadLength;
			}
		}

		public IzanagiPacket()
		{
			Serial = new byte[IzanagiProtocol.IzanagiSerialSize];
		}

		public void Init()
		{
			Clear();
		}

		public void Clear()
		{
			MessageID = 0;
			CommandType = 0;
			CommandGroup = 0;
			CommandCode = 0;
			PlayerID = 0;
			DataType = 0;
			Array.Clear(Serial, 0, Serial.Length);
			Data = null;
			DataLength = 0;
		}
	}
}
