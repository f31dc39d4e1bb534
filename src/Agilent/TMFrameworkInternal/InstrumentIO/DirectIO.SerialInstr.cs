/*
 * Wraps a serial session of a DirectIO to read and set line settings, handshake line states, end
 * modes, special characters and driver buffers. Each property, SetBufferSize and the
 * three-argument Flush check that the parent is not disposed, cast the parent's shared message
 * object to the serial interface, make one COM call, and let the parent turn a COMException into a
 * VisaException when the HRESULT maps to a VISA status. Enum values cross between the public and
 * interop enumerations by numeric cast, and characters cross as single bytes. The two shorter
 * Flush overloads only supply defaults and funnel into the three-argument one, which is the only
 * Flush that calls VISA.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

#pragma warning disable 0618
using InteropVisa = Ivi.Visa.Interop;
#pragma warning restore 0618

namespace Agilent.TMFrameworkInternal.InstrumentIO
{
	public sealed partial class DirectIO
	{
		/// <include file='DirectIO.SerialInstr.doc.xml' path='doc/class[@name="SerialInstr"]/*' />
		[SuppressMessage(
			"Microsoft.Naming",
			"CA1711:IdentifiersShouldNotHaveIncorrectSuffix",
			Justification="These classes will be nested classes within DirectIO")]
		public sealed class SerialInstr
		{
			/// <summary>
			/// The owning session. The parent's Serial property creates this wrapper only when the
			/// session implements ISerial, so each cast below finds the interface while the parent
			/// is open; a fresh wrapper is made on every access to that property, and it adds no
			/// state.
			/// </summary>
			private DirectIO m_parent;

			internal SerialInstr(DirectIO parent) { m_parent = parent; }

			/// <include file='DirectIO.SerialInstr.doc.xml' path='doc/property[@name="BytesAvailable"]/*' />
			public Int32 BytesAvailable
			{
				get
				{
					// Checked first, so a disposed parent throws ObjectDisposedException before
					// its message object, which Dispose sets to null, is touched.
					m_parent.VerifyNotDisposed();

					InteropVisa.ISerial serial_iMessage
						= m_parent.m_iMessage as InteropVisa.ISerial;

					try
					{
						// A fresh value is fetched from VISA on every read; nothing is cached
						// here.
						return serial_iMessage.BytesAvailable;
					}
					catch (COMException ex)
					{
						// Facility 4 with an error field below 0xFF is rewritten into VISA's
						// status range, so 0x80040011 becomes a VisaException with status
						// 0xBFFF0011. An HRESULT such as 0x80070005 has facility 7, is returned
						// unchanged, and the bare throw keeps its original stack.
						Exception exceptionToThrow = m_parent.ConvertCOMExceptionToVisaException(ex);
						if (exceptionToThrow != ex)
							throw exceptionToThrow;
						else
							throw;
					}
				}
			}


			/// <include file='DirectIO.SerialInstr.doc.xml' path='doc/property[@name="BaudRate"]/*' />
			public Int32 BaudRate
			{
				get
				{
					m_parent.VerifyNotDisposed();

					InteropVisa.ISerial serial_iMessage
						= m_parent.m_iMessage as InteropVisa.ISerial;

					try
					{
						return serial_iMessage.BaudRate;
					}
					catch (COMException ex)
					{
						Exception exceptionToThrow = m_parent.ConvertCOMExceptionToVisaException(ex);
						if (exceptionToThrow != ex)
							throw exceptionToThrow;
						else
							throw;
					}
				}
				// The setter repeats the getter's path. Because the disposed check comes first,
				// setting a rate on a closed session throws ObjectDisposedException rather than a
				// VisaException.
				set
				{
					m_parent.VerifyNotDisposed();

					InteropVisa.ISerial serial_iMessage
						= m_parent.m_iMessage as InteropVisa.ISerial;

					try
					{
						// The value is forwarded without a range check here; a rate the port does
						// not accept fails in VISA and surfaces through the conversion below.
						serial_iMessage.BaudRate = value;
					}
					catch (COMException ex)
					{
						Exception exceptionToThrow = m_parent.ConvertCOMExceptionToVisaException(ex);
						if (exceptionToThrow != ex)
							throw exceptionToThrow;
						else
							throw;
					}
				}
			}


			/// <include file='DirectIO.SerialInstr.doc.xml' path='doc/property[@name="DataBits"]/*' />
			public Int16 DataBits
			{
				get
				{
					m_parent.VerifyNotDisposed();

					InteropVisa.ISerial serial_iMessage
						= m_parent.m_iMessage as InteropVisa.ISerial;

					try
					{
						return serial_iMessage.DataBits;
					}
					catch (COMException ex)
					{
						Exception exceptionToThrow = m_parent.ConvertCOMExceptionToVisaException(ex);
						if (exceptionToThrow != ex)
							throw exceptionToThrow;
						else
							throw;
					}
				}
				set
				{
					m_parent.VerifyNotDisposed();

					InteropVisa.ISerial serial_iMessage
						= m_parent.m_iMessage as InteropVisa.ISerial;

					try
					{
						// As with BaudRate, no range check is made here, so VISA alone decides
						// which counts are valid.
						serial_iMessage.DataBits = value;
					}
					catch (COMException ex)
					{
						Exception exceptionToThrow = m_parent.ConvertCOMExceptionToVisaException(ex);
						if (exceptionToThrow != ex)
							throw exceptionToThrow;
						else
							throw;
					}
				}
			}


			/// <include file='DirectIO.SerialInstr.doc.xml' path='doc/property[@name="ClearToSendState"]/*' />
			public VisaLineState ClearToSendState
			{
				get
				{
					m_parent.VerifyNotDisposed();

					InteropVisa.ISerial serial_iMessage
						= m_parent.m_iMessage as InteropVisa.ISerial;

					try
					{
						// The interop line state is cast to VisaLineState by number, so the two
						// enumerations must keep equal values for each state. Clear-to-send, like
						// DCD, DSR and ring indicator, is exposed read-only.
						return (VisaLineState)serial_iMessage.ClearToSendState;
					}
					catch (COMException ex)
					{
						Exception exceptionToThrow = m_parent.ConvertCOMExceptionToVisaException(ex);
						if (exceptionToThrow != ex)
							throw exceptionToThrow;
						else
							throw;
					}
				}
			}


			/// <include file='DirectIO.SerialInstr.doc.xml' path='doc/property[@name="DataCarrierDetectState"]/*' />
			public VisaLineState DataCarrierDetectState
			{
				get
				{
					m_parent.VerifyNotDisposed();

					InteropVisa.ISerial serial_iMessage
						= m_parent.m_iMessage as InteropVisa.ISerial;

					try
					{
						// Read from VISA on each access and cast by number, the same way as the
						// other line states.
						return (VisaLineState)serial_iMessage.DataCarrierDetectState;
					}
					catch (COMException ex)
					{
						Exception exceptionToThrow = m_parent.ConvertCOMExceptionToVisaException(ex);
						if (exceptionToThrow != ex)
							throw exceptionToThrow;
						else
							throw;
					}
				}
			}


			/// <include file='DirectIO.SerialInstr.doc.xml' path='doc/property[@name="DataSetReadyState"]/*' />
			public VisaLineState DataSetReadyState
			{
				get
				{
					m_parent.VerifyNotDisposed();

					InteropVisa.ISerial serial_iMessage
						= m_parent.m_iMessage as InteropVisa.ISerial;

					try
					{
						return (VisaLineState)serial_iMessage.DataSetReadyState;
					}
					catch (COMException ex)
					{
						Exception exceptionToThrow = m_parent.ConvertCOMExceptionToVisaException(ex);
						if (exceptionToThrow != ex)
							throw exceptionToThrow;
						else
							throw;
					}
				}
			}


			/// <include file='DirectIO.SerialInstr.doc.xml' path='doc/property[@name="DataTerminalReadyState"]/*' />
			public VisaLineState DataTerminalReadyState
			{
				get
				{
					m_parent.VerifyNotDisposed();

					InteropVisa.ISerial serial_iMessage
						= m_parent.m_iMessage as InteropVisa.ISerial;

					try
					{
						return (VisaLineState)serial_iMessage.DataTerminalReadyState;
					}
					catch (COMException ex)
					{
						Exception exceptionToThrow = m_parent.ConvertCOMExceptionToVisaException(ex);
						if (exceptionToThrow != ex)
							throw exceptionToThrow;
						else
							throw;
					}
				}
				set
				{
					m_parent.VerifyNotDisposed();

					InteropVisa.ISerial serial_iMessage
						= m_parent.m_iMessage as InteropVisa.ISerial;

					try
					{
						// Only DTR and RTS can be driven from here. The cast maps by number and
						// does not check that the value is a named member.
						serial_iMessage.DataTerminalReadyState = (InteropVisa.LineState)value;
					}
					catch (COMException ex)
					{
						Exception exceptionToThrow = m_parent.ConvertCOMExceptionToVisaException(ex);
						if (exceptionToThrow != ex)
							throw exceptionToThrow;
						else
							throw;
					}
				}
			}


			/// <include file='DirectIO.SerialInstr.doc.xml' path='doc/property[@name="EndIn"]/*' />
			public VisaSerialEnd EndIn
			{
				get
				{
					m_parent.VerifyNotDisposed();

					InteropVisa.ISerial serial_iMessage
						= m_parent.m_iMessage as InteropVisa.ISerial;

					try
					{
						return (VisaSerialEnd)serial_iMessage.EndIn;
					}
					catch (COMException ex)
					{
						Exception exceptionToThrow = m_parent.ConvertCOMExceptionToVisaException(ex);
						if (exceptionToThrow != ex)
							throw exceptionToThrow;
						else
							throw;
					}
				}
				set
				{
					m_parent.VerifyNotDisposed();

					InteropVisa.ISerial serial_iMessage
						= m_parent.m_iMessage as InteropVisa.ISerial;

					try
					{
						// VisaSerialEnd is cast to the interop constant by number, so the
						// enumerations must stay aligned; an unnamed value goes to VISA unchecked.
						serial_iMessage.EndIn = (InteropVisa.SerialEndConst) value;
					}
					catch (COMException ex)
					{
						Exception exceptionToThrow = m_parent.ConvertCOMExceptionToVisaException(ex);
						if (exceptionToThrow != ex)
							throw exceptionToThrow;
						else
							throw;
					}
				}
			}


			/// <include file='DirectIO.SerialInstr.doc.xml' path='doc/property[@name="EndOut"]/*' />
			public VisaSerialEnd EndOut
			{
				get
				{
					m_parent.VerifyNotDisposed();

					InteropVisa.ISerial serial_iMessage
						= m_parent.m_iMessage as InteropVisa.ISerial;

					try
					{
						// EndOut is held by VISA as a separate attribute from EndIn, so setting
						// one leaves the other unchanged.
						return (VisaSerialEnd)serial_iMessage.EndOut;
					}
					catch (COMException ex)
					{
						Exception exceptionToThrow = m_parent.ConvertCOMExceptionToVisaException(ex);
						if (exceptionToThrow != ex)
							throw exceptionToThrow;
						else
							throw;
					}
				}
				set
				{
					m_parent.VerifyNotDisposed();

					InteropVisa.ISerial serial_iMessage
						= m_parent.m_iMessage as InteropVisa.ISerial;

					try
					{
						serial_iMessage.EndOut = (InteropVisa.SerialEndConst) value;
					}
					catch (COMException ex)
					{
						Exception exceptionToThrow = m_parent.ConvertCOMExceptionToVisaException(ex);
						if (exceptionToThrow != ex)
							throw exceptionToThrow;
						else
							throw;
					}
				}
			}


			/// <include file='DirectIO.SerialInstr.doc.xml' path='doc/property[@name="FlowControl"]/*' />
			public VisaSerialFlowControlModes FlowControl
			{
				get
				{
					m_parent.VerifyNotDisposed();

					InteropVisa.ISerial serial_iMessage
						= m_parent.m_iMessage as InteropVisa.ISerial;

					try
					{
						// The interop flow-control value is cast to VisaSerialFlowControlModes by
						// number; no mapping table is involved.
						return (VisaSerialFlowControlModes)serial_iMessage.FlowControl;
					}
					catch (COMException ex)
					{
						Exception exceptionToThrow = m_parent.ConvertCOMExceptionToVisaException(ex);
						if (exceptionToThrow != ex)
							throw exceptionToThrow;
						else
							throw;
					}
				}
				set
				{
					m_parent.VerifyNotDisposed();

					InteropVisa.ISerial serial_iMessage
						= m_parent.m_iMessage as InteropVisa.ISerial;

					try
					{
						// Cast by number to the interop flow-control type, so the values must
						// match member for member.
						serial_iMessage.FlowControl = (InteropVisa.SerialFlowControl)value;
					}
					catch (COMException ex)
					{
						Exception exceptionToThrow = m_parent.ConvertCOMExceptionToVisaException(ex);
						if (exceptionToThrow != ex)
							throw exceptionToThrow;
						else
							throw;
					}
				}
			}


			/// <include file='DirectIO.SerialInstr.doc.xml' path='doc/property[@name="Parity"]/*' />
			public VisaSerialParity Parity
			{
				get
				{
					m_parent.VerifyNotDisposed();

					InteropVisa.ISerial serial_iMessage
						= m_parent.m_iMessage as InteropVisa.ISerial;

					try
					{
						return (VisaSerialParity)serial_iMessage.Parity;
					}
					catch (COMException ex)
					{
						Exception exceptionToThrow = m_parent.ConvertCOMExceptionToVisaException(ex);
						if (exceptionToThrow != ex)
							throw exceptionToThrow;
						else
							throw;
					}
				}
				set
				{
					m_parent.VerifyNotDisposed();

					InteropVisa.ISerial serial_iMessage
						= m_parent.m_iMessage as InteropVisa.ISerial;

					try
					{
						// Parity follows the same numeric cast, so VisaSerialParity and the
						// interop parity type must carry equal values.
						serial_iMessage.Parity = (InteropVisa.SerialParity)value;
					}
					catch (COMException ex)
					{
						Exception exceptionToThrow = m_parent.ConvertCOMExceptionToVisaException(ex);
						if (exceptionToThrow != ex)
							throw exceptionToThrow;
						else
							throw;
					}
				}
			}


			/// <include file='DirectIO.SerialInstr.doc.xml' path='doc/property[@name="RingIndicatorState"]/*' />
			public VisaLineState RingIndicatorState
			{
				get
				{
					m_parent.VerifyNotDisposed();

					InteropVisa.ISerial serial_iMessage
						= m_parent.m_iMessage as InteropVisa.ISerial;

					try
					{
						return (VisaLineState)serial_iMessage.RingIndicatorState;
					}
					catch (COMException ex)
					{
						Exception exceptionToThrow = m_parent.ConvertCOMExceptionToVisaException(ex);
						if (exceptionToThrow != ex)
							throw exceptionToThrow;
						else
							throw;
					}
				}
			}


			/// <include file='DirectIO.SerialInstr.doc.xml' path='doc/property[@name="RequestToSendState"]/*' />
			public VisaLineState RequestToSendState
			{
				get
				{
					m_parent.VerifyNotDisposed();

					InteropVisa.ISerial serial_iMessage
						= m_parent.m_iMessage as InteropVisa.ISerial;

					try
					{
						return (VisaLineState)serial_iMessage.RequestToSendState;
					}
					catch (COMException ex)
					{
						Exception exceptionToThrow = m_parent.ConvertCOMExceptionToVisaException(ex);
						if (exceptionToThrow != ex)
							throw exceptionToThrow;
						else
							throw;
					}
				}
				set
				{
					m_parent.VerifyNotDisposed();

					InteropVisa.ISerial serial_iMessage
						= m_parent.m_iMessage as InteropVisa.ISerial;

					try
					{
						// RTS is cast to the interop line state by number, as DTR is; any VISA
						// refusal arrives as a COMException and is converted below.
						serial_iMessage.RequestToSendState = (InteropVisa.LineState)value;
					}
					catch (COMException ex)
					{
						Exception exceptionToThrow = m_parent.ConvertCOMExceptionToVisaException(ex);
						if (exceptionToThrow != ex)
							throw exceptionToThrow;
						else
							throw;
					}
				}
			}


			/// <include file='DirectIO.SerialInstr.doc.xml' path='doc/property[@name="StopBits"]/*' />
			public VisaSerialStopBits StopBits
			{
				get
				{
					m_parent.VerifyNotDisposed();

					InteropVisa.ISerial serial_iMessage
						= m_parent.m_iMessage as InteropVisa.ISerial;

					try
					{
						// StopBits is cast by number from the interop type, so a VISA value with
						// no named member still comes through as a number.
						return (VisaSerialStopBits)serial_iMessage.StopBits;
					}
					catch (COMException ex)
					{
						Exception exceptionToThrow = m_parent.ConvertCOMExceptionToVisaException(ex);
						if (exceptionToThrow != ex)
							throw exceptionToThrow;
						else
							throw;
					}
				}
				set
				{
					m_parent.VerifyNotDisposed();

					InteropVisa.ISerial serial_iMessage
						= m_parent.m_iMessage as InteropVisa.ISerial;

					try
					{
						serial_iMessage.StopBits = (InteropVisa.SerialStopBits)value;
					}
					catch (COMException ex)
					{
						Exception exceptionToThrow = m_parent.ConvertCOMExceptionToVisaException(ex);
						if (exceptionToThrow != ex)
							throw exceptionToThrow;
						else
							throw;
					}
				}
			}


			/// <include file='DirectIO.SerialInstr.doc.xml' path='doc/property[@name="ReplacementCharacter"]/*' />
			public Char ReplacementCharacter
			{
				get
				{
					m_parent.VerifyNotDisposed();

					InteropVisa.ISerial serial_iMessage
						= m_parent.m_iMessage as InteropVisa.ISerial;

					try
					{
						// The byte from VISA becomes the char with the same code, 0 to 255; for
						// example, 0x2A gives '*'.
						return Convert.ToChar(serial_iMessage.ReplacementCharacter);
					}
					catch (COMException ex)
					{
						Exception exceptionToThrow = m_parent.ConvertCOMExceptionToVisaException(ex);
						if (exceptionToThrow != ex)
							throw exceptionToThrow;
						else
							throw;
					}
				}
				set
				{
					m_parent.VerifyNotDisposed();

					InteropVisa.ISerial serial_iMessage
						= m_parent.m_iMessage as InteropVisa.ISerial;

					try
					{
						// Convert.ToByte throws OverflowException for a char above U+00FF, such as
						// U+20AC. That exception is not a COMException, so it leaves this setter
						// unconverted and nothing is sent to VISA.
						serial_iMessage.ReplacementCharacter = Convert.ToByte(value);
					}
					catch (COMException ex)
					{
						Exception exceptionToThrow = m_parent.ConvertCOMExceptionToVisaException(ex);
						if (exceptionToThrow != ex)
							throw exceptionToThrow;
						else
							throw;
					}
				}
			}


			/// <include file='DirectIO.SerialInstr.doc.xml' path='doc/property[@name="XonCharacter"]/*' />
			public Char XonCharacter
			{
				get
				{
					m_parent.VerifyNotDisposed();

					InteropVisa.ISerial serial_iMessage
						= m_parent.m_iMessage as InteropVisa.ISerial;

					try
					{
						// The XON byte is widened to a char the same way as ReplacementCharacter.
						return Convert.ToChar(serial_iMessage.XONCharacter);
					}
					catch (COMException ex)
					{
						Exception exceptionToThrow = m_parent.ConvertCOMExceptionToVisaException(ex);
						if (exceptionToThrow != ex)
							throw exceptionToThrow;
						else
							throw;
					}
				}
				set
				{
					m_parent.VerifyNotDisposed();

					InteropVisa.ISerial serial_iMessage
						= m_parent.m_iMessage as InteropVisa.ISerial;

					try
					{
						// The same Convert.ToByte rule applies here: a char above U+00FF throws
						// OverflowException before VISA is called.
						serial_iMessage.XONCharacter = Convert.ToByte(value);
					}
					catch (COMException ex)
					{
						Exception exceptionToThrow = m_parent.ConvertCOMExceptionToVisaException(ex);
						if (exceptionToThrow != ex)
							throw exceptionToThrow;
						else
							throw;
					}
				}
			}


			/// <include file='DirectIO.SerialInstr.doc.xml' path='doc/property[@name="XoffCharacter"]/*' />
			public Char XoffCharacter
			{
				get
				{
					m_parent.VerifyNotDisposed();

					InteropVisa.ISerial serial_iMessage
						= m_parent.m_iMessage as InteropVisa.ISerial;

					try
					{
						// The XOFF byte is widened to a char the same way as the XON byte.
						return Convert.ToChar(serial_iMessage.XOFFCharacter);
					}
					catch (COMException ex)
					{
						Exception exceptionToThrow = m_parent.ConvertCOMExceptionToVisaException(ex);
						if (exceptionToThrow != ex)
							throw exceptionToThrow;
						else
							throw;
					}
				}
				set
				{
					m_parent.VerifyNotDisposed();

					InteropVisa.ISerial serial_iMessage
						= m_parent.m_iMessage as InteropVisa.ISerial;

					try
					{
						serial_iMessage.XOFFCharacter = Convert.ToByte(value);
					}
					catch (COMException ex)
					{
						Exception exceptionToThrow = m_parent.ConvertCOMExceptionToVisaException(ex);
						if (exceptionToThrow != ex)
							throw exceptionToThrow;
						else
							throw;
					}
				}
			}

			/// <include file='DirectIO.SerialInstr.doc.xml' path='doc/method[@name="SetBufferSize(System.VisaIoBuffers, System.Int32)"]/*' />
			public void SetBufferSize(
				VisaIoBuffers buffers,
				Int32 size)
			{
				m_parent.VerifyNotDisposed();
				// A size of 0 passes this check and goes to VISA. Only negatives are stopped here,
				// before any COM call, with ArgumentOutOfRangeException.
				if (size < 0)	// size must be nonnegative
				{
					string message = Agilent.TMFrameworkInternal.InstrumentIO.SR.GetString("Arg_MustBeGreaterThanZero");
					throw new ArgumentOutOfRangeException("size",
														size,
														message);
				}

				InteropVisa.ISerial serial_iMessage
					= m_parent.m_iMessage as InteropVisa.ISerial;

				try
				{
					// VisaIoBuffers is cast by number to the interop buffer mask, which selects
					// the input buffer, the output buffer or both for this one call.
					serial_iMessage.SetBufferSize((InteropVisa.BufferMask)buffers, size);
				}
				catch (COMException ex)
				{
					Exception exceptionToThrow = m_parent.ConvertCOMExceptionToVisaException(ex);
					if (exceptionToThrow != ex)
						throw exceptionToThrow;
					else
						throw;
				}
			}

			/// <include file='DirectIO.SerialInstr.doc.xml' path='doc/method[@name="Flush()"]/*' />
			public void Flush()
			{
				// The shorter overloads only fill in defaults, so the disposed check and the error
				// conversion live in one place.
				Flush(VisaIoBuffers.Both, false);
			}

			/// <include file='DirectIO.SerialInstr.doc.xml' path='doc/method[@name="Flush(VisaIoBuffers)"]/*' />
			public void Flush(
				VisaIoBuffers buffers)
			{
				// Keeps the caller's buffer choice and passes discard as false.
				Flush(buffers, false);
			}

			/// <include file='DirectIO.SerialInstr.doc.xml' path='doc/method[@name="Flush(VisaIoBuffers, Boolean)"]/*' />
			public void Flush(
				VisaIoBuffers buffers,
				Boolean discard)
			{
				// Only disposal is checked here; the buffer mask is not range-checked, and a mask
				// that VISA rejects fails as a COMException.
				m_parent.VerifyNotDisposed();

				InteropVisa.ISerial serial_iMessage
					= m_parent.m_iMessage as InteropVisa.ISerial;

				try
				{
					// The discard flag goes straight to VISA; false is the value both shorter
					// overloads pass.
					serial_iMessage.Flush((InteropVisa.BufferMask)buffers, discard);
				}
				catch (COMException ex)
				{
					Exception exceptionToThrow = m_parent.ConvertCOMExceptionToVisaException(ex);
					if (exceptionToThrow != ex)
						throw exceptionToThrow;
					else
						throw;
				}
			}
		}
	}
}
