using System;
using System.Collections.Generic;
using RALMEDEX.Utilities.Logging;
using RALMEDEX.DASLib.DASResource;

using static System.DateTime;

namespace RALMEDEX.DASLib.Command 
{
	public abstract class CommandPacketBase  
	{
        public enum CommandStatus 
        {
            StatusNoError							= 0,
            StatusInvalidParameter					= 1,	//	=	0x1,   // Incorrect parameter
            StatusInvalidParameterLength			= 2,	//	=	0x2,   // Incorrect parameter length
            StatusInvalidCommandType				= 3,	//	=	0x3,   // Incorrect ComamndType
            StatusInvalidCommand					= 4,	//	=	0x4,   // Invalid ComamndType
            StatusInvalidCRC						= 5,	//	=	0x5,   // The CRC of the command is invalid
            StatusInvalidModeForCommand				= 6,	//	=	0x6,   // Unit is in a state that does not support the command
            StatusUnimplemented						= 7,	//	=	0x7,   // command is not implemented
            StatusInvalidReceivedHeaderCRC			= 8,	//	=	0x8,   // The CRC of the header is invalid
            StatusInvalidIDForCommand				= 9,	//	=	0x9,   // Invalid ID for command

            StatusInvalidPacket						=10,	//	=	0xa,   // Invalid Packet from host or slice
            StatusPacketNotAvailableToReceive		=11,	//	=	0xb,   // Packet Available but in use for another command and couldn't start received command
            StatusPacketNotAvailableToSend			=12,	//	=	0xc,   // Packet buffer in use for another command and couldn't send ack
            StatusTaskMsgSendFail					=13,	//	=	0xd,   // Send message to another task failed
            StatusFeatureNotAvailable				=14,	//	=	0xe,   // Feature is not currently available

            /// <summary>
            /// Value 15 is skipped, and each group starts on a multiple of 16 (0x10, 0x20, 0x30 and
            /// so on), leaving room for new codes inside a group.
            /// </summary>
            StatusFlashEraseError					=16,	//	=	0x10,	// Attempt to erase flash page failed
            StatusFlashWriteError					=17,	//	=	0x11,	// Attempt to program the flash memory returned an error
            StatusFlashInvalidBlockCRC				=18,	//	=	0x12,   // Flash Write block CRC failure
            StatusFlashInvalidImageCRC				=19,	//	=	0x13,   // Secondary task image CRC failed run a Recovery Image

            StatusAttributeInvalidNumber			=32,	//  =   0x20,	// Incorrect attribute number 
            StatusAttributeSetError					=33,	//  =   0x21,	// Attempt to set a value return an error
            StatusAttributeBackupSetError			=34,	//  =   0x22,	// Attempt to set a value in backupreturn an error
            StatusAttributeInvalidBuffer			=35,	//  =   0x23,	// The buffer pointer is invalid or null
            StatusAttributeNotRegistered			=36,	//  =   0x24,	// The Attribute was never allocated (used in Slice)
            StatusAttributeRegisteredCannotOverwrite=37,	//  =   0x25,	// Attribute already allocated - attempt send with overwrite
            StatusAttributeReadError				=38,	//  =   0x26,	// Attempt to read a value return an error
            StatusAttributeBackupReadError			=39,	//  =   0x27,	// Attempt to read a value in backup return an error
            StatusAttributeInvalidLength			=40,	//  =   0x28,	// Attribute length is not valid
            StatusAttributeTypeMismatch				=41,	//  =   0x29,	// Attribute overwrite is incompatible with existing type~

            StatusArmInvalidSampleRate				=48,	//	=	0x30,   // Invalid sample rate
            StatusArmInvalidEventLength				=49,	//	=	0x31,   // Invalid event length
            StatusArmInvalidArmMode					=50,	//	=	0x32,   // Incorrect Arm mode
            StatusArmUnimplementedArmMode			=51,	//	=	0x33,   // The Specified Arm Mode is not implemented
            StatusArmEventNumberTooLarge			=52,	//	=	0x34,   // Invalid event number
            StatusArmMemoryFull						=53,	//	=	0x35,   // Insufficient memory to store record
            StatusArmInvalidSliceCount				=54,	//	=	0x36,   // There are more channels than indicated by the Attributes of the device specified
            StatusArmShortedStartRecordInput		=55,	//	=	0x37,   // StartRecord input is shorted (in Manual Arm only)
            StatusArmShortedTriggerInput			=56,	//	=	0x38,   // Trigger input is shorted (in Manual Arm only)
            StatusArmInvalidPretriggerSamplesRequested=57,	//	=	0x39,   // Invalid or Pretrigger samples requested (must be > 0 and <= 12.51% (1/8th))
            StatusArmShortedStartAndTrigger			=58,	//	=	0x3a,   //  Inputs are shorted

