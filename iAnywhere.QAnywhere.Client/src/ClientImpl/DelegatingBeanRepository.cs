/*
 * Implements BeanRepository by handing every call, unchanged, to one BeanRepositoryDB chosen at
 * construction. All storage, filtering, transactions and change notification therefore happen in
 * that object. Each operation comes in two forms, one without and one with a
 * BeanRepositoryTransaction, and both pass their arguments and results straight through. No state
 * is kept here besides the target, so any required order of calls is whatever the target itself
 * requires.
 */
using System.Collections;

namespace iAnywhere.QAnywhere.ClientImpl
{
    /// <summary>
    /// A repository that hands every call to the BeanRepositoryDB it was built on; subclasses
    /// bind that repository to their table.
    /// </summary>
    internal class DelegatingBeanRepository : BeanRepository
    {
        /// <summary>
        /// The target of every call. It is protected so subclasses can reach it directly, and it is
        /// read on each call, so replacing it redirects all later calls.
        /// </summary>
        protected BeanRepositoryDB repos;

        /// <summary>
        /// The repository is stored as given with no null check, so a null one makes every later
        /// call throw NullReferenceException.
        /// </summary>
        public DelegatingBeanRepository(BeanRepositoryDB repos)
        {
            this.repos = repos;
        }

        /// <summary>
        /// These overloads take no transaction argument. Each returns exactly what the target
        /// returns, and exceptions from the target pass through untouched.
        /// </summary>
        public void Add(object obj) { repos.Add(obj); }
        public void Remove(object obj) { repos.Remove(obj); }
        public void Remove(Filter srchFilter, object[] paramz) { repos.Remove(srchFilter, paramz); }
        public void CustomStatement(string sql, object[] paramz, bool isQuery) { repos.CustomStatement(sql, paramz, isQuery); }
        public void Update(object obj) { repos.Update(obj); }
        public void Update(string[] propsToUpdate, string[] exprs, object[] exprParamz, Filter srchFilter, object[] paramz) { repos.Update(propsToUpdate, exprs, exprParamz, srchFilter, paramz); }
        public void Upsert(object obj) { repos.Upsert(obj); }
        public IEnumerator GetAll() { return repos.GetAll(); }
        public IEnumerator GetByFilter(Filter filter, object[] paramz) { return repos.GetByFilter(filter, paramz); }
        public void Get(object obj) { repos.Get(obj); }
        public object GetFirstByFilter(Filter filter, object[] paramz) { return repos.GetFirstByFilter(filter, paramz); }
        public IEnumerator GetValues(string valueExpr, Filter filter, object[] paramz, bool distinct) { return repos.GetValues(valueExpr, filter, paramz, distinct); }
        public object GetScalar(string expr, Filter filter, object[] paramz) { return repos.GetScalar(expr, filter, paramz); }
        public long GetBytes(string expr, Filter filter, object[] paramz, long offset, long length, byte[] dest) { return repos.GetBytes(expr, filter, paramz, offset, length, dest); }
        /// <summary>
        /// Only GetSubSelect has no transaction overload here; the Filter it returns comes from the
        /// target unchanged.
        /// </summary>
        public Filter GetSubSelect(Filter filter, object[] paramz, string compColumn, string inColumn, int inColumnOwner, bool notIn) { return repos.GetSubSelect(filter, paramz, compColumn, inColumn, inColumnOwner, notIn); }

        /// <summary>
        /// The same operations again, with a BeanRepositoryTransaction handed to the target. This
        /// class never begins, commits or disposes the transaction itself.
        /// </summary>
        public void Add(object obj, BeanRepositoryTransaction transaction) { repos.Add(obj, transaction); }
        public void Remove(object obj, BeanRepositoryTransaction transaction) { repos.Remove(obj, transaction); }
        public void Remove(Filter srchFilter, object[] paramz, BeanRepositoryTransaction transaction) { repos.Remove(srchFilter, paramz, transaction); }
        public void CustomStatement(string sql, object[] paramz, bool isQuery, BeanRepositoryTransaction transaction) { repos.CustomStatement(sql, paramz, isQuery, transaction); }
        public void Update(object obj, BeanRepositoryTransaction transaction) { repos.Update(obj, transaction); }
        public void Update(string[] propsToUpdate, string[] exprs, object[] exprParamz, Filter srchFilter, object[] paramz, BeanRepositoryTransaction transaction) { repos.Update(propsToUpdate, exprs, exprParamz, srchFilter, paramz, transaction); }
        public void Upsert(object obj, BeanRepositoryTransaction transaction) { repos.Upsert(obj, transaction); }
        public IEnumerator GetAll(BeanRepositoryTransaction transaction) { return repos.GetAll(transaction); }
        public IEnumerator GetByFilter(Filter filter, object[] paramz, BeanRepositoryTransaction transaction) { return repos.GetByFilter(filter, paramz, transaction); }
        public void Get(object obj, BeanRepositoryTransaction transaction) { repos.Get(obj, transaction); }
        public object GetFirstByFilter(Filter filter, object[] paramz, BeanRepositoryTransaction transaction) { return repos.GetFirstByFilter(filter, paramz, transaction); }
        public IEnumerator GetValues(string valueExpr, Filter filter, object[] paramz, bool distinct, BeanRepositoryTransaction transaction) { return repos.GetValues(valueExpr, filter, paramz, distinct, transaction); }
        public object GetScalar(string expr, Filter filter, object[] paramz, BeanRepositoryTransaction transaction) { return repos.GetScalar(expr, filter, paramz, transaction); }
        public long GetBytes(string expr, Filter filter, object[] paramz, long offset, long length, byte[] dest, BeanRepositoryTransaction transaction) { return repos.GetBytes(expr, filter, paramz, offset, length, dest, transaction); }

        /// <summary>
        /// ExtractValues and the listener methods also forward, so listeners are held by the target
        /// rather than by this wrapper and hear the target's notifications.
        /// </summary>
        public object[] ExtractValues(FilterByKeys filter, object obj) { return repos.ExtractValues(filter, obj); }
        public void AddChangeListener(ChangeListener listener) { repos.AddChangeListener(listener); }
        public void RemoveChangeListener(ChangeListener listener) { repos.RemoveChangeListener(listener); }
        public void AddVetoableChangeListener(VetoableChangeListener listener) { repos.AddVetoableChangeListener(listener); }
        public void RemoveVetoableChangeListener(VetoableChangeListener listener) { repos.RemoveVetoableChangeListener(listener); }
    }
}
