/*
 * Packs and unpacks a binary message with a fixed 64-byte header, a 6-byte payload prefix and
 * payload data, all integer fields in network byte order. It also keeps a locked pool of reusable
 * packet objects. Pack writes every packet field into a caller buffer, then stamps a SHA-1 digest
 * into the header, computed over the rest of the buffer plus a seed given at construction. UnPack
 * reads the fields back and copies the payload into a caller buffer. hashLock guards the shared
 * SHA1Managed and listLock guards the pool.
 */
using System;
using System.Net;
using System.Text;
using System.Security.Cryptography;
using System.Collections.Generic;

namespace Izanagi.Common
{
	public class IzanagiProtocol
	{
		//Payload total lens(include type)
		public const int IzanagiTotallenSize = 4;
		
		//Session msg id	
		public const int IzanagiMessageIDSize = 4;
		public const int IzanagiCommandTypeSize   = 2;
		
		//Command groups, produded by both request and response.
		public const int IzanagiCommandGroupSize  = 2;
		
		//Request commands
		public const int IzanagiCommandCodeSize   = 4;
		public const int IzanagiPlayerIDSize      = 8;
		public const int IzanagiReservedSize      = 8;
		public const int IzanagiSerialSize        = 12;
		public const int IzanagiHashSize		  = 20; // package protection
		
		public const int IzanagiPayloadLenSize    = 4;
		public const int IzanagiPayloadTypeSize   = 2;
		public const int IzanagiOffsetSize        = 0;
		/// <summary>
		/// Header layout by offset: 0 length (4), 4 message id (4), 8 command type (2), 10 group
		/// (2), 12 code (4), 16 player id (8), 24 reserved (8), 32 serial (12), 44 digest (20). The
		/// payload length (4) sits at 64, payload type (2) at 68, and data starts at 70.
		/// </summary>
		public const int IzanagiOffsetMessageID          = 4;
		public const int IzanagiOffsetCommandType 	 = 8;
		public const int IzanagiOffsetCommandGroup	 = 10;
		public const int IzanagiOffsetCommandCode		 = 12;
		public const int IzanagiOffsetPlayerID			 = 16;
		public const int IzanagiOffsetReserved 				= 24;
		public const int IzanagiOffsetSerial    			  	= 32;
		public const int IzanagiOffsetHash						= 44;
		public const int IzanagiOffsetPayloadLen  				= 64;
		public const int IzanagiOffsetPayloadType 				= 68;
		public const int IzanagiOffsetPayloadVal 				= 70;
		/// <summary>
		/// The header ends where the digest ends (44 + 20 = 64), so the payload length field is the
		/// first byte after it.
		/// </summary>
		public const int IzanagiHeaderSize 				= 64;

		public const int SendTimeStampOffset = 0;
		public const int RecvTimeStampOffset = 8;

		/// <summary>
		/// Packets created up front. The pool can grow past this count, because FreePacket accepts
		/// back the fallback packets AllocatePacket creates.
		/// </summary>
		const int PacketPoolSize = 512;

		List<IzanagiPacket> pktList = null;
		readonly object listLock = new object();

		SHA1Managed sha1Managed = null;
		/// <summary>
		/// Appended to every digest. The constructor copies the whole seed array into one of
		/// seedLen bytes, so seed must not be longer than seedLen.
		/// </summary>
		byte[] sha1Seed = null;
		int    sha1SeedLen = 0;

		readonly object hashLock = new object();

		public IzanagiProtocol(byte[] seed, int seedLen)
		{
			IzanagiLog.PrintMessage ("Construct IzanagiProtocol");

			pktList = new List<IzanagiPacket>();

			for (int i=0; i<PacketPoolSize; i++) {
					IzanagiPacket pkt = new IzanagiPacket();

					pktList.Add(pkt);
			}

			sha1Managed = new SHA1Managed();

			sha1Seed = new byte[seedLen];
			seed.CopyTo(sha1Seed, 0);
			sha1SeedLen = seedLen;
		}

		/// <summary>
		/// Only drops references and logs; nothing is disposed.
		/// </summary>
		~IzanagiProtocol() {
			sha1Managed = null;
			sha1Seed = null;
			pktList = null;

			IzanagiLog.PrintMessage ("Dispose IzanagiProtocol");
		}

		//allocate packet
		public IzanagiPacket AllocatePacket()
		{
			IzanagiPacket pkt = null;

			// When the pool is empty, a new packet is created and returned instead of failing.
			// Otherwise the first pooled packet is removed under the lock and initialised after
			// the lock is released.
			lock (listLock) {
				if(pktList.Count == 0) {
					IzanagiLog.PrintMessage("No available packet left.");

					pkt = new IzanagiPacket();
					pkt.Init();

					return pkt;
				}
		
				pkt = pktList[0];
				pktList.Remove(pkt);
			}

			pkt.Init();

			return pkt;
		}
		//free packet
		public void FreePacket(IzanagiPacket pkt)
		{
			// Clear runs outside the lock, before the packet is visible to AllocatePacket again.
			pkt.Clear ();

			lock (listLock) {
				pktList.Add (pkt);
			}
		}

