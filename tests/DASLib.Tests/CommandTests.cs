using System;
using System.Collections.Generic;
using System.Threading;

using RALMEDEX.DASLib.Command;
using RALMEDEX.DASLib.Communication;
using RALMEDEX.DASLib.Stubs;
using Xunit;

namespace RALMEDEX.DASLib.Tests
{
	public class CommandTests
	{
		private static StandInRecorder Recorder()
		{
			return new StandInRecorder("test link", new Dictionary<byte, string> { { 2, "SN-2" } });
		}

		/// <summary>
		/// each command carries a 10-byte payload: an Int64 at offset 0 and a UInt16 at offset 8
		/// </summary>
		private static TestCommand Command(StandInRecorder recorder, int timeoutMillisec = AbstractCommandBase.Default_IO_Timeout)
		{
			TestCommand cmd = new TestCommand(recorder, "Echo", timeoutMillisec);
			cmd.DeviceID = 2;
			cmd.Packet.Parameter = new byte[10];
			cmd.Packet.SetParameter(0, 0x0102030405060708L);
			cmd.Packet.SetParameter(8, (UInt16)0xBEEF);
			return cmd;
		}

		/// <summary> runs cmd with Execute and gives the report its callback got </summary>
		private static ICommandReport RunAsync(TestCommand cmd, object callbackObject = null)
		{
			ICommandReport got = null;
			ManualResetEvent done = new ManualResetEvent(false);
			cmd.Execute(delegate (ICommandReport report)
			{
				got = report;
				done.Set();
				return CommandReceiveAction.StopReceiving;
			}, callbackObject);
			// the 5 s bound turns a callback that never comes into a test failure instead of a
			// hang
			Assert.True(done.WaitOne(5000), "no callback");
			return got;
		}

		[Theory]
		[InlineData(0)]
		[InlineData(5)]
		public void SyncExecuteReturnsTheReply(int blockSize)
		{
			StandInRecorder recorder = Recorder();
			recorder.BlockSize = blockSize;
			TestCommand cmd = Command(recorder);

			cmd.SyncExecute();

			Assert.Equal(CommandPacketBase.CommandStatus.StatusNoError, cmd.ResponseStatus);
			Assert.Equal(cmd.Packet.SequenceNumber, cmd.Reply.SequenceNumber);
			Assert.Equal(2, cmd.Reply.DeviceID);
			cmd.Reply.GetParameter(0, out Int64 first);
			cmd.Reply.GetParameter(8, out UInt16 second);
			Assert.Equal(0x0102030405060708L, first);
			Assert.Equal(0xBEEF, second);
			// the link must be free again after every run, whatever the outcome; the other tests
			// check this too
			Assert.False(recorder.ExecuteIsBusy);
		}

		[Fact]
		public void ExecuteReportsSuccessToTheCallback()
		{
			StandInRecorder recorder = Recorder();
			TestCommand cmd = Command(recorder);
			object callbackObject = new object();

			ICommandReport report = RunAsync(cmd, callbackObject);

			Assert.Equal(CommandStatus.Success, report.Status);
			Assert.Same(callbackObject, report.CallbackObject);
			cmd.Reply.GetParameter(8, out UInt16 second);
			Assert.Equal(0xBEEF, second);
			Assert.False(recorder.ExecuteIsBusy);
		}

		[Fact]
		public void SyncExecuteRaisesByReplyStatus()
		{
			StandInRecorder recorder = Recorder();

			recorder.ReplyStatus = CommandPacketBase.CommandStatus.StatusInvalidModeForCommand;
			// only some reply statuses map to their own exception types: InvalidMode to
			// CommandException, Unimplemented to NotImplementedException
			CommandException mode = Assert.Throws<CommandException>(() => Command(recorder).SyncExecute());
			Assert.Equal(CommandErrorReason.InvalidMode, mode.Error);

			recorder.ReplyStatus = CommandPacketBase.CommandStatus.StatusUnimplemented;
			Assert.Throws<NotImplementedException>(() => Command(recorder).SyncExecute());

			recorder.ReplyStatus = CommandPacketBase.CommandStatus.StatusInvalidCRC;
			// xUnit's Throws matches the exact type, so other statuses must raise plain Exception,
			// with the status in Data["Status"]
			Exception other = Assert.Throws<Exception>(() => Command(recorder).SyncExecute());
			Assert.Equal(CommandPacketBase.CommandStatus.StatusInvalidCRC, other.Data["Status"]);

			recorder.ReplyStatus = CommandPacketBase.CommandStatus.StatusAttributeNotRegistered;
			TestCommand accepted = Command(recorder);
			// StatusAttributeNotRegistered is accepted: no exception, and the status stays
			// readable in ResponseStatus
			accepted.SyncExecute();
			Assert.Equal(CommandPacketBase.CommandStatus.StatusAttributeNotRegistered, accepted.ResponseStatus);
			Assert.False(recorder.ExecuteIsBusy);
		}

