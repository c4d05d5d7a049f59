/*
 * Builds a plain-text log entry for one command packet in a StringBuilder: the constructor writes
 * a header with the packet's sequence number, the tag methods append labelled lines in the order
 * they are called, and ToString returns the text built so far.
 */
using System;
using System.Text;

namespace RALMEDEX.DASLib.Command
{
	/// <summary>
	/// Provides a wrapper around CommandPacketBase
	/// </summary>
	public abstract class CommandLogEntryBase
	{
		protected StringBuilder sb;
		protected CommandPacketBase command;

		public CommandLogEntryBase(CommandPacketBase _command)
		{
			sb = new StringBuilder();
			command = _command;
			// Pads the sequence number to eight digits, so 42 becomes "=== 00000042 ===".
			sb.AppendFormat("=== {0} ==={1}", _command.SequenceNumber.ToString("D8"), Environment.NewLine);
		}

		public void TagCommonCommandData(String CommandName)
		{
			sb.AppendFormat("Log Entry Type:\t\t{0} command{1}", CommandName, Environment.NewLine);
		}

		public void TagCommonResponseData(String CommandName)
		{
			sb.AppendFormat("Response Status:\t\t{0}{1}", command.Status, Environment.NewLine);
			// The timestamp is the local clock time when this method runs, not a time taken from
			// the packet.
			sb.AppendFormat("Response Timestamp:\t{0} {1}{2}", DateTime.Now.ToShortDateString(), DateTime.Now.ToLongTimeString(), Environment.NewLine);
		}

		public override string ToString()
		{
			return sb.ToString();
		}
	}
}
