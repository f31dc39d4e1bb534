/*
 * Declares the shared types for instrument I/O: an event-argument class and delegate that pass a
 * service-request status byte to subscribers, plus enumerations for VISA interface kinds, buffers,
 * line and remote-enable states, serial-port options, resource and VXI device classes, and status
 * codes. None of these types holds logic or shared state. Members carry explicit numeric values,
 * so reordering them does not change those values.
 */
using System;
using System.Runtime.InteropServices;

namespace Agilent.TMFrameworkInternal.InstrumentIO
{
	/// <summary>
	/// Serializable so the arguments can travel with a serialized event. The status byte is set
	/// once in the constructor and can only be read afterwards.
	/// </summary>
	[Serializable]
	public sealed class ServiceRequestEventArgs : EventArgs
	{
		private short m_statusByte;

		public ServiceRequestEventArgs(short statusByte)
		{
			m_statusByte = statusByte;
		}

		public short StatusByte
		{
			get { return m_statusByte; }
		}
	}

	public delegate void ServiceRequestEventHandler(object sender, ServiceRequestEventArgs e);

	public enum AgVisaInterfaceProtocol
	{
		/// <summary>
		/// Unknown is -1, so it cannot collide with the positive protocol values below.
		/// </summary>
		Unknown = -1,
		SiclLan = 3,
		Vxi11 = 2
	}

    /// <summary>
    /// These members have no explicit values, so LittleEndian is 0 and is what a
    /// default-initialized field holds.
    /// </summary>
    public enum InstrumentByteOrder
  {
    LittleEndian,
    BigEndian
  }

	public enum VisaInterfaceType
	{
		Unknown = 0,
		Gpib = 1,
		Vxi = 2,
		GpibVxi = 3,
		Asrl = 4,
		TcpIp = 6,
		Usb = 7
	}

	/// <summary>
	/// In is 16 and Out is 32, so Both equals In | Out (16 + 32 = 48), and a test such as (value
	/// &amp; In) != 0 also holds for Both.
	/// </summary>
	[Flags]
	public enum VisaIoBuffers
	{
		In = 16,
		Out = 32,
		Both = 48
	}

	public enum VisaLineState
	{
		Asserted = 1,
		Unasserted = 0,
		/// <summary>
		/// Unknown is -1, outside the 0/1 range used by the two real states.
		/// </summary>
		Unknown = -1
	}

	public enum VisaRenControl
	{
		Deassert = 0,
		Assert = 1,
		GoToLocalAndDeassert = 2,
		AssertAndAddress = 3,
		LocalLockOut = 4,
		AddressAndLocalLockOut = 5,
		AddressAndGoToLocal = 6
	}

	public enum VisaResourceType
	{
		Backplane = 0,
		Instr = 1,
		Intfc = 2,
		Memacc = 3,
		Servant = 4,
		Socket = 5
	}

	public enum VisaSerialEnd
	{
		None = 0,
		LastBit = 1,
		TermChar = 2,
		Break = 3
	}

	/// <summary>
	/// Each combined member is the bitwise OR of single modes: RtsCtsAndXonXoff is 2 | 1 = 3 and
	/// DtrDsrAndXonXoff is 4 | 1 = 5. None is 0 and has no bits set.
	/// </summary>
	[Flags]
	public enum VisaSerialFlowControlModes
	{
		None = 0,
		XonXoff = 1,
		RtsCts = 2,
		DtrDsr = 4,
		RtsCtsAndXonXoff = 3,
		DtrDsrAndXonXoff = 5
	}

	public enum VisaSerialParity
	{
		None = 0,
		Odd = 1,
		Even = 2,
		Mark = 3,
		Space = 4
	}

	public enum VisaSerialStopBits
	{
		/// <summary>
		/// Each value is ten times the stop-bit count, which lets one and a half bits be stored as
		/// the integer 15.
		/// </summary>
		One = 10,
		OneAndAHalf = 15,
		Two = 20
	}

