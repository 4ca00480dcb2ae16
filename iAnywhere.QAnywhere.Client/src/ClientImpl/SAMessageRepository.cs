/*
 * Stores and queries messages through six bean repositories taken from one factory. The view
 * repositories serve reads of messages, deliveries and content, and the table repositories take
 * the writes. Add and Update write each message to both the base table and the delivery table
 * under the caller's transaction. Queue listings and counts are SQL conditions with positional ?
 * parameters that test Address, Originator, Status, SyncStatus, Expires and bit 16 of Kind. Id
 * listings come back in SchemaNames.BASIC_ORDER_BY order.
 */
using System;
using System.Collections;
using System.Text;

namespace iAnywhere.QAnywhere.ClientImpl
{

	internal class SAMessageRepository : MessageRepository
	{
		private BeanRepository msgViewRepos;
		private BeanRepository delivViewRepos;
		private BeanRepository contentViewRepos;
		private BeanRepository delivRepos;
		private BeanRepository repos;
		private BeanRepository contentRepos;

		public SAMessageRepository(BeanRepositoryFactory factory) : base()
		{
			msgViewRepos	= factory.GetBeanRepository(typeof(MessageViewRepositoryDB));
			delivViewRepos	= factory.GetBeanRepository(typeof(DeliveryViewRepositoryDB));
			contentViewRepos= factory.GetBeanRepository(typeof(ContentViewRepositoryDB));
			delivRepos	    = factory.GetBeanRepository(typeof(DeliveryRepositoryDB));
			repos           = factory.GetBeanRepository(typeof(RepositoryDB));
			contentRepos    = factory.GetBeanRepository(typeof(ContentRepositoryDB));

			// This is set last, once every repository has been fetched, and makes the delivery
			// view the inherited primaryRepos.
			primaryRepos	= delivViewRepos;
		}

		public override MessageObject Get(String msgid, BeanRepositoryTransaction trans)
		{
			// Reads through the message view with a one-parameter MsgId condition and casts the
			// first matching row to MessageObject.
			return (MessageObject)msgViewRepos.GetFirstByFilter(new FilterByCondition("MsgId = ?",1), new object[] { msgid }, trans);
		}

		public override MessageObject Get(Filter srchFilter, object[] paramz, BeanRepositoryTransaction trans)
		{
			return (MessageObject)msgViewRepos.GetFirstByFilter(srchFilter, paramz, trans);
		}

		public override DeliveryObject GetDelivery(String msgid, BeanRepositoryTransaction trans)
		{
			return (DeliveryObject)delivViewRepos.GetFirstByFilter(new FilterByCondition("MsgId = ?",1), new object[] { msgid }, trans);
		}

		public override ContentObject GetContent(String msgid, BeanRepositoryTransaction trans)
		{
			return (ContentObject)contentViewRepos.GetFirstByFilter(new FilterByCondition("MsgId = ?",1), new object[] { msgid }, trans);
		}

		public override long GetContentBytes(String msgid, long readIndex, byte[] dest, BeanRepositoryTransaction trans)
		{
			String				col  = "Content";
			Filter				filt = new FilterByCondition("MsgId = ?",1);
			BeanRepository		repos= this.contentViewRepos;
			object[]			ids  = { msgid };
			// Reads the Content column of the content view for this message, starting at readIndex
			// and asking for up to dest.Length bytes into dest. The long returned is whatever
			// GetBytes reports.
			return repos.GetBytes(col, filt, ids, readIndex, dest.Length, dest, trans);
		}
		/// <summary>
		/// Unlike GetContentBytes, this reads from the content table and selects one chunk by both
		/// MsgId and SeqNo. The caller chooses the byte count through length.
		/// </summary>
		public override long GetContentBytesByChunk(String msgid, int seqNo, long readIndex, byte[] dest, int length, BeanRepositoryTransaction trans)
		{
			String				col  = "Content";
			Filter				filt = new FilterByCondition("MsgId = ? and SeqNo = ?",2);
			BeanRepository		repos= this.contentRepos;
			object[]			ids  = { msgid, seqNo };
			return repos.GetBytes(col, filt, ids, readIndex, length, dest, trans);
		}

