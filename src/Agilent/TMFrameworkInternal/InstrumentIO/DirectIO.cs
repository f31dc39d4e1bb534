using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security.Permissions;
using System.Text;
using System.Threading;

#pragma warning disable 0618
using InteropVisa = Ivi.Visa.Interop;
#pragma warning restore 0618

namespace Agilent.TMFrameworkInternal.InstrumentIO
{

	/// <include file='DirectIO.doc.xml' path='doc/class[@name="DirectIO"]/*' />
	public sealed partial class DirectIO : MarshalByRefObject, IDisposable
	{

		/// <summary>
		/// Guards the disposed check and the service request callback, so Dispose and HandleEvent
		/// never run their bodies at the same time on two threads.
		/// </summary>
		private object m_disposeSyncObj = new object();
		/// <summary>
		/// Guards m_serviceRequestDelegate while handlers are added, removed or invoked, so a
		/// change cannot interleave with a callback walking the invocation list.
		/// </summary>
		private object m_serviceRequestDelSyncObj = new object();

		// Properties & Method Defaults /////////////////////////////////////

		// The default value of Flush(To_End) in DirectIO
		private const bool s_defaultFlushToEND = true;

		// The default value of ReadIeeeBlock / ReadIeeeBlockAsType SeekToBlock parameter in DirectIO
		private const bool s_defaultSeekToBlock = false;

		// The default lock timeout, in milleseconds, when attempting to lock the instrument
		// in the DirectIO's constructor.
		private const int s_defaultWaitForLockTimeout = 2000;

		// The default size, in bytes, of the system's internal input buffer
		private const int s_defaultReadBufferSize = 1000;

		// The default size, in bytes, of the system's internal output buffer
		private const int s_defaultWriteBufferSize = 1000;

		// The default termchar/EOI value
		private const char s_defaultTermChar = '\n';

		// The default value of the NewLine property
		private const string s_defaultNewLine = "\n";

		// The default value of the ListSeparator property
		private const string s_defaultListSeparator = ",";

		// Default auto flush property - true or false?
		private bool m_autoFlush = true;


		// Instance Variables ///////////////////////////////////////////////

		// The underlying COM I/O objects - invariant (between Open and Dispose)
		private InteropVisa.IMessage m_iMessage;
		/// <summary>
		/// Wraps m_iMessage for formatted I/O; it reads and writes through its IO property, so it
		/// must be unhooked before m_iMessage is closed.
		/// </summary>
		private InteropVisa.IFormattedIO488 m_iFormattedIO;

		// The underlying Visa/COM ServiceRequest event handler
		private ServiceRequestEventHandler m_serviceRequestDelegate;

		// The resource name the session was opened with
		private string m_address;

		// Backing fields of the NewLine and ListSeparator properties
		private string m_newLine;
		/// <summary>
		/// Never null after construction: the constructor sets the default, and the setter turns
		/// null back into the default.
		/// </summary>
		private string m_listSeparator;

		// The thread currently processing a ServiceRequest event
		private Thread m_serviceRequestThread;

		/// <summary>
		/// Every trace line in this class is gated on this switch, so tracing costs only a level
		/// check when it is switched off.
		/// </summary>
		private static System.Diagnostics.TraceSwitch s_traceSwitch
			= new System.Diagnostics.TraceSwitch("Agilent.TMFrameworkInternal.InstrumentIO.DirectIO", "Agilent T&M Framework Class Library Tracing");

		// Visa/COM object callback implementation
		[SuppressMessage(
			"Microsoft.Design",
			"CA1034:DoNotNestTypes",
			Justification="I've marked the parent class's event handler as internal.")]
		private class InternalServiceRequestCallback : InteropVisa.IEventHandler
		{
			/// <summary>
			/// The session that owns this callback; disposal state and the SRQ thread marker are
			/// read and written through it.
			/// </summary>
			private DirectIO m_parent;

			/// <summary>
			/// Created once per DirectIO, on the first ServiceRequest subscription, and dropped
			/// again when the handler is uninstalled.
			/// </summary>
			internal InternalServiceRequestCallback(DirectIO parent)
			{
				m_parent = parent;
			}

			/// <summary>
			/// VISA calls this on its own thread. Only status byte read failures are handled here;
			/// anything a user handler throws passes back to VISA.
			/// </summary>
			[SuppressMessage(
				"Microsoft.Design",
				"CA1031:DoNotCatchGeneralExceptionTypes",
				Justification="Rethrows wrapped or very rare")]
			void InteropVisa.IEventHandler.HandleEvent(
				InteropVisa.IEventManager vi,
				InteropVisa.IEvent ev,
				Int32 userHandle)
			{
				// Cheap early exit before taking the lock; the check is repeated inside the lock
				// because Dispose may finish between the two.
				if (m_parent.m_disposed) return;

				// Holding the dispose lock for the whole callback makes Dispose wait until the
				// user handlers have returned.
				lock (m_parent.m_disposeSyncObj)
				{
					// Dispose completed while this thread was waiting for the lock, so the
					// session's COM objects are already released.
					if (m_parent.m_disposed) return;

					// Only process ServiceRequest events.
					if (ev.type == InteropVisa.EventType.EVENT_SERVICE_REQ)
					{
						// The finally below clears the SRQ thread marker on every exit path,
						// including the early return after a failed status byte read.
						try
						{
							// Recorded so that Dispose and event removal, if called from inside a
							// handler on this thread, throw instead of deadlocking on the lock
							// held here.
							m_parent.m_serviceRequestThread = Thread.CurrentThread;

							// Stays 0 if the read fails; the method returns in that case before
							// the value is used.
							short statusByte = 0;

							// Only VisaException is caught here; any other exception from the read
							// leaves through the finally and reaches VISA.
							try
							{
								// Read and save the status byte.
								statusByte = m_parent.ReadStatusByte();
							}
							catch (VisaException)
							{
								// No valid status byte to read.  "Reset" the event by throwing it away.
								if (s_traceSwitch.TraceError)
								{
									// Built only when error tracing is on, so the string
									// formatting is skipped otherwise.
									System.String msg = System.String.Format(
										"ReadStatusByte failed during SRQ processing on handler {0}",
										UserHandle);
									// Logging goes through the parent so the line carries the
									// DirectIO and thread hash codes.
									m_parent.LogTraceInfo(msg);
								}
								// A failed read means nothing is dispatched for this event; the
								// finally still runs.
								return;
							}

							// Tracing uses the Info level here, while the read failure above uses
							// Error.
							if (s_traceSwitch.TraceInfo)
							{
								// The x4 format pads to four hex digits; for example, status byte
								// 0x50 is logged as 0x0050.
								System.String msg = System.String.Format(
									"received SRQ on handler {0} with status byte 0x{1:x4}",
									UserHandle, statusByte);
								// Logged before the RQS test, so status bytes that fail the test
								// still show up in the trace.
								m_parent.LogTraceInfo(msg);
							}

							// Call all registered ServiceRequest event handlers, if this is really a SRQ
							// (request service bit set).
							// If you process multiple status bytes, you should call VISA's viReadSTB
							// to reset the event by reading additional status bytes.  DirectIO doesn't
							// support this, but you can use the imported VISA entry points to do it.
							if ((statusByte & 0x40) == 0x40)
							{
								// Written only when listeners are actually about to be called.
								if (s_traceSwitch.TraceInfo)
								{
									// The handle is this callback's hash code, the same value
									// passed to InstallHandler.
									System.String msg = System.String.Format(
										"calling ServiceRequest listeners on handler {0}",
										UserHandle);
									// Same gate and log path as the trace lines above.
									m_parent.LogTraceInfo(msg);
								}
								// Runs with the dispose lock held; OnServiceRequest then also
								// takes the delegate lock, always in that order.
								m_parent.OnServiceRequest(new ServiceRequestEventArgs(statusByte));
							}
						}
						finally
						{
							// Cleared on every exit so later calls from this thread are no longer
							// treated as coming from the SRQ thread.
							m_parent.m_serviceRequestThread = null;
						}
					}
				}
			}

			/// <summary>
			/// Hash code of this callback; install and uninstall must pass the same value, and both
			/// read it from here.
			/// </summary>
			internal int UserHandle { get { return GetHashCode(); } }
		}
		/// <summary>
		/// Null when no VISA handler is installed; the add accessor creates it and
		/// UninstallServiceRequestHandler sets it back to null.
		/// </summary>
		private InternalServiceRequestCallback m_serviceRequestCallback;

		// Constructors ////////////////////////////////////////////////

		/// <include file='DirectIO.doc.xml' path='doc/constructor[@name="DirectIO(String)"]/*' />
		///
		[SuppressMessage(
			"Microsoft.Globalization",
			"CA1303:Do not pass literals as localized parameters",
			MessageId="Agilent.TMFrameworkInternal.InstrumentIO.DirectIO..ctor(System.String,Agilent.TMFrameworkInternal.InstrumentIO.VisaHardware,System.Boolean,System.Int32)",
			Justification="127324 - Resources are not localizable.")]
		[SuppressMessage(
			"Microsoft.Usage",
			"CA2202:Do not dispose objects multiple times",
			Justification="Dispose can be called multiple times by design")]
		[ResourceExposure(ResourceScope.None)]
		public DirectIO(
			String address) :
			this(address,
				false,
				DirectIO.s_defaultWaitForLockTimeout)

		{
			// All work is done in main constructor.
		}


		/// <include file='DirectIO.doc.xml' path='doc/constructor[@name="DirectIO(String, Boolean)"]/*' />
		[ResourceExposure(ResourceScope.None)]
		public DirectIO(String address, Boolean locked) :
			this(address,
				locked,
				s_defaultWaitForLockTimeout)
		{
		}


		/// <summary>
		/// Set only at the end of Dispose, after all COM references have been released; every
		/// member checks it through VerifyNotDisposed.
		/// </summary>
		private Boolean m_disposed = false;

