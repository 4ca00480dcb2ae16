/*
 * Database side of the repository layer. BeanRepositoryFactoryDB holds a DataSource, or wraps one
 * connection in a SingleConnectionDataSource, and hands out one repository per type, built by
 * reflection. It also starts transactions. Each BeanRepositoryTransactionDB takes a connection
 * from the data source when it is created, begins an IDbTransaction on it, and gives the
 * connection back on Commit or Rollback. SingleConnectionDataSource lets one holder at a time have
 * its connection, and other callers wait on its monitor until it is returned. QAExceptionImpl
 * carries numeric error codes. MessageObject, MessagePropsObject and GlobalPropertyObject are row
 * objects whose fields can also be read and written through GetVal/SetVal with string keys.
 */
using System;
using System.Collections;
using System.Data;
using System.Reflection;

using iAnywhere.QAnywhere.Client;

namespace iAnywhere.QAnywhere.ClientImpl {
 class BeanRepositoryFactoryDB : BeanRepositoryFactory {
  internal DataSource dataSource;
  /// <summary>
  /// Cache of repositories keyed by their Type. Each type gets one instance, created on first
  /// request and reused afterwards.
  /// </summary>
  private Hashtable repositories=new Hashtable();
  private DbExceptionHandler errHandler;

  public BeanRepositoryFactoryDB(DataSource dataSource, DbExceptionHandler errHandler) {
    this.dataSource=dataSource;
    this.errHandler=errHandler;
  }

  public BeanRepositoryFactoryDB(IDbConnection conn, DbExceptionHandler errHandler) {
    this.dataSource=new SingleConnectionDataSource(conn);
    this.errHandler=errHandler;
  }

  public virtual BeanRepositoryTransaction StartTransaction() {
    return new BeanRepositoryTransactionDB(this, errHandler);
  }

  public BeanRepository GetBeanRepository(Type reposType) {
    BeanRepository repos=(BeanRepository)repositories[reposType];
    if (repos!=null) {
      return repos;
    }
    if (reposType==null) return null;
    // The type needs a public constructor taking a BeanRepositoryDB. If it has none, null is
    // returned and nothing is cached, so later requests repeat the reflection lookup.
    ConstructorInfo ctor=reposType.GetConstructor(new Type[] { typeof(BeanRepositoryDB) });
    if (ctor==null) return null;
    // create
    BeanRepositoryDB beanRepos=createBeanRepository();
    // Each repository type gets its own BeanRepositoryDB from createBeanRepository, which
    // subclasses can override to supply a different one.
    repos=(BeanRepository)ctor.Invoke(new Object[] { beanRepos });
    repositories[reposType]=repos;
    return repos;
  }

  public void Close() {
    try {
      dataSource.Close();
    }
    catch (Exception e) {
      // Errors from closing go to errHandler instead of propagating directly. Whether the caller
      // sees them depends on the handler.
      errHandler.Handle(e);
    }
  }

  protected virtual BeanRepositoryDB createBeanRepository() {
    return new BeanRepositoryDB(this, errHandler);
  }
 }

 class BeanRepositoryTransactionDB : BeanRepositoryTransaction {
  protected IDbConnection conn;
  protected IDbTransaction transaction;
  protected BeanRepositoryFactoryDB     factory;
  protected DbExceptionHandler errHandler;

  internal BeanRepositoryTransactionDB(BeanRepositoryFactoryDB factory, DbExceptionHandler errHandler) {
    this.factory=factory;
    this.errHandler=errHandler;
    try {
      // The connection taken here stays checked out until Commit or Rollback. If BeginTransaction
      // fails, the connection is handed back before the error is handled.
      conn=factory.dataSource.GetConnection();
      transaction=conn.BeginTransaction();
    }
    catch (Exception e) {
      factory.dataSource.ReturnConnection(conn);
      errHandler.Handle(e);
    }
  }

  public IDbTransaction GetTransaction() {
    return transaction;
  }

  public IDbConnection GetConnection() {
    return conn;
  }

