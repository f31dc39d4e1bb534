// Stand-in for the interfaces of the VISA COM library (Ivi.Visa.Interop), a Windows COM library
// that no registry serves. Each holds only the members that DirectIO and this stand-in call.
namespace Ivi.Visa.Interop
{
	public interface IResourceManager3
	{
		/// <summary>
		/// Opens a session on the named resource; EXCLUSIVE_LOCK locks it, waiting up to
		/// openTimeout milliseconds.
		/// </summary>
		IMessage Open(string resourceName, AccessMode mode, int openTimeout, string optionString);
	}

	/// <summary>
	/// A message-based session.
	/// </summary>
	public interface IMessage
	{
		string ResourceName { get; }
		short HardwareInterfaceType { get; }
		LockState LockState { get; }
		int Timeout { get; set; }
		/// <summary>
		/// The VISA status of the last call: 0 on success, a positive completion code, or the
		/// negative error status after a failure.
		/// </summary>
		int LastStatus { get; }
		byte TerminationCharacter { get; set; }
		bool TerminationCharacterEnabled { get; set; }
		bool SendEndEnabled { get; set; }

		void LockRsrc(AccessMode type, int lockTimeout, string requestedKey);
		void UnlockRsrc();
		void AssertTrigger(TriggerProtocol protocol);
		void Clear();
		short ReadSTB();
		byte[] Read(int count);
		int Write(ref byte[] buffer, int count);
		void Close();
	}

	/// <summary>
	/// Formatted I/O over a message-based session.
	/// </summary>
	public interface IFormattedIO488
	{
		IMessage IO { get; set; }
		bool InstrumentBigEndian { get; set; }

		void SetBufferSize(BufferMask mask, int size);
		void FlushWrite(bool sendEND);
		void FlushRead();
		void WriteString(string data, bool flushAndEND);
		void WriteNumber(object data, IEEEASCIIType type, bool flushAndEND);
		void WriteList(ref object data, IEEEASCIIType type, string listSeparator, bool flushAndEND);
		void WriteIEEEBlock(string command, object data, bool flushAndEND);
		string ReadString();
		object ReadNumber(IEEEASCIIType type, bool flushToEND);
		object ReadList(IEEEASCIIType type, string listSeparator);
		object ReadIEEEBlock(IEEEBinaryType type, bool seekToBlock, bool flushToEND);
	}

	public interface IEvent
	{
		EventType type { get; }
	}

	public interface IEventHandler
	{
		void HandleEvent(IEventManager vi, IEvent @event, int userHandle);
	}

	public interface IEventManager
	{
		void InstallHandler(EventType type, IEventHandler handler, int userHandle, int reserved);
		void EnableEvent(EventType type, EventMechanism mechanism, int reserved);
		void DisableEvent(EventType type, EventMechanism mechanism, int reserved);
		void DiscardEvents(EventType type, EventMechanism mechanism, int reserved);
		void UninstallHandler(EventType type, int userHandle, int reserved);
	}

	public interface IGpib
	{
		short HardwareInterfaceNumber { get; }
		short PrimaryAddress { get; }
		short SecondaryAddress { get; }
		LineState RENState { get; }
		bool RepeatAddressingEnabled { get; }
		bool UnaddressingEnabled { get; }

		void ControlREN(RENControlConst mode);
	}

	public interface ISerial
	{
		int BytesAvailable { get; }
		int BaudRate { get; set; }
		short DataBits { get; set; }
		SerialParity Parity { get; set; }
		SerialStopBits StopBits { get; set; }
		SerialFlowControl FlowControl { get; set; }
		SerialEndConst EndIn { get; set; }
		SerialEndConst EndOut { get; set; }
		byte ReplacementCharacter { get; set; }
		byte XONCharacter { get; set; }
		byte XOFFCharacter { get; set; }
		LineState ClearToSendState { get; }
		LineState DataCarrierDetectState { get; }
		LineState DataSetReadyState { get; }
		LineState RingIndicatorState { get; }
		LineState DataTerminalReadyState { get; set; }
		LineState RequestToSendState { get; set; }

		void SetBufferSize(BufferMask mask, int size);
		void Flush(BufferMask mask, bool discard);
	}

	public interface ITcpipInstr
	{
		string Address { get; }
		string HostName { get; }
		string DeviceName { get; }
	}

	public interface ITcpipSocket
	{
		string Address { get; }
		string HostName { get; }
		short Port { get; }
		bool KeepAlive { get; set; }
		bool NoDelay { get; set; }

		void SetBufferSize(BufferMask mask, int size);
		void Flush(BufferMask mask, bool discard);
	}

	public interface IUsb
	{
		short HardwareInterfaceNumber { get; }
		short ManufacturerID { get; }
		string ManufacturerName { get; }
		short ModelCode { get; }
		string ModelName { get; }
		short UsbInterfaceNumber { get; }
		string UsbSerialNumber { get; }
		bool Is4882Compliant { get; }

		void ControlREN(RENControlConst mode);
	}
}