            /// <summary>
            /// These upper-case names sit in the same numeric space as the camel-case ones; the
            /// value, not the naming style, decides the group.
            /// </summary>
            STATUS_ARM_EVENT_UNCOMPLETED			=59,   // Event too short to accept incoming pre-trigment.
            STATUS_ARM_SAFESWITCH_UNPLUGGED			=60,     //  Safe switch disconnected during arm so no squib resistance could be read in supported products.
            STATUS_ARM_SQUIB_RESISTANCE_FAULT		=61,     //  Modifier present with resistance outside of allowed range.  Checked during arm so as not to affect sample interval
            /// <summary>
            /// Value 62 is not defined, so casting 62 to CommandStatus gives an unnamed value whose
            /// ToString is just the number.
            /// </summary>
            STATUS_ARM_HARDWARE_FAULT				=63,     //  Failled to arm recording due to hardware fault.

            StatusSDUnableToStartMultipleBlockWrite	=64,	// 0x40 = Error Starting a Multiple Block Write
            StatusSDUnableToFlushWriteBlock			=65,	// 0x41 = Error flushing last block of multiple block write
            StatusSDUnableToStartMultipleBlockRead	=66,	// 0x42 = Error Starting a Multiple Block Write
            StatusSDUnexpectedAmountOfDataReadOrWritten	=67,	// Not all data read or written as expected
            StatusSDUnableToResetCard					=68,	// Unable to send reset command to sd card

            StatusSwitchNumberInvalid				=80,	//	=	0x50,   // Invalid Switch number
            StatusSwitchSettingInvalid				=81,	//	=	0x51,   // Invalid Switch setting
            StatusSwitchChannelInvalid				=82,	//	=	0x52,   // Invalid Switch cannel
			
            StatusDownloadFirstSampleGreaterThanLastSample = 96,	// 0x60 - Last sample index should be >= first sample specified in Slice Download Header
            StatusFirstSampleGreaterThanTotalSamples = 97,			// 0x61 - First Sample Greater than total samples in event
            StatusDownloadEventHasNoSamples = 98,                   //	0x62 - Event has no samples available
            StatusDownloadInvalidChannelRequested = 99,             // 0x63 - Download request an invalid channel index 
            StatusDownloadInvalidEventRequested = 100,              // 0x64 - Download request an invalid event index 

            StatusMemoryNullPointerError	= 112,		// 0x70 Memory pointer is null
            StatusTestRecorderFull = 128,				// 0x80 Test recorder is full and cannot record any more data
            StatusTestRecorderEmpty = 129,				// 0x81 Test recorder is empty and cannot download any more data
            StatusSPIInvalidMode = 144,					// 0x90 Invalid mode (read, write) was requested for SPI driver
            StatusSPIInvalidModeForWrite = 145,			// 0x91 Invalid mode (write) was repeated for SPI driver

            StatusSlicebusInvalidHeaderCRC = 160,		// 0xa0	 // 160 Slicebus Header was invalid
            StatusSlicebusInvalidDataCRC = 161,			// 0xa1  // 161 Slicebus Data CRC was invalid
            StatusSlicebusNullDescriptor = 162,			// 0xa2  // 162 Slicebus Descriptor was null
            StatusSlicebusNotImplemented = 163,			// 0xa3  // 163 Slicebus -Unimplemented
            StatusSlicebusNoResponse	 = 164,         // 0xa4  // 164 Slicebus - no response from device
            StatusSlicebusNullCommandBuffer = 165,      // 0xa5  // 165 Slicebus - Null Command Buffer
            StatusSlicebusCommandBufferTooShort = 166,	// 0xa6  // 166 Slicebus - Command Buffer too short to hold the packet

