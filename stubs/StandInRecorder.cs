// Stand-in for the recorder and its connection: hardware these machines lack. It is not the real
// device. It answers each command on another thread with a reply that sends the command's payload
// back, and its settings let a caller choose the reply's status, split it into blocks, damage it,
// report a communication failure, or not answer at all. It computes no checksums.
using System;
using System.Collections.Generic;
using System.Threading;

using RALMEDEX.Common.Interface.DASFactory;
using RALMEDEX.DASLib.Command;
using RALMEDEX.DASLib.Communication;
using RALMEDEX.DASLib.HardwareInterface;

namespace RALMEDEX.DASLib.Stubs
{
	public class StandInRecorder : ICommunication, IDASInfo, ITransport
	{
		private class Report : ICommunicationReport
		{
			public CommunicationResult Result { get; set; }
			public byte[] Data { get; set; }
		}

		private readonly string connectionData;
		private readonly IDictionary<byte, string> serialNumbers;
		private volatile bool canceled;

		/// <param name="connectionData">what GetConnectionData describes the connection as</param>
		/// <param name="serialNumbers">the serial number of each device ID in the stack</param>
		public StandInRecorder(string connectionData, IDictionary<byte, string> serialNumbers)
		{
			this.connectionData = connectionData;
			this.serialNumbers = serialNumbers;
		}

		public bool Connected { get; set; } = true;
		public int ProtocolVersion { get; set; } = 1;
		public bool ExecuteIsBusy { get; set; }
		public IDASInfo DASInfo
		{
			get { return this; }
		}
		public ITransport Transport
		{
			get { return this; }
		}

		#region settings
		/// <summary> the status every reply carries </summary>
		public CommandPacketBase.CommandStatus ReplyStatus { get; set; } = CommandPacketBase.CommandStatus.StatusNoError;
		/// <summary> bytes in each block of a reply; 0 sends it whole </summary>
		public int BlockSize { get; set; }
		/// <summary> anything but ReceivedOK is reported, with no data, instead of a reply </summary>
		public CommunicationResult Result { get; set; } = CommunicationResult.ReceivedOK;
		/// <summary> false: commands are taken and never answered </summary>
		public bool Answers { get; set; } = true;
		/// <summary> when set, changes each reply before it is sent, e.g. to cut it short or spoil it </summary>
		public Func<byte[], byte[]> Damage { get; set; }
		#endregion settings

		public void Cancel()
		{
			canceled = true;
		}

		public bool IsCanceled()
		{
			return canceled;
		}

		public void Execute(byte[] data, CommunicationCallback callback, object callbackObject, int timeoutMillisec)
		{
			if (Answers)
			{
				Func<byte[], byte[]> damage = Damage;
				new Thread(delegate () { Answer(data, callback, damage); }) { IsBackground = true }.Start();
			}
		}

		private void Answer(byte[] command, CommunicationCallback callback, Func<byte[], byte[]> damage)
		{
			if (Result != CommunicationResult.ReceivedOK)
			{
				callback(new Report { Result = Result });
				return;
			}
			byte[] reply = ReplyTo(command);
			if (damage != null)
			{
				reply = damage(reply);
			}
			int size = BlockSize > 0 ? BlockSize : reply.Length;
			for (int offset = 0; offset < reply.Length; offset += size)
			{
				byte[] block = reply[offset..Math.Min(reply.Length, offset + size)];
				if (!callback(new Report { Result = CommunicationResult.ReceivedOK, Data = block }))
				{
					return;
				}
			}
		}

		/// <summary>
		/// The command's type, command byte, device group, device ID, sequence number and payload,
		/// with ReplyStatus, laid out as ToBytes writes it and with the checksum bytes zero.
		/// </summary>
		private byte[] ReplyTo(byte[] command)
		{
			byte[] reply = (byte[])command.Clone();
			reply[3] = (byte)ReplyStatus;
			Array.Clear(reply, 10, Math.Min(4, reply.Length - 10));
			return reply;
		}

		public string StackSerialNumber(byte deviceID)
		{
			return serialNumbers[deviceID];
		}

		public string GetConnectionData()
		{
			return connectionData;
		}
	}
}
