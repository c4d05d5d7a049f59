using System;

namespace RALMEDEX.DASLib.Communication
{
	public enum CommunicationResult
	{
		ReceivedOK,
		ReceiveFailed,
		ReceiveSocketClosed,
		SendFailed,
		SendFailedSocket,
		Canceled
	}

	/// <summary>
	/// What a connection hands to the command's callback: the outcome and the bytes received.
	/// </summary>
	public interface ICommunicationReport
	{
		CommunicationResult Result { get; }
		byte[] Data { get; }
	}
}
