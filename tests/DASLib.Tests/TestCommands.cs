using System;

using RALMEDEX.DASLib.Command;
using RALMEDEX.DASLib.Communication;

namespace RALMEDEX.DASLib.Tests
{
	/// <summary> the concrete packet a caller writes </summary>
	public class TestPacket : SliceCommandPacketBase
	{
		public TestPacket()
		{
		}

		public TestPacket(byte[] bytes) : base(bytes)
		{
		}

		public override object ConvertByteToCommandType(byte b)
		{
			return (CommandType)b;
		}

		public override void GetNextSequenceNumber()
		{
			// counting up from the packet's own value lets the tests expect exactly one more after
			// a retry; 65535 wraps to 0
			SequenceNumber++;
		}
	}

	/// <summary> the concrete command a caller writes: type 3, command 0x12 </summary>
	public class TestCommand : SliceCommandBase
	{
		public TestCommand(ICommunication sock, string description = "Echo", int timeoutMillisec = Default_IO_Timeout)
			: base(sock, timeoutMillisec)
		{
			command = new TestPacket();
			// type 3 and command 0x12 match the header bytes PacketTests writes for its replies
			command.Type = (CommandPacketBase.CommandType)3;
			command.SetCommand(0x12, description);
		}

		public SliceCommandPacketBase Packet
		{
			// exposes the protected packets so tests can set the request and read the reply
			get { return command; }
		}

		public SliceCommandPacketBase Reply
		{
			get { return response; }
		}

		/// <summary>
		/// replies are parsed through this override, so they come back as TestPacket
		/// </summary>
		protected override CommandPacketBase GetCommandPacket(byte[] buffer)
		{
			return new TestPacket(buffer);
		}

		protected override CommandPacketBase GetCommandPacket()
		{
			return new TestPacket();
		}
	}
}
