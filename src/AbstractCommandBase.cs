using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

using RALMEDEX.DASLib.Communication;
using RALMEDEX.Utilities;

namespace RALMEDEX.DASLib.Command
{
	/// <summary>
	/// This is the abstract base class for all commands sent from the API to the box. Run() sends the command and reports back to the user op completion.
	/// </summary>
	public abstract class AbstractCommandBase : ICommand
	{
		#region member variable declarations
		/// <summary> buffer collecting the bytes received for this command </summary>
		protected Utility.SecureQueue<byte> CommandDataBuffer;
		/// <summary> reference to the shared communication object </summary>
		protected ICommunication recorder = null;
		/// <summary> thread sync flag - used for sync commands. Thread will wait for this to set before proceeded - see threading testing page.</summary>
		protected ManualResetEvent SyncEvent;

		/// <summary> initial set of command bytes </summary>
		protected CommandPacketBase baseCommand;
		/// <summary> initial set of response bytes </summary>
		protected CommandPacketBase baseResponse;
		/// <summary> communication report from previous run (keep it for callbacks' uses) </summary>
		protected ICommunicationReport ComReport = null;
        /// <summary> definied in derived classes - <see cref="CommandPacketBase.CommandStatus"/> </summary>
        protected CommandPacketBase.CommandStatus _status;

        #endregion member variable declarations

        #region Threading thread marker setup
        protected Type ClassType;
		protected object _debuglock = new object();
		protected int current_thread_id = -1;
		protected bool ExecuteIsBusy = false;
		protected object ExecuteBusyLock = new object();
		#endregion Threading thread marker setup


		#region Abstract functions
		/// <summary>
		/// virtual call to get the proper - derived class - response command for given bytes
		/// </summary>
		protected abstract CommandPacketBase GetCommandPacket(Byte[] buffer);
        protected abstract CommandPacketBase GetCommandPacket();

		#endregion Abstract functions

		#region properties
		/// <summary> user given callback invoked on complete receipt of data</summary>
		protected CommandCallback UserCallback
		{
			get;
			set;
		}

		/// <summary>extra data put into CommandReport at complete receipt of data from box</summary>
		protected Object UserCallbackData
		{
			get;
			set;
		}

		/// <summary> flag to indicate the communication type (launched asynchronously (with callback) or synchronously (wait on thread event) </summary>
		protected bool IsSynchronous
		{
			get;
			set;
		}

		/// <summary>
		/// minimum protocol level that this command requires. Checked on Execute().
		/// </summary>
		protected int MinimumProtocolVersion
		{
			get;
			set;
		}

		/// <summary>
		/// the time that the command is executed, used for computing when data is received within a full mechanization or digitizer timeframe when AR data is being received
		/// </summary>
		protected DateTime ExecuteTime
		{
			get;
			set;
		}
		/// <summary> LogCommands read/write</summary>
		public bool LogCommands
		{
			get;
			set;
		}
		#endregion properties

		#region logging functions
		/// <summary>
		/// logging function. Decides which type of logging to use (and when to log)
		/// </summary>
		protected virtual void LogCommand(bool sending)
		{
			try
			{
                if (!LogCommands)
                {
                    return;
                }
                Utilities.Logging.APILogger.LogString(GetFormattedLogEntry(sending));
			}
			catch (Exception ex)
			{
				LogString(String.Format("threw an exception in {0}", sending ? "CommandToString()" : "ResponseToString()"));
				Utilities.Logging.APILogger.LogException(ex);
			}
		}
		protected virtual string MakeLogString(string msg)
		{
			// Each part falls back to "<unknown>" on its own, so a null recorder or baseCommand
			// still yields a usable message instead of throwing from inside error handling.
			String Name = "<unknown>";
			try { Name = recorder.ToString(); }
			catch { }
			String ClassName = "<unknown>";
			try { ClassName = GetType().FullName; }
			catch { }
			String Sequence = "<unknown>";
			try { Sequence = baseCommand.SequenceNumber.ToString(); }
			catch { }

			return String.Format(DASResource.Strings.CmdAbstractCommandGeneralFailure, Name, ClassName, msg, Sequence);
		}

