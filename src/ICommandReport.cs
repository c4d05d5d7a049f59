/*
 * Pairs a command status with an arbitrary callback object, and CommandReport fills both from its
 * constructor.
 */
using System;

using RALMEDEX.DASLib.Command;

namespace RALMEDEX.DASLib.Command 
{
	public interface ICommandReport
	{
		object CallbackObject { get; set; }
        CommandStatus Status { get; set; }
        
	}

	public class CommandReport : ICommandReport
	{
		public object CallbackObject { get; set; }
        public CommandStatus Status { get; set; }
        

		/// <summary>
		/// The callback object is stored exactly as given, with no null check.
		/// </summary>
		public CommandReport(CommandStatus _Status, Object _CallbackObject)
		{
			 Status = _Status;
             CallbackObject = _CallbackObject;
			
		}

	}
}
