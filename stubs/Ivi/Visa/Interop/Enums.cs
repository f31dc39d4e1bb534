// Stand-in for the enums of the VISA COM library (Ivi.Visa.Interop), a Windows COM library that
// no registry serves. Values that DirectIO casts by number equal the project's own enums.
namespace Ivi.Visa.Interop
{
	public enum AccessMode
	{
		NO_LOCK = 0,
		EXCLUSIVE_LOCK = 1
	}

	public enum LockState
	{
		VI_NO_LOCK = 0,
		VI_EXCLUSIVE_LOCK = 1
	}

	/// <summary>
	/// Equals VisaIoBuffers: In 16, Out 32.
	/// </summary>
	public enum BufferMask
	{
		IO_IN_BUF = 16,
		IO_OUT_BUF = 32
	}

	public enum IEEEASCIIType
	{
		ASCIIType_I2,
		ASCIIType_I4,
		ASCIIType_R4,
		ASCIIType_R8,
		ASCIIType_BSTR,
		ASCIIType_Any,
		ASCIIType_UI1
	}

	public enum IEEEBinaryType
	{
		BinaryType_I2,
		BinaryType_I4,
		BinaryType_R4,
		BinaryType_R8,
		BinaryType_UI1
	}

	public enum EventType
	{
		EVENT_SERVICE_REQ
	}

	public enum EventMechanism
	{
		EVENT_HNDLR
	}

	/// <summary>
	/// Equals VisaRenControl.
	/// </summary>
	public enum RENControlConst
	{
		GPIB_REN_DEASSERT = 0,
		GPIB_REN_GTL_AND_DEASSERT = 2,
		GPIB_REN_ADDRESS_AND_LLO = 5,
		GPIB_REN_GTL = 6
	}

	/// <summary>
	/// Equals VisaLineState.
	/// </summary>
	public enum LineState
	{
		STATE_UNASSERTED = 0,
		STATE_ASSERTED = 1
	}

	/// <summary>
	/// Equals VisaSerialEnd.
	/// </summary>
	public enum SerialEndConst
	{
		END_NONE = 0,
		END_TERMCHAR = 2
	}
}