		protected virtual void LogString(string msg)
		{
            Utilities.Logging.APILogger.LogString(MakeLogString(msg));
		}

		/// <summary> read property for command status</summary>
		public CommandPacketBase.CommandStatus Status
		{
			get{ return _status; }
		}

		#endregion logging function

        #region Return response helper functions
        protected void EnqueueData(Byte[] data)
		{
            CommandDataBuffer.Enqueue(data);
		}

		protected Byte[] DequeueData(bool bResetEvent)
		{
            return CommandDataBuffer.Dequeue(bResetEvent);
		}
        #endregion Return response helper functions

		#region common callback behavior functions
		/// <summary>
		/// derived class - called after base class collects all the proper data
		/// </summary>
		/// <returns> the action that the hardware abstraction layer (communication object) will take - default is to STOP (other commands use ContinueReceiving)</returns>
		protected virtual CommandReceiveAction ReceiveBlockOK(ICommunicationReport report)
		{
            #region thread marker
            // The thread marker records which thread is inside the receive handler; it is reset to
            // -1 on every path that leaves a complete or failed packet, but not on the default
            // path.
			lock(_debuglock)
			{
				current_thread_id = Thread.CurrentThread.ManagedThreadId;
			}
            #endregion thread marker

            // Incoming bytes are appended to whatever an earlier TooShort call left queued, then
            // the whole accumulated buffer is taken back out, so VerifyPacket always sees the full
            // reply so far.
            EnqueueData(report.Data);

            Byte[] data = DequeueData(false);
			// Priority holds the first byte of the reply, or 0 when nothing was received.
			Byte Priority = 0;
			if ((data != null) && (data.Length > 0))
			{
				Priority = data[0];
			}

			CommandPacketBase.PacketState retval;
			#region read to base class(es) and check we've read enough
			if (baseCommand != null)
			{
				// if outstanding command had an Execute()
				retval = this.baseCommand.VerifyPacket(data); // is response syntactically correct
            }
			else
			{
                // for an outstanding command NOT Executed!
                CommandPacketBase vPack = this.GetCommandPacket();
				retval = vPack.VerifyPacket(data);
			}
            #endregion read to base class(es) and check we've read enough

            #region packet is OK - process packet
            switch (retval)
			{
			case CommandPacketBase.PacketState.OK://whole packet is read - can process it
				// process data - this will also pull out the response string which we did not know about when data was queued
				baseResponse = GetCommandPacket(data);
				WholePackage();
                if (IsSynchronous)
				{
                    #region thread marker
					lock(_debuglock)
					{
						current_thread_id = -1;
					}
                    #endregion thread marker
                    // In synchronous mode the waiting caller reads ComReport and baseResponse
                    // itself, so no user callback is invoked here.
                    SyncEvent.Set();
                }
				else
				{
					// The busy flag is cleared before the user callback runs, so the callback can
					// start another command on the same recorder.
					recorder.ExecuteIsBusy = false;
					WholePackagePost();

                    #region thread marker
					lock(_debuglock)
					{
						current_thread_id = -1;
					}
                    #endregion thread marker
                }
				return CommandReceiveAction.StopReceiving;
            #endregion packet is OK - process packet

            case CommandPacketBase.PacketState.TooShort:
                #region thread marker
				lock(_debuglock)
				{
					current_thread_id = -1;
				}
                #endregion thread marker
                // Partial data was re-queued by DataTooShort (by default), so the next block is
                // appended to it.
                return DataTooShort(data);

            case CommandPacketBase.PacketState.Unknown:
                if (!IsSynchronous)
				{
					recorder.ExecuteIsBusy = false;

                    #region thread marker
					lock(_debuglock)
					{
						current_thread_id = -1;
					}
                    #endregion thread marker
                    return DataUnknown(report);
				}
				else
				{
					SyncEvent.Set();
					return CommandReceiveAction.StopReceiving;
				}
			default:
				return CommandReceiveAction.StopReceiving;
			}
		}

