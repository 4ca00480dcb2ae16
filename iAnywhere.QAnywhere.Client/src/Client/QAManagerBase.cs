/*
 * Declares the manager contract that client code programs against. QAManagerBase holds what both
 * managers share: lifecycle, message creation, getting, browsing and putting messages, listeners,
 * queue depth and typed store properties. QAManager and QATransactionalManager each add their own
 * Open and their own way of settling received messages, either acknowledgement or commit and
 * rollback. The delegates give the callback shapes for incoming messages and errors, and
 * AcknowledgementMode, which Mode reports, names the three ways of settling. QAException carries
 * an integer code beside its message.
 */
using System;
using System.Collections;

namespace iAnywhere.QAnywhere.Client
{
	/// <summary>
	/// The operations common to the QAManager and the QATransactionalManager.
	/// </summary>
	public interface QAManagerBase
	{
		/// <summary>
		/// One of the three AcknowledgementMode values declared below.
		/// </summary>
		AcknowledgementMode Mode { get; }
		void Start();
		void Stop();
		void Close();

		QABinaryMessage CreateBinaryMessage();
		QATextMessage CreateTextMessage();

		QAMessage GetMessage(String address);
		/// <summary>
		/// The get variants come in three waiting forms (plain, with a long timeout, NoWait), and
		/// the BySelector forms add a selector string to choose among the messages at the address.
		/// </summary>
		QAMessage GetMessageTimeout(String address, long timeout);
		QAMessage GetMessageNoWait(String address);
		QAMessage GetMessageBySelector(String address, String selector);
		QAMessage GetMessageBySelectorTimeout(String address, String selector, long timeout);
		QAMessage GetMessageBySelectorNoWait(String address, String selector);

		/// <summary>
		/// The overload without an address counts over all addresses, and the filter picks which
		/// messages are counted.
		/// </summary>
		int GetQueueDepth(QueueDepthFilter filter);
		int GetQueueDepth(String address, QueueDepthFilter filter);

		IEnumerator BrowseMessages();
		IEnumerator BrowseMessages(String address);
		IEnumerator BrowseMessagesByQueue(String address);
		IEnumerator BrowseMessagesByID(String msgid);
		IEnumerator BrowseMessagesBySelector(String selector);

		void PutMessage(String address, QAMessage msg);
		void PutMessageTimeToLive(String address, QAMessage msg, long ttl);
		void CancelMessage(String msgid);
		void TriggerSendReceive();

		void SetMessageListener(String address, MessageListener listener);
		void SetMessageListenerBySelector(String address, String selector, MessageListener listener);

		void SetProperty(String name, String val);

		object GetStoreProperty(String propName);
		/// <summary>
		/// Typed readers of store properties, one per value type, beside the untyped
		/// GetStoreProperty; the store has no unsigned byte form.
		/// </summary>
		bool GetBooleanStoreProperty(String propName);
		sbyte GetSbyteStoreProperty(String propName);
		short GetShortStoreProperty(String propName);
		int GetIntStoreProperty(String propName);
		long GetLongStoreProperty(String propName);
		float GetFloatStoreProperty(String propName);
		double GetDoubleStoreProperty(String propName);
		String GetStringStoreProperty(String propName);

		void SetStoreProperty(String propName, object val);
		void SetBooleanStoreProperty(String propName, bool val);
		void SetSbyteStoreProperty(String propName, sbyte val);
		void SetShortStoreProperty(String propName, short val);
		void SetIntStoreProperty(String propName, int val);
		void SetLongStoreProperty(String propName, long val);
		void SetFloatStoreProperty(String propName, float val);
		void SetDoubleStoreProperty(String propName, double val);
		void SetStringStoreProperty(String propName, String val);

		IEnumerator GetStorePropertyNames();
	}

	/// <summary>
	/// A manager whose received messages are acknowledged explicitly or implicitly.
	/// </summary>
	public interface QAManager : QAManagerBase
	{
		/// <summary>
		/// Unlike QATransactionalManager.Open, this Open takes the acknowledgement mode.
		/// </summary>
		void Open(AcknowledgementMode mode);
		void Acknowledge(QAMessage msg);
		void AcknowledgeUntil(QAMessage msg);
		void AcknowledgeAll();
		void Recover();
	}

	/// <summary>
	/// A manager whose puts and gets take effect on Commit.
	/// </summary>
	public interface QATransactionalManager : QAManagerBase
	{
		void Open();
		void Commit();
		void Rollback();
	}

	public delegate void MessageListener(QAMessage msg);
	/// <summary>
	/// The second form of each delegate also receives the QAManagerBase involved, so one handler
	/// can serve several managers.
	/// </summary>
	public delegate void MessageListener2(QAManagerBase mgr, QAMessage msg);
	public delegate void ExceptionListener(QAException exception, QAMessage msg);
	public delegate void ExceptionListener2(QAManagerBase mgr, QAException exception, QAMessage msg);

	public enum AcknowledgementMode
	{
		EXPLICIT_ACKNOWLEDGEMENT,
		IMPLICIT_ACKNOWLEDGEMENT,
		TRANSACTIONAL
	}

	public enum QueueDepthFilter
	{
		ALL,
		INCOMING,
		OUTGOING,
		LOCAL
	}

	/// <summary>
	/// The error a manager or message raises; ErrorCode is the client's code.
	/// </summary>
	public class QAException : Exception
	{
		/// <summary>
		/// Stays 0 when the one-argument constructor is used.
		/// </summary>
		private int errorCode;

		public QAException(String message) : base(message)
		{
		}

		public QAException(String message, int errorCode) : base(message)
		{
			this.errorCode = errorCode;
		}

		public virtual int ErrorCode
		{
			get { return errorCode; }
		}

		public virtual int NativeErrorCode
		{
			// Always -1 in this class; being virtual, a subclass may report a native code instead.
			get { return -1; }
		}

		public virtual String DetailedMessage
		{
			// Always null in this class; subclasses may override it.
			get { return null; }
		}
	}
}