            StatusSetupRequestedSensorRangeTooSmall=176,  // 0xb0 = 176  // Slice Setup Header - Range specified was too small and can't setup a sensitivity
            StatusSetupInvalidStackChannel=177,           // 0xb1 = 177 // Slice Setup Header - Stack Channel invalid (out of range)
            StatusSetupInvalidChannelRequested=178,       // 0xb2 = 178 // Slice Setup Header - Channel requested is out of range (channel > channelcount)
            StatusSetupInconsistentChannelCountFound=179, // 0xb3 = 179  // Slice Setup Header - slice has different channels than previously found
            StatusSetupNoShuntTargetsSet=180,             // 0xb4 = 180 // Slice Setup Header - Shunt was requested to be calibrated but no shunt targets were set
            StatusSetupNoBridgeResistancesSet=181,        // 0xb5 = 181 // Slice Setup Header - One or more bridge resistances were 0 which is invalid
            StatusSetupChannelDoesNotSupportShunt=182,    // 0xb6 = 182 // Slice Setup Header - Channel does not support shunt
            StatusSetupShuntDACOutputExceeded=183,        // 0xb7 = 183 // Slice Setup Header - The Shunt DAC Requested for the channel exceeds the max DAC setting (out of range) - shunt target too low
            StatusSetupRequestedSensorRangeTooLarge=184,  // 0xb8 = 184  // Slice Setup Header - Range specified was larger than currently supported and can't setup a sensitivity
            StatusSetupCALDACOutputExceeded				= 192,  //	0xc0  = 192    CAL DAC had a non-zero value

            /// <summary>
            /// From here on the values are written in hex; 0xC1 is 193, which follows directly
            /// after StatusSetupCALDACOutputExceeded at 192.
            /// </summary>
            STATUS_SLICE_FIRMWARE_TEXT_FORMAT_ERROR			= 0xC1,
            STATUS_SLICE_FIRMWARE_CRC_ERROR					= 0xC2,
            STATUS_SLICE_FIRMWARE_HEADER_ERROR				= 0xC3,
            STATUS_SLICE_FIRMWARE_FORMAT_ERROR				= 0xC4,
            STATUS_SLICE_INVALID_INDEX_ID					= 0xC5,
            STATUS_SLICE_FIRMWARE_WRITE_FAILED				= 0xC6,
            STATUS_SLICE_FIRMWARE_WRITE_IMAGE_BAD_FLASH_CFG = 0xC7,	// The configuration record in the new image was unreadable


			//
			//	NAND Command status..
			//
			STATUS_NAND_ERASE_ERROR				=	0xD0,	// erase failed
			STATUS_NAND_PROGRAM_TIMEOUT			=	0xD1,	// Program failed
			STATUS_NAND_READ_TIMEOUT			=	0xD2,	// Read timeout
			STATUS_NAND_INFO_BLOCK_ERROR		=	0xD3,	// Info Block Error, not big enough
			STATUS_NAND_DEVICE_NOT_PRESENT		=	0xD4,	// Nand Device not present
			STATUS_NAND_BLOCK_FULL				=	0xD5,	// Allocated block is full
			STATUS_NAND_READ_ERROR				=	0xD6,	// Nand Read Error - block null, out of range
			STATUS_NAND_INFO_BLOCK_NOT_FOUND	=	0xD7,	// No Info Block FOund
			STATUS_NAND_UPDATE_ERROR			=	0xD8,	// Some generic update error
			STATUS_NAND_CACHED_ERROR			=	0xD9,	// Error Accessing NAND device cache.
			STATUS_NAND_TOO_MANY_BAD_BLOCK		=	0xDA,	// Too many new bad blocks created
			STATUS_NAND_INFO_BLOCK_INVALID		=	0xDB,	// Info Block was invalid, couldn't read cache	
			STATUS_NAND_BLOCK_IS_BAD			=	0xDC,	// Entire block is bad - cannot be erased or accessed
			STATUS_NAND_TEST_FAIL				=	0xDD,	// Nand Test Command Failed

			//
			//	FPGA Command Status...
			//
			STATUS_FPGA_ADDRESS_ERROR						= 0xe0,
			STATUS_UCODE_PROGRAM_TOO_SMALL					= 0xe1,
			STATUS_UCODE_PROGRAM_TOO_BIG					= 0xe2,
			STATUS_UCODE_SYMBOLVALUE_TOO_BIG				= 0xe3,
			STATUS_UCODE_SYMBOLVALUE_UNDEFINED				= 0xe4,
			STATUS_UCODE_SYMBOLVALUE_DUPLICATE				= 0xe5,
			STATUS_INVALID_MICROCODE_ERROR					= 0xe6,
			STATUS_LOADING_MAP_ERROR						= 0xe7,