		/// <keyword>VerifyPacket</keyword>
		/// <summary>
		/// default function - data buffer of (Count) is TOO SHORT! Derived classes can expand on it via Enqueue & return ContinueReceiving!
		/// </summary>
		/// <returns>the action that the communication object should take see - <see cref="CommandReceiveAction"/> </returns>
		protected virtual CommandReceiveAction DataTooShort(byte[] dataSoFar)
		{
            // Stores the partial reply back so the next ReceiveBlockOK call can join it with the
            // next block.
            CommandDataBuffer.Enqueue(dataSoFar);
            return CommandReceiveAction.ContinueReceiving;
		}

		/// <summary>
		/// default function - root response packet was unknown type of packet
		/// </summary>
		/// <returns>the action that the communication object should take see - <see cref="CommandReceiveAction"/> </returns>
		protected virtual CommandReceiveAction DataUnknown(ICommunicationReport report)
		{
			// Requires UserCallback to be set; only reached in asynchronous mode, where Execute()
			// refuses a null callback.
			CommandReport rpt = new CommandReport(CommandStatus.Failure, UserCallbackData);
			LogString("DataUnknown: reporting failure " + report.ToString());
			UserCallback(rpt);
			return CommandReceiveAction.StopReceiving;
		}

		/// <summary>
		/// Default implementation - Received complete package from drive. No other data needed from box. Turn the bytes into a "response" object (i.e. BootResponse)
		/// </summary>
		/// <returns> always returns CommandReceiveAction.StopReceiving</returns>
		protected virtual CommandReceiveAction WholePackage()
		{
			return CommandReceiveAction.StopReceiving;
		}

		/// <summary>
		/// Default implementation - Received complete package from drive. No other data needed from box. Called after WholePackage() is done. Derived class should call back the user given function with the loaded response object (i.e. BootResponse.BootResponseValid)
		/// </summary>
		/// <returns> always returns CommandReceiveAction.StopReceiving</returns>
		protected virtual CommandReceiveAction WholePackagePost()
		{
            CommandStatus SimpleStatus = CommandStatus.Success;
			// Any status other than StatusNoError is reported to the caller as a plain Failure; the
			// detailed code only goes to the log.
			if (baseResponse.Status != CommandPacketBase.CommandStatus.StatusNoError)
			{
                Int32 numeric_status = (Int32)baseResponse.Status;
                // StatusLabels is indexed by the numeric status, so every status value must have
                // an entry in it.
                LogString("WholePackagePost: reporting failure, status==" + CommandPacketBase.StatusLabels[numeric_status] + " (0x" + numeric_status.ToString("X") + ")");

                SimpleStatus = CommandStatus.Failure;
			}
			CommandReport rpt = new CommandReport(SimpleStatus, UserCallbackData);

			return UserCallback(rpt);

		}
		#endregion derived class response handlers

		#region common callback error functions
		/// <summary>
		/// default behavior to complay with run_funcs()
		/// </summary>
		/// <returns>the action that the communication object should take see - <see cref="CommandReceiveAction"/> </returns>
		protected virtual CommandReceiveAction SendReceiveError(ICommunicationReport report)
		{
			if (IsSynchronous)
			{
				string reportString = "null";
				if (report != null)
				{
					reportString = report.Result.ToString();
				}
				LogString("SendReceiveError: SyncEvent.Set(), result=" + reportString);
				SyncEvent.Set();
			}
			else
			{
				if (UserCallback == null)
				{
					// Asynchronous errors can only be reported through the user callback, so a
					// missing callback is raised as an exception instead.
					throw new ApplicationException(DASResource.Strings.Slice_CommandBase_SendReceiveError_Err1);
				}
				LogString("SendReceiveError: reporting failure, report==" + report.ToString());
                CommandReport rpt = new CommandReport(CommandStatus.Failure, UserCallbackData);
                UserCallback(rpt);
			}
			return CommandReceiveAction.StopReceiving;
		}

