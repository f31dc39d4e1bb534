/*
 * Declares serial-port and trigger-protocol enumerations whose TypeIdentifier attributes give each
 * a scope and name, letting the runtime treat them as equivalent to matching embedded interop
 * types.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Ivi.Visa.Interop
{
    [TypeIdentifier("db8cbf00-d6d3-11d4-aa51-00a024ee30bd", "Ivi.Visa.Interop.TriggerProtocol")]
    public enum TriggerProtocol
    {
        TRIG_PROT_DEFAULT = 0,
        TRIG_PROT_ON = 1,
        TRIG_PROT_OFF = 2,
        /// <summary>
        /// The values skip 3 and 4, so casting those integers gives no named member.
        /// </summary>
        TRIG_PROT_SYNC = 5
    }

    [TypeIdentifier("db8cbf00-d6d3-11d4-aa51-00a024ee30bd", "Ivi.Visa.Interop.SerialFlowControl")]
    public enum SerialFlowControl
    {
        ASRL_FLOW_NONE = 0,
        ASRL_FLOW_XON_XOFF = 1,
        ASRL_FLOW_RTS_CTS = 2,
        ASRL_FLOW_DTR_DSR = 4,
        /// <summary>
        /// Value 3 is RTS_CTS (2) ORed with XON_XOFF (1).
        /// </summary>
        ASRL_FLOW_RTS_CTS_AND_XON_XOFF = 3,
        /// <summary>
        /// Value 5 is DTR_DSR (4) ORed with XON_XOFF (1).
        /// </summary>
        ASRL_FLOW_DTR_DSR_AND_XON_XOFF = 5
    }

    [TypeIdentifier("db8cbf00-d6d3-11d4-aa51-00a024ee30bd", "Ivi.Visa.Interop.SerialParity")]
    public enum SerialParity
    {
        ASRL_PAR_NONE = 0,
        ASRL_PAR_ODD = 1,
        ASRL_PAR_EVEN = 2,
        ASRL_PAR_MARK = 3,
        ASRL_PAR_SPACE = 4
    }

    [TypeIdentifier("db8cbf00-d6d3-11d4-aa51-00a024ee30bd", "Ivi.Visa.Interop.SerialStopBits")]
    public enum SerialStopBits
    {
        /// <summary>
        /// Stop bits are counted in tenths: 10, 15 and 20 mean 1, 1.5 and 2.
        /// </summary>
        ASRL_STOP_ONE = 10,
        ASRL_STOP_ONE5 = 15,
        ASRL_STOP_TWO = 20
    }
}