            /// <summary>
            /// The codes from 0xF0 to 0xF2 are set by the host side rather than reported by a
            /// device.
            /// </summary>
            STATUS_TASK_FORKED								= 0xF0,         // Host only response status for non-responding slice attrib -sets
            STATUS_ATTR_NO_UPDATE_NEEDED					= 0xF1,         // This device type doesn't require an attribute in this location, but the command version requires it to count number of extensions (channelsper.)
            /// <summary>
            /// StatusNoResponse is 0xF2 (242); it marks a command that returned before running, so
            /// Status holds no device result.
            /// </summary>
            StatusNoResponse								= 0xF2,  // Command returned before running, no status exists
        }


        /// <summary>
        /// Result of VerifyPacket on raw bytes: TooShort when the buffer cannot hold a packet,
        /// Unknown for anything else that fails.
        /// </summary>
        public enum PacketState
        {
            OK,
            TooShort,
            Unknown
        }

        /// <summary>
        /// The header's one-byte packet type; a concrete packet maps its byte to a value in
        /// ConvertByteToCommandType.
        /// </summary>
        public enum CommandType : byte
        {
        }

		/// <summary>
		/// Indexed by the numeric value of CommandStatus, so entry N labels status N; codes 0
		/// through 255 each have a slot. Every gap in the enum is filled with CmdStatusUnknown to
		/// keep later entries aligned, and inserting or removing one entry shifts every label after
		/// it.
		/// </summary>
		public static string[] StatusLabels =  {
			Strings.CmdStatusNoErr,						
			Strings.CmdStatusInvalidParam,				
			Strings.CmdStatusInvalidParamLen,			
			Strings.CmdStatusInvalidCmdType,			
			Strings.CmdStatusInvalidCmd,				
			Strings.CmdStatusInvalidCRC,		
			Strings.CmdStatusInvalidCmdMode,			
			Strings.CmdStatusUnimplemented,				
			Strings.CmdStatusInvalidRecCRC,				
			Strings.CmdStatusInvalidDevID,	
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusFlashErase,		
			Strings.CmdStatusFlashWrite,
			Strings.CmdStatusFlashBlockCRC,		
			Strings.CmdStatusFlashImageCRC,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,	
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,			
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusInvalidAttrib,		
			Strings.CmdStatusAttribSet,
			Strings.CmdStatusAttribBackup,
			Strings.CmdStatusAttribBuffer,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusSampleRate,		
			Strings.CmdStatusEventLen,			
			Strings.CmdStatusArmMode,			
			Strings.CmdStatusUnimplArmMode,		
			Strings.CmdStatusEventTooLarge,		
			Strings.CmdStatusMemFull,			
			Strings.CmdStatusInvalidSliceCount,	
			Strings.CmdStatusShortedStart,		
			Strings.CmdStatusShortedTrigger,	
			Strings.CmdStatusInvalidPreTrig,	
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,	
			Strings.CmdStatusUnknown,	
			Strings.CmdStatusUnknown,	
			Strings.CmdStatusUnknown,	
			Strings.CmdStatusUnknown,	
			Strings.CmdStatusStartSDWrite,		
			Strings.CmdStatusFlushSDBlock,		
			Strings.CmdStatusUnknown,	
			Strings.CmdStatusUnknown,	
			Strings.CmdStatusUnknown,	
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,	
			Strings.CmdStatusUnknown,	
			Strings.CmdStatusUnknown,	
			Strings.CmdStatusUnknown,	
			Strings.CmdStatusUnknown,	
			Strings.CmdStatusUnknown,	
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,	
			Strings.CmdStatusUnknown,	
			Strings.CmdStatusSwitchReq		,	
			Strings.CmdStatusSwitchSetting	,	
			Strings.CmdStatusSwitchChannel	,	
			Strings.CmdStatusUnknown	,
			Strings.CmdStatusUnknown	,	
			Strings.CmdStatusUnknown		,	
			Strings.CmdStatusUnknown		,	
			Strings.CmdStatusUnknown		,	
			Strings.CmdStatusUnknown		,	
			Strings.CmdStatusUnknown		,
			Strings.CmdStatusUnknown		,	
			Strings.CmdStatusUnknown		,	
			Strings.CmdStatusUnknown	,
			Strings.CmdStatusUnknown		,
			Strings.CmdStatusUnknown		,
			Strings.CmdStatusUnknown		,
			Strings.CmdStatusUnknown		,
			Strings.CmdStatusUnknown		,
			Strings.CmdStatusUnknown		,	
			Strings.CmdStatusUnknown		,	
			Strings.CmdStatusUnknown		,	
			Strings.CmdStatusUnknown	,
			Strings.CmdStatusUnknown	,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusSlicebusInvalidHeaderCRC,
			Strings.CmdStatusSlicebusInvalidDataCRC,
			Strings.CmdStatusSlicebusNullDescriptor,
			Strings.CmdStatusSlicebusNotImplemented,
			Strings.CmdStatusSlicebusNoResponse,
			Strings.CmdStatusSlicebusNullCommandBuffer,
			Strings.CmdStatusSlicebusCommandBufferTooShort,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusSetupRequestedSensorRangeTooSmall,
			Strings.CmdStatusSetupInvalidStackChannel,
			Strings.CmdStatusSetupInvalidChannelRequested,
			Strings.CmdStatusSetupInconsistentChannelCountFound,
			Strings.CmdStatusSetupNoShuntTargetsSet,
			Strings.CmdStatusSetupNoBridgeResistancesSet,
			Strings.CmdStatusSetupChannelDoesNotSupportShunt,
			Strings.CmdStatusSetupShuntDACOutputExceeded,
			Strings.CmdStatusSetupRequestedSensorRangeTooLarge,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown,
			Strings.CmdStatusUnknown
         };