		#endregion

		#region common properties
		/// <summary> read property for (common) response status</summary>
		public CommandPacketBase.CommandStatus ResponseStatus
		{
			get
			{
				if (baseResponse == null)
				{
					return CommandPacketBase.CommandStatus.StatusNoResponse;
				}
				else
				{
					return baseResponse.Status;
				}
			}
		}
		/// <summary> either some sort of extended text about communicaiton problems or that we didn't get an OK </summary>
		public string StatusString
		{
			get
			{
                // Reads the command's own _status, not ResponseStatus, and like WholePackagePost
                // needs a StatusLabels entry for the value.
                return CommandPacketBase.StatusLabels[(Int32) (_status)] + " (0x" + _status.ToString("X") + ")";
			}
		}

        /// <summary> common read/write property for Communication I/O timeout of the command </summary>
        public int IO_Timeout
        {
            get;
            set;
        }

		/// <summary> this is the default timeout to meet contractual standards of number of seconds</summary>
		public const Int32 Default_IO_Timeout = 2 * 60 * 1000;

        #endregion common properties

        #region Response to string

        private const String RESPONSESTART_STRING = "<-  ";
		private const String INDENT_STRING = "    ";

        #endregion Response to String
        private const String COMMANDSTART_STRING = "->  ";
		#region broken out constructors

		/// <summary>
		/// sets up the common items for constructors and keeps code in one place
		/// </summary>
		/// <param name="sock"></param>
		/// <param name="TimeoutMillisec"> the IO timeout</param>
		internal void SetupThis(ICommunication sock, int TimeoutMillisec)
		{
			this.ClassType = GetType();
			// The collected-bytes queue is created once per command object and reused across
			// retries.
			this.CommandDataBuffer = new Utility.SecureQueue<byte>(1, "CommandBase.CommandDataBuffer");
			this.recorder = sock;
			// Created unsignalled; InternalSyncExecute resets it again before every send.
			this.SyncEvent = new ManualResetEvent(false);
			this.UserCallback = null;
			this.UserCallbackData = null;
			this.IsSynchronous = false;
			this.baseResponse = null;
			this.ComReport = null;
			this.LogCommands = true;
			// Starts as StatusUnimplemented until a derived class sets a real value.
			_status = CommandPacketBase.CommandStatus.StatusUnimplemented;

			IO_Timeout = TimeoutMillisec;

			// Version 1 is the lowest level; derived commands raise it when they need newer
			// recorder firmware.
			MinimumProtocolVersion = 1;

		}

        /// <summary>
        /// Constructor - Initialize common items & sets timeout to default(2 min)
        /// </summary>
        public AbstractCommandBase(ICommunication sock )
		{
			lock (_debuglock)
			{
				current_thread_id = -1;
			}
            SetupThis(sock, Default_IO_Timeout );
		}
		/// <summary>
		/// Constructor - Initialize common items
		/// </summary>
        public AbstractCommandBase(ICommunication sock, int TimeoutMillisec )
		{
			lock (_debuglock)
			{
				current_thread_id = -1;
			}
			SetupThis(sock, TimeoutMillisec );
		}

		#endregion broken out constructors

		#region peer run funcs