		//************the following are private methods***************
		private byte[] GetCryptoDigest(byte[] buffer){
			// Hashes bytes 0 to 43 and skips the 20-byte digest slot at 44 to 63. It then hashes
			// everything from 64 to the buffer's end when more than 6 bytes follow the header, and
			// always finishes with the seed. Skipping the slot lets Pack write the digest into the
			// same buffer it was computed from. Example: a 70-byte buffer has only 6 bytes past
			// the header, so only bytes 0 to 43 and the seed are hashed. The output arrays only
			// satisfy TransformBlock and are discarded; callers must hold hashLock.
			try {
				//---reset hash management
				sha1Managed.Initialize ();

				//---do transform block
				int transformCount = buffer.Length - IzanagiHeaderSize;
				int offset1 = IzanagiOffsetHash;
				byte[] output = new byte[offset1];
				sha1Managed.TransformBlock (buffer, 0, offset1, output, 0);

				if (transformCount > 6) {
					output = new byte[transformCount];
					sha1Managed.TransformBlock (buffer, IzanagiHeaderSize, transformCount, output, 0);
				}

			} catch (Exception ex) {
				// The exception is logged, and the digest is still finished with the seed over
				// whatever was already fed in.
				IzanagiLog.PrintMessage ("Error : " + ex.Message);
			}

			sha1Managed.TransformFinalBlock (sha1Seed, 0, sha1SeedLen);
		
			return sha1Managed.Hash;
		}
		private bool SetCryptoDigest(byte[] buffer){
			lock (hashLock) {
				// Computes the digest under hashLock and writes its 20 bytes into the slot at 44,
				// the bytes the digest skipped.
				byte[] digest = GetCryptoDigest (buffer);

				//---set hash
				Buffer.BlockCopy (digest, 0, buffer, IzanagiOffsetHash, IzanagiHashSize);
				IzanagiLog.PrintMessage ("    Set Digest : " + IzanagiLog.BytesToStr (digest));

			}
			return true;
		}
		private bool VerifyCryptoDigest(byte[] buffer, int offset = 0){
			//sha1 op for buffer is not thread safe
			//-- start protected atomic operation --
			lock (hashLock) {
				//get digest - self
				byte[] digest = GetCryptoDigest (buffer);
				IzanagiLog.PrintMessage ("    Verify Digest : " + IzanagiLog.BytesToStr (digest));
				//compare - src vs self
				for (int i = 0; i < IzanagiHashSize; i++) {
					// Compares the 20 stored bytes at offset + 44 with the recomputed digest and
					// stops at the first difference.
					if (digest [i] != buffer [offset + IzanagiOffsetHash + i]) {
						IzanagiLog.PrintMessage ("Hash Verification Failure!!");
						return false;
					}
				}
			}
			//-- release atomic operation --
			return true;
		}
		//pack
		public void Pack(byte[] buffer, IzanagiPacket pkt)
		{
			// Each integer is converted to big-endian before GetBytes, so the copied bytes are in
			// network order on any host. The casts fix the widths: 32 bits for id and code, 16 for
			// type, group and data type, 64 for player id.
			byte[] payloadLen			= BitConverter.GetBytes(IPAddress.HostToNetworkOrder(pkt.PacketLength));   //4
			byte[] msgID          = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((Int32)pkt.MessageID));	   //4
			byte[] cmdType           = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((Int16)pkt.CommandType));//2
			byte[] cmdGroup        = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((Int16)pkt.CommandGroup));//2
			byte[] cmdCode        = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((Int32)pkt.CommandCode));	   //4
			byte[] playerID			= BitConverter.GetBytes(IPAddress.HostToNetworkOrder((Int64)pkt.PlayerID));  //8

			// Always written as 8 zero bytes.
			byte[] reservedID		= new byte[IzanagiReservedSize];

			byte[] serial			= pkt.Serial;	//12
			byte[] payloadDataLen   = BitConverter.GetBytes (IPAddress.HostToNetworkOrder (pkt.PayloadLength));
			byte[] payloadDataType  = BitConverter.GetBytes (IPAddress.HostToNetworkOrder((Int16)pkt.DataType));
			byte[] payloadData		 = pkt.Data;

			Buffer.BlockCopy(payloadLen					,0,buffer,IzanagiOffsetSize,sizeof(UInt32));
			Buffer.BlockCopy(msgID			,0, buffer, IzanagiOffsetMessageID, sizeof(UInt32));

			Buffer.BlockCopy(cmdType	,0,buffer,IzanagiOffsetCommandType,sizeof(Byte)*IzanagiCommandTypeSize);
			Buffer.BlockCopy(cmdGroup	,0, buffer, IzanagiOffsetCommandGroup, sizeof(Byte) * IzanagiCommandGroupSize);
			Buffer.BlockCopy(cmdCode	,0, buffer, IzanagiOffsetCommandCode, sizeof(UInt32));
			Buffer.BlockCopy(playerID	,0, buffer, IzanagiOffsetPlayerID, sizeof(UInt64));
			Buffer.BlockCopy(reservedID	,0, buffer, IzanagiOffsetReserved, sizeof(UInt64));
			
			// A null serial leaves bytes 32 to 43 as they already were in the buffer.
			if(serial !=null)
			{
				Buffer.BlockCopy(serial	,0, buffer, IzanagiOffsetSerial, sizeof(Byte)*IzanagiSerialSize);
			}

			Buffer.BlockCopy(payloadDataLen		,0, buffer, IzanagiOffsetPayloadLen, sizeof(UInt32));
			Buffer.BlockCopy(payloadDataType	,0, buffer, IzanagiOffsetPayloadType, sizeof(UInt16));

			// Copies DataLength bytes to offset 70, so the buffer must hold at least 70 +
			// DataLength bytes. The digest is set after this because it reads the filled buffer.
			if(payloadData !=null)
			{
				Buffer.BlockCopy(payloadData	,0, buffer, IzanagiOffsetPayloadVal, pkt.DataLength);
			}

			//set digest
			SetCryptoDigest(buffer);	
		}
		public bool UnPack(byte[] buffer, IzanagiPacket pkt, byte[] dataBuffer)
		{
			int offset = 0;
			return UnPack(buffer, offset,pkt,dataBuffer);
		}
		/// <summary>
		/// Payload bytes are copied only when the length from the first header field is non-zero
		/// and a data buffer is given; dataBuffer must then hold that many bytes. DataLength
		/// instead comes from the field at 64, so the two lengths are read from different fields.
		/// pkt.Serial must already be an array of at least 12 bytes. The digest is not checked
		/// here, and the method returns true whenever it does not throw.
		/// </summary>
		public bool UnPack(byte[] buffer, int offset, IzanagiPacket pkt, byte[] dataBuffer)
		{

			int payloadLength = GetPayloadLength (buffer, offset);

			if (payloadLength != 0 && dataBuffer != null)
				Buffer.BlockCopy (buffer, offset + IzanagiOffsetPayloadVal, dataBuffer, 0, payloadLength);
			
			pkt.MessageID = (uint)IPAddress.NetworkToHostOrder ((int)BitConverter.ToUInt32 (buffer, offset + IzanagiOffsetMessageID));
			pkt.CommandType = (ushort)IPAddress.NetworkToHostOrder (BitConverter.ToInt16 (buffer, offset + IzanagiOffsetCommandType));
			pkt.CommandGroup = (ushort)IPAddress.NetworkToHostOrder (BitConverter.ToInt16 (buffer, offset + IzanagiOffsetCommandGroup));
			pkt.CommandCode =	(uint)IPAddress.NetworkToHostOrder (BitConverter.ToInt32 (buffer, offset + IzanagiOffsetCommandCode));
			pkt.PlayerID = (ulong)IPAddress.NetworkToHostOrder (BitConverter.ToInt64 (buffer, offset + IzanagiOffsetPlayerID));

			int totalLength = IPAddress.NetworkToHostOrder (BitConverter.ToInt32 (buffer, offset + IzanagiOffsetPayloadLen));

			// Subtracts the field's own 6-byte prefix: a value of 26 gives a DataLength of 20.
			pkt.DataLength = (totalLength - IzanagiPayloadLenSize - IzanagiPayloadTypeSize);
			pkt.DataType = (ushort)IPAddress.NetworkToHostOrder (BitConverter.ToInt16 (buffer, offset + IzanagiOffsetPayloadType));

			pkt.Data = dataBuffer;
			
			Buffer.BlockCopy (buffer, offset + IzanagiOffsetSerial, pkt.Serial, 0, IzanagiSerialSize);

			return true;
		}
		/* static method */
		public static int GetPayloadLength(byte[] buffer){
			return GetPayloadLength (buffer, 0);
		}
		/// <summary>
		/// Length left after the header and the 6-byte prefix: a total of 100 gives 100 - 4 - 2 -
		/// 64 = 30.
		/// </summary>
		public static int GetPayloadLength(byte[] buffer, int offset){
			return GetProtocolDataLength(buffer, offset) - IzanagiPayloadLenSize - IzanagiPayloadTypeSize - IzanagiHeaderSize  ;
		}
		public static int GetProtocolDataLength (byte[] buffer){
			return GetProtocolDataLength(buffer, 0);
		}
		/// <summary>
		/// Reads the first 4 bytes and clears the first buffer byte before converting from network
		/// order. That byte is the low byte of the read value on a little-endian host and the high
		/// byte on a big-endian one, so both masks clear the same byte. The result is the
		/// big-endian value of bytes 1 to 3: bytes 00 00 01 00 give 256.
		/// </summary>
		public static int GetProtocolDataLength (byte[] buffer, int offset){
			UInt32 totalLength = BitConverter.ToUInt32 (buffer, offset);
			if (BitConverter.IsLittleEndian) {
				totalLength &= 0xFFFFFF00;
			} else {
				totalLength &= 0x00FFFFFF;
			}

			return IPAddress.NetworkToHostOrder ((int)totalLength);
		}

	}
}
