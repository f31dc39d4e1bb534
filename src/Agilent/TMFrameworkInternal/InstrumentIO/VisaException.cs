using System;

namespace Agilent.TMFrameworkInternal.InstrumentIO
{
	/// <summary>
	/// A VISA error reaching the caller. The VISA status is the exception's HResult.
	/// </summary>
	[Serializable]
	public class VisaException : Exception
	{
		/// <summary>
		/// Made by DirectIO from the COMException that VISA threw, which becomes the inner
		/// exception.
		/// </summary>
		public VisaException(VisaStatus status, String message, Exception inner)
			: base(message, inner)
		{
			// The status is read back through the inherited HResult.
			HResult = (Int32)status;
		}
	}
}
