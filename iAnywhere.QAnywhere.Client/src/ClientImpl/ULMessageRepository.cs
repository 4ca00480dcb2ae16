/*
 * Stores and queries messages through five bean repositories. Writes fan out in a fixed order to
 * the base table, a staging delivery repository and a synced delivery repository. Message and
 * delivery reads, outgoing counts, selector queries and every GetScalar call go through msgRepos,
 * whose conditions qualify columns with mr. and dr. Content chunks live in a no-sync content
 * repository that Add does not touch. Queue conditions, parameter order and counting rules match
 * the SA message repository.
 */
using System;
using System.Collections;
using System.Text;

namespace iAnywhere.QAnywhere.ClientImpl
{

	internal class ULMessageRepository : MessageRepository
	{
		private BeanRepository delivSyncRepos;
		private BeanRepository msgRepos;
		private BeanRepository repos;
		private BeanRepository delivStageRepos;
		private BeanRepository contentRepos;

		public ULMessageRepository(BeanRepositoryFactory factory) : base()
		{
			delivSyncRepos	 = factory.GetBeanRepository(typeof(DeliverySyncRepositoryDB));
			delivStageRepos	 = factory.GetBeanRepository(typeof(DeliveryStageRepositoryDB));
			repos            = factory.GetBeanRepository(typeof(RepositoryDB));
			msgRepos         = factory.GetBeanRepository(typeof(MessageRepositoryDB));
			contentRepos     = factory.GetBeanRepository(typeof(ContentNoSyncRepositoryDB));
			
			// The synced delivery repository becomes the inherited primaryRepos.
			primaryRepos	 = this.delivSyncRepos;
		}

		public override MessageObject Get(String msgid, BeanRepositoryTransaction trans)
		{
			return (MessageObject)msgRepos.GetFirstByFilter(new FilterByCondition("MsgId = ?",1), new object[] { msgid }, trans);
		}

		public override MessageObject Get(Filter srchFilter, object[] paramz, BeanRepositoryTransaction trans)
		{
			return (MessageObject)msgRepos.GetFirstByFilter(srchFilter, paramz, trans);
		}

		public override DeliveryObject GetDelivery(String msgid, BeanRepositoryTransaction trans)
		{
			// Deliveries are read from msgRepos, the same source Get uses, and cast to
			// DeliveryObject.
			return (DeliveryObject)msgRepos.GetFirstByFilter(new FilterByCondition("MsgId = ?",1), new object[] { msgid }, trans);
		}

		public override ContentObject GetContent(String msgid, BeanRepositoryTransaction trans)
		{
			// Content metadata comes from the base table repository repos.
			return (ContentObject)repos.GetFirstByFilter(new FilterByCondition("MsgId = ?",1), new object[] { msgid }, trans);
		}

		public override long GetContentBytes(String msgid, long readIndex, byte[] dest, BeanRepositoryTransaction trans)
		{
			String				col  = "Content";
			Filter				filt = new FilterByCondition("MsgId = ?",1);
			// This local shadows the field of the same name and is set from it, so whole-content
			// reads use the base table. Only the chunk reads below use contentRepos.
			BeanRepository		repos= this.repos;
			object[]			ids  = { msgid };
			return repos.GetBytes(col, filt, ids, readIndex, dest.Length, dest, trans);
		}
		public override long GetContentBytesByChunk(String msgid, int seqNo, long readIndex, byte[] dest, int length, BeanRepositoryTransaction trans)
		{
			String				col  = "Content";
			Filter				filt = new FilterByCondition("MsgId = ? and SeqNo = ?",2);
			BeanRepository		repos= this.contentRepos;
			object[]			ids  = { msgid, seqNo };
			// Selects the chunk by MsgId and SeqNo in the no-sync content repository, then reads
			// up to length bytes from readIndex into dest.
			return repos.GetBytes(col, filt, ids, readIndex, length, dest, trans);
		}

		public override void AddContentBytes(MessageObject mdobj, BeanRepositoryTransaction trans)
		{
			// Chunks are added only to contentRepos, so callers must add them separately from Add.
			this.contentRepos.Add(mdobj, trans);
		}

