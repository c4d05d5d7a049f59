using System;

using RALMEDEX.DASLib.Command;
using Xunit;

namespace RALMEDEX.DASLib.Tests
{
	public class PacketTests
	{
		/// <summary> a reply laid out as ToBytes writes a packet: 16-bit fields high byte first </summary>
		private static byte[] Reply(byte status, ushort declaredLength, params byte[] payload)
		{
			// start byte 0xFA, type 3, command 0x12, status, group 1, device 2, length, sequence
			// 0x1234, header CRC; the CRC bytes are fixed, not computed from the other fields
			byte[] header = { 0xFA, 3, 0x12, status, 1, 2, (byte)(declaredLength >> 8), (byte)declaredLength, 0x12, 0x34, 0xE1, 0xEB };
			if (payload.Length == 0)
			{
				return header;
			}
			// a payload adds its 2-byte CRC before the payload itself, e.g. 4 bytes give 12 + 2 +
			// 4 = 18
			byte[] bytes = new byte[14 + payload.Length];
			header.CopyTo(bytes, 0);
			// fixed CRC bytes for the payload 01 02 03 04
			bytes[12] = 0x89;
			bytes[13] = 0xC3;
			payload.CopyTo(bytes, 14);
			return bytes;
		}

		[Fact]
		public void BuildAndSerializeASliceCommand()
		{
			TestCommand cmd = new TestCommand(null);
			cmd.DeviceGroup = 1;
			cmd.DeviceID = 2;
			SliceCommandPacketBase packet = cmd.Packet;
			packet.SequenceNumber = 0x1234;
			packet.Parameter = new byte[4];
			packet.SetParameter(0, (Int32)0x01020304);

			// ToBytes writes whatever the CRC fields hold, so they are computed first
			packet.ComputeCRCs();

			// CRC-16-CCITT from 0xFFFF over FA 03 12 00 01 02 04 00 34 12, and over 01 02 03 04,
			// worked out by hand apart from this code.
			Assert.Equal(0xE1EB, packet.HeaderCRC);
			Assert.Equal(0x89C3, packet.ParameterCRC);
			// on the wire the length and sequence go high byte first, though the CRC above is
			// taken over them low byte first
			Assert.Equal(new byte[] { 0xFA, 3, 0x12, 0, 1, 2, 0x00, 0x04, 0x12, 0x34, 0xE1, 0xEB, 0x89, 0xC3, 1, 2, 3, 4 },
				packet.ToBytes());
		}

		[Fact]
		public void EmptyPayloadSendsHeaderOnly()
		{
			TestPacket packet = new TestPacket();
			packet.Type = (CommandPacketBase.CommandType)3;
			packet.SetCommand(0x12, "Echo");
			packet.DeviceGroup = 1;
			packet.DeviceID = 2;
			packet.SequenceNumber = 0x1234;

			packet.ComputeCRCs();

			Assert.Equal(0x2B1A, packet.HeaderCRC);
			// with no payload the parameter CRC stays at its starting value 0xFFFF and is not
			// written: the packet is the 12-byte header alone
			Assert.Equal(0xFFFF, packet.ParameterCRC);
			Assert.Equal(new byte[] { 0xFA, 3, 0x12, 0, 1, 2, 0, 0, 0x12, 0x34, 0x2B, 0x1A }, packet.ToBytes());

			TestPacket read = new TestPacket(Reply(0, 0));
			// a zero declared length reads as an empty payload, not null
			Assert.Empty(read.Parameter);
			Assert.Equal(CommandPacketBase.PacketState.OK, read.VerifyPacket(read.OriginalBytes));
		}

		[Fact]
		public void ReadAReceivedPacket()
		{
			byte[] bytes = Reply(0x24, 4, 1, 2, 3, 4);
			TestPacket packet = new TestPacket(bytes);

			Assert.Equal((CommandPacketBase.CommandType)3, packet.Type);
			Assert.Equal(0x12, packet.GetCommand());
			Assert.Equal(CommandPacketBase.CommandStatus.StatusAttributeNotRegistered, packet.Status);
			Assert.Equal(1, packet.DeviceGroup);
			Assert.Equal(2, packet.DeviceID);
			Assert.Equal(4, packet.ParameterLength);
			Assert.Equal(0x1234, packet.SequenceNumber);
			Assert.Equal(0xE1EB, packet.HeaderCRC);
			Assert.Equal(0x89C3, packet.ParameterCRC);
			Assert.Equal(new byte[] { 1, 2, 3, 4 }, packet.Parameter);
			packet.GetParameter(0, out Int32 value);
			Assert.Equal(0x01020304, value);

			Assert.Equal(CommandPacketBase.PacketState.OK, packet.VerifyPacket(bytes));
			Assert.Equal(bytes, packet.ToBytes());
		}