		/// <include file='DirectIO.doc.xml' path='doc/constructor[@name="DirectIO(System.String, Boolean, System.Int32)"]/*' />
		[ReliabilityContract(Consistency.WillNotCorruptState, Cer.MayFail)]
		[PermissionSet(SecurityAction.Assert, Unrestricted = true)]
		[ResourceExposure(ResourceScope.None)]
		[SuppressMessage(
			"Microsoft.Usage",
			"CA2202:Do not dispose objects multiple times",
			Justification="IResourceManager3 disposal is wrapped in a do-while loop")]
		public DirectIO(
			String address,
			Boolean locked,
			Int32 waitForLockTimeout)
		{
			// Verify arguments - other exceptions may be thrown from called methods

			if (address == null) throw new ArgumentNullException("address");

			// TryParse returns null for unparsable names, so a bad address becomes an
			// ArgumentException here instead of a COM error later from Open.
			VisaResourceName parsedAddress = VisaResourceName.TryParse(address);
			// Parsing is checked before the supported resource classes are checked, so the two
			// errors carry different messages.
			if (parsedAddress == null)
			{
				// The raw address string is logged as given by the caller.
				if (s_traceSwitch.TraceInfo) LogTraceInfo(
					System.String.Format(
						"Invalid address is {0}",
						address));

				// Apparently we're handed an invalid VISA resource name
				// We wrap this in an ArgumentException to maintain tradition with the old DirectIO
				String msg = String.Format(SR.GetString("UnrecognizedVisaAddress"), address);
				// We tell the user that address is the offending parameter
				throw new ArgumentException(msg, "address");
			}
			// Only INSTR on GPIB, ASRL and USB, and INSTR or SOCKET on TCPIP, get this far; see
			// SupportsVisaResourceName.
			if (!SupportsVisaResourceName(parsedAddress))
			{
				// The parsed name is not null at this point, because the null case threw above.
				if (s_traceSwitch.TraceInfo)
				{
					// Starts from the caller's string and is replaced only when the name used an
					// alias.
					System.String displayString = address;
					// For an alias, the expanded resource name is logged, which shows what the
					// alias resolved to.
					if (parsedAddress != null && parsedAddress.Alias.Length > 0)
					{
						// Used only for the trace text; the exception below does not include the
						// address.
						displayString = parsedAddress.UnaliasedExpandedResourceName;
					}
					// Written before the throw so the rejected name appears in the trace.
					LogTraceInfo(
						System.String.Format(
							"Invalid address is {0}",
							displayString));
				}
				// The parameter name is set to address so callers can tell which argument was
				// rejected.
				throw new ArgumentException(
					SR.GetString("OnlyInstrAndSocketResourceClassSupported"),
					"address");
			}

			// Logs the address as passed, before any COM object exists.
			if (s_traceSwitch.TraceInfo) LogTraceInfo(
				System.String.Format(
					"creating instance ({0})",
					address));

            // Declared outside the try so the finally can release it whether or not Open
            // succeeded.
            InteropVisa.IResourceManager3 resMgr = null;

            // Only COMException is converted below; other exception types leave the constructor
            // unchanged, with the finally still releasing resMgr.
            try
            {
                // Perform actual instantiation
                // The interop type's new creates the COM object.
                resMgr = new InteropVisa.ResourceManager();
                // Locking only chooses the open mode; an exclusive lock waits up to
                // waitForLockTimeout milliseconds for the instrument.
                InteropVisa.AccessMode accessMode = locked ? InteropVisa.AccessMode.EXCLUSIVE_LOCK : InteropVisa.AccessMode.NO_LOCK;
                // The session's own lifetime is separate from resMgr's, which is released in the
                // finally below.
                m_iMessage = (InteropVisa.IMessage)resMgr.Open(address, accessMode, waitForLockTimeout, "");			

                // Termination Character Enabled's default value depends
                // on VISA resource name interface type
                if (parsedAddress.InterfaceType == VisaInterfaceType.Asrl
                    || parsedAddress.ResourceType == VisaResourceType.Socket)
                {
                    // Serial and socket sessions end reads on the termination character by
                    // default.
                    m_iMessage.TerminationCharacterEnabled = true;
                }
                else
                {
                    // GPIB, USB and TCPIP INSTR sessions start with termination character reads
                    // off.
                    m_iMessage.TerminationCharacterEnabled = false;
                }

                // The termination character is set to the newline even when termination reads are
                // off, so enabling them later already uses the newline.
                m_iMessage.TerminationCharacter = Convert.ToByte(s_defaultTermChar);
                // The formatted I/O object is created the same way as the resource manager.
                m_iFormattedIO = new InteropVisa.FormattedIO488();
                // Every formatted read and write goes through this session from now on.
                m_iFormattedIO.IO = m_iMessage;

                // Sets the read buffer to 1000 bytes; SetReadBufferSize can change it later.
                m_iFormattedIO.SetBufferSize(InteropVisa.BufferMask.IO_IN_BUF, s_defaultReadBufferSize);
                // Sets the write buffer to 1000 bytes; with AutoFlush on, every write is flushed
                // right away anyway.
                m_iFormattedIO.SetBufferSize(InteropVisa.BufferMask.IO_OUT_BUF, s_defaultWriteBufferSize);

                // NewLine and ListSeparator get their defaults here, because their fields have no
                // initializers.
                m_newLine = s_defaultNewLine;
                m_listSeparator = s_defaultListSeparator;

                // Stores the name VISA reports for the session, which can differ from the string
                // the caller passed in.
                m_address = m_iMessage.ResourceName;
            }
            catch (COMException cex)
            {
                // Note that this will only help clean up if we initialized far enough to create runtime callable
                // wrapper instances (i.e. the above creation of the resource manager). The CLR still will chuck them, 
                // though, so by dealing with exceptions never thrown now, we hopefully handle any future errors as well.
                try
                {
                    // Dispose copes with a half-built object because it skips null references; any
                    // error it throws is swallowed so the original COM error is the one reported.
                    Dispose();
                }
                catch (Exception) { }

                // Convert COMExceptions into VisaExceptions, when possible
                Exception exceptionToThrow = ConvertCOMExceptionToVisaException(cex);
                // Known VISA errors become VisaException; other HRESULTs are rethrown as the
                // original COMException with its stack trace kept.
                if (exceptionToThrow is VisaException)
                    throw exceptionToThrow;
                else
                    throw;
            }
            finally
            {
                // resMgr is null only when creating it failed.
                if (resMgr != null)
                {
                    // From the Spec:
                    // The command viOpen of the Resource Manager must correspond to one or more calls to viClose. 
                    // The implementation of VISA must track the calls to viOpenDefaultRM, viWaitOnEvent, viFindRsrc and
                    // viOpen so that when a call to viFindRsrc, or viOpen occurs, a corresponding call to viClose exists.
                    // The implementation of VISA must maintain a reference  count for each session so that it knows when to
                    // remove the attribute VI_ATTR_RM_SESSION.” 
                    // i.e. when the RM is used to create a new VISA session, the session will call in to Close the RM. Thus any open object needs to tell
                    // the RM that there's no more work by release the ref count on the RM object
                    while (Marshal.IsComObject(resMgr) && Marshal.ReleaseComObject(resMgr) > 0);
                }
            }

			// Reached only when Open and all the setup steps succeeded.
			if (s_traceSwitch.TraceInfo) LogTraceInfo("instance created");
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="Close"]/*' />
		[PermissionSet(SecurityAction.Assert, Unrestricted = true)]
		public void Close()
		{
			// Close and Dispose are interchangeable, and either can be called any number of times.
			Dispose();
		}


		// IDisposable Implementation ///////////////////////////////////////

		/// <include file='DirectIO.doc.xml' path='doc/method[@name="Dispose"]/*' />
		[PermissionSet(SecurityAction.Assert, Unrestricted = true)]
		public void Dispose()
		{
			// Releases underlying system resources.

			if (m_disposed) return;
			// Do not allow Dispose to be called from the ServiceRequest thread.
			if (Thread.CurrentThread == m_serviceRequestThread) throw new InvalidOperationException(SR.GetString("Ex_CantCallMethodOnSrqThread"));

			// A second caller waits here, then sees m_disposed set and returns without doing
			// anything.
			lock (m_disposeSyncObj)
			{
				// Rechecked under the lock, because another thread may have finished Dispose since
				// the check above.
				if (m_disposed) return;

				// Logged before any COM reference is released.
				if (s_traceSwitch.TraceInfo) LogTraceInfo("disposing");

				// Unregister the object's ServiceRequest event handler.
				m_serviceRequestDelegate = null;

				// The handler is uninstalled only while the session is still open; a failure here
				// is passed over, as closing the session below removes the handler as well.
				if (m_serviceRequestCallback != null && m_iMessage != null)
				{
					// This sets m_serviceRequestCallback to null even when the uninstall fails.
					try
					{
						UninstallServiceRequestHandler();
					}
					catch (VisaException) { }
					catch (COMException) { }
				}

				// Release COM references.
				// All releases happen only here, so that Dispose can be called as many
				// times as one likes; every other member calls VerifyNotDisposed() first.
				// Each reference that is a COM object is released until its RCW count drops to zero.


				// Unwrap the formatted I/O object
				if (m_iFormattedIO != null)
				{
					// Detaching first makes the formatted I/O object drop its reference to the
					// session before the session is closed.
					m_iFormattedIO.IO = null;
					while (Marshal.IsComObject(m_iFormattedIO) && Marshal.ReleaseComObject(m_iFormattedIO) > 0);
					// Nulled so a later Dispose, or a failed constructor, skips this block.
					m_iFormattedIO = null;
				}
				// Unwrap the message object
				if (m_iMessage != null)
				{
					// Closing the session also ends any lock this session held on the instrument.
					// Should Close fail, its error still reaches the caller, but the finally
					// releases the session all the same and marks this object disposed.
					try
					{
						m_iMessage.Close();
					}
					finally
					{
						// Same release-until-zero rule as for the formatted I/O object.
						while (Marshal.IsComObject(m_iMessage)
							&& Marshal.ReleaseComObject(m_iMessage) > 0);
						// After this, the nested bus accessors would see null, but VerifyNotDisposed
						// stops them first.
						m_iMessage = null;
						m_disposed = true;
					}
				}

				// Set last, so a failure before the session is released leaves the object not
				// marked disposed and Dispose can run again.
				m_disposed = true;

				// Written only after the flag is set.
				if (s_traceSwitch.TraceInfo) LogTraceInfo("disposed");
			}
		}


		// Public Properties ////////////////////////////////////////////////

		private ISynchronizeInvoke m_synchronizingObject;

		/// <include file='DirectIO.doc.xml' path='doc/property[@name="SynchronizingObject"]/*' />
		public ISynchronizeInvoke SynchronizingObject
		{
			// When null, or when no marshalling is needed, SRQ handlers run directly on the VISA
			// callback thread.
			get { return m_synchronizingObject; }
			// Read in OnServiceRequest under the delegate lock, but set here without any lock.
			set { m_synchronizingObject = value; }
		}


		/// <include file='DirectIO.doc.xml' path='doc/property[@name="Gpib"]/*' />
		public GpibInstr Gpib
		{
			// Returns a new wrapper object on each call; the wrapper holds no state of its own
			// beyond the parent reference.
			get
			{
				VerifyNotDisposed();
				GpibInstr retVal = null;
				// Returns null for sessions that are not GPIB, so callers must check for null.
				if (m_iMessage is InteropVisa.IGpib)
				{
					retVal = new GpibInstr(this);
				}
				// Null means this session has no GPIB interface.
				return retVal;
			}
		}


		/// <include file='DirectIO.doc.xml' path='doc/property[@name="Serial"]/*' />
		public SerialInstr Serial
		{
			// A new wrapper on each call, or null when the session has no serial interface.
			get
			{
				VerifyNotDisposed();
				SerialInstr retVal = null;
				// Checked on the COM interface the session implements, not on the parsed address.
				if (m_iMessage is InteropVisa.ISerial)
				{
					retVal = new SerialInstr(this);
				}
				// Null means this session has no serial interface.
				return retVal;
			}
		}


		/// <include file='DirectIO.doc.xml' path='doc/property[@name="Tcpip"]/*' />
		public TcpipInstr Tcpip
		{
			// Returns null for socket sessions, which implement ITcpipSocket instead.
			get
			{
				VerifyNotDisposed();
				TcpipInstr retVal = null;
				// The instrument interface is used by TCPIP INSTR sessions only.
				if (m_iMessage is InteropVisa.ITcpipInstr)
				{
					retVal = new TcpipInstr(this);
				}
				// Null means this session is not a TCPIP INSTR session.
				return retVal;
			}
		}


		/// <include file='DirectIO.doc.xml' path='doc/property[@name="Socket"]/*' />
		public TcpipSocket Socket
		{
			// Returns null for every session that is not a raw socket.
			get
			{
				VerifyNotDisposed();
				TcpipSocket retVal = null;
				// Socket sessions also reject ReadStatusByte and ServiceRequest; see those
				// members.
				if (m_iMessage is InteropVisa.ITcpipSocket)
				{
					retVal = new TcpipSocket(this);
				}
				// Null means this session is not a socket session.
				return retVal;
			}
		}


		/// <include file='DirectIO.doc.xml' path='doc/property[@name="Usb"]/*' />
		public UsbInstr Usb
		{
			// Returns null for sessions that are not USB.
			get
			{
				VerifyNotDisposed();
				UsbInstr retVal = null;
				// Checked on the COM interface the session implements.
				if (m_iMessage is InteropVisa.IUsb)
				{
					retVal = new UsbInstr(this);
				}
				// Null means this session is not a USB session.
				return retVal;
			}
		}


		/// <include file='DirectIO.doc.xml' path='doc/property[@name="HardwareInterfaceType"]/*' />
		public VisaInterfaceType HardwareInterfaceType
		{
			// Casts the VISA interface number straight to VisaInterfaceType, so both enums must
			// use the same numbers.
			get
			{
				VerifyNotDisposed();
				try
				{
					// The value comes from VISA each time it is read and is never cached.
					return (VisaInterfaceType)m_iMessage.HardwareInterfaceType;
				}
				catch (COMException ex)
				{
					Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
					if (exceptionToThrow != ex)
						throw exceptionToThrow;
					else
						throw;
				}
			}
		}


		/// <include file='DirectIO.doc.xml' path='doc/property[@name="Locked"]/*' />
		public Boolean Locked
		{
			// Asks VISA for the current lock state each time it is read.
			get
			{
				VerifyNotDisposed();
				try
				{
					// Any lock state other than no lock, including a shared lock, counts as
					// locked.
					return m_iMessage.LockState != InteropVisa.LockState.VI_NO_LOCK;
				}
				catch (COMException ex)
				{
					Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
					if (exceptionToThrow != ex)
						throw exceptionToThrow;
					else
						throw;
				}
			}
		}


		/// <include file='DirectIO.doc.xml' path='doc/property[@name="Address"]/*' />
		public String Address
		{
			// Asks the session for the name each time; the stored m_address is not used here.
			get
			{
				VerifyNotDisposed();
				try
				{
					// Push these through ResourceName, because then we don't end up with null if 
					// it's unassigned.
					return m_iMessage.ResourceName;
				}
				catch (COMException ex)
				{
					Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
					if (exceptionToThrow != ex)
						throw exceptionToThrow;
					else
						throw;
				}
			}
		}


		/// <include file='DirectIO.doc.xml' path='doc/property[@name="Timeout"]/*' />
		public Int32 Timeout
		{
			// Timeout is in milliseconds; the value is passed to VISA unchanged.
			get
			{
				VerifyNotDisposed();
				// The timeout is read from the session each time.
				try { return m_iMessage.Timeout; }
				catch (COMException ex)
				{
					Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
					if (exceptionToThrow != ex)
						throw exceptionToThrow;
					else
						throw;
				}
			}
			// No range check here; VISA rejects values it does not accept, and that error is
			// converted below.
			set
			{
				VerifyNotDisposed();
				// This applies to every later read and write, buffered or not.
				try { m_iMessage.Timeout = value; }
				catch (COMException ex)
				{
					Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
					if (exceptionToThrow != ex)
						throw exceptionToThrow;
					else
						throw;
				}
			}
		}


		/// <include file='DirectIO.doc.xml' path='doc/property[@name="LastStatus"]/*' />
		public VisaStatus LastStatus
		{
			// The VISA status is converted the same way as exception HRESULTs; values outside the
			// interface facility pass through unchanged.
			get
			{
				VerifyNotDisposed();
				try
				{
					// For example, 0x80040011 maps to 0xBFFF0011; see
					// ConvertHResultToVisaStatusCode.
					// The converted number is cast straight to VisaStatus, so codes with no named
					// member still come through.
					return (VisaStatus)ConvertHResultToVisaStatusCode(m_iMessage.LastStatus);
				}
				catch (COMException ex)
				{
					Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
					if (exceptionToThrow != ex)
						throw exceptionToThrow;
					else
						throw;
				}
			}
		}


		/// <include file='DirectIO.doc.xml' path='doc/property[@name="TerminationCharacter"]/*' />
		public Char TerminationCharacter
		{
			// The stored value is one byte, so the char returned is always in the range 0 to 255.
			get
			{
				VerifyNotDisposed();
				// Convert.ToChar maps the byte value directly to a char.
				try { return Convert.ToChar(m_iMessage.TerminationCharacter); }
				catch (COMException ex)
				{
					Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
					if (exceptionToThrow != ex)
						throw exceptionToThrow;
					else
						throw;
				}
			}
			// Characters above 255 make Convert.ToByte throw OverflowException, which is not
			// converted to a VisaException.
			set
			{
				VerifyNotDisposed();
				// Read() also trims this character from results while termination reads are
				// enabled.
				try { m_iMessage.TerminationCharacter = Convert.ToByte(value); }
				catch (COMException ex)
				{
					Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
					if (exceptionToThrow != ex)
						throw exceptionToThrow;
					else
						throw;
				}
			}
		}


		/// <include file='DirectIO.doc.xml' path='doc/property[@name="TerminationCharacterEnabled"]/*' />
		public Boolean TerminationCharacterEnabled
		{
			// The default depends on the resource class that was opened; see the constructor.
			get
			{
				VerifyNotDisposed();
				// Read(true) checks this value on every call to decide which characters to trim.
				try { return m_iMessage.TerminationCharacterEnabled; }
				catch (COMException ex)
				{
					Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
					if (exceptionToThrow != ex)
						throw exceptionToThrow;
					else
						throw;
				}
			}
			// Changing this also changes which characters Read(true) trims.
			set
			{
				VerifyNotDisposed();
				// Value is passed directly to VISA.
				try { m_iMessage.TerminationCharacterEnabled = value; }
				catch (COMException ex)
				{
					Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
					if (exceptionToThrow != ex)
						throw exceptionToThrow;
					else
						throw;
				}
			}
		}

		/// <include file='DirectIO.doc.xml' path='doc/property[@name="AutoFlush"]/*' />
		public Boolean AutoFlush
		{
			// A local flag only; no I/O happens when it is read.
			get { return m_autoFlush; }
			// Takes effect from the next write or read; data already buffered is not flushed by
			// changing the flag.
			set { m_autoFlush = value; }
		}

		/// <include file='DirectIO.doc.xml' path='doc/property[@name="NewLine"]/*' />
		public String NewLine
		{
			// Never null; see the setter.
			get { return m_newLine; }
			// An empty string is kept as it is; only null falls back to the newline default.
			set
			{
				// For null, the setter restores the default rather than throwing.
				if (value != null)
				{
					// Any non-null string is kept, even one with more than one character.
					m_newLine = value;
				}
				else
				{
					// Restores the newline default.
					m_newLine = DirectIO.s_defaultNewLine;
				}
			}
		}


		/// <include file='DirectIO.doc.xml' path='doc/property[@name="ListSeparator"]/*' />
		public String ListSeparator
		{
			// Never null; see the setter.
			get { return m_listSeparator; }
			// The separator is used by both WriteList and ReadList.
			set
			{
				// An empty string is kept as it is; only null restores the comma.
				if (value != null)
				{
					// Any non-null string is accepted as the separator.
					m_listSeparator = value;
				}
				else
				{
					// Restores the comma default.
					m_listSeparator = DirectIO.s_defaultListSeparator;
				}
			}
		}

		/// <include file='DirectIO.doc.xml' path='doc/property[@name="InstrumentByteOrder"]/*' />
		public InstrumentByteOrder InstrumentByteOrder
		{
			// Only the formatted I/O object's binary block byte order is read here; ASCII I/O is
			// unaffected.
			get
			{
				VerifyNotDisposed();
				try
				{
					// True from VISA maps to BigEndian.
					return (m_iFormattedIO.InstrumentBigEndian)
						? InstrumentByteOrder.BigEndian
						: InstrumentByteOrder.LittleEndian;
				}
				catch (COMException ex)
				{
					Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
					if (exceptionToThrow != ex)
						throw exceptionToThrow;
					else
						throw;
				}
			}
			// Every value other than BigEndian, including undefined enum values, selects little
			// endian.
			set
			{
				VerifyNotDisposed();
				try
				{
					// This applies to IEEE block reads and writes.
					if (value == InstrumentByteOrder.BigEndian)
						m_iFormattedIO.InstrumentBigEndian = true;
					else
						m_iFormattedIO.InstrumentBigEndian = false;
				}
				catch (COMException ex)
				{
					Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
					if (exceptionToThrow != ex)
						throw exceptionToThrow;
					else
						throw;
				}
			}
		}

		// Public Static Methods ////////////////////////////////////////////

		/// <include file='DirectIO.doc.xml' path='doc/method[@name="SupportsVisaResourceName(System.String)"]/*' />
		[ResourceExposure(ResourceScope.None)]
		public static bool SupportsVisaResourceName(
			string resourceName)
		{
			// Null throws, while an unparsable string only returns false.
			if (resourceName == null) throw new ArgumentNullException("resourceName");

			// Stays false when parsing fails.
			bool retVal = false;
			// The same parser the constructor uses, so true here means the constructor's address
			// checks will pass.
			VisaResourceName parsedResourceName = VisaResourceName.TryParse(resourceName);
			// Only parsed names get as far as the resource class checks.
			if (parsedResourceName != null)
			{
				// Resolved by overload to the VisaResourceName version.
				retVal = SupportsVisaResourceName(parsedResourceName);
			}

			// False for unparsable or unsupported names.
			return retVal;
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="SupportsVisaResourceName(Agilent.TMFramework.InstrumentIO.VisaResourceName)"]/*' />
		public static bool SupportsVisaResourceName(
			VisaResourceName resourceName)
		{
			// Null throws here, unlike an unparsable name in the string overload.
			if (resourceName == null) throw new ArgumentNullException("resourceName");

			// Any interface not listed below stays false.
			bool retVal = false;

			// Read once from the parsed name before the switch.
			VisaResourceType resourceType = resourceName.ResourceType;
			// Read once from the parsed name before the switch.
			VisaInterfaceType ifaceType = resourceName.InterfaceType;

			// Each interface lists the resource classes it allows.
			switch (ifaceType)
			{
				// GPIB, serial and USB fall through to the same INSTR-only check.
				case VisaInterfaceType.Gpib:
				// Same rule as GPIB.
				case VisaInterfaceType.Asrl:
				// Same rule as GPIB.
				case VisaInterfaceType.Usb:
					// Other resource classes on these interfaces are not supported.
					if (resourceType == VisaResourceType.Instr)
					{
						// Supported.
						retVal = true;
					}
					// End of the INSTR-only group.
					break;
				// TCPIP is the only interface that also allows SOCKET.
				case VisaInterfaceType.TcpIp:
					// For example, TCPIP INSTR and TCPIP SOCKET are both accepted.
					if (resourceType == VisaResourceType.Instr
						|| resourceType == VisaResourceType.Socket)
					{
						// Supported.
						retVal = true;
					}
					// End of the TCPIP case.
					break;
				// Every other interface type is unsupported.
				default:
					// Leaves the result false.
					break;
			}
			// The result depends only on the interface type and the resource class.
			return retVal;
		}


		// Public Instance Methods //////////////////////////////////////////

		/// <include file='DirectIO.doc.xml' path='doc/method[@name="Lock"]/*' />
		public void Lock()
		{
			// Waits up to the 2000 millisecond default.
			Lock(s_defaultWaitForLockTimeout);
		}

		/// <include file='DirectIO.doc.xml' path='doc/method[@name="Lock(System.Int32)"]/*' />
		public void Lock(
			Int32 timeout)
		{
			// Only an exclusive lock is requested; shared locks are not offered here.
			VerifyNotDisposed();
			try
			{
				// The empty string means no access key is used, since it applies only to shared
				// locks.
				m_iMessage.LockRsrc(InteropVisa.AccessMode.EXCLUSIVE_LOCK, timeout, String.Empty);
			}
			catch (COMException ex)
			{
				Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
				if (exceptionToThrow != ex)
					throw exceptionToThrow;
				else
					throw;
			}

		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="Unlock"]/*' />
		public void Unlock()
		{
			// Releases one lock taken by this session.
			VerifyNotDisposed();
			try
			{
				// Errors from VISA, such as when no lock is held, are converted below.
				m_iMessage.UnlockRsrc();
			}
			catch (COMException ex)
			{
				Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
				if (exceptionToThrow != ex)
					throw exceptionToThrow;
				else
					throw;
			}
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="AssertTrigger"]/*' />
		public void AssertTrigger()
		{
			// Sends a trigger using the default protocol of the session's bus.
			VerifyNotDisposed();
			try
			{
				// VISA rejects the call if the session does not support triggering.
				m_iMessage.AssertTrigger(InteropVisa.TriggerProtocol.TRIG_PROT_DEFAULT);
			}
			catch (COMException ex)
			{
				Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
				if (exceptionToThrow != ex)
					throw exceptionToThrow;
				else
					throw;
			}
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="Clear"]/*' />
		public void Clear()
		{
			// Sends a device clear through VISA.
			VerifyNotDisposed();
			try
			{
				// Data left in the formatted I/O buffers is not flushed here.
				m_iMessage.Clear();
			}
			catch (COMException ex)
			{
				Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
				if (exceptionToThrow != ex)
					throw exceptionToThrow;
				else
					throw;
			}
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="ReadStatusByte"]/*' />
		public Int16 ReadStatusByte()
		{
			// The disposed check comes first, so a disposed socket session throws
			// ObjectDisposedException, not NotSupportedException.
			VerifyNotDisposed();

			// Socket sessions have no serial poll, so this is rejected before calling VISA.
			if (m_iMessage is InteropVisa.ITcpipSocket)
			{
				// The SRQ callback does not catch this exception, but it never gets here because
				// socket sessions cannot subscribe to ServiceRequest.
				throw new NotSupportedException(SR.GetString("ReadSTB_NotSupportedBySocket"));
			}

			// Only COMException is converted.
			try
			{
				// VISA returns the status byte as an Int16, the public return type.
				return m_iMessage.ReadSTB();
			}
			catch (COMException ex)
			{
				Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
				if (exceptionToThrow != ex)
					throw exceptionToThrow;
				else
					throw;
			}
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="SetReadBufferSize"]/*' />
		public void SetReadBufferSize(
			Int32 size)
		{
			// The disposed check comes before argument validation.
			VerifyNotDisposed();

			// Zero is accepted, even though the message text says greater than zero.
			if (size < 0)	// size must be nonnegative
			{
				// The message text comes from the resources.
				String message = Agilent.TMFrameworkInternal.InstrumentIO.SR.GetString("Arg_MustBeGreaterThanZero");
				// The rejected value goes into the exception.
				throw new ArgumentOutOfRangeException("size", size, message);
			}
			// VISA validates the upper bound.
			try
			{
				// Sets only the formatted I/O read buffer, not the session's low-level buffer.
				m_iFormattedIO.SetBufferSize(InteropVisa.BufferMask.IO_IN_BUF, size);
			}
			catch (COMException ex)
			{
				Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
				if (exceptionToThrow != ex)
					throw exceptionToThrow;
				else
					throw;
			}
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="SetWriteBufferSize"]/*' />
		public void SetWriteBufferSize(
			Int32 size)
		{
			// The disposed check comes before argument validation.
			VerifyNotDisposed();

			// Zero is accepted here too.
			if (size < 0)	// size must be nonnegative
			{
				// Same resource message as SetReadBufferSize.
				String message = Agilent.TMFrameworkInternal.InstrumentIO.SR.GetString("Arg_MustBeGreaterThanZero");
				// The rejected value goes into the exception.
				throw new ArgumentOutOfRangeException("size", size, message);
			}
			// VISA validates the upper bound.
			try
			{
				// Sets only the formatted I/O write buffer.
				m_iFormattedIO.SetBufferSize(InteropVisa.BufferMask.IO_OUT_BUF, size);
			}
			catch (COMException ex)
			{
				Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
				if (exceptionToThrow != ex)
					throw exceptionToThrow;
				else
					throw;
			}
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="FlushRead"]/*' />
		public void FlushRead()
		{
			// Clears pending formatted input, which does not depend on AutoFlush.
			VerifyNotDisposed();
			try
			{
				// Only the formatted I/O read buffer is affected.
				m_iFormattedIO.FlushRead();
			}
			catch (COMException ex)
			{
				Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
				if (exceptionToThrow != ex)
					throw exceptionToThrow;
				else
					throw;
			}
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="FlushWrite"]/*' />
		public void FlushWrite()
		{
			// The default sends END with the flushed data.
			FlushWrite(s_defaultFlushToEND);
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="FlushWrite(System.Boolean)"]/*' />
		public void FlushWrite(
			Boolean sendEnd)
		{
			// Used when AutoFlush is off or when the END choice must be controlled directly.
			VerifyNotDisposed();
			try
			{
				// When sendEnd is false, the data goes out without END, so the instrument may
				// treat the next write as part of the same message.
				m_iFormattedIO.FlushWrite(sendEnd);
			}
			catch (COMException ex)
			{
				Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
				if (exceptionToThrow != ex)
					throw exceptionToThrow;
				else
					throw;
			}
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="Write(System.String)"]/*' />
		public void Write(String value)
		{
			// Check order here is disposed first, then the argument; Write(format, args) checks
			// its arguments first.
			VerifyNotDisposed();

			// An empty string is allowed and, with AutoFlush on, still causes a flush.
			if (value == null) throw new ArgumentNullException("value");

			// Comment on a potential exception
			// Scientific notation, as in "1.5e-005", isn't parsable by all instruments, and such
			// notation is often sent by IEEE method Write(Object value).

			try
			{
				// Passing false skips the flush inside WriteString; the flush below is controlled
				// by AutoFlush.
				m_iFormattedIO.WriteString(value, false);
				// Every write ends with END while AutoFlush is on; with it off, data stays
				// buffered until FlushWrite or a read that flushes.
				if (m_autoFlush) m_iFormattedIO.FlushWrite(s_defaultFlushToEND);
			}
			catch (COMException ex)
			{
				Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
				if (exceptionToThrow != ex)
					throw exceptionToThrow;
				else
					throw;
			}
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="Write(System.String, System.Object)"]/*' />
		public void Write(
			String format,
			Object arg0)
		{
			// The argument goes into an array for the params overload; a null arg0 becomes one
			// null element, not a null array.
			Object[] args = new Object[1] { arg0 };
			// All the format overloads end up in the same method.
			Write(format, args);
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="Write(System.String, System.Object, System.Object)"]/*' />
		public void Write(
			String format,
			Object arg0,
			Object arg1)
		{
			// Packed in the same way for the params overload.
			Object[] args = new Object[2] { arg0, arg1 };
			// Same path as the other format overloads.
			Write(format, args);
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="Write(System.String, System.Object, System.Object, System.Object)"]/*' />
		public void Write(
			String format,
			Object arg0,
			Object arg1,
			Object arg2)
		{
			// Packed in the same way for the params overload.
			Object[] args = new Object[3] { arg0, arg1, arg2 };
			// Same path as the other format overloads.
			Write(format, args);
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="Write(System.String, System.Object[])"]/*' />
		public void Write(
			String format,
			params Object[] args)
		{
			// Arguments are checked before the disposed check here.
			if (format == null) throw new ArgumentNullException("format");
			// A null array throws, but null elements inside it are allowed.
			if (args == null) throw new ArgumentNullException("args");
			// Check order differs from Write(String).
			VerifyNotDisposed();

			// FormatException from String.Format is not caught and passes through unchanged.
			try
			{
				// Invariant culture keeps decimals as points; for example, 1.5 is written as "1.5"
				// and never "1,5".
				String buffer = String.Format(CultureInfo.InvariantCulture, format, args);
				// The string is already fully formatted, so no further conversion happens.
				m_iFormattedIO.WriteString(buffer, false);
				// Same AutoFlush rule as Write(String).
				if (m_autoFlush) m_iFormattedIO.FlushWrite(s_defaultFlushToEND);

			}
			catch (COMException ex)
			{
				// Only COM errors from the write or flush come here.
				Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
				if (exceptionToThrow != ex)
					throw exceptionToThrow;
				else
					throw;
			}
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="WriteLine()"]/*' />
		public void WriteLine()
		{
			// Sends just the NewLine text.
			Write(NewLine);
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="WriteLine(System.String)"]/*' />
		public void WriteLine(String value)
		{
			// A null value becomes just NewLine, because string concatenation treats null as
			// empty.
			Write(value + NewLine);
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="WriteLine(System.String, System.Object)"]/*' />
		public void WriteLine(
			String format,
			Object arg0)
		{
			// NewLine joins the format string, so braces in a custom NewLine would be read as
			// format items.
			Object[] args = new Object[1] { arg0 };
			// With a null format, the concatenation gives just NewLine, so the null check in Write
			// never fires.
			Write(format + NewLine, args);
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="WriteLine(System.String, System.Object, System.Object)"]/*' />
		public void WriteLine(
			String format,
			Object arg0,
			Object arg1)
		{
			// NewLine is appended before formatting, as in the one-argument overload.
			Object[] args = new Object[2] { arg0, arg1 };
			// Same path as the other WriteLine overloads.
			Write(format + NewLine, args);
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="WriteLine(System.String, System.Object, System.Object, System.Object)"]/*' />
		public void WriteLine(
			String format,
			Object arg0,
			Object arg1,
			Object arg2)
		{
			// NewLine is appended before formatting, as in the one-argument overload.
			Object[] args = new Object[3] { arg0, arg1, arg2 };
			// Same path as the other WriteLine overloads.
			Write(format + NewLine, args);
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="WriteLine(System.String, System.Object[])"]/*' />
		public void WriteLine(
			String format,
			params Object[] args)
		{
			// A null args array still throws in Write.
			Write(format + NewLine, args);
		}

		/// <include file='DirectIO.doc.xml' path='doc/method[@name="WriteNumber(System.Byte)"]/*' />
		public void WriteNumber(
			Byte value)
		{
			// Values are written as ASCII numbers, not binary.
			VerifyNotDisposed();
			try
			{
				// The type is given explicitly as an unsigned byte.
				m_iFormattedIO.WriteNumber(
					value,
					InteropVisa.IEEEASCIIType.ASCIIType_UI1,
					false);
				// The last argument of WriteNumber is false, so flushing depends only on
				// AutoFlush.
				if (m_autoFlush) m_iFormattedIO.FlushWrite(s_defaultFlushToEND);
			}
			catch (COMException ex)
			{
				Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
				if (exceptionToThrow != ex)
					throw exceptionToThrow;
				else
					throw;
			}
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="WriteNumber(System.Int16)"]/*' />
		public void WriteNumber(
			Int16 value)
		{
			// Values are written as ASCII numbers.
			VerifyNotDisposed();
			try
			{
				// The type is given as a two-byte integer.
				m_iFormattedIO.WriteNumber(
					value,
					InteropVisa.IEEEASCIIType.ASCIIType_I2,
					false);
				// Flushing depends only on AutoFlush.
				if (m_autoFlush) m_iFormattedIO.FlushWrite(s_defaultFlushToEND);
			}
			catch (COMException ex)
			{
				Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
				if (exceptionToThrow != ex)
					throw exceptionToThrow;
				else
					throw;
			}
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="WriteNumber(System.Int32)"]/*' />
		public void WriteNumber(
			Int32 value)
		{
			// Values are written as ASCII numbers.
			VerifyNotDisposed();
			try
			{
				// The type is given as a four-byte integer.
				m_iFormattedIO.WriteNumber(
					value,
					InteropVisa.IEEEASCIIType.ASCIIType_I4,
					false);
				// Flushing depends only on AutoFlush.
				if (m_autoFlush) m_iFormattedIO.FlushWrite(s_defaultFlushToEND);
			}
			catch (COMException ex)
			{
				Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
				if (exceptionToThrow != ex)
					throw exceptionToThrow;
				else
					throw;
			}
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="WriteNumber(System.Single)"]/*' />
		public void WriteNumber(
			Single value)
		{
			// Values are written as ASCII numbers; the text form is chosen by VISA, not by this
			// class.
			VerifyNotDisposed();

			// Comment on a potential exception
			// Scientific notation, as in "1.5e-005", isn't parsable by all instruments, and such
			// notation is often sent by IEEE method Write(Object value).

			try
			{
				// The type is given as a single-precision real.
				m_iFormattedIO.WriteNumber(
					value,
					InteropVisa.IEEEASCIIType.ASCIIType_R4,
					false);
				// Flushing depends only on AutoFlush.
				if (m_autoFlush) m_iFormattedIO.FlushWrite(s_defaultFlushToEND);
			}
			catch (COMException ex)
			{
				Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
				if (exceptionToThrow != ex)
					throw exceptionToThrow;
				else
					throw;
			}
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="WriteNumber(System.Double)"]/*' />
		public void WriteNumber(
			Double value)
		{
			// Values are written as ASCII numbers.
			VerifyNotDisposed();

			// Comment on a potential exception
			// Scientific notation, as in "1.5e-005", isn't parsable by all instruments, and such
			// notation is often sent by IEEE method Write(Object value).

			try
			{
				// The type is given as a double-precision real.
				m_iFormattedIO.WriteNumber(
					value,
					InteropVisa.IEEEASCIIType.ASCIIType_R8,
					false);
				// Flushing depends only on AutoFlush.
				if (m_autoFlush) m_iFormattedIO.FlushWrite(s_defaultFlushToEND);
			}
			catch (COMException ex)
			{
				Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
				if (exceptionToThrow != ex)
					throw exceptionToThrow;
				else
					throw;
			}
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="WriteNumber(System.Object)"]/*' />
		public void WriteNumber(
			Object value)
		{
			// A null value is not checked here and is passed on to VISA.
			VerifyNotDisposed();
			try
			{
				// With the Any type, VISA chooses the form from the boxed value's runtime type.
				m_iFormattedIO.WriteNumber(
					value,
					InteropVisa.IEEEASCIIType.ASCIIType_Any,
					false);
				// Flushing depends only on AutoFlush.
				if (m_autoFlush) m_iFormattedIO.FlushWrite(s_defaultFlushToEND);
			}
			catch (COMException ex)
			{
				Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
				if (exceptionToThrow != ex)
					throw exceptionToThrow;
				else
					throw;
			}
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="WriteList(System.Byte[])"]/*' />
		public void WriteList(
			Byte[] data)
		{
			// The disposed check comes before the null check.
			VerifyNotDisposed();
			// An empty array is passed on to VISA.
			if (data == null) throw new ArgumentNullException("data");

			// Items are joined with ListSeparator; for example, {1, 2, 3} goes out as "1,2,3" with
			// the default separator.
			try
			{
				// WriteList takes the array by ref as an object, so it goes through a local
				// variable.
				Object tempData = data;
				// The array is sent as unsigned bytes in ASCII.
				InteropVisa.IEEEASCIIType type = InteropVisa.IEEEASCIIType.ASCIIType_UI1;
				// ListSeparator is never null, so a separator is always passed.
				m_iFormattedIO.WriteList(ref tempData, type, this.ListSeparator, false);
				// Flushing depends only on AutoFlush.
				if (m_autoFlush) m_iFormattedIO.FlushWrite(s_defaultFlushToEND);
			}
			catch (COMException ex)
			{
				Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
				if (exceptionToThrow != ex)
					throw exceptionToThrow;
				else
					throw;
			}
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="WriteList(System.Int16[])"]/*' />
		public void WriteList(
			Int16[] data)
		{
			// Same checks as the byte overload.
			VerifyNotDisposed();
			// An empty array is passed on to VISA.
			if (data == null) throw new ArgumentNullException("data");

			// Joined with ListSeparator.
			try
			{
				// Passed by ref as an object.
				Object tempData = data;
				// The array is sent as two-byte integers.
				InteropVisa.IEEEASCIIType type = InteropVisa.IEEEASCIIType.ASCIIType_I2;
				// The last argument of WriteList is false, so flushing depends only on AutoFlush.
				m_iFormattedIO.WriteList(ref tempData, type, this.ListSeparator, false);
				// Flushing depends only on AutoFlush.
				if (m_autoFlush) m_iFormattedIO.FlushWrite(s_defaultFlushToEND);
			}
			catch (COMException ex)
			{
				Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
				if (exceptionToThrow != ex)
					throw exceptionToThrow;
				else
					throw;
			}
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="WriteList(System.Int32[])"]/*' />
		public void WriteList(
			Int32[] data)
		{
			// Same checks as the byte overload.
			VerifyNotDisposed();
			// An empty array is passed on to VISA.
			if (data == null) throw new ArgumentNullException("data");

			// Joined with ListSeparator.
			try
			{
				// Passed by ref as an object.
				Object tempData = data;
				// The array is sent as four-byte integers.
				InteropVisa.IEEEASCIIType type = InteropVisa.IEEEASCIIType.ASCIIType_I4;
				// The last argument of WriteList is false, so flushing depends only on AutoFlush.
				m_iFormattedIO.WriteList(ref tempData, type, this.ListSeparator, false);
				// Flushing depends only on AutoFlush.
				if (m_autoFlush) m_iFormattedIO.FlushWrite(s_defaultFlushToEND);
			}
			catch (COMException ex)
			{
				Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
				if (exceptionToThrow != ex)
					throw exceptionToThrow;
				else
					throw;
			}
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="WriteList(System.Single[])"]/*' />
		public void WriteList(
			Single[] data)
		{
			// Same checks as the byte overload.
			VerifyNotDisposed();
			// An empty array is passed on to VISA.
			if (data == null) throw new ArgumentNullException("data");

			// Comment on a potential exception
			// Scientific notation, as in "1.5e-005", isn't parsable by all instruments, and such
			// notation is often sent by IEEE method Write(Object value).

			try
			{
				// Passed by ref as an object.
				Object tempData = data;
				// The array is sent as single-precision reals.
				InteropVisa.IEEEASCIIType type = InteropVisa.IEEEASCIIType.ASCIIType_R4;
				// Joined with ListSeparator.
				m_iFormattedIO.WriteList(ref tempData, type, this.ListSeparator, false);
				// Flushing depends only on AutoFlush.
				if (m_autoFlush) m_iFormattedIO.FlushWrite(s_defaultFlushToEND);
			}
			catch (COMException ex)
			{
				Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
				if (exceptionToThrow != ex)
					throw exceptionToThrow;
				else
					throw;
			}
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="WriteList(System.Double[])"]/*' />
		public void WriteList(
			Double[] data)
		{
			// Same checks as the byte overload.
			VerifyNotDisposed();
			// An empty array is passed on to VISA.
			if (data == null) throw new ArgumentNullException("data");

			// Comment on a potential exception
			// Scientific notation, as in "1.5e-005", isn't parsable by all instruments, and such
			// notation is often sent by IEEE method Write(Object value).

			try
			{
				// Passed by ref as an object.
				Object tempData = data;
				// The array is sent as double-precision reals.
				InteropVisa.IEEEASCIIType type = InteropVisa.IEEEASCIIType.ASCIIType_R8;
				// Joined with ListSeparator.
				m_iFormattedIO.WriteList(ref tempData, type, this.ListSeparator, false);
				// Flushing depends only on AutoFlush.
				if (m_autoFlush) m_iFormattedIO.FlushWrite(s_defaultFlushToEND);
			}
			catch (COMException ex)
			{
				Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
				if (exceptionToThrow != ex)
					throw exceptionToThrow;
				else
					throw;
			}
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="WriteList(System.String[])"]/*' />
		public void WriteList(
			String[] data)
		{
			// Same checks as the byte overload.
			VerifyNotDisposed();
			// Null elements are not checked here.
			if (data == null) throw new ArgumentNullException("data");

			// A separator inside an item is not escaped, so the receiving side sees extra items.
			try
			{
				// Passed by ref as an object.
				Object tempData = data;
				// The array is sent as strings.
				InteropVisa.IEEEASCIIType type = InteropVisa.IEEEASCIIType.ASCIIType_BSTR;
				// Joined with ListSeparator.
				m_iFormattedIO.WriteList(ref tempData, type, this.ListSeparator, false);
				// Flushing depends only on AutoFlush.
				if (m_autoFlush) m_iFormattedIO.FlushWrite(s_defaultFlushToEND);
			}
			catch (COMException ex)
			{
				Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
				if (exceptionToThrow != ex)
					throw exceptionToThrow;
				else
					throw;
			}
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="WriteList(System.Object[])"]/*' />
		public void WriteList(
			Object[] data)
		{
			// Same checks as the byte overload.
			VerifyNotDisposed();
			// Elements may be of mixed types.
			if (data == null) throw new ArgumentNullException("data");

			// Comment on a potential exception
			// Scientific notation, as in "1.5e-005", isn't parsable by all instruments, and such
			// notation is often sent by IEEE method Write(Object value).

			try
			{
				// Passed by ref as an object.
				Object tempData = data;
				// VISA chooses the form of each element from its runtime type.
				InteropVisa.IEEEASCIIType type = InteropVisa.IEEEASCIIType.ASCIIType_Any;
				// Joined with ListSeparator.
				m_iFormattedIO.WriteList(ref tempData, type, this.ListSeparator, false);
				// Flushing depends only on AutoFlush.
				if (m_autoFlush) m_iFormattedIO.FlushWrite(s_defaultFlushToEND);
			}
			catch (COMException ex)
			{
				Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
				if (exceptionToThrow != ex)
					throw exceptionToThrow;
				else
					throw;
			}
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="WriteIeeeBlock(System.Byte[])"]/*' />
		public void WriteIeeeBlock(
			Byte[] data)
		{
			// The disposed check comes before the null check.
			VerifyNotDisposed();
			// An empty array is passed on to VISA.
			if (data == null) throw new ArgumentNullException("data");

			// The array is sent in binary as an IEEE definite-length block.
			try
			{
				// The empty string means no command text goes before the block.
				m_iFormattedIO.WriteIEEEBlock("", data, false);
				// Flushing depends only on AutoFlush.
				if (m_autoFlush) m_iFormattedIO.FlushWrite(s_defaultFlushToEND);
			}
			catch (COMException ex)
			{
				Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
				if (exceptionToThrow != ex)
					throw exceptionToThrow;
				else
					throw;
			}
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="WriteIeeeBlock(System.Int16[])"]/*' />
		public void WriteIeeeBlock(
			Int16[] data)
		{
			// Same checks as the byte overload.
			VerifyNotDisposed();
			// An empty array is passed on to VISA.
			if (data == null) throw new ArgumentNullException("data");

			// Multi-byte values follow InstrumentByteOrder.
			try
			{
				// No command text goes before the block.
				m_iFormattedIO.WriteIEEEBlock("", data, false);
				// Flushing depends only on AutoFlush.
				if (m_autoFlush) m_iFormattedIO.FlushWrite(s_defaultFlushToEND);
			}
			catch (COMException ex)
			{
				Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
				if (exceptionToThrow != ex)
					throw exceptionToThrow;
				else
					throw;
			}
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="WriteIeeeBlock(System.Int32[])"]/*' />
		public void WriteIeeeBlock(
			Int32[] data)
		{
			// Same checks as the byte overload.
			VerifyNotDisposed();
			// An empty array is passed on to VISA.
			if (data == null) throw new ArgumentNullException("data");

			// Multi-byte values follow InstrumentByteOrder.
			try
			{
				// No command text goes before the block.
				m_iFormattedIO.WriteIEEEBlock("", data, false);
				// Flushing depends only on AutoFlush.
				if (m_autoFlush) m_iFormattedIO.FlushWrite(s_defaultFlushToEND);
			}
			catch (COMException ex)
			{
				Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
				if (exceptionToThrow != ex)
					throw exceptionToThrow;
				else
					throw;
			}
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="WriteIeeeBlock(System.Single[])"]/*' />
		public void WriteIeeeBlock(
			Single[] data)
		{
			// Same checks as the byte overload.
			VerifyNotDisposed();
			// An empty array is passed on to VISA.
			if (data == null) throw new ArgumentNullException("data");

			// Comment on a potential exception
			// Scientific notation, as in "1.5e-005", isn't parsable by all instruments, and such
			// notation is often sent by IEEE method Write(Object value).

			try
			{
				// Values are sent in binary; InstrumentByteOrder applies.
				m_iFormattedIO.WriteIEEEBlock("", data, false);
				// Flushing depends only on AutoFlush.
				if (m_autoFlush) m_iFormattedIO.FlushWrite(s_defaultFlushToEND);
			}
			catch (COMException ex)
			{
				Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
				if (exceptionToThrow != ex)
					throw exceptionToThrow;
				else
					throw;
			}
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="WriteIeeeBlock(System.Double[])"]/*' />
		public void WriteIeeeBlock(
			Double[] data)
		{
			// Same checks as the byte overload.
			VerifyNotDisposed();
			// An empty array is passed on to VISA.
			if (data == null) throw new ArgumentNullException("data");

			// Comment on a potential exception
			// Scientific notation, as in "1.5e-005", isn't parsable by all instruments, and such
			// notation is often sent by IEEE method Write(Object value).

			try
			{
				// Values are sent in binary; InstrumentByteOrder applies.
				m_iFormattedIO.WriteIEEEBlock("", data, false);
				// Flushing depends only on AutoFlush.
				if (m_autoFlush) m_iFormattedIO.FlushWrite(s_defaultFlushToEND);
			}
			catch (COMException ex)
			{
				Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
				if (exceptionToThrow != ex)
					throw exceptionToThrow;
				else
					throw;
			}
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="WriteIeeeBlock(System.String)"]/*' />
		public void WriteIeeeBlock(
			String data)
		{
			// The disposed check comes before the null check.
			VerifyNotDisposed();

			// An empty string gives an empty byte array.
			if (data == null) throw new ArgumentNullException("data");

			// Comment on a potential exception
			// Scientific notation, as in "1.5e-005", isn't parsable by all instruments, and such
			// notation is often sent by IEEE method Write(Object value).

			try
			{
				// ASCII encoding turns every character above 127 into '?', one byte per character;
				// for example, "é" is sent as 0x3F.
				byte[] byteArray = Encoding.ASCII.GetBytes(data);
				// The encoded bytes are sent as a byte block.
				m_iFormattedIO.WriteIEEEBlock("", byteArray, false);
				// Flushing depends only on AutoFlush.
				if (m_autoFlush) m_iFormattedIO.FlushWrite(s_defaultFlushToEND);
			}
			catch (COMException ex)
			{
				Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
				if (exceptionToThrow != ex)
					throw exceptionToThrow;
				else
					throw;
			}
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="Read()"]/*' />
		public String Read()
		{
			// By default, trailing CR, LF and the active termination character are removed.
			return Read(true);
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="Read(System.Boolean)"]/*' />
		public String Read(
			Boolean trimEnd)
		{
			// Reads only the text form; numbers are not parsed here.
			VerifyNotDisposed();
			try
			{
				// this line does not trim the incoming string
				String retStr = m_iFormattedIO.ReadString();
				// ...so this next part conditionally does
				if (trimEnd)
				{
					// Chosen on each call, because termination reads can be switched on or off at
					// any time.
					char[] trimChars;
					// The termination character is trimmed only while termination reads are
					// enabled.
					if (m_iMessage.TerminationCharacterEnabled)
					{
						// The termination character may repeat CR or LF; TrimEnd accepts
						// duplicates in the set.
						trimChars = new char[3]
                                        { '\r', '\n', Convert.ToChar(m_iMessage.TerminationCharacter) };
					}
					else
					{
						// With termination reads off, only CR and LF are trimmed.
						trimChars = new char[2] { '\r', '\n' };
					}
					// Trims every trailing run; for example, "1.23\r\n\n" becomes "1.23". Leading
					// whitespace is kept.
					retStr = retStr.TrimEnd(trimChars);
				}
				// The string comes back untrimmed when trimEnd is false.
				return retStr;
			}
			catch (COMException ex)
			{
				Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
				if (exceptionToThrow != ex)
					throw exceptionToThrow;
				else
					throw;
			}
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="ReadNumber()"]/*' />
		public Object ReadNumber()
		{
			// The boxed result has whatever type VISA chose for the text that was read.
			VerifyNotDisposed();

			// Comment on a potential error condition
			// Formatted i/o number reading can encounter several error conditions,
			// usually as expected (overload, syntax error, underload),
			// but we choose to pass any other HRESULTs back to the caller.

			try
			{
				// The AutoFlush flag is passed to VISA as the flush argument, so AutoFlush
				// controls what happens to the read buffer after the number.
				return m_iFormattedIO.ReadNumber(
												InteropVisa.IEEEASCIIType.ASCIIType_Any,
												m_autoFlush);
			}
			catch (COMException ex)
			{
				Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
				if (exceptionToThrow != ex)
					throw exceptionToThrow;
				else
					throw;
			}
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="ReadNumberAsByte()"]/*' />
		public Byte ReadNumberAsByte()
		{
			// The disposed check comes first.
			VerifyNotDisposed();

			// Comment on a potential error condition
			// Formatted i/o number reading can encounter several error conditions,
			// usually as expected (overload, syntax error, underload),
			// but we choose to pass any other HRESULTs back to the caller.

			try
			{
				// The byte type is requested, but the result is unboxed as a double.
				// Unboxing needs a boxed Double; any other boxed type throws InvalidCastException,
				// which is not converted.
				// The conversion truncates toward zero; for example, 7.9 becomes 7.
				return (Byte)(double)m_iFormattedIO.ReadNumber(
												InteropVisa.IEEEASCIIType.ASCIIType_UI1,
												m_autoFlush);
			}
			catch (COMException ex)
			{
				Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
				if (exceptionToThrow != ex)
					throw exceptionToThrow;
				else
					throw;
			}
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="ReadNumberAsInt16()"]/*' />
		public Int16 ReadNumberAsInt16()
		{
			// The disposed check comes first.
			VerifyNotDisposed();

			// Comment on a potential error condition
			// Formatted i/o number reading can encounter several error conditions,
			// usually as expected (overload, syntax error, underload),
			// but we choose to pass any other HRESULTs back to the caller.

			try
			{
				// The two-byte integer type is requested, but the result is unboxed as a double.
				// Same unboxing rule as ReadNumberAsByte.
				// Truncates toward zero; for example, -3.6 becomes -3.
				return (Int16)(double)m_iFormattedIO.ReadNumber(
												InteropVisa.IEEEASCIIType.ASCIIType_I2,
												m_autoFlush);
			}
			catch (COMException ex)
			{
				Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
				if (exceptionToThrow != ex)
					throw exceptionToThrow;
				else
					throw;
			}
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="ReadNumberAsInt32()"]/*' />
		public Int32 ReadNumberAsInt32()
		{
			// The disposed check comes first.
			VerifyNotDisposed();

			// Comment on a potential error condition
			// Formatted i/o number reading can encounter several error conditions,
			// usually as expected (overload, syntax error, underload),
			// but we choose to pass any other HRESULTs back to the caller.
			try
			{
				// The four-byte integer type is requested, but the result is unboxed as a double.
				// Same unboxing rule as ReadNumberAsByte.
				// Truncates toward zero.
				return (Int32)(double)m_iFormattedIO.ReadNumber(
												InteropVisa.IEEEASCIIType.ASCIIType_I4,
												m_autoFlush);
			}
			catch (COMException ex)
			{
				Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
				if (exceptionToThrow != ex)
					throw exceptionToThrow;
				else
					throw;
			}
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="ReadNumberAsSingle()"]/*' />
		public Single ReadNumberAsSingle()
		{
			// The disposed check comes first.
			VerifyNotDisposed();

			// Comment on a potential error condition
			// Formatted i/o number reading can encounter several error conditions,
			// usually as expected (overload, syntax error, underload),
			// but we choose to pass any other HRESULTs back to the caller.

			try
			{
				// The single-precision type is requested, but the result is unboxed as a double.
				// Same unboxing rule as ReadNumberAsByte.
				// Narrowing to single precision rounds off digits beyond its precision.
				return (Single)(double)m_iFormattedIO.ReadNumber(
												InteropVisa.IEEEASCIIType.ASCIIType_R4,
												m_autoFlush);
			}
			catch (COMException ex)
			{
				Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
				if (exceptionToThrow != ex)
					throw exceptionToThrow;
				else
					throw;
			}
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="ReadNumberAsDouble()"]/*' />
		public Double ReadNumberAsDouble()
		{
			// The disposed check comes first.
			VerifyNotDisposed();

			// Comment on a potential error condition
			// Formatted i/o number reading can encounter several error conditions,
			// usually as expected (overload, syntax error, underload),
			// but we choose to pass any other HRESULTs back to the caller.

			try
			{
				// The double type is requested, and the double is returned with no narrowing.
				return (double)m_iFormattedIO.ReadNumber(
												InteropVisa.IEEEASCIIType.ASCIIType_R8,
												m_autoFlush);
			}
			catch (COMException ex)
			{
				Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
				if (exceptionToThrow != ex)
					throw exceptionToThrow;
				else
					throw;
			}
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="ReadList()"]/*' />
		public Object[] ReadList()
		{
			// The disposed check comes first.
			VerifyNotDisposed();
			// Assigned only inside the try; on a COM error the method throws, so the uninitialized
			// path never returns.
			Object items;
			// Items are split on ListSeparator.
			try
			{
				// VISA chooses each item's type.
				items = m_iFormattedIO.ReadList(
					InteropVisa.IEEEASCIIType.ASCIIType_Any,
					this.ListSeparator);
			}
			catch (COMException ex)
			{
				// Only COM errors from the read come here.
				Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
				if (exceptionToThrow != ex)
					throw exceptionToThrow;
				else
					throw;
			}

			// A result that is not an array, such as a null, gives an empty result instead of
			// throwing.
			Array items_asArray = items as Array;
			// Holds the result returned to the caller.
			Object[] items_asObject;
			// The cast below succeeds only if the array is an object array; any other element type
			// throws InvalidCastException.
			if (items_asArray != null)
				items_asObject = (Object[])items_asArray;
			else
				items_asObject = new Object[0];
			
			// Never null.
			return items_asObject;
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="ReadListAsByteArray()"]/*' />
		public Byte[] ReadListAsByteArray()
		{
			// The disposed check comes first.
			VerifyNotDisposed();
			// Assigned only inside the try.
			Object items;
			// Items are split on ListSeparator.
			try
			{
				// The unsigned byte type is requested.
				items = m_iFormattedIO.ReadList(
					InteropVisa.IEEEASCIIType.ASCIIType_UI1,
					this.ListSeparator);
			}
			catch (COMException ex)
			{
				// Only COM errors from the read come here.
				Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
				if (exceptionToThrow != ex)
					throw exceptionToThrow;
				else
					throw;
			}

			// A result that is not an array gives an empty array.
			Array items_asArray = items as Array;
			// Holds the result returned to the caller.
			Byte[] items_asByteArray;
			// The elements are copied into a new array, so the returned array is not the one VISA
			// produced.
			if (items_asArray != null)
			{
				// Same length as the returned array.
				items_asByteArray = new Byte[items_asArray.Length];
				// Array.CopyTo throws if the element types cannot be converted.
				items_asArray.CopyTo(items_asByteArray, 0);
			}
			else
			{
				// Never null.
				items_asByteArray = new Byte[0];
			}

			// Returned to the caller.
			return items_asByteArray;
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="ReadListAsInt16Array()"]/*' />
		public Int16[] ReadListAsInt16Array()
		{
			// The disposed check comes first.
			VerifyNotDisposed();
			// Assigned only inside the try.
			Object items;
			// Items are split on ListSeparator.
			try
			{
				// The two-byte integer type is requested.
				items = m_iFormattedIO.ReadList(
					InteropVisa.IEEEASCIIType.ASCIIType_I2,
					this.ListSeparator);
			}
			catch (COMException ex)
			{
				// Only COM errors from the read come here.
				Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
				if (exceptionToThrow != ex)
					throw exceptionToThrow;
				else
					throw;
			}

			// A result that is not an array gives an empty array.
			Array items_asArray = items as Array;
			// Holds the result returned to the caller.
			Int16[] items_asInt16Array;
			// The elements are copied into a new Int16 array.
			if (items_asArray != null)
			{
				// Same length as the returned array.
				items_asInt16Array = new Int16[items_asArray.Length];
				// Array.CopyTo throws if the element types cannot be converted.
				items_asArray.CopyTo(items_asInt16Array, 0);
			}
			else
			{
				// Never null.
				items_asInt16Array = new Int16[0];
			}

			// Returned to the caller.
			return items_asInt16Array;
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="ReadListAsInt32Array()"]/*' />
		public Int32[] ReadListAsInt32Array()
		{
			// The disposed check comes first.
			VerifyNotDisposed();
			// Assigned only inside the try.
			Object items;
			// Items are split on ListSeparator.
			try
			{
				// The four-byte integer type is requested.
				items = m_iFormattedIO.ReadList(
					InteropVisa.IEEEASCIIType.ASCIIType_I4,
					this.ListSeparator);
			}
			catch (COMException ex)
			{
				// Only COM errors from the read come here.
				Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
				if (exceptionToThrow != ex)
					throw exceptionToThrow;
				else
					throw;
			}

			// A result that is not an array gives an empty array.
			Array items_asArray = items as Array;
			// Holds the result returned to the caller.
			Int32[] items_asInt32Array;
			// The elements are copied into a new Int32 array.
			if (items_asArray != null)
			{
				// Same length as the returned array.
				items_asInt32Array = new Int32[items_asArray.Length];
				// Array.CopyTo throws if the element types cannot be converted.
				items_asArray.CopyTo(items_asInt32Array, 0);
			}
			else
			{
				// Never null.
				items_asInt32Array = new Int32[0];
			}

			// Returned to the caller.
			return items_asInt32Array;
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="ReadListAsSingleArray()"]/*' />
		public Single[] ReadListAsSingleArray()
		{
			// The disposed check comes first.
			VerifyNotDisposed();
			// Assigned only inside the try.
			Object items;
			// Items are split on ListSeparator.
			try
			{
				// The single-precision type is requested.
				items = m_iFormattedIO.ReadList(
					InteropVisa.IEEEASCIIType.ASCIIType_R4,
					this.ListSeparator);
			}
			catch (COMException ex)
			{
				// Only COM errors from the read come here.
				Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
				if (exceptionToThrow != ex)
					throw exceptionToThrow;
				else
					throw;
			}

			// A result that is not an array gives an empty array.
			Array items_asArray = items as Array;
			// Holds the result returned to the caller.
			Single[] items_asSingleArray;
			// The elements are copied into a new Single array.
			if (items_asArray != null)
			{
				// Same length as the returned array.
				items_asSingleArray = new Single[items_asArray.Length];
				// Array.CopyTo throws if the element types cannot be converted.
				items_asArray.CopyTo(items_asSingleArray, 0);
			}
			else
			{
				// Never null.
				items_asSingleArray = new Single[0];
			}

			// Returned to the caller.
			return items_asSingleArray;
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="ReadListAsDoubleArray()"]/*' />
		public Double[] ReadListAsDoubleArray()
		{
			// The disposed check comes first.
			VerifyNotDisposed();
			// Assigned only inside the try.
			Object items;
			// Items are split on ListSeparator.
			try
			{
				// The double type is requested.
				items = m_iFormattedIO.ReadList(
					InteropVisa.IEEEASCIIType.ASCIIType_R8,
					this.ListSeparator);
			}
			catch (COMException ex)
			{
				// Only COM errors from the read come here.
				Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
				if (exceptionToThrow != ex)
					throw exceptionToThrow;
				else
					throw;
			}

			// A result that is not an array gives an empty array.
			Array items_asArray = items as Array;
			// Holds the result returned to the caller.
			Double[] items_asDoubleArray;
			// The elements are copied into a new Double array.
			if (items_asArray != null)
			{
				// Same length as the returned array.
				items_asDoubleArray = new Double[items_asArray.Length];
				// Array.CopyTo throws if the element types cannot be converted.
				items_asArray.CopyTo(items_asDoubleArray, 0);
			}
			else
			{
				// Never null.
				items_asDoubleArray = new Double[0];
			}

			// Returned to the caller.
			return items_asDoubleArray;
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="ReadListAsStringArray()"]/*' />
		public String[] ReadListAsStringArray()
		{
			// The disposed check comes first.
			VerifyNotDisposed();
			// Assigned only inside the try.
			Object items;
			// Items are split on ListSeparator; a separator inside a quoted item is handled by
			// VISA, not by this class.
			try
			{
				// The string type is requested.
				items = m_iFormattedIO.ReadList(
					InteropVisa.IEEEASCIIType.ASCIIType_BSTR,
					this.ListSeparator);
			}
			catch (COMException ex)
			{
				// Only COM errors from the read come here.
				Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
				if (exceptionToThrow != ex)
					throw exceptionToThrow;
				else
					throw;
			}

			// A result that is not an array gives an empty array.
			Array items_asArray = items as Array;
			// Holds the result returned to the caller.
			String[] items_asStringArray;
			// The elements are copied into a new String array.
			if (items_asArray != null)
			{
				// Same length as the returned array.
				items_asStringArray = new String[items_asArray.Length];
				// Array.CopyTo throws if the element types cannot be converted.
				items_asArray.CopyTo(items_asStringArray, 0);
			}
			else
			{
				// Never null.
				items_asStringArray = new String[0];
			}

			// Returned to the caller.
			return items_asStringArray;
		}

		/// <include file='DirectIO.doc.xml' path='doc/method[@name="ReadIeeeBlockAsString()"]/*' />
		public String ReadIeeeBlockAsString()
		{
			// By default the read does not skip data before the '#' that starts the block.
			return ReadIeeeBlockAsString(s_defaultSeekToBlock);
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="ReadIeeeBlockAsString(System.Boolean)"]/*' />
		public String ReadIeeeBlockAsString(
			Boolean seekToBlock)
		{
			// The disposed check comes first.
			VerifyNotDisposed();
			// Assigned only inside the try.
			Object items;
			// The block is read as bytes and then decoded.
			try
			{
				// The flush argument is AutoFlush, as with the number reads.
				items = m_iFormattedIO.ReadIEEEBlock(
					InteropVisa.IEEEBinaryType.BinaryType_UI1,
					seekToBlock,
					m_autoFlush);
			}
			catch (COMException ex)
			{
				// Only COM errors from the read come here.
				Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
				if (exceptionToThrow != ex)
					throw exceptionToThrow;
				else
					throw;
			}

			// A result that is not an array gives an empty string.
			Array items_asArray = items as Array;
			// Holds the decoded string.
			String theString;
			// The cast below needs a byte array; any other element type throws
			// InvalidCastException.
			if (items_asArray != null)
			{
				// ASCII decoding turns bytes above 127 into '?'; for example, 0xE9 becomes "?".
				theString = Encoding.ASCII.GetString((byte[])items_asArray);
			}
			else
			{
				// Never null.
				theString = String.Empty;
			}

			// Returned to the caller.
			return theString;
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="ReadIeeeBlockAsByteArray()"]/*' />
		public Byte[] ReadIeeeBlockAsByteArray()
		{
			// Uses the default of no seeking.
			return ReadIeeeBlockAsByteArray(s_defaultSeekToBlock);
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="ReadIeeeBlockAsByteArray(System.Boolean)"]/*' />
		public Byte[] ReadIeeeBlockAsByteArray(
			Boolean seekToBlock)
		{
			// The disposed check comes first.
			VerifyNotDisposed();
			// Assigned only inside the try.
			Object items;
			// The block is read as bytes.
			try
			{
				// The flush argument is AutoFlush.
				items = m_iFormattedIO.ReadIEEEBlock(
												InteropVisa.IEEEBinaryType.BinaryType_UI1,
												seekToBlock,
												m_autoFlush);
			}
			catch (COMException ex)
			{
				// Only COM errors from the read come here.
				Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
				if (exceptionToThrow != ex)
					throw exceptionToThrow;
				else
					throw;
			}

			// A result that is not an array gives an empty array.
			Array items_asArray = items as Array;
			// Holds the result returned to the caller.
			Byte[] items_asByteArray;
			// The elements are copied into a new byte array.
			if (items_asArray != null)
			{
				// Same length as the returned array.
				items_asByteArray = new Byte[items_asArray.Length];
				// Array.CopyTo throws if the element types cannot be converted.
				items_asArray.CopyTo(items_asByteArray, 0);
			}
			else
			{
				// Never null.
				items_asByteArray = new Byte[0];
			}

			// Returned to the caller.
			return items_asByteArray;
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="ReadIeeeBlockAsInt16Array()"]/*' />
		public Int16[] ReadIeeeBlockAsInt16Array()
		{
			// Uses the default of no seeking.
			return ReadIeeeBlockAsInt16Array(s_defaultSeekToBlock);
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="ReadIeeeBlockAsInt16Array(System.Boolean)"]/*' />
		public Int16[] ReadIeeeBlockAsInt16Array(
			Boolean seekToBlock)
		{
			// The disposed check comes first.
			VerifyNotDisposed();
			// Assigned only inside the try.
			Object items;
			// Values are read in binary; InstrumentByteOrder applies.
			try
			{
				// The block is read as two-byte integers; the flush argument is AutoFlush.
				items = m_iFormattedIO.ReadIEEEBlock(
												InteropVisa.IEEEBinaryType.BinaryType_I2,
												seekToBlock,
												m_autoFlush);
			}
			catch (COMException ex)
			{
				// Only COM errors from the read come here.
				Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
				if (exceptionToThrow != ex)
					throw exceptionToThrow;
				else
					throw;
			}

			// A result that is not an array gives an empty array.
			Array items_asArray = items as Array;
			// Holds the result returned to the caller.
			Int16[] items_asInt16Array;
			// The elements are copied into a new Int16 array.
			if (items_asArray != null)
			{
				// Same length as the returned array.
				items_asInt16Array = new Int16[items_asArray.Length];
				// Array.CopyTo throws if the element types cannot be converted.
				items_asArray.CopyTo(items_asInt16Array, 0);
			}
			else
			{
				// Never null.
				items_asInt16Array = new Int16[0];
			}

			// Returned to the caller.
			return items_asInt16Array;
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="ReadIeeeBlockAsInt32Array()"]/*' />
		public Int32[] ReadIeeeBlockAsInt32Array()
		{
			// Uses the default of no seeking.
			return ReadIeeeBlockAsInt32Array(s_defaultSeekToBlock);
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="ReadIeeeBlockAsInt32Array(System.Boolean)"]/*' />
		public Int32[] ReadIeeeBlockAsInt32Array(
			Boolean seekToBlock)
		{
			// The disposed check comes first.
			VerifyNotDisposed();
			// Assigned only inside the try.
			Object items;
			// Values are read in binary; InstrumentByteOrder applies.
			try
			{
				// The block is read as four-byte integers; the flush argument is AutoFlush.
				items = m_iFormattedIO.ReadIEEEBlock(
												InteropVisa.IEEEBinaryType.BinaryType_I4,
												seekToBlock,
												m_autoFlush);
			}
			catch (COMException ex)
			{
				// Only COM errors from the read come here.
				Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
				if (exceptionToThrow != ex)
					throw exceptionToThrow;
				else
					throw;
			}

			// A result that is not an array gives an empty array.
			Array items_asArray = items as Array;
			// Holds the result returned to the caller.
			Int32[] items_asInt32Array;
			// The elements are copied into a new Int32 array.
			if (items_asArray != null)
			{
				// Same length as the returned array.
				items_asInt32Array = new Int32[items_asArray.Length];
				// Array.CopyTo throws if the element types cannot be converted.
				items_asArray.CopyTo(items_asInt32Array, 0);
			}
			else
			{
				// Never null.
				items_asInt32Array = new Int32[0];
			}

			// Returned to the caller.
			return items_asInt32Array;
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="ReadIeeeBlockAsSingleArray()"]/*' />
		public Single[] ReadIeeeBlockAsSingleArray()
		{
			// Uses the default of no seeking.
			return ReadIeeeBlockAsSingleArray(s_defaultSeekToBlock);
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="ReadIeeeBlockAsSingleArray(System.Boolean)"]/*' />
		public Single[] ReadIeeeBlockAsSingleArray(
			Boolean seekToBlock)
		{
			// The disposed check comes first.
			VerifyNotDisposed();
			// Assigned only inside the try.
			Object items;
			// Values are read in binary; InstrumentByteOrder applies.
			try
			{
				// The block is read as single-precision reals; the flush argument is AutoFlush.
				items = m_iFormattedIO.ReadIEEEBlock(
												InteropVisa.IEEEBinaryType.BinaryType_R4,
												seekToBlock,
												m_autoFlush);
			}
			catch (COMException ex)
			{
				// Only COM errors from the read come here.
				Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
				if (exceptionToThrow != ex)
					throw exceptionToThrow;
				else
					throw;
			}

			// A result that is not an array gives an empty array.
			Array items_asArray = items as Array;
			// Holds the result returned to the caller.
			Single[] items_asSingleArray;
			// The elements are copied into a new Single array.
			if (items_asArray != null)
			{
				// Same length as the returned array.
				items_asSingleArray = new Single[items_asArray.Length];
				// Array.CopyTo throws if the element types cannot be converted.
				items_asArray.CopyTo(items_asSingleArray, 0);
			}
			else
			{
				// Never null.
				items_asSingleArray = new Single[0];
			}

			// Returned to the caller.
			return items_asSingleArray;
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="ReadIeeeBlockAsDoubleArray()"]/*' />
		public Double[] ReadIeeeBlockAsDoubleArray()
		{
			// Uses the default of no seeking.
			return ReadIeeeBlockAsDoubleArray(s_defaultSeekToBlock);
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="ReadIeeeBlockAsDoubleArray(System.Boolean)"]/*' />
		public Double[] ReadIeeeBlockAsDoubleArray(
			Boolean seekToBlock)
		{
			// The disposed check comes first.
			VerifyNotDisposed();
			// Assigned only inside the try.
			Object items;
			// Values are read in binary; InstrumentByteOrder applies.
			try
			{
				// The block is read as double-precision reals; the flush argument is AutoFlush.
				items = m_iFormattedIO.ReadIEEEBlock(
					InteropVisa.IEEEBinaryType.BinaryType_R8,
					seekToBlock,
					m_autoFlush);
			}
			catch (COMException ex)
			{
				// Only COM errors from the read come here.
				Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
				if (exceptionToThrow != ex)
					throw exceptionToThrow;
				else
					throw;
			}

			// A result that is not an array gives an empty array.
			Array items_asArray = items as Array;
			// Holds the result returned to the caller.
			Double[] items_asDoubleArray;
			// The elements are copied into a new Double array.
			if (items_asArray != null)
			{
				// Same length as the returned array.
				items_asDoubleArray = new Double[items_asArray.Length];
				// Array.CopyTo throws if the element types cannot be converted.
				items_asArray.CopyTo(items_asDoubleArray, 0);
			}
			else
			{
				// Never null.
				items_asDoubleArray = new Double[0];
			}

			// Returned to the caller.
			return items_asDoubleArray;
		}



		/// <include file='DirectIO.doc.xml' path='doc/method[@name="UnbufferedRead(System.Int32)"]/*' />
		/// <remarks>
		/// May provide known undesired behavior when interface timeout is reached.
		/// IVI VISA may return a partial, timed-out response buffer with a VisaException
		/// exception. We then return neither to the caller.
		/// 
		/// You can set the timeout before calling this method via the Timeout property.
		/// </remarks>
		[SuppressMessage(
			"Microsoft.Globalization",
			"CA1303:Do not pass literals as localized parameters",
			Justification="192363 - Resources aren't localizable.")]
		public Byte[] UnbufferedRead(
			Int32 count)
		{
			// The disposed check comes before the count check.
			VerifyNotDisposed();
			// A count of zero is accepted and passed on to VISA.
			if (count < 0)	// count must be nonnegative
			{
				// The message text comes from the resources.
				String message = Agilent.TMFrameworkInternal.InstrumentIO.SR.GetString("Arg_MustBeGreaterThanZero");
				// The rejected count goes into the exception.
				throw new System.ArgumentOutOfRangeException("count", count, message);
			}

			// Reads straight from the session, bypassing the formatted I/O buffer, so any data
			// already buffered there is not included.
			try
			{
				// VISA may return fewer than count bytes when a termination condition ends the
				// read.
				return m_iMessage.Read(count);
			}
			catch (COMException ex)
			{
				Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
				if (exceptionToThrow != ex)
					throw exceptionToThrow;
				else
					throw;
			}
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="UnbufferedWrite(System.Byte[])"]/*' />
		/// <remarks>
		/// The value of the property DirectIO.Timeout is apllied to each
		/// block IVI VISA writes; it is reset upon return of this method.
		///
		/// Therefore a single bytes parameter spanning multiple individual
		/// messages can take an arbitrarily long time.
		/// </remarks>
		public Int32 UnbufferedWrite(
			Byte[] bytes)
		{
			// Checked here because bytes.Length is read on the next line.
			if (bytes == null) throw new ArgumentNullException("bytes");

			// Writes the whole array and sends END.
			return UnbufferedWrite(
				bytes,
				0,
				bytes.Length,
				DirectIO.s_defaultFlushToEND);
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="UnbufferedWrite(System.Byte[], System.Boolean)"]/*' />
		/// <remarks>
		/// The value of the property DirectIO.Timeout is apllied to each
		/// block IVI VISA writes; it is reset upon return of this method.
		///
		/// Therefore a single bytes parameter spanning multiple individual
		/// messages can take an arbitrarily long time.
		/// </remarks>
		public Int32 UnbufferedWrite(
			Byte[] bytes,
			Boolean sendEnd)
		{
			// Checked here because bytes.Length is read on the next line.
			if (bytes == null) throw new ArgumentNullException("bytes");

			// Writes the whole array with the caller's END choice.
			return UnbufferedWrite(
				bytes,
				0,
				bytes.Length,
				sendEnd);
		}

		/// <include file='DirectIO.doc.xml' path='doc/method[@name="UnbufferedWrite(System.Byte[], System.Int32, System.Int32)"]/*' />
		/// <remarks>
		/// The value of the property DirectIO.Timeout is apllied to each
		/// block IVI VISA writes; it is reset upon return of this method.
		///
		/// Therefore a single bytes parameter spanning multiple individual
		/// messages can take an arbitrarily long time.
		/// </remarks>
		public Int32 UnbufferedWrite(
			Byte[] bytes,
			Int32 index,
			Int32 count)
		{
			// A null array is caught by the four-argument overload.
			return UnbufferedWrite(
				bytes,
				index,
				count,
				DirectIO.s_defaultFlushToEND);
		}


		/// <include file='DirectIO.doc.xml' path='doc/method[@name="UnbufferedWrite(System.Byte[], System.Int32, System.Int32, System.Boolean)"]/*' />
		/// <remarks>
		/// The value of the property DirectIO.Timeout is apllied to each
		/// block IVI VISA writes; it is reset upon return of this method.
		///
		/// Therefore a single bytes parameter spanning multiple individual
		/// messages can take an arbitrarily long time.
		/// </remarks>
		public Int32 UnbufferedWrite(
			Byte[] bytes,
			Int32 index,
			Int32 count,
			Boolean sendEnd)
		{
			// The disposed check comes before the argument checks.
			VerifyNotDisposed();
			// Checked before index and count, which both need bytes.
			if (bytes == null) throw new ArgumentNullException("bytes");
			// Zero is accepted.
			if (index < 0)	// index must be nonnegative
			{
				// The message text comes from the resources.
				String message = Agilent.TMFrameworkInternal.InstrumentIO.SR.GetString("Arg_MustBeGreaterThanZero");
				// The rejected index goes into the exception.
				throw new System.ArgumentOutOfRangeException("index", index, message);
			}
			// Zero is accepted.
			if (count < 0)	// count must be nonnegative
			{
				// The message text comes from the resources.
				String message = Agilent.TMFrameworkInternal.InstrumentIO.SR.GetString("Arg_MustBeGreaterThanZero");
				// The rejected count goes into the exception.
				throw new System.ArgumentOutOfRangeException("count", count, message);
			}
			// With a length of 10, index 4 with count 6 passes and count 7 fails. Index must be
			// less than the length, but an empty array takes index 0 with count 0, an empty write.
			if ((index >= bytes.Length && bytes.Length > 0)
				|| count > bytes.Length - index)
			{
				// The message does not say whether index or count was out of range.
				throw new ArgumentException(
					SR.GetString("Arg_InvalidIndexCountCombo"));
			}

			// Correct for index's nonzero-ness because <message>.Write has no
			// index parameter.
			Byte[] tempBytes;
			// At index 0 the caller's array is used as is, since Write takes a count but no
			// offset.
			if (index != 0)
			{
				// The copy holds exactly the requested range.
				tempBytes = new Byte[count];
				// Copies count bytes starting at index.
				Array.Copy(bytes, index, tempBytes, 0, count);
			}
			else
			{
				// The count passed to Write limits how much of the array is sent.
				tempBytes = bytes;
			}

			// Holds the session's END setting so it can be restored afterwards.
			Boolean origEnabled;
			// The outer catch handles COM errors from reading or restoring the END setting; errors
			// from the write itself are converted by the inner catch.
			try
			{
				// Saved before the change so the finally can put it back.
				origEnabled = m_iMessage.SendEndEnabled;
				// The inner finally restores END even when the write fails.
				try
				{
					// The END setting applies only to this one write.
					m_iMessage.SendEndEnabled = sendEnd;
					// Returns the number of bytes VISA reports as written.
					return m_iMessage.Write(ref tempBytes, count);
				}
				catch (COMException ex)
				{
					// Converts errors from the write.
					Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
					if (exceptionToThrow != ex)
						throw exceptionToThrow;
					else
						throw;
				}
				finally
				{
					// If restoring throws a COMException, it replaces any error from the write and
					// is handled by the outer catch.
					m_iMessage.SendEndEnabled = origEnabled;
				}
			}
			catch (COMException ex)
			{
				// Converts errors from reading or restoring the END setting.
				Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
				if (exceptionToThrow != ex)
					throw exceptionToThrow;
				else
					throw;
			}
		}


		// IFormattedIO488 Public Events ////////////////////////////////////

		/// <include file='DirectIO.doc.xml' path='doc/event[@name="ServiceRequest"]/*' />
		[SuppressMessage(
			"Microsoft.Design",
			"CA1019:DefineAccessorsForAttributeTypes",
			Justification="That's not the way events work")]
		public event ServiceRequestEventHandler ServiceRequest
		{
			// The subscription, and the VISA handler install on the first subscriber, happen
			// together in this accessor.
			[SuppressMessage(
				"Microsoft.Design",
				"CA1031:DoNotCatchGeneralExceptionTypes",
				Justification="Rethrows wrapped or very rare")]
			add
			{
				// Both locks, taken in the callback path's order, make the disposed check, the
				// subscription and the handler install one step that no other subscription,
				// removal or Dispose can interleave with.
				lock (m_disposeSyncObj)
				lock (m_serviceRequestDelSyncObj)
				{
					// The disposed check comes first.
					VerifyNotDisposed();

					// Sockets don't support SRQ's.
					if (m_iMessage is InteropVisa.ITcpipSocket)
					{
						// Thrown before the delegate is changed, so a rejected add leaves the
						// subscribers unchanged.
						throw new NotSupportedException(
							SR.GetString("Srq_NotSupportedBySocket"));
					}

					// Stash the user's new SRQ handler with others that we've already registered.
					m_serviceRequestDelegate += value;

					// Tell the instrument to generate SRQ's.
					if (m_serviceRequestCallback == null)
					{
						// Create a new IEventHandler instance.
						m_serviceRequestCallback = new InternalServiceRequestCallback(this);

						// Whenever an entry is modified here, UninstallServiceRequestHandler
						// should mirror the modification.
						// Install IEventHandler implementor using Ivi's event installation process.
						// In the old Dio, this is done when the SRQ is first added; we need to
						// do that here as well.
						try
						{
							// The session object also implements VISA's event manager interface.
							InteropVisa.IEventManager iEventManager
								= (InteropVisa.IEventManager)m_iMessage;

							// The callback's explicit interface implementation is what VISA will call.
							InteropVisa.IEventHandler iEventHandler
								= m_serviceRequestCallback;
							// Install and enable must use the same handle value. It is read from
							// UserHandle, which is also what the uninstall passes.
							Int32 srqHandle = m_serviceRequestCallback.UserHandle;

							// The handler must be installed before the event is enabled.
							iEventManager.InstallHandler(
								InteropVisa.EventType.EVENT_SERVICE_REQ,
								iEventHandler,
								srqHandle,
								0);
							// Events are delivered through the installed handler, not queued.
							iEventManager.EnableEvent(
								InteropVisa.EventType.EVENT_SERVICE_REQ,
								InteropVisa.EventMechanism.EVENT_HNDLR,
								srqHandle);

							// Logs the handle so it can be matched with the uninstall trace line.
							if (s_traceSwitch.TraceInfo) LogTraceInfo(
								System.String.Format(
								"installed SRQ handler {0}",
								srqHandle));
						}
						catch (COMException ex)
						{
							// If the install or enable fails, the new delegate and the callback are
							// dropped again, so a later add retries the install.
							m_serviceRequestDelegate -= value;
							m_serviceRequestCallback = null;
							Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
							if (exceptionToThrow != ex)
								throw exceptionToThrow;
							else
								throw;
						}
					}
				}
			}
			// Removal can lead to a COM call through UninstallServiceRequestHandler.
			[SuppressMessage(
				"Microsoft.Design",
				"CA1031:DoNotCatchGeneralExceptionTypes",
				Justification="Logs error if dispose is unsuccessful")]
			[PermissionSetAttribute(SecurityAction.Assert, Unrestricted = true)]
			remove
			{
				// Do not allow this to be called from the ServiceRequest thread.
				if (m_disposed) return;
				// On the SRQ thread this would wait on locks held by the running callback, so it
				// throws instead.
				if (Thread.CurrentThread == m_serviceRequestThread) throw new InvalidOperationException(SR.GetString("Ex_CantCallMethodOnSrqThread"));

				// The dispose lock is taken first, as on the callback path, so Dispose cannot close
				// the session while the handler is uninstalled here; once Dispose is done, the
				// delegate is null and nothing is removed.
				lock (m_disposeSyncObj)
				lock (m_serviceRequestDelSyncObj)
				{
					// Unregister the user's handler for this SRQ object.
					if (m_serviceRequestDelegate != null)
					{
						// Removing a handler that was never added leaves the list unchanged.
						m_serviceRequestDelegate -= value;

						// The VISA handler is uninstalled only when the last subscriber is gone.
						if (m_serviceRequestDelegate == null)
						{
							// Uninstalling sets the callback to null, so the next add installs a
							// new one.
							UninstallServiceRequestHandler();
						}	// no other delegates - remove handler
					}   // valid delegate
				}   // lock
			}
		}


		// Private Methods //////////////////////////////////////////////////



		private void UninstallServiceRequestHandler()
		{
			// Only COMException is converted; other exceptions still pass through the finally.
			try
			{
				// Remove registration of VISA callback
				if (m_serviceRequestCallback != null
					&& m_iMessage != null)
				{

					// Disable and uninstall events.
					InteropVisa.IEventManager iEventManager
						= (InteropVisa.IEventManager)m_iMessage;
					// The event is disabled before the handler is uninstalled, so no new calls
					// arrive while the handler is being removed.
					iEventManager.DisableEvent(
						InteropVisa.EventType.EVENT_SERVICE_REQ,
						InteropVisa.EventMechanism.EVENT_HNDLR,
						0);
					// Throws away queued SRQ events so none are left pending for a handler that no
					// longer exists.
					iEventManager.DiscardEvents(
						InteropVisa.EventType.EVENT_SERVICE_REQ,
						InteropVisa.EventMechanism.EVENT_HNDLR,
						0);
					// Must use the same handle that InstallHandler was given.
					iEventManager.UninstallHandler(
						InteropVisa.EventType.EVENT_SERVICE_REQ,
						m_serviceRequestCallback.UserHandle,
						0);

					// Logged only after all three calls succeed.
					if (s_traceSwitch.TraceInfo) LogTraceInfo(
						System.String.Format(
						"uninstalled SRQ handler {0}",
						m_serviceRequestCallback.UserHandle));
				}
			}
			catch (COMException ex)
			{
				// On a failure the callback reference is still cleared by the finally.
				Exception exceptionToThrow = ConvertCOMExceptionToVisaException(ex);
				if (exceptionToThrow != ex)
					throw exceptionToThrow;
				else
					throw;
			}
			finally
			{
				// Remove references to VISA callback
				m_serviceRequestCallback = null;
			}
		}

		// This is invoked after the underlying VISA object has detected that a user's
		// service request event handler should be invoked.
		private void OnServiceRequest(
			ServiceRequestEventArgs e)
		{
			// Held while the handlers run, so removals wait until every handler has returned.
			lock (m_serviceRequestDelSyncObj)
			{
				// Returns without error if all subscribers were removed before the event arrived.
				if (m_serviceRequestDelegate != null)
				{
					// Marshals only when the synchronizing object reports that the current thread
					// is the wrong one.
					if (m_synchronizingObject != null
						&& m_synchronizingObject.InvokeRequired)
					{
						// Invoke blocks until the target thread has run the handlers, with both
						// locks still held.
						m_synchronizingObject.Invoke(
							m_serviceRequestDelegate,
							new object[] { this, e });
					}
					else
					{
						// Handlers run in order on the VISA callback thread; an exception stops
						// the ones after it.
						m_serviceRequestDelegate(this, e);
					}
				}	// null - but there is a possible race condition here
			}	// lock
		}

		/// <summary>
		/// Every public member except AutoFlush, NewLine, ListSeparator, SynchronizingObject, Close
		/// and Dispose calls this first.
		/// </summary>
		private void VerifyNotDisposed()
		{
			// Only the flag is checked; the COM references are not.
			if (m_disposed)
			{
				// Thread details help tell apart disposal on one thread from use on another.
				Thread currentThread = Thread.CurrentThread;
				// A resource format string with four placeholders.
				String objDisposedMsgFormat
					= SR.GetString("ObjectDisposedException_MessageFormat");
				// Fills in the type, object hash code, thread hash code and thread name.
				String msgText
					= String.Format(
						objDisposedMsgFormat,
						this.GetType(),
						this.GetHashCode(),
						currentThread.GetHashCode(),
						currentThread.Name);
				// The message is passed where ObjectDisposedException takes its object name.
				throw new ObjectDisposedException(msgText);
			}
		}


		/// <summary>
		/// Removed entirely from builds without the DEBUG symbol, including the argument evaluation
		/// at call sites.
		/// </summary>
		[Conditional("DEBUG")]
		private void VerifyArrayTypeAndShape(
			Array array,
			Int32 numDims,
			Type arrayType)
		{
			// Any non-null argument passes this assertion, because the parameter is already typed
			// Array.
			Debug.Assert(array is System.Array);
			// Array's Length property forces the array check in Debug build: it throws
			// NullReferenceException for a null array. The length is held only to force the access.
			Int32 length = array.Length;	// whatever this value is, it's not used
		}


		// Utility functions for tracing.
		private void LogTraceInfo(string msg)
		{
			// Thread details are added to every trace line.
			Thread currentThread = Thread.CurrentThread;
			// Hash codes identify the object and the thread, not addresses.
			String format = "DirectIO hashcode:{0} {1} on thread hashcode:{2} thread name:\"{3}\"";
			// The format uses the current culture, since no provider is given.
			String LogMsg = String.Format(
				format,
				this.GetHashCode(),
				msg,
				currentThread.GetHashCode(),
				currentThread.Name);

			// Goes to every listener registered with Trace.
			Trace.WriteLine(LogMsg);
		}


		// Visa/COM exception handling

		// Converts a HRESULT of the interface facility (FACILITY_ITF) into a VisaStatus code.
		private Int32 ConvertHResultToVisaStatusCode(Int32 hresult)
		{
			// Isolate the Facility field.
			Int32 facility = (hresult & 0x1FFFFFFF) >> 16;

			// Isolate the Error field.
			UInt32 error = (UInt32)(hresult & (0xFFF));		// USHORT

			// Only interface-facility (4) HRESULTs with a code below 0xFF are mapped. For example,
			// 0x80040011 becomes 0xBFFF0011, while 0x80070005 stays unchanged.
			if (facility == 0x00000004 && error < 0xFF)
				return (Int32)error | unchecked((Int32)0xBFFF0000);
			else
				return hresult;
		}


		// Converts any observed WinCOM exceptions into VisaExceptions,
		// while passing through all other exceptions. WinCOM exceptions
		// are extended from VisaExceptions; that is, the base VisaException
		// constructor brands the exception with a status code defined by
		// OS\Core\WinCOM\Exceptions_X.h. 
		// 
		// Makes us compliant with the design of DirectIO with respect to
		// exceptions, and shields users from the underlying implementation.
		private Exception ConvertCOMExceptionToVisaException(COMException ex)
		{
			// The mapping is unchanged for HRESULTs outside the interface facility, which is how
			// the check below spots them.
			int convertedHResult = ConvertHResultToVisaStatusCode(ex.ErrorCode);

			// Callers compare the result with ex to choose between throwing the new exception and
			// rethrowing the original.
			if (convertedHResult != ex.ErrorCode)
				// Create and return a new VisaException
				return new VisaException((VisaStatus)convertedHResult, ex.Message, ex);
			else
				// Hand back the original WinCOM exception
				return ex;
		}
	}
}