		public override void Add(MessageObject mdobj, BeanRepositoryTransaction trans)
		{
			// The same object is written three times under one trans, in this order: base table,
			// staging delivery, then synced delivery.
			this.repos.Add(mdobj, trans);
			this.delivStageRepos.Add(mdobj, trans);
			this.delivSyncRepos.Add(mdobj, trans);
		}

		public override IEnumerator GetMsgIdsByQueue(String queue, BeanRepositoryTransaction trans)
		{
			// Keeps Status 1 or 10. Status 10 rows stay even when expired, and Status 1 rows stay
			// only while Expires is null or later than now. Rows with Kind bit 16 set are
			// excluded.
			FilterByCondition filt = new FilterByCondition("Address = ? and (Status in ( 1, 10 ) ) and (Status = 10 or Expires is null or Expires > current timestamp) and Kind & 16 = 0 ",1,SchemaNames.BASIC_ORDER_BY);
			return this.delivSyncRepos.GetValues("MsgId", filt, new object[] { queue }, false, trans);
		}

		public override IEnumerator GetMsgIdsById(String msgid, BeanRepositoryTransaction trans)
		{
			FilterByCondition filt = new FilterByCondition("MsgId = ?",1,SchemaNames.BASIC_ORDER_BY);
			return this.delivSyncRepos.GetValues("MsgId", filt, new object[] { msgid }, false, trans);
		}

		public override IEnumerator GetMsgIdsBySelector(string selectorSQL, ArrayList propRefs, BeanRepositoryTransaction trans)
		{
		    // Runs on msgRepos, so Address and MsgId carry the dr. and mr. prefixes. The selector
		    // is parenthesised so an "or" inside it cannot escape the appended conditions. The
		    // single parameter excludes the "Q" address.
		    FilterBySelector filt = new FilterBySelector(null, "(" + selectorSQL + ") and dr.Address <> ? and Kind & 16 = 0 ", 1, propRefs, SchemaNames.BASIC_ORDER_BY);
			return this.msgRepos.GetValues("mr.MsgId", filt, new object[] { "Q" }, false, trans);
		}

		public override IEnumerator GetMsgIds(BeanRepositoryTransaction trans)
		{
			FilterByCondition filt = new FilterByCondition("Address <> ? and Kind & 16 = 0 ", 1, SchemaNames.BASIC_ORDER_BY);
			// Lists every id whose Address is not "Q" and whose Kind lacks bit 16, regardless of
			// status or expiry.
			return this.delivSyncRepos.GetValues("MsgId", filt, new object[] { "Q" }, false, trans);
		}

		public override int CountAllIncoming(String queue, String agentId, BeanRepositoryTransaction trans)
		{
			// Incoming counts run on the synced delivery repository and cover addresses other than
			// queue whose originator is not agentId.
			return ((int)this.delivSyncRepos.GetScalar("count(SeqNo)", new FilterByCondition("Address <> ? and (Originator <> ? ) and (Status in ( 1, 10 ) ) and (Status = 10 or Expires is null or Expires > current timestamp) and Kind & 16 = 0 ", 2), new object[] { queue, agentId }, trans));
		}
		public override int CountAllOutgoing(String queue, String agentId, BeanRepositoryTransaction trans)
		{
			// Outgoing counts test SyncStatus, so they run on msgRepos with dr.Address. Not like
			// lets queue carry LIKE wildcards, and expired rows are excluded outright because only
			// Status 1 qualifies.
			return ((int)this.msgRepos.GetScalar("count(SeqNo)", new FilterByCondition("dr.Address not like ? and (Originator = ? ) and (Status = 1 ) and (SyncStatus in (0,3)) and (Expires is null or Expires > current timestamp) and Kind & 16 = 0 ", 2), new object[] { queue, agentId }, trans));
		}
		public override int CountIncoming(String queue, String agentId, BeanRepositoryTransaction trans)
		{
			return ((int)this.delivSyncRepos.GetScalar("count(SeqNo)", new FilterByCondition("Address = ? and (Originator <> ? ) and (Status in ( 1, 10 ) ) and (Status = 10 or Expires is null or Expires > current timestamp) and Kind & 16 = 0 ", 2), new object[] { queue, agentId }, trans));
		}

