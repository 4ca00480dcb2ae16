/*
 * Wraps a BeanRepository (primaryRepos) for the QA object types. BaseRepository forwards each
 * generic add, update, upsert, remove, get, scalar and custom-statement call unchanged to
 * primaryRepos. The abstract subclasses declare the domain operations for messages, global
 * properties and synchronization status. Every operation takes a BeanRepositoryTransaction, so
 * several calls can share one transaction. SyncStatRepository also offers overloads that take no
 * transaction.
 */
using System;
using System.Collections;
using iAnywhere.QAnywhere.Client;

namespace iAnywhere.QAnywhere.ClientImpl {
 // A higher-level implementation of Bean repos for QA objects
 class BaseRepository {
  /// <summary>
  /// Nothing in this class assigns this field. A subclass sets it before any forwarding method is
  /// called, or those calls dereference null.
  /// </summary>
  protected BeanRepository primaryRepos;
 
  public BaseRepository() {}

  /// <summary>
  /// Each virtual method can be overridden. The base version hands both the object and the
  /// transaction straight through.
  /// </summary>
  public virtual void Add(Object reposObject, BeanRepositoryTransaction trans) {
    primaryRepos.Add(reposObject, trans);
  }

  public virtual void Update(Object reposObject, BeanRepositoryTransaction trans) {
    primaryRepos.Update(reposObject, trans);
  }

  public virtual void Upsert(Object reposObject, BeanRepositoryTransaction trans) {
    primaryRepos.Upsert(reposObject, trans);
  }

  public virtual void Remove(Object reposObject, BeanRepositoryTransaction trans) {
    primaryRepos.Remove(reposObject, trans);
  }

  public virtual void Get(Object reposObject, BeanRepositoryTransaction trans) {
    primaryRepos.Get(reposObject, trans);
  }

  /// <summary>
  /// The filter and parameter array are passed through untouched. Matching paramz to the filter's
  /// TotalParameters is up to the caller.
  /// </summary>
  public virtual Object GetScalar(String valueExpr, Filter srchFilter, Object[] paramz, BeanRepositoryTransaction trans) {
    return primaryRepos.GetScalar(valueExpr, srchFilter, paramz, trans);
  }

  public virtual void CustomStatement(String sql, Object[] paramz, bool isQuery, BeanRepositoryTransaction trans) {
    primaryRepos.CustomStatement(sql, paramz, isQuery, trans);
  }
 }


 /// <summary>
 /// Adds message-specific lookups, content byte access, message-id enumerations and queue counts to
 /// the generic operations.
 /// </summary>
 internal abstract class MessageRepository : BaseRepository {
  // Find first 'matching' object
  public abstract MessageObject Get(String msgid, BeanRepositoryTransaction trans);

  public abstract MessageObject Get(Filter srchFilter, Object[] paramz, BeanRepositoryTransaction trans);

  public abstract DeliveryObject GetDelivery(String msgid, BeanRepositoryTransaction trans);

  public abstract ContentObject GetContent(String msgid, BeanRepositoryTransaction trans);

  public abstract long GetContentBytes(String msgid, long readIndex, byte[] dest, BeanRepositoryTransaction trans);

  public abstract long GetContentBytesByChunk(String msgid, int seqNo, long readIndex, byte[] dest, int length,  BeanRepositoryTransaction trans);

  public abstract void AddContentBytes(MessageObject mdobj, BeanRepositoryTransaction trans);

  /// <summary>
  /// This overloads Add(Object). A call whose argument is statically a MessageObject binds to this
  /// abstract version, while any other object binds to the forwarding one.
  /// </summary>
  public abstract void Add(MessageObject mdobj, BeanRepositoryTransaction trans);

  public abstract IEnumerator GetMsgIdsByQueue(String queue, BeanRepositoryTransaction trans);

  public abstract IEnumerator GetMsgIdsById(String msgid, BeanRepositoryTransaction trans);

  public abstract IEnumerator GetMsgIdsBySelector(String selectorSQL, ArrayList propRefs, BeanRepositoryTransaction trans);

  public abstract IEnumerator GetMsgIds(BeanRepositoryTransaction trans);

  public abstract int CountAllIncoming(String queue, String agentId, BeanRepositoryTransaction trans);
  public abstract int CountAllOutgoing(String queue, String agentId, BeanRepositoryTransaction trans);
  public abstract int CountIncoming(String queue, String agentId, BeanRepositoryTransaction trans);
  public abstract int CountOutgoing(String queue, String agentId, BeanRepositoryTransaction trans);

  public abstract int CountAllLocal(String queue, String agentId, BeanRepositoryTransaction trans);
  public abstract int CountLocal(String queue, String agentId, BeanRepositoryTransaction trans);

  public abstract void Update(MessageObject mdobj, BeanRepositoryTransaction trans);

  public abstract void UpdateDelivery(DeliveryObject dobj, BeanRepositoryTransaction trans);

  public abstract void UpdateContent(ContentObject mobj, BeanRepositoryTransaction trans);

  public abstract bool CanCancelMessages(String[] msgIds, BeanRepositoryTransaction trans);
 }

 /// <summary>
 /// Adds nothing, so it has only the inherited forwarding behaviour.
 /// </summary>
 internal abstract class HistoryRepository : BaseRepository {
 }

 /// <summary>
 /// Global properties are addressed by name. The Remove overload here takes a name, not an object.
 /// </summary>
 internal abstract class GlobalPropsRepository : BaseRepository {
  public abstract IEnumerator GetNames(BeanRepositoryTransaction trans);

  public abstract GlobalPropertyObject Get(String propName, BeanRepositoryTransaction trans);

  public abstract void Remove(String propName, BeanRepositoryTransaction trans);
 }

 internal abstract class MessagePropsRepository : BaseRepository {
 }

 /// <summary>
 /// The overloads without a transaction parameter let status be read or written outside a caller's
 /// transaction.
 /// </summary>
 internal abstract class SyncStatRepository : BaseRepository {
  abstract public void Update(int syncStat, BeanRepositoryTransaction trans);
  abstract public void Update(int syncStat);
  abstract public SynchronizationStatusObject Get();
  abstract public SynchronizationStatusObject Get(BeanRepositoryTransaction trans);

  /// <summary>
  /// Calls primaryRepos' three-argument CustomStatement, which takes no transaction.
  /// </summary>
  public void CustomStatement(String sql, Object[] paramz, bool isQuery) {
    primaryRepos.CustomStatement(sql, paramz, isQuery);
  }
 }
}