		[Fact]
		public void VerifyPacketRejectsShortAndForeignBuffers()
		{
			TestPacket packet = new TestPacket();
			byte[] bytes = Reply(0, 4, 1, 2, 3, 4);

			// 11 bytes are short of the 12-byte header; 17 bytes are short of the 18 that a
			// declared length of 4 needs
			Assert.Equal(CommandPacketBase.PacketState.TooShort, packet.VerifyPacket(new byte[11]));
			Assert.Equal(CommandPacketBase.PacketState.TooShort, packet.VerifyPacket(bytes[..17]));
			// null is Unknown rather than TooShort, as is any buffer not starting with 0xFA
			Assert.Equal(CommandPacketBase.PacketState.Unknown, packet.VerifyPacket(null));
			bytes[0] = 0xFB;
			Assert.Equal(CommandPacketBase.PacketState.Unknown, packet.VerifyPacket(bytes));
		}

		[Fact]
		public void BufferShorterThanItsDeclaredLengthLeavesThePayloadEmpty()
		{
			// the declared length is still taken from the header, but the payload stays
			// zero-filled and its CRC 0
			TestPacket packet = new TestPacket(Reply(0, 4, 1, 2, 3, 4)[..17]);

			Assert.Equal(4, packet.ParameterLength);
			Assert.Equal(new byte[4], packet.Parameter);
			Assert.Equal(0, packet.ParameterCRC);
		}

		[Fact]
		public void ReadersTakeIntegersAndDoublesMostSignificantByteFirst()
		{
			// 30 = 2 + 4 + 8 + 8 + 4 + 4 bytes for the values laid out below
			TestPacket packet = new TestPacket(Reply(0, 30,
				0xFF, 0xFE,
				0xFF, 0xFF, 0xFF, 0xFE,
				0x80, 0, 0, 0, 0, 0, 0, 1,
				0x3F, 0xF8, 0, 0, 0, 0, 0, 0,
				0, 0, 0xC0, 0x3F,
				1, 2, 0x41, 0x42));

			packet.GetParameter(0, out Int16 int16);
			packet.GetParameter(0, out UInt16 uint16);
			packet.GetParameter(2, out Int32 int32);
			packet.GetParameter(2, out UInt32 uint32);
			packet.GetParameter(6, out Int64 int64);
			packet.GetParameter(6, out UInt64 uint64);
			packet.GetParameter(14, out Double dbl);
			// unlike the double, the Single is stored low byte first: 00 00 C0 3F is 0x3FC00000,
			// which is 1.5f
			packet.GetParameter(22, out Single single);
			packet.GetParameter(26, out Boolean on);
			// only the byte value 1 reads as true; 2 reads as false
			packet.GetParameter(27, out Boolean notOne);
			packet.GetParameter(27, out Byte b);

			Assert.Equal(-2, int16);
			Assert.Equal(0xFFFE, uint16);
			Assert.Equal(-2, int32);
			Assert.Equal(0xFFFFFFFEu, uint32);
			Assert.Equal(Int64.MinValue + 1, int64);
			Assert.Equal(0x8000000000000001UL, uint64);
			Assert.Equal(1.5, dbl);
			Assert.Equal(1.5f, single);
			Assert.True(on);
			Assert.False(notOne);
			Assert.Equal(2, b);
		}

		[Fact]
		public void WritersPutTheMostSignificantByteFirst()
		{
			TestPacket packet = new TestPacket();
			// 37 = 2 + 2 + 4 + 4 + 8 + 8 + 8 + 1 bytes, each value written at the next free offset
			packet.Parameter = new byte[37];

			packet.SetParameter(0, (Int16)(-2));
			packet.SetParameter(2, (UInt16)0x0102);
			packet.SetParameter(4, (Int32)(-2));
			packet.SetParameter(8, (UInt32)0x01020304);
			packet.SetParameter(12, Int64.MinValue + 1);
			packet.SetParameter(20, 0x0102030405060708UL);
			packet.SetParameter(28, 1.5);
			packet.SetParameter(36, true);

			Assert.Equal(new byte[] {
				0xFF, 0xFE, 1, 2,
				0xFF, 0xFF, 0xFF, 0xFE, 1, 2, 3, 4,
				0x80, 0, 0, 0, 0, 0, 0, 1,
				1, 2, 3, 4, 5, 6, 7, 8,
				0x3F, 0xF8, 0, 0, 0, 0, 0, 0,
				1 }, packet.Parameter);
		}

		[Fact]
		public void StringsEndAtTheirTerminatorOrThePayload()
		{
			TestPacket packet = new TestPacket();
			packet.Parameter = new byte[7];
			packet.Parameter[6] = 0x5A;

			// a string is written with a 0 terminator after it, so "AB" takes offsets 0 to 2
			packet.SetParameter(0, "AB");
			// a char and a Byte take one byte each; offset 5 keeps its 0, ending "CD" before the
			// 0x5A
			packet.SetParameter(3, 'C');
			packet.SetParameter(4, (Byte)'D');

			Assert.Equal(new byte[] { 0x41, 0x42, 0, 0x43, 0x44, 0, 0x5A }, packet.Parameter);
			packet.GetParameter(0, out String first);
			packet.GetParameter(3, out String second);
			Assert.Equal("AB", first);
			Assert.Equal("CD", second);

			// with no terminator the read stops at the end of the payload
			packet.Parameter = new byte[] { 0x45, 0x46 };
			packet.GetParameter(0, out String unterminated);
			Assert.Equal("EF", unterminated);
		}
	}
}
