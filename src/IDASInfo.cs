using System;

namespace RALMEDEX.Common.Interface.DASFactory
{
	/// <summary>
	/// Facts about the recorder's stack of modules.
	/// </summary>
	public interface IDASInfo
	{
		string StackSerialNumber(byte deviceID);
	}
}