		/// <summary>
		/// base callback function - always send to base function first for command data constuction. Derived class calls functions when done and/or decides what to do next (keep waiting for more data?)
		/// </summary>
		/// <returns>returns true if waiting for more data, false otherwise</returns>
		protected virtual bool ExecuteCallback(ICommunicationReport report)
		{
			// Kept so the synchronous path can inspect the result after SyncEvent is set.
			ComReport = report;
			CommunicationResult result = report.Result;

			switch (result)
			{
				case CommunicationResult.ReceivedOK:
					// True tells the communication layer to keep listening for more blocks of this
					// reply.
					return (this.ReceiveBlockOK(report)
						== CommandReceiveAction.ContinueReceiving);

				case CommunicationResult.ReceiveFailed:
				case CommunicationResult.ReceiveSocketClosed:
				case CommunicationResult.SendFailed:
				case CommunicationResult.SendFailedSocket:
					{
						LogString("ExecuteCallback: " + report.Result.ToString());
						if (!IsSynchronous)
						{
							// Only the asynchronous path clears the busy flag here; the
							// synchronous path clears it in its own finally block.
							recorder.ExecuteIsBusy = false;
						}
                        SendReceiveError(report);
						return false;
					};

				case CommunicationResult.Canceled:
						{
							if(IsSynchronous)
							{
								SyncEvent.Set();
							}
							else
							{
								recorder.ExecuteIsBusy = false;
                                CommandReport rpt = new CommandReport(CommandStatus.Canceled, UserCallbackData);
								UserCallback(rpt);
							}
							return false;
						}

				default:
					// Any other result keeps the receive going.
					return true;
			}
		}


