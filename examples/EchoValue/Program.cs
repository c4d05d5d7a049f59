using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

using RALMEDEX.DASLib.Command;
using RALMEDEX.DASLib.Communication;
using RALMEDEX.DASLib.Stubs;

namespace RALMEDEX.DASLib.Examples
{
	/// <summary> the concrete packet a caller writes </summary>
	class ValuePacket : SliceCommandPacketBase
	{
		/// <summary>
		/// shared by every ValuePacket, so two commands never reuse a number within one run;
		/// Interlocked keeps concurrent commands from drawing the same one
		/// </summary>
		private static int lastSequenceNumber;

		public ValuePacket()
		{
		}

		public ValuePacket(byte[] bytes) : base(bytes)
		{
		}

		public override object ConvertByteToCommandType(byte b)
		{
			return (CommandType)b;
		}

		public override void GetNextSequenceNumber()
		{
			// the int keeps counting but the cast wraps, e.g. the 65536th call gives sequence
			// number 0
			SequenceNumber = (ushort)Interlocked.Increment(ref lastSequenceNumber);
		}
	}

	/// <summary> a command that sends one Int32 to slice 1; the stand-in recorder sends it back </summary>
	class EchoValueCommand : SliceCommandBase
	{
		public EchoValueCommand(ICommunication sock, Int32 value) : base(sock)
		{
			command = new ValuePacket();
			command.Type = (CommandPacketBase.CommandType)1;
			command.SetCommand(0x20, "Echo value");
			command.DeviceID = 1;
			// the payload must be sized before SetParameter writes into it: 4 bytes for one Int32
			// at offset 0
			command.Parameter = new byte[4];
			command.SetParameter(0, value);
		}

		public Int32 Value
		{
			get
			{
				// reads the first four bytes of the reply, so it means something only after an
				// execute has filled response
				response.GetParameter(0, out Int32 value);
				return value;
			}
		}

		protected override CommandPacketBase GetCommandPacket(byte[] buffer)
		{
			return new ValuePacket(buffer);
		}

		protected override CommandPacketBase GetCommandPacket()
		{
			return new ValuePacket();
		}
	}

	static class Program
	{
		static void Main()
		{
			Trace.Listeners.Add(new ConsoleTraceListener());
			StandInRecorder recorder = new StandInRecorder("stand-in recorder", new Dictionary<byte, string> { { 1, "SN-0001" } });

			foreach (Int32 value in new Int32[] { 42, -7 })
			{
				EchoValueCommand cmd = new EchoValueCommand(recorder, value);
				cmd.SyncExecute();
				Console.WriteLine("SyncExecute({0}): {1}, value {2}", value, cmd.ResponseStatus, cmd.Value);
			}

			ManualResetEvent done = new ManualResetEvent(false);
			EchoValueCommand asyncCmd = new EchoValueCommand(recorder, 1234);
			// Execute returns before the reply arrives; the callback runs later and StopReceiving
			// ends the receive
			asyncCmd.Execute(delegate (ICommandReport report)
			{
				Console.WriteLine("Execute: {0}, callback object \"{1}\", value {2}", report.Status, report.CallbackObject, asyncCmd.Value);
				done.Set();
				return CommandReceiveAction.StopReceiving;
			}, "first async");
			// keeps Main from ending before the callback has printed
			done.WaitOne();

			try
			{
				// Execute refuses a null callback with ArgumentException before anything is sent
				new EchoValueCommand(recorder, 0).Execute(null, null);
			}
			catch (ArgumentException ex)
			{
				Console.WriteLine("Execute with no callback: " + ex.Message);
			}
		}
	}
}