	/// <summary>
	/// Every success and warning code here is positive and every error code is negative, so value
	/// &lt; 0 separates failures from completions. Casting an undefined integer to this enum still
	/// yields a value, just not a named one.
	/// </summary>
	public enum VisaStatus
	{
		SuccessEventEnabled = 1073676290,
		SuccessEventDisabled = 1073676291,
		SuccessQueueEmpty = 1073676292,
		SuccessTerminationChar = 1073676293,
		SuccessMaxCount = 1073676294,
		SuccessDeviceNotPresent = 1073676413,
		SuccessTrigMapped = 1073676414,
		SuccessQueueNotEmpty = 1073676416,
		SuccessDoNotChain = 1073676440,
		SuccessNestedShared = 1073676441,
		SuccessNestedExclusive = 1073676442,
		SuccessSync = 1073676443,
		WarningQueueOverflow = 1073676300,
		WarningConfigNotLoaded = 1073676407,
		WarningNullObject = 1073676418,
		WarningNonSupportedAttrState = 1073676420,
		WarningUnknownStatus = 1073676421,
		WarningNonSupportedBuffer = 1073676424,
		WarningExternalFunctionNotImplemented = 1073676457,
		ErrorSystemError = -1073807360,
		ErrorInvalidObject = -1073807346,
		ErrorResourceLocked = -1073807345,
		ErrorInvalidExpression = -1073807344,
		ErrorResourceNotFound = -1073807343,
		ErrorInvalidResourceName = -1073807342,
		ErrorInvalidAccessMode = -1073807341,
		ErrorTimeout = -1073807339,
		ErrorClosingFailed = -1073807338,
		ErrorInvalidDegree = -1073807333,
		ErrorInvalidJobId = -1073807332,
		ErrorNonSupportedAttr = -1073807331,
		ErrorNonSupportedAttrState = -1073807330,
		ErrorAttrReadOnly = -1073807329,
		ErrorInvalidLockType = -1073807328,
		ErrorInvalidAccessKey = -1073807327,
		ErrorInvalidEvent = -1073807322,
		ErrorInvalidMechanism = -1073807321,
		ErrorHandlerNotInstalled = -1073807320,
		ErrorInvalidHandlerRef = -1073807319,
		ErrorInvalidContext = -1073807318,
		ErrorQueueOverflow = -1073807315,
		ErrorNotEnabled = -1073807313,
		ErrorAbort = -1073807312,
		ErrorRawWriteProtocolViolation = -1073807308,
		ErrorRawReadProtocolViolation = -1073807307,
		ErrorOutputProtocolViolation = -1073807306,
		ErrorInputProtocolViolation = -1073807305,
		ErrorBusError = -1073807304,
		ErrorInProgress = -1073807303,
		ErrorInvalidSetup = -1073807302,
		ErrorQueueError = -1073807301,
		ErrorAllocation = -1073807300,
		ErrorInvalidMask = -1073807299,
		ErrorIO = -1073807298,
		ErrorInvalidFormat = -1073807297,
		ErrorNonSupportedFormat = -1073807295,
		ErrorLineInUse = -1073807294,
		ErrorNonSupportedMode = -1073807290,
		ErrorSrqNotReceived = -1073807286,
		ErrorInvalidSpace = -1073807282,
		ErrorInvalidOffset = -1073807279,
		ErrorInvalidWidth = -1073807278,
		ErrorNonSupportedOffset = -1073807276,
		ErrorNonSupportedVarWidth = -1073807275,
		ErrorWindowNotMapped = -1073807273,
		ErrorResponsePending = -1073807271,
		ErrorNoListeners = -1073807265,
		ErrorNotCic = -1073807264,
		ErrorNotSystemController = -1073807263,
		ErrorNonSupportedOperation = -1073807257,
		ErrorInterruptPending = -1073807256,
		ErrorAsrlParity = -1073807254,
		ErrorAsrlFraming = -1073807253,
		ErrorAsrlOverrun = -1073807252,
		ErrorTrigNotMapped = -1073807250,
		ErrorNonSupportedAlignOffset = -1073807248,
		ErrorUserBuffer = -1073807247,
		ErrorResourceBusy = -1073807246,
		ErrorNonSupportedWidth = -1073807242,
		ErrorInvalidParameter = -1073807240,
		ErrorInvalidProtocol = -1073807239,
		ErrorInvalidSize = -1073807237,
		ErrorWindowAlreadyMapped = -1073807232,
		ErrorNonImplementedOperation = -1073807231,
		ErrorInvalidLength = -1073807229,
		ErrorInvalidMode = -1073807215,
		ErrorSessionNotLocked = -1073807204,
		ErrorMemoryNotShared = -1073807203,
		ErrorLibraryNotFound = -1073807202,
		ErrorNonSupportedInterface = -1073807201,
		ErrorInvalidLine = -1073807200,
		ErrorFileAccess = -1073807199,
		ErrorFileIO = -1073807198,
		ErrorNonSupportedLine = -1073807197,
		ErrorNonSupportedMechanism = -1073807196,
		ErrorIntfNumNotConfigured = -1073807195,
		ErrorConnectionLost = -1073807194
	}

	public enum VisaVxiDeviceClass
	{
		Memory = 0,
		Extended = 1,
		Message = 2,
		Register = 3,
		Other = 4
	}
}