		[Fact]
		public void CommunicationFailuresRaiseOrReportFailure()
		{
			StandInRecorder recorder = Recorder();

			recorder.Result = CommunicationResult.ReceiveFailed;
			Assert.Equal(CommandErrorReason.ReceiveFailed, Assert.Throws<CommandException>(() => Command(recorder).SyncExecute()).Error);
			// the same failure raises from SyncExecute but reaches an Execute callback as Failure
			Assert.Equal(CommandStatus.Failure, RunAsync(Command(recorder)).Status);

			recorder.Result = CommunicationResult.SendFailed;
			Assert.Equal(CommandErrorReason.SendFailed, Assert.Throws<CommandException>(() => Command(recorder).SyncExecute()).Error);
			Assert.Equal(CommandStatus.Failure, RunAsync(Command(recorder)).Status);
			Assert.False(recorder.ExecuteIsBusy);
		}

		[Fact]
		public void NoAnswerTimesOutAfterOneRetryWithANewSequenceNumber()
		{
			StandInRecorder recorder = Recorder();
			recorder.Answers = false;
			// a 20 ms timeout keeps the two waits short
			TestCommand cmd = Command(recorder, 20);
			ushort sequence = cmd.Packet.SequenceNumber;

			Assert.Throws<TimeoutException>(() => cmd.SyncExecute());

			// TestPacket adds one per new sequence number, so exactly one retry leaves it one
			// higher
			Assert.Equal(sequence + 1, cmd.Packet.SequenceNumber);
			Assert.False(recorder.ExecuteIsBusy);
		}

		[Fact]
		public void ARunAgainReadsOnlyItsOwnReply()
		{
			StandInRecorder recorder = Recorder();
			TestCommand cmd = Command(recorder, 100);

			// the part of a reply that timed out is not joined to the next run's reply
			recorder.Damage = reply => reply[..5];
			Assert.Throws<TimeoutException>(() => cmd.SyncExecute());
			recorder.Damage = null;
			Assert.Equal(CommandStatus.Success, RunAsync(cmd).Status);
			recorder.Damage = reply => reply[..5];
			Assert.Throws<TimeoutException>(() => cmd.SyncExecute());
			recorder.Damage = null;
			cmd.SyncExecute();
			Assert.Equal(cmd.Packet.SequenceNumber, cmd.Reply.SequenceNumber);

			// a reply that is no packet is not taken for the earlier run's reply
			recorder.Damage = reply => new byte[12];
			Assert.Throws<Exception>(() => cmd.SyncExecute());
			Assert.False(recorder.ExecuteIsBusy);
		}

		[Fact]
		public void CancelRaisesOrReportsCanceled()
		{
			StandInRecorder recorder = Recorder();
			recorder.Result = CommunicationResult.Canceled;
			Assert.Throws<CanceledException>(() => Command(recorder).SyncExecute());
			Assert.Equal(CommandStatus.Canceled, RunAsync(Command(recorder)).Status);

			// a cancel while SyncExecute waits ends the wait
			recorder = Recorder();
			recorder.Answers = false;
			// the timer cancels after 50 ms, while SyncExecute is still waiting on a recorder that
			// never answers
			using (new Timer(delegate { recorder.Cancel(); }, null, 50, Timeout.Infinite))
			{
				Assert.Throws<CanceledException>(() => Command(recorder).SyncExecute());
			}
			// a later Execute on the canceled recorder also raises CanceledException rather than
			// reporting it
			Assert.Throws<CanceledException>(() => Command(recorder).Execute(delegate { return CommandReceiveAction.StopReceiving; }, null));
			Assert.False(recorder.ExecuteIsBusy);
		}

		[Fact]
		public void ExecuteChecksBeforeSending()
		{
			StandInRecorder recorder = Recorder();
			CommandCallback callback = delegate { return CommandReceiveAction.StopReceiving; };

			Assert.Throws<ArgumentException>(() => Command(recorder).Execute(null, null));
			Assert.False(recorder.ExecuteIsBusy);

			// protocol version 0 is refused before sending, by both Execute and SyncExecute
			recorder.ProtocolVersion = 0;
			Assert.Throws<Exception>(() => Command(recorder).Execute(callback, null));
			Assert.False(recorder.ExecuteIsBusy);
			Assert.Throws<Exception>(() => Command(recorder).SyncExecute());
			Assert.False(recorder.ExecuteIsBusy);

			recorder = Recorder();
			recorder.Connected = false;
			Assert.Throws<Exception>(() => Command(recorder).Execute(callback, null));
			Assert.False(recorder.ExecuteIsBusy);

			// a failure while the packet is built reaches the caller with the stack trace of its origin
			recorder = Recorder();
			TestCommand untyped = Command(recorder);
			// unboxing a null Type inside ComputeCRCs throws; the check on the stack trace
			// requires the exception to be rethrown without losing its origin
			untyped.Packet.Type = null;
			NullReferenceException unboxing = Assert.Throws<NullReferenceException>(() => untyped.Execute(callback, null));
			Assert.Contains(nameof(SliceCommandPacketBase.ComputeCRCs), unboxing.StackTrace);
			Assert.False(recorder.ExecuteIsBusy);

			recorder = Recorder();
			recorder.ReplyStatus = CommandPacketBase.CommandStatus.StatusInvalidParameter;
			// through Execute, an InvalidParameter reply becomes Failure rather than an exception
			Assert.Equal(CommandStatus.Failure, RunAsync(Command(recorder)).Status);
			Assert.False(recorder.ExecuteIsBusy);
		}
	}
}