		/// <summary>
		/// setup of receipt of data call and synchronous blocking method
		/// </summary>
		protected void InternalSyncExecute()
		{
			try
			{
				// Set before the checks so the finally block always clears it, also when a check
				// throws.
				recorder.ExecuteIsBusy = true;


				if (recorder.ProtocolVersion < MinimumProtocolVersion)
				{
					throw new Exception(DASResource.Strings.Slice_CommandBase_SyncExecute_Err6);
				}
				if (recorder.IsCanceled())
				{
					throw new CanceledException();
				}
				// A command object run a second time, e.g. by the timeout retry, needs a new
				// sequence number, and its CRCs are recomputed to match.
				if (this.baseCommand.AlreadyRun)
				{
					this.baseCommand.GetNextSequenceNumber();
				}//need new seuqnce number for this retry
				this.baseCommand.AlreadyRun = true; 
				this.baseCommand.ComputeCRCs();

				Byte[] commandBytes = this.baseCommand.ToBytes();
				this.baseCommand.OriginalBytes = commandBytes;

                if (LogCommands)
                {
                    LogCommand(true);
                }

                // Clearing the callback keeps a stale asynchronous callback from firing during
                // this synchronous run.
                UserCallback = null;
				UserCallbackData = null;

				IsSynchronous = true;
				// Reset before sending so a signal left from an earlier run cannot end this wait
				// at once. A reply, or part of one, left from an earlier run is dropped for the
				// same reason.
				SyncEvent.Reset();
				baseResponse = null;
				DequeueData(true);

				ExecuteTime = DateTime.Now;
                recorder.Execute(commandBytes, ExecuteCallback, null, IO_Timeout);

				// wait up to three times the IO timeout, stopping early on cancel
				int checkIOTimeOut = IO_Timeout;
				// -1 means wait without limit and is passed through unchanged; otherwise the wait
				// is three times the IO timeout, e.g. 120000 ms gives 360000 ms.
				if( IO_Timeout != Timeout.Infinite )
				{
					checkIOTimeOut = IO_Timeout * 3;	
				}
				try
				{
					if (!WaitWithCondition.Wait(SyncEvent, checkIOTimeOut, 
						delegate 
						{
							return recorder.IsCanceled();
						}))
					{
						// Timeout
						this.LogString("SyncExecute: timeout");
						throw new TimeoutException(this.MakeLogString("SyncExecute: timeout"));
					}
				}
                catch (WaitWithCondition.ConditionMetException)
                {
					// Cancel requested by the recorder ends the wait early and surfaces as
					// CanceledException.
					throw new CanceledException();
                }

				#region handle global callback result
				switch (ComReport.Result)
				{
                    case CommunicationResult.Canceled:
					{
						throw new CanceledException();
                    }
				#region success
				case CommunicationResult.ReceivedOK:
				{
					if (this.baseResponse == null)
					{
						LogString("SyncExecute: ReceiveOK but response==null!");
						LogCommand(false);
						throw new Exception(MakeLogString("SyncExecute: ReceiveOK but response==null!"));
					}
					// StatusAttributeNotRegistered is accepted as success alongside StatusNoError.
					if ((this.baseResponse.Status != CommandPacketBase.CommandStatus.StatusNoError) &&
						(this.baseResponse.Status != CommandPacketBase.CommandStatus.StatusAttributeNotRegistered))
					{
						string msg = this.MakeLogString("SyncExecute: response.Status = "
							+ this.baseResponse.Status.ToString());
						LogCommand(false);

						if (this.baseResponse.Status == CommandPacketBase.CommandStatus.StatusInvalidModeForCommand)
						{
							throw new CommandException(CommandErrorReason.InvalidMode, msg);
						}
						else if (this.baseResponse.Status == CommandPacketBase.CommandStatus.StatusUnimplemented
							|| this.baseResponse.Status == CommandPacketBase.CommandStatus.StatusInvalidCommand
							|| this.baseResponse.Status == CommandPacketBase.CommandStatus.StatusInvalidCommandType)
						{
							throw new NotImplementedException(msg);
						}
						// The raw status is attached in the exception's Data under "Status" so
						// callers can branch on it.
						throw (new Exception(msg) { Data = { { "Status", baseResponse.Status} } });
					}
					else if (LogCommands)
					{
						LogCommand(false);
					}
					break;
				}
				#endregion success

				#region receive communication failure
				case CommunicationResult.ReceiveFailed:
					{
					string msg = this.MakeLogString("SyncExecute: ComReport.Result == " + ComReport.Result.ToString());
					RALMEDEX.Utilities.Logging.APILogger.LogString(msg);
					LogCommand(false);
					throw new CommandException(CommandErrorReason.ReceiveFailed, msg);
					}
					#endregion receive communication failure

				#region receive_was_canceled
				case CommunicationResult.ReceiveSocketClosed:
					{
						string msg = this.MakeLogString("SyncExecute: ComReport.Result == " + ComReport.Result.ToString());
						RALMEDEX.Utilities.Logging.APILogger.LogString(msg);

						LogCommand(false);

						throw new CommandException(CommandErrorReason.ReceiveFailed, msg);

					}
					#endregion receive_was_canceled

				#region transmit communication failure
				case CommunicationResult.SendFailed:
				case CommunicationResult.SendFailedSocket:
					{
						string msg = this.MakeLogString("SyncExecute: ComReport.Result == " + ComReport.Result.ToString());
						RALMEDEX.Utilities.Logging.APILogger.LogString(msg);
						LogCommand(false);
						throw new CommandException(CommandErrorReason.SendFailed, msg);
					}
					#endregion transmit communication failure

				#region unknown error
				default:
					{
						string msg = MakeLogString("SyncExecute: Unknown ComReport.Result == " + ComReport.Result.ToString());
						RALMEDEX.Utilities.Logging.APILogger.LogString(msg);

						LogCommand(false);
						throw new Exception(msg);
					}
					#endregion unknown error
				}
				#endregion handle global callback result

			}
			finally
			{
				if(recorder != null)
				{
					// Cleared on every exit, success or exception, so the recorder is not left
					// marked busy.
					recorder.ExecuteIsBusy = false;
				}
			}
		}

		/// <summary>
		/// runs the communication with box syncronously
		/// </summary>
		public virtual void SyncExecute()
		{
			try
			{
				InternalSyncExecute();
			}
			catch(TimeoutException)
			{
				LogString("SyncExecute: timeout, retrying");
				// Only a timeout is retried, and only once; the retry takes a new sequence number.
				// A second timeout reaches the caller.
				InternalSyncExecute();
			}
		}

