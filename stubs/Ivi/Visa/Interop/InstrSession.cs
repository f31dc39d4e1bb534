// Stand-in for an INSTR session of the VISA COM library (Ivi.Visa.Interop): a message-based
// session on the loopback instrument behind its resource name, with its service request events.
using System;
using System.Threading;
using Agilent.TMFrameworkInternal.InstrumentIO;

namespace Ivi.Visa.Interop
{
	internal abstract class InstrSession : VisaSession, IEventManager
	{
		protected readonly LoopbackInstrument m_instrument;
		private IEventHandler m_handler;
		private int m_userHandle;
		private bool m_serviceRequestsEnabled;

		internal InstrSession(string resourceName, VisaInterfaceType interfaceType)
			: base(resourceName, interfaceType)
		{
			m_instrument = LoopbackInstrument.For(resourceName);
		}

		/// <summary>
		/// Whether a write can end its message with END; a serial link has none.
		/// </summary>
		protected virtual bool CarriesEnd { get { return true; } }

		/// <summary>
		/// Whether a read stops at the termination character.
		/// </summary>
		protected virtual bool ReadEndsAtTermChar { get { return m_termCharEnabled; } }

		public override int Write(ref byte[] buffer, int count)
		{
			m_instrument.Receive(buffer, count, m_sendEnd && CarriesEnd);
			m_lastStatus = 0;
			return count;
		}

		public override byte[] Read(int count)
		{
			int status;
			byte[] data = m_instrument.Take(count, ReadEndsAtTermChar ? m_termChar : -1, Timeout, out status);
			if (data == null) throw Fail(VisaStatus.ErrorTimeout);
			m_lastStatus = status;
			return data;
		}

		public override void AssertTrigger(TriggerProtocol protocol)
		{
			m_instrument.Trigger();
			m_lastStatus = 0;
		}

		public override void Clear()
		{
			m_instrument.Clear();
			m_lastStatus = 0;
		}

		public override short ReadSTB()
		{
			m_lastStatus = 0;
			return m_instrument.ReadStatusByte();
		}

		public override void Close()
		{
			DisableEvent(EventType.EVENT_SERVICE_REQ, EventMechanism.EVENT_HNDLR, 0);
			base.Close();
		}

		// Service request events ////////////////////////////////////////////

		public void InstallHandler(EventType type, IEventHandler handler, int userHandle, int reserved)
		{
			m_handler = handler;
			m_userHandle = userHandle;
		}

		/// <summary>
		/// From now on each service request of the instrument calls the installed handler.
		/// </summary>
		public void EnableEvent(EventType type, EventMechanism mechanism, int reserved)
		{
			if (m_handler == null) throw Fail(VisaStatus.ErrorHandlerNotInstalled);
			if (m_serviceRequestsEnabled) return;
			m_serviceRequestsEnabled = true;
			m_instrument.ServiceRequested += OnServiceRequested;
		}

		public void DisableEvent(EventType type, EventMechanism mechanism, int reserved)
		{
			m_serviceRequestsEnabled = false;
			m_instrument.ServiceRequested -= OnServiceRequested;
		}

		/// <summary>
		/// Each event goes to the handler as it happens, so none wait to be discarded.
		/// </summary>
		public void DiscardEvents(EventType type, EventMechanism mechanism, int reserved)
		{
		}

		public void UninstallHandler(EventType type, int userHandle, int reserved)
		{
			if (m_handler == null || userHandle != m_userHandle) throw Fail(VisaStatus.ErrorInvalidHandlerRef);
			DisableEvent(type, EventMechanism.EVENT_HNDLR, reserved);
			m_handler = null;
		}

		/// <summary>
		/// Calls the handler on a thread of its own. What the handler throws ends there, as a
		/// handler's failure does not reach the session.
		/// </summary>
		private void OnServiceRequested(object sender, EventArgs e)
		{
			IEventHandler handler = m_handler;
			int userHandle = m_userHandle;
			if (handler == null) return;
			Thread thread = new Thread(() =>
			{
				try { handler.HandleEvent(this, new ServiceRequestEvent(), userHandle); }
				catch (Exception) { }
			});
			thread.IsBackground = true;
			thread.Start();
		}

		private sealed class ServiceRequestEvent : IEvent
		{
			public EventType type { get { return EventType.EVENT_SERVICE_REQ; } }
		}
	}
}
