using System;

using RALMEDEX.Common.Interface.DASFactory;
using RALMEDEX.DASLib.HardwareInterface;

namespace RALMEDEX.DASLib.Communication
{
	/// <summary>
	/// Called for each block received, or once with the failure; returns true to keep receiving
	/// further blocks of the same reply.
	/// </summary>
	public delegate bool CommunicationCallback(ICommunicationReport report);

	/// <summary>
	/// The connection to a recorder that commands are sent through. The library's caller hands it in.
	/// </summary>
	public interface ICommunication
	{
		bool Connected { get; }
		int ProtocolVersion { get; }
		/// <summary> set while a command is outstanding on this connection </summary>
		bool ExecuteIsBusy { get; set; }
		IDASInfo DASInfo { get; }
		ITransport Transport { get; }

		bool IsCanceled();

		/// <summary>
		/// Sends data and returns at once; the reply, or the failure, arrives through callback.
		/// </summary>
		void Execute(byte[] data, CommunicationCallback callback, object callbackObject, int timeoutMillisec);
	}
}
