// Stand-in for a serial (ASRL INSTR) session of the VISA COM library (Ivi.Visa.Interop): a serial
// link to the loopback instrument, with no END and no trigger line.
using Agilent.TMFrameworkInternal.InstrumentIO;

namespace Ivi.Visa.Interop
{
	internal sealed class SerialSession : InstrSession
	{
		private SerialEndConst m_endIn = SerialEndConst.END_TERMCHAR;

		internal SerialSession(string resourceName)
			: base(resourceName, VisaInterfaceType.Asrl)
		{
		}

		protected override bool CarriesEnd { get { return false; } }

		/// <summary>
		/// With no END on the link, a read stops at the termination character.
		/// </summary>
		protected override bool ReadEndsAtTermChar
		{
			get { return m_termCharEnabled || m_endIn == SerialEndConst.END_TERMCHAR; }
		}

		public override void AssertTrigger(TriggerProtocol protocol)
		{
			WriteTriggerCommand();
		}
	}
}