		public override void AddContentBytes(MessageObject mdobj, BeanRepositoryTransaction trans)
		{
			this.contentRepos.Add(mdobj, trans);
		}

		public override void Add(MessageObject mdobj, BeanRepositoryTransaction trans)
		{
			// The same object is written first to the base table and then to the delivery table,
			// both under the caller's trans.
			this.repos.Add(mdobj, trans);
			this.delivRepos.Add(mdobj, trans);
		}

		public override IEnumerator GetMsgIdsByQueue(String queue, BeanRepositoryTransaction trans)
		{
		    // Keeps rows with Status 1 or 10. A Status 10 row stays even after it expires, while a
		    // Status 1 row stays only while Expires is null or later than now. Rows with bit 16
		    // set in Kind are dropped.
		    FilterByCondition filt = new FilterByCondition("Address = ? and (Status in ( 1, 10 ) ) and (Status = 10 or Expires is null or Expires > current timestamp) and Kind & 16 = 0 ",1, SchemaNames.BASIC_ORDER_BY);
			return this.delivViewRepos.GetValues("MsgId", filt, new object[] { queue }, false, trans);
		}

		public override IEnumerator GetMsgIdsById(String msgid, BeanRepositoryTransaction trans)
		{
			FilterByCondition filt = new FilterByCondition("MsgId = ?",1, SchemaNames.BASIC_ORDER_BY);
			return this.delivViewRepos.GetValues("MsgId", filt, new object[] { msgid }, false, trans);
		}

		public override IEnumerator GetMsgIdsBySelector(string selectorSQL, ArrayList propRefs, BeanRepositoryTransaction trans)
		{
			// The caller's selector is wrapped in parentheses before being joined with "and", so a
			// selector containing "or" cannot bind looser than the appended conditions. The single bound
			// parameter is the "Q" address.
			FilterBySelector filt = new FilterBySelector(null, "(" + selectorSQL + ") and Address <> ? and Kind & 16 = 0 ", 1, propRefs, SchemaNames.BASIC_ORDER_BY);
			// This runs against the message view, whereas the other id listings use the delivery
			// view.
			return this.msgViewRepos.GetValues("MsgId", filt, new object[] { "Q" }, false, trans);
		}

		public override IEnumerator GetMsgIds(BeanRepositoryTransaction trans)
		{
		    // Lists every id whose Address is not "Q" and whose Kind lacks bit 16, with no status
		    // or expiry test.
		    FilterByCondition filt = new FilterByCondition("Address <> ? and Kind & 16 = 0 ",1, SchemaNames.BASIC_ORDER_BY);
			return this.delivViewRepos.GetValues("MsgId", filt, new object[] { "Q" }, false, trans);
		}

		public override int CountAllIncoming(String queue, String agentId, BeanRepositoryTransaction trans)
		{
			// Counts rows on any address other than queue that did not originate from agentId,
			// using the same status and expiry rule as GetMsgIdsByQueue. The parameters bind in
			// the order queue, then agentId.
			return ((int)this.delivViewRepos.GetScalar("count(SeqNo)", new FilterByCondition("Address <> ? and (Originator <> ? ) and (Status in ( 1, 10 ) ) and (Status = 10 or Expires is null or Expires > current timestamp) and Kind & 16 = 0 ", 2), new object[] { queue, agentId }, trans));
		}
		public override int CountAllOutgoing(String queue, String agentId, BeanRepositoryTransaction trans)
		{
			// Address not like means queue may carry LIKE wildcards. The rows counted come from
			// agentId, have Status exactly 1 and SyncStatus 0 or 3, and expired rows are excluded
			// with no Status 10 exception.
			return ((int)this.delivViewRepos.GetScalar("count(SeqNo)", new FilterByCondition("Address not like ? and (Originator = ? ) and (Status = 1 ) and (SyncStatus in (0,3)) and (Expires is null or Expires > current timestamp) and Kind & 16 = 0 ", 2), new object[] { queue, agentId }, trans));
		}
		public override int CountIncoming(String queue, String agentId, BeanRepositoryTransaction trans)
		{
			// Applies the same rules as CountAllIncoming, but only to rows whose Address equals
			// queue.
			return ((int)this.delivViewRepos.GetScalar("count(SeqNo)", new FilterByCondition("Address = ? and (Originator <> ? ) and (Status in ( 1, 10 ) ) and (Status = 10 or Expires is null or Expires > current timestamp) and Kind & 16 = 0 ", 2), new object[] { queue, agentId }, trans));
		}

