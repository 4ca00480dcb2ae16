/*
 * Describes how a repository query is shaped: how many positional parameters it takes and which
 * columns, if any, to order by. createParametersHolder builds an array of exactly that length for
 * the caller to fill. FilterByKeys takes its count from the key array, FilterByCondition carries a
 * condition string with an explicit count, and FilterBySelector also carries selector property
 * references and an extendedFrom string. Reuse lets one instance be pointed at a new query instead
 * of allocating another.
 */
using System;
using System.Collections;
using iAnywhere.QAnywhere.Client;

namespace iAnywhere.QAnywhere.ClientImpl
{
 internal abstract class Filter
 {
  protected int    totalParams;
  protected String[]   orderBy;

  public Filter(int totalParams, String[] orderBy) {
    this.totalParams=totalParams;
    this.orderBy    =orderBy;
  }

  public int TotalParameters
  {
   get { return totalParams; }
  }

  public Object[] createParametersHolder()
  {
   // For example, keys {"a","b"} give a two-element array whose slots stay null until the caller
   // fills them.
   return new Object[TotalParameters];
  }

  public String[] OrderBy {
    get { return orderBy; }
  }
 }

 internal class FilterByKeys : Filter {
  private String[] keys;

  /// <summary>
  /// keys must be non-null, because its Length is read while the base constructor is being chained.
  /// </summary>
  public FilterByKeys(String[] keys, String[] orderBy) : base(keys.Length, orderBy) {
    this.keys=keys;
  }   

  public String[] Keys
  {
   get { return keys; }
  }

  public void Reuse(String[] keys, String[] orderBy) {
    this.keys=keys;
    // The count is recomputed so that createParametersHolder matches the new key set.
    this.totalParams=keys.Length;
    this.orderBy=orderBy;
  }
 }

 internal class FilterByCondition : Filter {
  private String condition;

  public FilterByCondition(String condition, int totalParams, String[] orderBy) : base(totalParams, orderBy) {
    this.condition=condition;
  }

  /// <summary>
  /// OrderBy is null for filters built this way.
  /// </summary>
  public FilterByCondition(String condition, int totalParams) : this(condition, totalParams, null) {
  }

  public void Reuse(String condition, int totalParams, String[] orderBy) {
    // Nothing here checks totalParams against the condition text. The caller keeps the two
    // consistent.
    this.totalParams=totalParams;
    this.orderBy=orderBy;
    this.condition=condition;
  }

  public String Condition
  {
  get { return condition; }
  }
 }

 // Condition where clause has selectors (+ propValueRefs Objects)
 internal class FilterBySelector : FilterByCondition {
  private ArrayList selectorProps;
  private String extendedFrom;

  public FilterBySelector(String extendedFrom, String condition, int totalParms, ArrayList selectorProps, String[] orderBy) : base(condition, totalParms, orderBy) {
    this.extendedFrom=extendedFrom;
    this.selectorProps=selectorProps;
  }

  public ArrayList SelectorProps
  {
   get { return selectorProps; }
  }   

  public String ExtendedFrom
  {
   get { return extendedFrom; }
  }   
 }
}
