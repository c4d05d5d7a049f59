/*
 * Builds, parses and serializes a binary command packet. Each packet has a 12-byte header that
 * starts with marker byte 250. When there is a payload, a 2-byte payload CRC follows the header,
 * and then the payload itself. Header fields and the typed payload accessors store multi-byte
 * integers high byte first. To send, a caller fills the header fields and Parameter through
 * SetParameter, calls ComputeCRCs, then ToBytes. To receive, bytes are checked with VerifyPacket,
 * parsed by the byte-array constructor, and read back with GetParameter. The delegate and enums at
 * the end let command callbacks report outcomes and decide whether to keep receiving.
 */
using RALMEDEX.DASLib.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RALMEDEX.DASLib.Command
{
    public abstract class SliceCommandPacketBase : CommandPacketBase
    {
        /// <summary>
        /// The parsing constructor and VerifyPacket both require this value at byte 0 before
        /// reading anything else.
        /// </summary>
        public const Byte MAGIC_BYTE = 250;
        /// <summary>
        /// The header spans bytes 0 to 11 as laid out by the position constants below, with
        /// HeaderCRC in the last two bytes.
        /// </summary>
        protected const Int32 HEADER_SIZE_BYTES = 12;
        /// <summary>
        /// The payload CRC sits right after the header, at bytes 12 and 13, ahead of the payload,
        /// and ToBytes writes it only when the payload is not empty.
        /// </summary>
        protected const Int32 DATA_CRC_SIZE_BYTES = 2;

        protected const Int32 MagicBytePosition = 0;
        protected const Int32 TypePosition = 1;
        protected const Int32 CommandPosition = 2;
        protected const Int32 StatusPosition = 3;
        protected const Int32 DeviceGroupPosition = 4;
        protected const Int32 DeviceIDPosition = 5;
        /// <summary>
        /// Each two-byte field (6-7, 8-9, 10-11) is stored high byte first.
        /// </summary>
        protected const Int32 ParameterLengthPosition = 6;
        protected const Int32 SequenceNumberPosition = 8;
        protected const Int32 HeaderCRCPosition = 10;

        /// <summary>
        /// Only the parsing constructor sets this; ComputeCRCs and ToBytes use Parameter.Length, so
        /// changing this field does not resize or re-describe the payload.
        /// </summary>
        public UInt16 ParameterLength;
        public Byte DeviceGroup;
        public Byte DeviceID;
        public UInt16 HeaderCRC;
        /// <summary>
        /// The setters write into this array in place and never grow it, so it must be allocated at
        /// full size before any SetParameter call; an offset past its end throws.
        /// </summary>
        public Byte[] Parameter;
        public UInt16 ParameterCRC;

        /// <summary>
        /// An empty payload makes ToBytes produce a bare 12-byte header with no payload CRC.
        /// </summary>
        public SliceCommandPacketBase()
        {
            Parameter = new Byte[0];
            AlreadyRun = false;
            ShouldLog = true;
            GetNextSequenceNumber();
        }
        public SliceCommandPacketBase(Byte[] Bytes)
        {
            // Keeps the caller's buffer itself rather than a copy.
            OriginalBytes = Bytes;
            ShouldLog = true;

            //A Slice command is at least (10 + 2) bytes of data, which then can be followed by any
            //size parameter array if the Parameter array size in the header is greater than zero, then followed by
            //a CRC of the Parameter
            if (HEADER_SIZE_BYTES <= Bytes.Length)
            {
                // A buffer shorter than 12 bytes or without the marker leaves every field at its
                // default, and no error is raised.
                if (MAGIC_BYTE == Bytes[MagicBytePosition])
                {
                    Type = (CommandPacketBase.CommandType)ConvertByteToCommandType(Bytes[TypePosition]);
                    this.SetCommand(Bytes[CommandPosition], Convert.ToString(Bytes[CommandPosition]));
                    Status = (CommandPacketBase.CommandStatus)Bytes[StatusPosition];
                    DeviceGroup = Bytes[DeviceGroupPosition];
                    DeviceID = Bytes[DeviceIDPosition];
                    // Two bytes combine high byte first, so bytes 0x01, 0x02 give a length of 258.
                    ParameterLength = (UInt16)((Bytes[ParameterLengthPosition] << 8) | Bytes[ParameterLengthPosition + 1]);
                    SequenceNumber = (UInt16)((Bytes[SequenceNumberPosition] << 8) | Bytes[SequenceNumberPosition + 1]);
                    HeaderCRC = (UInt16)((Bytes[HeaderCRCPosition] << 8) | Bytes[HeaderCRCPosition + 1]);
                    // The payload is allocated at the declared length even when the buffer is too
                    // short to hold it; in that case it stays zero-filled and ParameterCRC stays
                    // 0.
                    Parameter = new Byte[ParameterLength];
                    if (0 < ParameterLength && (HEADER_SIZE_BYTES + DATA_CRC_SIZE_BYTES + ParameterLength) <= Bytes.Length)
                    {
                        // The payload starts at byte 14, after the two payload CRC bytes.
                        Buffer.BlockCopy(Bytes, HEADER_SIZE_BYTES + DATA_CRC_SIZE_BYTES, Parameter, 0, ParameterLength);
                        ParameterCRC = (UInt16)((Bytes[HEADER_SIZE_BYTES] << 8) | Bytes[HEADER_SIZE_BYTES + 1]);
                    }
                }
            }
        }

        /// <summary>
        /// Checks only the marker and sizes, not either CRC. Null or a wrong marker gives Unknown.
        /// A buffer too short for the header, or for a declared payload plus its CRC, gives
        /// TooShort.
        /// </summary>
        override public PacketState VerifyPacket(Byte[] Bytes)
        {
            if (null == Bytes) return PacketState.Unknown;
            if (Bytes.Length < HEADER_SIZE_BYTES) return PacketState.TooShort;
            if (Bytes[MagicBytePosition] != MAGIC_BYTE) return PacketState.Unknown;
            CommandPacketBase.CommandType type = (CommandPacketBase.CommandType)ConvertByteToCommandType(Bytes[TypePosition]);
            Byte command = Bytes[CommandPosition];
            CommandPacketBase.CommandStatus status = (CommandPacketBase.CommandStatus)Bytes[StatusPosition];
            Byte deviceGroup = Bytes[DeviceGroupPosition];
            Byte deviceID = Bytes[DeviceIDPosition];
            UInt16 parameterLength = (UInt16)((Bytes[ParameterLengthPosition] << 8) | Bytes[ParameterLengthPosition + 1]);
            // A declared length of 3 needs at least 12 + 2 + 3 = 17 bytes. The second clause
            // repeats the header check already made above.
            if ((0 < parameterLength && Bytes.Length < (parameterLength + HEADER_SIZE_BYTES + DATA_CRC_SIZE_BYTES)) ||
                (0 == parameterLength && Bytes.Length < HEADER_SIZE_BYTES))
            {
                return PacketState.TooShort;
            }
            return PacketState.OK;
        }

        /// <summary>
        /// Both CRCs are seeded with 0xFFFF and advanced one byte at a time by Math_DoCRCCCITTStep.
        /// ToBytes copies the stored values as they are, so this must run after the header fields
        /// and payload are final and before ToBytes. The header CRC covers the marker through the
        /// sequence number, but not its own two bytes.
        /// </summary>
        override public void ComputeCRCs()
        {
            this.HeaderCRC = 0xffff;
            HeaderCRC = Utility.Utility.Math_DoCRCCCITTStep(MAGIC_BYTE, HeaderCRC);

            HeaderCRC = Utility.Utility.Math_DoCRCCCITTStep((UInt16)(Byte)Type, HeaderCRC);
            HeaderCRC = Utility.Utility.Math_DoCRCCCITTStep(GetCommand(), HeaderCRC);
            HeaderCRC = Utility.Utility.Math_DoCRCCCITTStep((UInt16)Status, HeaderCRC);
            HeaderCRC = Utility.Utility.Math_DoCRCCCITTStep(DeviceGroup, HeaderCRC);
            HeaderCRC = Utility.Utility.Math_DoCRCCCITTStep(DeviceID, HeaderCRC);
            // The payload length and the sequence number are each fed to the CRC low byte first,
            // then high byte.
            HeaderCRC = Utility.Utility.Math_DoCRCCCITTStep((UInt16)(Parameter.Length & 0xff), HeaderCRC);
            HeaderCRC = Utility.Utility.Math_DoCRCCCITTStep((UInt16)((Parameter.Length & 0xff00) >> 8), HeaderCRC);
            HeaderCRC = Utility.Utility.Math_DoCRCCCITTStep((UInt16)(SequenceNumber & 0xff), HeaderCRC);
            HeaderCRC = Utility.Utility.Math_DoCRCCCITTStep((UInt16)((SequenceNumber & 0xff00) >> 8), HeaderCRC);

            // With an empty payload, ParameterCRC is left at the 0xFFFF seed, and ToBytes does not
            // emit it.
            ParameterCRC = 0xffff;
            if (0 != Parameter.Length)
            {
                for (int i = 0; i < Parameter.Length; i++)
                {
                    ParameterCRC = Utility.Utility.Math_DoCRCCCITTStep(Parameter[i], ParameterCRC);
                }
            }
        }
        public void GetParameter(Int32 Offset, out Double Value)
        {
            ByteConvertor.Convert(Parameter, Offset, out Value);
        }

        /// <summary>
        /// Reads eight bytes with the byte at Offset most significant, so 00 00 00 00 00 00 01 00
        /// gives 256. Offset + 7 must lie inside the payload, or the read throws.
        /// </summary>
        public void GetParameter(Int32 Offset, out UInt64 Value)
        {
            Value =
                ((UInt64)Parameter[Offset + 7] << 00) |
                ((UInt64)Parameter[Offset + 6] << 8) |
                ((UInt64)Parameter[Offset + 5] << (8 * 2)) |
                ((UInt64)Parameter[Offset + 4] << (8 * 3)) |
                ((UInt64)Parameter[Offset + 3] << (8 * 4)) |
                ((UInt64)Parameter[Offset + 2] << (8 * 5)) |
                ((UInt64)Parameter[Offset + 1] << (8 * 6)) |
                ((UInt64)Parameter[Offset + 0] << (8 * 7));
        }

        public void GetParameter(Int32 Offset, out Int64 Value)
        {
            Value =
                ((Int64)Parameter[Offset + 7] << 00) |
                ((Int64)Parameter[Offset + 6] << 8) |
                ((Int64)Parameter[Offset + 5] << (8 * 2)) |
                ((Int64)Parameter[Offset + 4] << (8 * 3)) |
                ((Int64)Parameter[Offset + 3] << (8 * 4)) |
                ((Int64)Parameter[Offset + 2] << (8 * 5)) |
                ((Int64)Parameter[Offset + 1] << (8 * 6)) |
                ((Int64)Parameter[Offset + 0] << (8 * 7));
        }

        /// <summary>
        /// The top byte shifted by 24 can set the sign bit, so FF FF FF FE reads as -2.
        /// </summary>
        public void GetParameter(Int32 Offset, out Int32 Value)
        {
            Value =
                (Parameter[Offset + 3] << 00) |
                (Parameter[Offset + 2] << 8) |
                (Parameter[Offset + 1] << (8 * 2)) |
                (Parameter[Offset + 0] << (8 * 3));
        }

        public void GetParameter(Int32 Offset, out UInt32 Value)
        {
            Value =
                (UInt32)Parameter[Offset + 3] |
                ((UInt32)Parameter[Offset + 2] << 8) |
                ((UInt32)Parameter[Offset + 1] << (8 * 2)) |
                ((UInt32)Parameter[Offset + 0] << (8 * 3));
        }

        public void GetParameter(Int32 Offset, out Int16 Value)
        {
            // The cast wraps, so bytes FF FE read as -2.
            Value =
                (Int16)(Parameter[Offset + 1] |
                (Parameter[Offset + 0] << 8));
        }

        public void GetParameter(Int32 Offset, out UInt16 Value)
        {
            Value =
                (UInt16)(Parameter[Offset + 1] |
                (Parameter[Offset + 0] << 8));
        }

        public void GetParameter(Int32 Offset, out Byte Value)
        {
            Value = Parameter[Offset];
        }

        public void GetParameter(Int32 Offset, out Boolean Value)
        {
            // Only a byte of exactly 1 reads as true; 2 or any other non-zero value reads as
            // false.
            Value = (1 == Parameter[Offset]);
        }

        public void GetParameter(Int32 Offset, out Single Value)
        {
            // BitConverter uses the host's byte order, not the high-byte-first order of the
            // integer accessors.
            Value = BitConverter.ToSingle(Parameter, Offset);
        }

        public void GetParameter(Int32 Offset, out String Value)
        {
            StringBuilder builder = new StringBuilder();

            Int32 indexOfString = Offset;
            // Stops at the first zero byte or at the payload's end, whichever comes first. Each
            // byte becomes the char with the same code, and an Offset at or past the end yields an
            // empty string.
            while (indexOfString < Parameter.Length && 0 != Parameter[indexOfString])
            {
                builder.Append((Char)Parameter[indexOfString++]);
            }

            Value = builder.ToString();
        }

        public void SetParameter(Int32 Offset, Double Value)
        {
            byte[] data = ByteConvertor.ToByteArray(Value);
            // Copies however many bytes ByteConvertor returns, starting at Offset.
            Buffer.BlockCopy(data, 0, Parameter, Offset, data.Length);

        }

        /// <summary>
        /// Writes eight bytes, high byte first. The last line casts to UInt64 first because the
        /// 0xff00000000000000 mask does not fit in a signed long.
        /// </summary>
        public void SetParameter(Int32 Offset, Int64 Value)
        {
            Parameter[Offset + 7] = (Byte)(Value & 0xff);
            Parameter[Offset + 6] = (Byte)((Value & 0xff00) >> 8);
            Parameter[Offset + 5] = (Byte)((Value & 0xff0000) >> 16);
            Parameter[Offset + 4] = (Byte)((Value & 0xff000000) >> 24);
            Parameter[Offset + 3] = (Byte)((Value & 0xff00000000) >> 32);
            Parameter[Offset + 2] = (Byte)((Value & 0xff0000000000) >> 40);
            Parameter[Offset + 1] = (Byte)((Value & 0xff000000000000) >> 48);
            Parameter[Offset] = (Byte)(((UInt64)Value & 0xff00000000000000UL) >> 56);
        }

        public void SetParameter(Int32 Offset, UInt64 Value)
        {
            Parameter[Offset + 7] = (Byte)(Value & 0xff);
            Parameter[Offset + 6] = (Byte)((Value & 0xff00) >> 8);
            Parameter[Offset + 5] = (Byte)((Value & 0xff0000) >> 16);
            Parameter[Offset + 4] = (Byte)((Value & 0xff000000) >> 24);
            Parameter[Offset + 3] = (Byte)((Value & 0xff00000000UL) >> 32);
            Parameter[Offset + 2] = (Byte)((Value & 0xff0000000000UL) >> 40);
            Parameter[Offset + 1] = (Byte)((Value & 0xff000000000000UL) >> 48);
            Parameter[Offset] = (Byte)((Value & 0xff00000000000000UL) >> 56);
        }

        public void SetParameter(Int32 Offset, Int32 Value)
        {
            // Writes four bytes, high byte first, so -2 becomes FF FF FF FE.
            Parameter[Offset + 3] = (Byte)(Value & 0xff);
            Parameter[Offset + 2] = (Byte)((Value & 0xff00) >> 8);
            Parameter[Offset + 1] = (Byte)((Value & 0xff0000) >> 16);
            Parameter[Offset] = (Byte)((Value & 0xff000000) >> 24);
        }

        public void SetParameter(Int32 Offset, UInt32 Value)
        {
            Parameter[Offset + 3] = (Byte)(Value & 0xff);
            Parameter[Offset + 2] = (Byte)((Value & 0xff00) >> 8);
            Parameter[Offset + 1] = (Byte)((Value & 0xff0000) >> 16);
            Parameter[Offset] = (Byte)((Value & 0xff000000) >> 24);
        }

        public void SetParameter(Int32 Offset, Int16 Value)
        {
            Parameter[Offset + 1] = (Byte)(Value & 0xff);
            Parameter[Offset] = (Byte)((Value & 0xff00) >> 8);
        }

        public void SetParameter(Int32 Offset, UInt16 Value)
        {
            Parameter[Offset + 1] = (Byte)(Value & 0xff);
            Parameter[Offset] = (Byte)((Value & 0xff00) >> 8);
        }

        public void SetParameter(Int32 Offset, Byte Value)
        {
            Parameter[Offset] = Value;
        }

        public void SetParameter(Int32 Offset, Boolean Value)
        {
            Parameter[Offset] = (Byte)(Value ? 1 : 0);
        }

        public void SetParameter(Int32 Offset, Byte[] Value)
        {
            // Throws when Value is null or does not fit in the payload from Offset onward.
            Value.CopyTo(Parameter, Offset);
        }

        public void SetParameter(Int32 Offset, String Value)
        {
            // A null string writes nothing and leaves the payload unchanged.
            if (null != Value)
            {
                Char[] values = Value.ToCharArray();
                // The payload needs room for Length + 1 bytes from Offset; "AB" at offset 0 writes
                // 41 42 00.
                Char[] newValues = new Char[values.Length + 1]; //add one for null termination
                values.CopyTo(newValues, 0);
                newValues[newValues.Length - 1] = '\0'; //null terminate
                SetParameter(Offset, newValues);
            }
        }

        /// <summary>
        /// Each char is cut to its low byte, so characters above 255 lose their high bits. When the
        /// chars run to the end of the payload, its last byte is set to zero.
        /// </summary>
        public void SetParameter(Int32 Offset, Char[] Value)
        {
            for (int i = 0; i < Value.Length; i++)
            {
                Parameter[Offset + i] = (Byte)Value[i];
            }
            // With a 3-byte payload, writing chars 'A','B','C' at offset 0 gives 41 42 00, because
            // the final char is overwritten.
            if (0 < Value.Length && Offset + Value.Length == Parameter.Length)
            {
                Parameter[Parameter.Length - 1] = 0; //ensure terminate.
            }
        }

        public void SetParameter(Int32 Offset, Char Value)
        {
            Parameter[Offset] = (Byte)Value;
        }

        public void SetParameter(Int32 Offset, Single Value)
        {
            // Writes four bytes in the host's byte order.
            BitConverter.GetBytes(Value).CopyTo(Parameter, Offset);
        }

        override public Byte[] ToBytes()
        {
            // Total size is 12 + payload + 2 CRC bytes when there is a payload: a 4-byte payload
            // gives 18 bytes, and an empty one gives 12.
            Byte[] ToReturn = new Byte[HEADER_SIZE_BYTES + (Parameter.Length) + (Parameter.Length != 0 ? DATA_CRC_SIZE_BYTES : 0)];

            ToReturn[MagicBytePosition] = MAGIC_BYTE;
            ToReturn[TypePosition] = (Byte)Type;
            ToReturn[CommandPosition] = GetCommand();
            ToReturn[StatusPosition] = (Byte)Status;
            ToReturn[DeviceGroupPosition] = DeviceGroup;
            ToReturn[DeviceIDPosition] = DeviceID;
            // Only the low 16 bits of the payload length fit in this field.
            ToReturn[ParameterLengthPosition] = (Byte)((Parameter.Length & 0xff00) >> 8); //parameter length, size is 2 bytes and is in network byte order
            ToReturn[ParameterLengthPosition + 1] = (Byte)(Parameter.Length & 0x00ff);
            ToReturn[SequenceNumberPosition] = (Byte)((SequenceNumber & 0xff00) >> 8); //sequence number, size is 2 bytes and is in network byte order
            ToReturn[SequenceNumberPosition + 1] = (Byte)(SequenceNumber & 0x00ff);
            ToReturn[HeaderCRCPosition] = (Byte)((HeaderCRC & 0xff00) >> 8); //header crc, size is 2 bytes and is in network byte order
            ToReturn[HeaderCRCPosition + 1] = (Byte)(HeaderCRC & 0x00ff);
            for (int i = 0; i < Parameter.Length; i++)
            {
                ToReturn[i + HEADER_SIZE_BYTES + DATA_CRC_SIZE_BYTES] = this.Parameter[i];
            }
            if (0 != Parameter.Length)
            {
                ToReturn[HEADER_SIZE_BYTES] = (byte)((this.ParameterCRC & 0xff00) >> 8); //parameter crc, size is 2 bytes and is in network byte order
                ToReturn[HEADER_SIZE_BYTES + 1] = (byte)(this.ParameterCRC & 0x00ff);
            }
            // OriginalBytes is replaced, so it always matches the most recent ToBytes output.
            OriginalBytes = ToReturn;
            return (ToReturn);
        }
    }
    /// <summary>
    /// The callback's return value tells the caller whether to keep receiving further reports for
    /// the command.
    /// </summary>
    public delegate CommandReceiveAction CommandCallback(ICommandReport report);

    public enum CommandErrorReason
    {
        SendFailed,          //Command failed to be transmitted
        ReceiveFailed,       //Command was transmitted, but a failure occured when receiving the response.
        InvalidMode,         //Command can not be run in the current mode of the system.
        Canceled             //The command was canceled
    };

    public enum CommandReceiveAction
    {
        StopReceiving,
        ContinueReceiving
    };

    /// <summary>
    /// This is a separate type from CommandPacketBase.CommandStatus, which is what the packet's
    /// Status field holds.
    /// </summary>
    public enum CommandStatus
    {        
        Success,
        Failure,
        Canceled
    };

    /// <summary>
    /// Execute takes a CommandCallback plus a caller-supplied object; SyncExecute takes neither.
    /// </summary>
    public interface ICommand
    {
        void Execute(CommandCallback Callback, object CallbackObject); 
        void SyncExecute();
    }
}
