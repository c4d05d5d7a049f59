/*
 * Slice-level command base that views the generic command and response packets in baseCommand and
 * baseResponse as SliceCommandPacketBase. DeviceID and DeviceGroup read and write straight through
 * to the current command packet, so a packet must be assigned before they are used. The two string
 * overrides add a stack serial number to the first line of a log list, and the command version
 * also adds transport connection data.
 */
using RALMEDEX.Common.Interface.DASFactory;
using RALMEDEX.Utilities.Logging;
using RALMEDEX.DASLib.Communication;
using static RALMEDEX.Utilities.Logging.APILogger;
using RALMEDEX.DASLib.HardwareInterface;

namespace RALMEDEX.DASLib.Command
{
	public abstract class SliceCommandBase : AbstractCommandBase
	{
        #region Constructors

		/// <summary>
		/// Constructor for the SliceCommandBase class.
		/// </summary>
		/// <param name="sock"></param>
		public SliceCommandBase(ICommunication sock) : base(sock)
		{
            
		}

		/// <summary>
		/// Constructor for the SliceCommandBase class.
		/// </summary>
		/// <param name="sock"></param>
		/// <param name="TimeoutMillisec"></param>
		public SliceCommandBase(ICommunication sock, int TimeoutMillisec) : base(sock, TimeoutMillisec)
		{
            
		}

		#endregion // Constructors

        #region Properties

        /// <summary>
        /// Returns null when baseCommand is unset or holds another packet type, because the cast
        /// uses as.
        /// </summary>
        protected SliceCommandPacketBase command
        {
            get
            {
                return baseCommand as SliceCommandPacketBase;
            }
            set
            {
                baseCommand = value;
            }
        }

        /// <summary>
        /// Same view over baseResponse; writes go straight to the base field.
        /// </summary>
        protected SliceCommandPacketBase response
        {
            get
            {
                return baseResponse as SliceCommandPacketBase;
            }
            set
            {
                baseResponse = value;
            }
        }

        /// <summary>
        /// Reading or writing throws if command is null.
        /// </summary>
        public byte DeviceID
        {
            get { return command.DeviceID; }
            set { command.DeviceID = value; }
        }

        public byte DeviceGroup
        {
            get { return command.DeviceGroup; }
            set { command.DeviceGroup = value; }
        }

	    #endregion // Properties

        #region methods
        public override void CommandToString(ref System.Collections.Generic.List<System.Collections.Generic.List<string>> list)
        {
			// The list must already hold at least one inner list. The entry falls back to
			// "<unknown>" when recorder or its DASInfo is missing.
			list[0].Add(
				recorder == null ||
                recorder.DASInfo == null ||
				DeviceID < 0 ?
                "<unknown>" : recorder.DASInfo.StackSerialNumber(DeviceID));

			if (recorder != null && recorder.Transport != null) list[0].Add(recorder.Transport.GetConnectionData());
        }
        /// <summary>
        /// Get the response to the command for line printing
        /// </summary>
        /// <param name="lines"></param>
        public override void ResponseToString(ref System.Collections.Generic.List<System.Collections.Generic.List<string>> lines)
        {
			// Unlike CommandToString, this adds only the serial and no connection data.
			lines[0].Add(
				recorder == null ||
                recorder.DASInfo == null ||
				DeviceID < 0 ?
                "<unknown>" : recorder.DASInfo.StackSerialNumber(DeviceID));
        }

	    #endregion // methods
    }

}