  internal IDbConnection Connection {
    get { return conn; }
  }

  virtual public void Commit() {
    try {
      transaction.Commit();
      // The connection goes back to the data source only after the commit call returns.
      factory.dataSource.ReturnConnection(conn);
    }
    catch (Exception e) {
      errHandler.Handle(e);
    }
  }

  virtual public void Rollback() {
    try {
      transaction.Rollback();
    }
    catch (Exception e) {
      errHandler.Handle(e);
    }
    finally {
      // Being in finally, this gives the connection back even when the rollback itself fails.
      factory.dataSource.ReturnConnection(conn);
    }
  }
 }

 // assumes caller will not have more than 1 connection per thread
 class SingleConnectionDataSource : DataSource {
  private IDbConnection conn;
  /// <summary>
  /// True while a caller holds conn. It is read and written only inside lock(this).
  /// </summary>
  private bool      inUse;
  private bool      closed;

  internal SingleConnectionDataSource(IDbConnection conn) {
    this.conn=conn;
    this.inUse=false;
    this.closed=false;
  }

  public IDbConnection GetConnection() {
    lock (this) {
      if (closed) {
        // Once the data source is closed, every new request is refused.
        throw new System.ArgumentException("Connection closed");
      }
      // A loop rather than an if, so a woken thread checks the flag again. Wait releases the lock
      // while blocked. Example: thread A holds the connection and B waits; A's return pulses, B
      // wakes, sees inUse false and takes the connection.
      while (inUse) {
        System.Threading.Monitor.Wait(this);
      }
      inUse=true;
    }
    return conn;
  }

  public void ReturnConnection(IDbConnection conn) {
    lock (this) {
      // Only this instance's own connection is accepted, and only while it is checked out, so
      // returning it twice throws.
      if (conn!=this.conn) {
        throw new System.ArgumentException("Connection not from this data source");
      }
      if (!inUse) {
        throw new System.ArgumentException("Connection not in use");
      }
      inUse=false;
      // PulseAll wakes every waiter. One of them takes the connection and the others find inUse
      // true again and go back to waiting.
      System.Threading.Monitor.PulseAll(this);
    }
  }

  public void Close() {
    // Later GetConnection calls see the flag and throw. The underlying connection is closed right
    // away.
    closed=true;
    conn.Close();
  }
 }

 // Error exception
 class QAExceptionImpl : QAException {
  private int errCode;
  /// <summary>
  /// Stays -1 when no native code is given. detailedMsg likewise stays null unless the
  /// four-argument constructor is used.
  /// </summary>
  private int nativeErrorCode=-1;
  private String detailedMsg=null;

  /// <summary>
  /// The code is put in front of the message text. For example, code 1002 gives "[1002] " followed
  /// by the message.
  /// </summary>
  public QAExceptionImpl(String message, int errorCode) : base("["+errorCode+"] "+message)
  {
   errCode=errorCode;
  }

  public QAExceptionImpl(String message, int errorCode, int nativeErrorCode) : base("["+errorCode+"] "+message)
  {
   errCode=errorCode;
   this.nativeErrorCode=nativeErrorCode;
  }

  public QAExceptionImpl(String message, int errorCode, int nativeErrorCode, String detailedMsg) : base("["+errorCode+"] "+message)
  {
   errCode=errorCode;
   this.nativeErrorCode=nativeErrorCode;
   this.detailedMsg=detailedMsg;
  }

  public override int ErrorCode {
   get { return errCode; }
  }

  public override int NativeErrorCode {
   get { return nativeErrorCode; }
  }

  public override String DetailedMessage {
   get { return detailedMsg; }
  }
 } // end of QAExceptionImpl

 internal class MessageObject : ContentObject, DeliveryObject, BaseMessageObject, BaseObj {
  private String msgid;
  private long seqNo;
  private String addr;
  private String target;
  private String originator;
  private int priority;
  /// <summary>
  /// Typed as Object. SetVal stores whatever it is given here without a cast.
  /// </summary>
  private Object expires;
  private int kind;
  protected long contentSize;
  private int status;
  private DateTime statusTime;
  private String verbiage;
  private int syncStat;
  private String recvId;