		public override int CountOutgoing(String queue, String agentId, BeanRepositoryTransaction trans)
		{
			// Applies the same rules as CountAllOutgoing, but compares dr.Address with queue by
			// equality.
			return ((int)this.msgRepos.GetScalar("count(SeqNo)", new FilterByCondition("dr.Address = ? and (Originator = ? ) and (Status = 1 ) and (SyncStatus in (0,3)) and (Expires is null or Expires > current timestamp) and Kind & 16 = 0 ", 2), new object[] { queue, agentId }, trans));
		}
		public override int CountAllLocal(String queue, String agentId, BeanRepositoryTransaction trans)
		{
			// agentId binds twice, as Originator and as Target, so only messages this agent sent
			// to itself on addresses other than queue are counted.
			return ((int)this.delivSyncRepos.GetScalar("count(SeqNo)", new FilterByCondition("Address <> ? and (Originator = ? ) and Target = ? and (Status in ( 1, 10 ) ) and (Status = 10 or Expires is null or Expires > current timestamp) and Kind & 16 = 0 ", 3), new object[] { queue, agentId, agentId }, trans));
		}
		public override int CountLocal(String queue, String agentId, BeanRepositoryTransaction trans)
		{
			return ((int)this.delivSyncRepos.GetScalar("count(SeqNo)", new FilterByCondition("Address = ? and (Originator = ? ) and (Status in ( 1, 10 ) ) and (Status = 10 or Expires is null or Expires > current timestamp) and Kind & 16 = 0 ", 2), new object[] { queue, agentId }, trans));
		}

		public override void Update(MessageObject mdobj, BeanRepositoryTransaction trans)
		{
			// Uses the same three-step order as Add.
			this.repos.Update(mdobj, trans);
			this.delivStageRepos.Update(mdobj, trans);
			this.delivSyncRepos.Update(mdobj, trans);
		}

		public override void UpdateContent(ContentObject mobj, BeanRepositoryTransaction trans)
		{
			this.repos.Update(mobj, trans);
		}

		public override bool CanCancelMessages(String[] msgIds, BeanRepositoryTransaction trans)
		{
		    if ( msgIds == null || msgIds.Length == 0 )
		    	return false;

			StringBuilder sb = new StringBuilder("MsgId in ( ");
			for( int i = 0; i < msgIds.Length; i++ )
			{
				// Appends one placeholder per id, so two ids give the text "MsgId in ( ?,?)".
				String s = (i == msgIds.Length-1) ? "?)" : "?,";
				sb.Append(s);
            }
			// The SyncStatus update runs on the staging delivery repository, not the synced one.
			this.delivStageRepos.Update(new String[] {"SyncStatus"}, new String[] {"SyncStatus"}, null, new FilterByCondition(sb.ToString(), msgIds.Length), msgIds, trans);

			// Prefixing gives "mr.MsgId in ( ...)" for the count on msgRepos. The number of
			// placeholders, and so the binding of msgIds, is unchanged.
			sb.Insert(0, "mr.");
            int scalar = (int)this.msgRepos.GetScalar("count(SeqNo)", new FilterByCondition(sb.ToString() + " and Status < 20 and SyncStatus not in( 1, 3)", msgIds.Length), msgIds, trans);
            // Returns true only if every listed id has a row with Status below 20 and SyncStatus
            // other than 1 or 3. For example, 3 ids with 2 such rows gives false.
            return scalar == msgIds.Length;
		}

		public override void UpdateDelivery(DeliveryObject dobj, BeanRepositoryTransaction trans)
		{
			// Updates staging first and then the synced repository, the delivery order Add uses.
			this.delivStageRepos.Update(dobj, trans);
			this.delivSyncRepos.Update(dobj, trans);
		}

		public override object GetScalar(String valueExpr, Filter srchFilter, object[] paramz, BeanRepositoryTransaction trans)
		{
			// Every scalar query made through this repository, including CountAllOutgoing's, runs
			// on msgRepos.
			return this.msgRepos.GetScalar(valueExpr, srchFilter, paramz, trans);
		}
	}
}