        /// <summary>
        /// Defaults to StatusNoError (0) until it is set, and the log header only adds a status
        /// line when it is nonzero.
        /// </summary>
        public CommandStatus Status;
        private byte _Command;
        private string _CommandDescription;
        /// <summary>
        /// Defaults to false; each command opts in to being logged.
        /// </summary>
        public bool ShouldLog = false;              // command should be logged when sent.
        public Byte[] OriginalBytes = null;
        public object Type;
        /// <summary>
        /// Printed as eight zero-padded digits in the log header, so 42 appears as [00000042].
        /// </summary>
        public ushort SequenceNumber = 0;

        public abstract byte[] ToBytes();
        public abstract object ConvertByteToCommandType(byte b);

        public abstract PacketState VerifyPacket(byte [] Bytes);
        public abstract void GetNextSequenceNumber();
        public abstract void ComputeCRCs();

        /// <summary>
        /// The command byte and its description are set together so the log header text matches the
        /// byte that is sent.
        /// </summary>
        public void SetCommand(byte command, string commandDescription)
        {
            _Command = command;
            _CommandDescription = commandDescription;
        }

        public byte GetCommand()
        {
            return _Command;
        }

        public string GetCommandDescription()
        {
            return _CommandDescription;
        }

        /// <summary>
        /// No code here sets this, so it is false until a caller or subclass changes it.
        /// </summary>
        public bool AlreadyRun{ get; set; }
        /// <summary>
        /// Gives only the decimal command byte, for example "18", not its description.
        /// </summary>
        public override string ToString()
        {
            return GetCommand().ToString();
        }

        /// <summary>
        /// Get the packet log header info for the packet
        /// </summary>
        /// <param name="commandPacket">The command to gather the packet log info for</param>
        /// <param name="lines">The list of logs gathered so far</param>
        /// <param name="executeTime">The time at which to start the packet log</param>
        public void GetPacketLogHeader(CommandPacketBase commandPacket, ref List<List<string>> lines, DateTime executeTime)
        {
            //  Ensure that there is something to set the header info for
            lines.Add(new List<string>());

            //  Get the string for the type.
            string type = Type != null ? Type.ToString() : "";

            //  Add the log header info
            lines[0].Add($"{type} - {commandPacket.GetCommandDescription()} [{SequenceNumber:00000000}] - ({Now.Subtract(executeTime).TotalMilliseconds}ms)");

            //  Add to more packet log info, only if there is a status to store
            if (Status != CommandStatus.StatusNoError)
                lines.Add(new List<string>{Status.ToString()});
        }

        /// <summary>
        /// Get the packet log header info for the packet
        /// </summary>
        /// <param name="lines">The list of logs gathered so far</param>
        public void GetPacketLogHeader(ref List<List<string>> lines)
        {
            // Ensure that there is something to set the header info for
            lines.Add(new List<string>());

            //  Add the log header info
            lines[0].Add($"{Type.ToString()} - {GetCommandDescription()} [{SequenceNumber:00000000}]");

            //  Add to more packet log info, only if there is a status to store
            if (Status != CommandStatus.StatusNoError)
                lines.Add(new List<string> { Status.ToString() });
        }
    }
} // namespace