  private byte[] props;
  private byte[] content;

  // BaseObj implementation
  public Object GetVal(String key) {
   int keyLen=key.Length;
   Object retVal=null;
   if (keyLen<1) return null;
   switch (key[0]) {
   case 'M': retVal=MsgId; break;
   case 'A': retVal=Address; break;
   case 'T': retVal=Target; break;
   case 'O': retVal=Originator; break;
   case 'E': retVal=Expires; break;
   case 'K': retVal=Kind; break;
   case 'V': retVal=Verbiage; break;
   case 'R': retVal=ReceiverId; break;
   case 'S':
    if (keyLen==10) {
     if (key[1]=='t') { // status_time
      retVal=StatusTime;
     }
     else
      retVal=SyncStatus; //sync_status
    }
    else {
     if (keyLen>=5) {
      if (key[1]=='t') { //status
       retVal=Status;
      }
      else  // seq_no
       retVal=SeqNo;
     }
    }
    break;
   case 'C':
    if (keyLen==11) {
     retVal=ContentSize;
    }
    else {
     retVal=Content;
    }
    break;
   case 'P':
    if (keyLen==8) {
     retVal=Priority;
    }
    else {
     retVal=Props;
    }
    break;
   case 'B' : break;
   case 'D' : break;
   case 'L' : break;
   case 'N' : break;
   case 'Q' : break;
   case 'U' : break;
   default: retVal=null; break;
   }
   return retVal;
  } // end of GetVal

  /// <summary>
  /// Uses the same key scheme as GetVal. Casts unbox exactly: Kind, Priority, Status and SyncStatus
  /// need a boxed int, SeqNo and ContentSize a boxed long, and StatusTime a DateTime. A boxed value
  /// of another numeric type throws InvalidCastException. Keys the switch does not handle are
  /// ignored.
  /// </summary>
  public void SetVal(String key, Object val) {
   int keyLen=key.Length;
   if (keyLen<1) return;
   switch (key[0]) {
   case 'M' : MsgId=(String)val; break;
   case 'A' : Address=(String)val; break;
   case 'T' : Target=(String)val; break;
   case 'O' : Originator=(String)val; break;
   case 'E' : Expires=val; break;
   case 'K' : Kind=(int)val; break;
   case 'V' : Verbiage=(String)val; break;
   case 'R' : ReceiverId=(String)val; break;
   case 'S' :
    if (keyLen==10) {
     if (key[1]=='t') {
      StatusTime=(DateTime)val;
     }
     else
      SyncStatus=(int)val;
    }
    else {
     if (keyLen>=5) {
      if (key[1]=='t') {
       Status=(int)val;
      }
      else
       SeqNo=(long)val;
     }
    }
    break;
   case 'C' :
    if (keyLen==11) {
     ContentSize=(long)val;
    }
    else {
     Content=(byte[])val;
    }
    break;
   case 'P' :
    if (keyLen==8) {
     Priority=(int)val;
    }
    else {
     Props=(byte[])val;
    }
    break;
   case 'B' : break;
   case 'D' : break;
   case 'L' : break;
   case 'N' : break;
   case 'Q' : break;
   case 'U' : break;
   } // end of switch key[0]
  } // end of SetVal


  // BaseMessageObject implementation
  public String MsgId {
   get { return msgid; }
   set { msgid=value; }
  }

  public long SeqNo {
   get { return seqNo; }
   set { seqNo=value; }
  }

  public String Address {
   get { return addr; }
   set { addr=value; }
  }

  public String Target {
   get { return target; }
   set { target=value; }
  }

  public String Originator {
   get { return originator; }
   set { originator=value; }
  }

  public int Priority {
   get { return priority; }
   set { priority=value; }
  }

  public Object Expires {
   get { return expires; }
   set { expires=value; }
  }

