/*
 * Creates QA managers, either plain (RepositoryManager) or transactional
 * (RepositoryTransactionalManager), and can configure them from an INI file or a Hashtable before
 * returning them. For the INI path, an INIScanner reports each parsed key/value pair to a
 * ManagerFactoryINIScannerListener bound to the new manager, which passes it on to SetProperty.
 * Any section header in the file raises an invalid-configuration error. The parameterless
 * overloads return a manager with no properties set.
 */
using System;
using System.Collections;
using System.Text;

using System.Data;

using iAnywhere.QAnywhere.Client;

namespace iAnywhere.QAnywhere.ClientImpl
{
 public sealed class QAManagerFactoryImpl : QAManagerFactory {
  public QAManagerFactoryImpl() : base() {}

  public override QAManager CreateQAManager(String iniFile) {
    QAManager mgr=new RepositoryManager();
    InitManager(mgr, iniFile);
    return mgr;
  }

  public override QAManager CreateQAManager(Hashtable properties) {
    QAManager mgr=new RepositoryManager();
    InitManager(mgr, properties);
    return mgr;
  }

  public override QAManager CreateQAManager() {
    return new RepositoryManager();
  }

  public override QATransactionalManager CreateQATransactionalManager(String iniFile) {
    QATransactionalManager mgr=new RepositoryTransactionalManager();
    InitManager(mgr, iniFile);
    return mgr;
  }

  public override QATransactionalManager CreateQATransactionalManager(Hashtable properties) {
    QATransactionalManager mgr=new RepositoryTransactionalManager();
    InitManager(mgr, properties);
    return mgr;
  }

  public override QATransactionalManager CreateQATransactionalManager() {
    return new RepositoryTransactionalManager();
  }

  void InitManager(QAManagerBase newMgr, String iniFile) {
    // A null or empty path leaves the manager unconfigured instead of failing.
    if ((iniFile==null) || (iniFile.Length==0)) return;
    // init
    INIScanner sc=new INIScanner();
    // The listener is attached before Parse runs, so every pair the scanner reads reaches newMgr.
    sc.SetINIScannerListener(new ManagerFactoryINIScannerListener(newMgr, this));
    System.IO.StreamReader r=null;
    try {
      r=new System.IO.StreamReader(iniFile);
    }
    catch (Exception ) {
      // Any failure to open the file, whatever its cause, is reported as error 1002.
      throw new QAExceptionImpl(ResMan.GetString(ResID.ERR_NO_CONFIG_FILE), 1002);
    }
    // parse
    try {
      sc.Parse(r);
    }
    catch (QAException e) {
      // A QAException raised during parsing, such as the one the listener throws for a section
      // header, is passed on instead of being turned into the generic 1010 error below.
      throw(e);
    }
    catch (INIScannerException) {
      throw new QAExceptionImpl(ResMan.GetString(ResID.ERR_INV_CONFIG), 1010);
    }
    finally {
      // The reader is closed on success and on both error paths.
      r.Close();
    }
  }

  void InitManager(QAManagerBase newMgr, System.Collections.Hashtable properties) {
    if (properties==null) return;
    foreach (System.Collections.DictionaryEntry pair in properties) {
      // Keys and values are turned into strings with ToString. Hashtable order is undefined, so
      // properties are applied in no set order.
      newMgr.SetProperty(pair.Key.ToString(), pair.Value.ToString());
    }
  }
 }

 class ManagerFactoryINIScannerListener : INIScannerListener {
  private QAManagerBase mgr;
  private QAManagerFactoryImpl fact;

  public ManagerFactoryINIScannerListener(QAManagerBase mgr, QAManagerFactoryImpl fact) {
    this.mgr=mgr;
    this.fact=fact;
  }

  public void NewSection(String sectionName) {
    // Only flat key/value files are accepted. The first section header stops parsing with error
    // 1010.
    throw new QAExceptionImpl(ResMan.GetString(ResID.ERR_INV_CONFIG), 1010);
  }

  public void KeyValue(String key, String val) {
    // Without a manager, parsed pairs are silently dropped.
    if (mgr==null) return;
    mgr.SetProperty(key, val);
  }
 }
}