		public override int CountOutgoing(String queue, String agentId, BeanRepositoryTransaction trans)
		{
			// Applies the same rules as CountAllOutgoing, but compares Address with queue by
			// equality rather than LIKE.
			return ((int)this.delivViewRepos.GetScalar("count(SeqNo)", new FilterByCondition("Address = ? and (Originator = ? ) and (Status = 1 ) and (SyncStatus in (0,3)) and (Expires is null or Expires > current timestamp) and Kind & 16 = 0 ", 2), new object[] { queue, agentId }, trans));
		}
		public override int CountAllLocal(String queue, String agentId, BeanRepositoryTransaction trans)
		{
			// There are three parameters, and agentId is bound twice, as Originator and as Target.
			// Only messages this agent sent to itself on addresses other than queue are counted.
			return ((int)this.delivViewRepos.GetScalar("count(SeqNo)", new FilterByCondition("Address <> ? and (Originator = ? ) and Target = ? and (Status in ( 1, 10 ) ) and (Status = 10 or Expires is null or Expires > current timestamp) and Kind & 16 = 0 ", 3), new object[] { queue, agentId, agentId }, trans));
		}
		public override int CountLocal(String queue, String agentId, BeanRepositoryTransaction trans)
		{
			// Counts messages on queue that originated from agentId, using the incoming status and
			// expiry rule. Target is not tested.
			return ((int)this.delivViewRepos.GetScalar("count(SeqNo)", new FilterByCondition("Address = ? and (Originator = ? ) and (Status in ( 1, 10 ) ) and (Status = 10 or Expires is null or Expires > current timestamp) and Kind & 16 = 0 ", 2), new object[] { queue, agentId }, trans));
		}

		public override void Update(MessageObject mdobj, BeanRepositoryTransaction trans)
		{
			// Updates the delivery table before the base table, which is the reverse of Add's
			// order.
			this.delivRepos.Update(mdobj, trans);
			this.repos.Update(mdobj, trans);
		}

		public override void UpdateContent(ContentObject mobj, BeanRepositoryTransaction trans)
		{
			// Content updates go to the base table repository repos, not to contentRepos.
			this.repos.Update(mobj, trans);
		}

		public override void UpdateDelivery(DeliveryObject dobj, BeanRepositoryTransaction trans)
		{
			this.delivRepos.Update(dobj, trans);
		}

		public override bool CanCancelMessages(String[] msgIds, BeanRepositoryTransaction trans)
		{
		    // Null or empty input returns false without touching the database.
		    if ( msgIds == null || msgIds.Length == 0 )
		    	return false;

			StringBuilder sb = new StringBuilder("MsgId in ( ");
			for( int i = 0; i < msgIds.Length; i++ )
			{
				// Appends one placeholder per id, so three ids give the text "MsgId in ( ?,?,?)".
				String s = (i == msgIds.Length-1) ? "?)" : "?,";
				sb.Append(s);
            }
			// Runs an update of SyncStatus on the delivery table for the listed ids, with msgIds
			// as the parameters, before the count below.
			this.delivRepos.Update(new String[] {"SyncStatus"}, new String[] {"SyncStatus"}, null, new FilterByCondition(sb.ToString(), msgIds.Length), msgIds, trans);

            // Reuses the same placeholder text so msgIds binds again. It counts rows with Status
            // below 20 and SyncStatus neither 1 nor 3, using the inherited GetScalar.
            int scalar = (int)this.GetScalar("count(SeqNo)", new FilterByCondition(sb.ToString() + " and Status < 20 and SyncStatus not in( 1, 3)", msgIds.Length), msgIds, trans);
            // The result is true only when the count equals the number of ids. For example, 3 ids
            // with only 2 qualifying rows gives false.
            return scalar == msgIds.Length;
		}
	}
}
