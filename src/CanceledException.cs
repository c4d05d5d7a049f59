using System;

namespace RALMEDEX.DASLib.Communication
{
	/// <summary>
	/// Thrown when the recorder connection was canceled before or while a command ran.
	/// </summary>
	public class CanceledException : ApplicationException
	{
	}
}