  public int Kind {
   get { return kind; }
   set { kind=value; }
  }

  public long ContentSize {
   get { return contentSize; }
   set { contentSize=value; }
  }

  public int Status {
   get { return status; }
   set { status=value; }
  }

  public DateTime StatusTime {
   get { return statusTime; }
   set { statusTime=value; }
  }

  public String Verbiage {
   get { return verbiage; }
   set { verbiage=value; }
  }
   
  public int SyncStatus {
   get { return syncStat; }
   set { syncStat=value; }
  }

  public String ReceiverId {
   get { return recvId; }
   set { recvId=value; }
  }

  public byte[] Props {
   get { return props; }
   set { props=value; }
  }

  public byte[] Content {
   get {
    // A message with zero content size and no loaded buffer gets an empty array, which is cached,
    // so callers see a non-null value. A non-zero size with nothing loaded still returns null.
    if ((contentSize==0) && (content==null)) {
      content=new byte[0];
    }
    return content; }
   set { content=value; }
  }
 } // end of MessageObject


 internal class MessagePropsObject : BaseObj {
  private String msgid;
  private String name;
  private String val;

  /// <summary>
  /// The first character chooses the field: M, N or V. Any other key reads as null, and SetVal
  /// ignores it.
  /// </summary>
  public Object GetVal(String key) {
   int keyLen=key.Length;
   Object retVal=null;
   if (keyLen<1) return null;
   switch (key[0]) {
   case 'M' : retVal=MsgId; break;
   case 'N' : retVal=Name; break;
   case 'V' : retVal=Value; break;
   default : retVal=null; break;
   }
   return retVal;
  }

  public void SetVal(String key, Object val) {
   int keyLen=key.Length;
   if (keyLen<1) return;
   switch (key[0]) {
   case 'M' : MsgId=(String)val; break;
   case 'N' : Name=(String)val; break;
   case 'V' : Value=(String)val; break;
   }
  }
  
  public String MsgId {
   get { return msgid; }
   set { msgid=value; }
  }

  public String Name {
   get { return name; }
   set { name=value; }
  }

  public String Value {
   get { return val; }
   set { val=value; }
  }
 }

 internal class GlobalPropertyObject : BaseObj {
  private String client="c"; // must always be "c" in client db
  private String name;
  private int modifiers;
  private String val;
  private Object lastMod;

  /// <summary>
  /// Here 'M' maps to Modifiers rather than a message id, and 'L' to Last_Modified. The key scheme
  /// is the same first-character match as the other row objects.
  /// </summary>
  public Object GetVal(String key) {
   int keyLen=key.Length;
   Object retVal=null;
   if (keyLen<1) return null;
   switch (key[0]) {
   case 'C' : retVal=Client; break;
   case 'N' : retVal=Name; break;
   case 'V' : retVal=Value; break;
   case 'M' : retVal=Modifiers; break;
   case 'L' : retVal=Last_Modified; break;
   default : retVal=null; break;
   }
   return retVal;
  }

  public void SetVal(String key, Object val) {
   int keyLen=key.Length;
   if (keyLen<1) return;
   switch (key[0]) {
   case 'C' : Client=(String)val; break;
   case 'N' : Name=(String)val; break;
   case 'V' : Value=(String)val; break;
   // Needs a boxed int. Other numeric types fail the unboxing cast.
   case 'M' : Modifiers=(int)val; break;
   case 'L' : Last_Modified=val; break;
   }
  }
  
  public String Client {
   get { return client; }
   set { client=value; }
  }

  public String Name {
   get { return name; }
   set { name=value; }
  }

  public String Value {
   get { return val; }
   set { val=value; }
  }

  public int Modifiers {
   get { return modifiers; }
   set { modifiers=value; }
  }

  /// <summary>
  /// Kept as an untyped Object and stored exactly as set.
  /// </summary>
  public Object Last_Modified {
   get { return lastMod; }
   set { lastMod=value; }
  }
 }
}
