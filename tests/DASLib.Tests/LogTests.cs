using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

using RALMEDEX.DASLib.Command;
using RALMEDEX.DASLib.Stubs;
using Xunit;

namespace RALMEDEX.DASLib.Tests
{
	public class LogTests
	{
		/// <summary> the one-line log entry a caller derives </summary>
		private class TestLogEntry : CommandLogEntryBase
		{
			public TestLogEntry(CommandPacketBase command) : base(command)
			{
			}
		}

		[Fact]
		public void CommandsAreLoggedThroughTrace()
		{
			StandInRecorder recorder = new StandInRecorder("log test link", new Dictionary<byte, string> { { 2, "SN-LOG" } });
			TestCommand logged = new TestCommand(recorder, "Logged probe");
			logged.DeviceID = 2;
			TestCommand silent = new TestCommand(recorder, "Silent probe");
			silent.DeviceID = 2;
			// LogCommands false keeps this command out of the trace entirely
			silent.LogCommands = false;
			StringWriter log = new StringWriter();
			TextWriterTraceListener listener = new TextWriterTraceListener(log);
			Trace.Listeners.Add(listener);
			try
			{
				logged.SyncExecute();
				silent.SyncExecute();
			}
			finally
			{
				// Trace.Listeners is process-wide, so the listener comes off even if a run fails,
				// or later tests would write into this log
				Trace.Listeners.Remove(listener);
			}

			// sequence numbers are logged as eight digits, e.g. 5 as 00000005
			string sequence = logged.Packet.SequenceNumber.ToString("00000000");
			Assert.Contains("->  3 - Logged probe [" + sequence + "], SN-LOG, log test link", log.ToString());
			// the elapsed time may use a dot or a comma, so the check holds under any culture
			Assert.Matches(@"<-  3 - Logged probe \[" + sequence + @"\] - \([0-9.,]+ms\), SN-LOG", log.ToString());
			Assert.DoesNotContain("Silent probe", log.ToString());
		}

		[Fact]
		public void StatusLabelsStandAtTheirStatusValues()
		{
			string[] labels = CommandPacketBase.StatusLabels;

			// one label for each byte status value; values with no label of their own read
			// "Unknown status", including 255
			Assert.Equal(256, labels.Length);
			Assert.Equal("Incorrect attribute number", labels[(int)CommandPacketBase.CommandStatus.StatusAttributeInvalidNumber]);
			Assert.Equal("Error starting a multiple block write", labels[(int)CommandPacketBase.CommandStatus.StatusSDUnableToStartMultipleBlockWrite]);
			Assert.Equal("Error flushing the last block of a multiple block write", labels[(int)CommandPacketBase.CommandStatus.StatusSDUnableToFlushWriteBlock]);
			Assert.Equal("Invalid switch number", labels[(int)CommandPacketBase.CommandStatus.StatusSwitchNumberInvalid]);
			Assert.Equal("Slicebus header CRC was invalid", labels[(int)CommandPacketBase.CommandStatus.StatusSlicebusInvalidHeaderCRC]);
			Assert.Equal("The requested sensor range is larger than supported", labels[(int)CommandPacketBase.CommandStatus.StatusSetupRequestedSensorRangeTooLarge]);
			Assert.Equal("Unknown status", labels[(int)CommandPacketBase.CommandStatus.StatusSetupCALDACOutputExceeded]);
			Assert.Equal("Unknown status", labels[255]);
		}

		[Fact]
		public void StatusStringAndResponseStatus()
		{
			StandInRecorder recorder = new StandInRecorder("link", new Dictionary<byte, string>());
			recorder.ReplyStatus = CommandPacketBase.CommandStatus.StatusAttributeNotRegistered;
			TestCommand cmd = new TestCommand(recorder);

			// before any run ResponseStatus is StatusNoResponse
			Assert.Equal("The command is not implemented (0x00000007)", cmd.StatusString);
			Assert.Equal(CommandPacketBase.CommandStatus.StatusNoResponse, cmd.ResponseStatus);
			cmd.SyncExecute();
			Assert.Equal(CommandPacketBase.CommandStatus.StatusAttributeNotRegistered, cmd.ResponseStatus);
		}

		[Fact]
		public void LogEntryHasHeaderCommandAndResponseLines()
		{
			TestPacket packet = new TestPacket();
			packet.SequenceNumber = 42;
			packet.Status = CommandPacketBase.CommandStatus.StatusInvalidCRC;
			TestLogEntry entry = new TestLogEntry(packet);

			entry.TagCommonCommandData("Echo");
			entry.TagCommonResponseData("Echo");

			// the entry is one line per field in this order: header, entry type, response status,
			// timestamp
			string[] lines = entry.ToString().Split(Environment.NewLine);
			// the header wraps the sequence number padded to eight digits
			Assert.Equal("=== 00000042 ===", lines[0]);
			Assert.Equal("Log Entry Type:\t\tEcho command", lines[1]);
			Assert.Equal("Response Status:\t\tStatusInvalidCRC", lines[2]);
			Assert.StartsWith("Response Timestamp:\t", lines[3]);
		}
	}
}
