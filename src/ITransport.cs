using System;

namespace RALMEDEX.DASLib.HardwareInterface
{
	/// <summary>
	/// The physical link under a recorder connection.
	/// </summary>
	public interface ITransport
	{
		/// <summary> a description of the connection, for the command log </summary>
		string GetConnectionData();
	}
}
