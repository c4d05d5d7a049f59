/*
 * Exception that carries a CommandErrorReason, with an optional message passed to
 * ApplicationException.
 */
using System;

namespace RALMEDEX.DASLib.Command {
	public class CommandException : ApplicationException {

		public CommandErrorReason Error {get;set;}

		public CommandException(CommandErrorReason _err) {
			Error = _err;
		}

		public CommandException(CommandErrorReason _err, string msg) : base(msg) {
			Error = _err;
		}
    }
}