		/// <summary>
		/// runs the communication with box asyncronously - reports back to user passed callback function
		/// </summary>
		public virtual void Execute(CommandCallback cb, Object cbData)
		{
			try
			{
				// Set before the checks; the catch below clears it again if any check or the send
				// throws.
				recorder.ExecuteIsBusy = true;
				if (recorder.Connected == false)
				{
					throw new Exception(DASResource.Strings.Slice_CommandBase_Execute_Err1);
				}
				// Asynchronous results and errors are delivered only through the callback, so one
				// is required.
				if (cb == null)
				{
                    throw new ArgumentException(DASResource.Strings.Slice_CommandBase_Execute_Err2);
 				}
				if (recorder.ProtocolVersion < this.MinimumProtocolVersion)
				{
					throw new Exception(DASResource.Strings.Slice_CommandBase_Execute_Err3);
				}
				if (recorder.IsCanceled())
				{
					throw new CanceledException();
				}

				if (this.baseCommand.AlreadyRun)
				{
                    this.baseCommand.GetNextSequenceNumber();
				}//need new seuqnce number for this retry
				this.baseCommand.AlreadyRun = true; 
				this.baseCommand.ComputeCRCs();

				Byte[] commandBytes = this.baseCommand.ToBytes();
				this.baseCommand.OriginalBytes = commandBytes;

                UserCallback = cb;
				UserCallbackData = cbData;

				IsSynchronous = false;
				// Part of a reply left from an earlier run is dropped, so it is not joined to this one.
				DequeueData(true);

				LogCommand(true);

				ExecuteTime = DateTime.Now;

                // Returns without waiting; the outcome arrives later through ExecuteCallback and
                // the user callback.
                recorder.Execute(commandBytes, ExecuteCallback, null, IO_Timeout);
			}
			catch (Exception)
			{
				recorder.ExecuteIsBusy = false;
				throw;
			}
			return;
		}
		#endregion peer run funcs

        #region Logging helper functions
        private String GetFormattedLogEntry(bool bSending)
		{
			List<List<string>> lines = new List<List<string>>();
			if (bSending)
			{
				this.baseCommand.GetPacketLogHeader(ref lines);
				CommandToString(ref lines);
			}
			else
			{
				// No response header or body is written when no response was built; the entry is
				// then empty.
				if (baseResponse != null)
				{
					this.baseResponse.GetPacketLogHeader(baseCommand, ref lines, ExecuteTime);
					ResponseToString(ref lines);
				}
			}
			return FormatLogEntry(lines, bSending);
		}

		/// <summary>
		/// Log entry to string for a second-level-down command to implement
		/// </summary>
		public virtual void CommandToString(ref List<List<string>> lines)
		{
        }
        /// <summary>
        /// Log entry to string for a second-level-down command to implement
        /// </summary>
        public virtual void ResponseToString(ref List<List<string>> lines)
		{
			// Base response log marks any missing or non-OK response; overrides that add fields
			// should keep this check.
			if ((baseResponse == null) || (baseResponse.Status != CommandPacketBase.CommandStatus.StatusNoError))
			{
				lines.Add(new List<string> { String.Format("XXXXX ERROR XXXXX {0}",
						(baseResponse == null) ? "NULL" : baseResponse.Status.ToString()) });
			}
		}

		/// <summary>
		/// Generate formatted log entry from a collection of abstract log entries generated by commands
		/// </summary>
		private string FormatLogEntry(List<List<string>> lines, bool bSending)
		{
			StringBuilder sb = new StringBuilder(200);
			for (int c = 0; c < lines.Count; ++c)
			{
				// The first line gets a direction arrow, "->  " for sent and "<-  " for received;
				// each later line goes on a new line indented by four spaces, with fields joined
				// by ", ".
				if (c == 0)
				{
					if (bSending)
					{
						sb.Append(COMMANDSTART_STRING);
					}
					else
					{
						sb.Append(RESPONSESTART_STRING);
					}
				}
				else
				{
					sb.AppendLine();
					sb.Append(INDENT_STRING);
				}
				for (int c2 = 0; c2 < lines[c].Count; ++c2)
				{
					if (c2 > 0)
					{
						sb.Append(", ");
					}
					sb.Append(lines[c][c2]);
				}
			}
			return sb.ToString();
        }
        #endregion logging helper functions
    }
}
