/*
 * Declares the storage contract for plain objects: add, remove, update, upsert and fetch them, run
 * custom SQL, and query by Filter for objects, values, scalars or bytes. Every operation except
 * GetSubSelect and ExtractValues has a twin that takes a BeanRepositoryTransaction as its last
 * argument, so several calls can share one caller-controlled transaction. Each Filter is passed
 * together with an object[] paramz. Both listener kinds receive ChangeEvent objects, and the
 * ChangeEventType values line up with the mutating methods, including the filter forms of Update
 * and Remove.
 */
using System.Collections;
using iAnywhere.QAnywhere.Resources;

namespace iAnywhere.QAnywhere.ClientImpl
{
    interface BeanRepository
    {
        void Add(object obj);
        void Remove(object obj);
        void Remove(Filter srchFilter, object[] paramz);
        void CustomStatement(string sql, object[] paramz, bool isQuery);
        void Update(object obj);
        /// <summary>
        /// Updates by filter rather than by a given object; its event counterpart is UPDATE_FILTER
        /// rather than UPDATE.
        /// </summary>
        void Update(string[] propsToUpdate, string[] exprs, object[] exprParamz, Filter srchFilter, object[] paramz);
        void Upsert(object obj);
        IEnumerator GetAll();
        IEnumerator GetByFilter(Filter filter, object[] paramz);
        void Get(object obj);
        object GetFirstByFilter(Filter filter, object[] paramz);
        IEnumerator GetValues(string valueExpr, Filter filter, object[] paramz, bool distinct);
        object GetScalar(string expr, Filter filter, object[] paramz);
        long GetBytes(string expr, Filter filter, object[] paramz, long offset, long length, byte[] dest);
        /// <summary>
        /// Returns a Filter rather than results, and has no transaction overload.
        /// </summary>
        Filter GetSubSelect(Filter filter, object[] paramz, string compColumn, string inColumn, int inColumnOwner, bool notIn);

        void Add(object obj, BeanRepositoryTransaction transaction);
        void Remove(object obj, BeanRepositoryTransaction transaction);
        void Remove(Filter srchFilter, object[] paramz, BeanRepositoryTransaction transaction);
        void CustomStatement(string sql, object[] paramz, bool isQuery, BeanRepositoryTransaction transaction);
        void Update(object obj, BeanRepositoryTransaction transaction);
        void Update(string[] propsToUpdate, string[] exprs, object[] exprParamz, Filter srchFilter, object[] paramz, BeanRepositoryTransaction transaction);
        void Upsert(object obj, BeanRepositoryTransaction transaction);
        IEnumerator GetAll(BeanRepositoryTransaction transaction);
        IEnumerator GetByFilter(Filter filter, object[] paramz, BeanRepositoryTransaction transaction);
        void Get(object obj, BeanRepositoryTransaction transaction);
        object GetFirstByFilter(Filter filter, object[] paramz, BeanRepositoryTransaction transaction);
        IEnumerator GetValues(string valueExpr, Filter filter, object[] paramz, bool distinct, BeanRepositoryTransaction transaction);
        object GetScalar(string expr, Filter filter, object[] paramz, BeanRepositoryTransaction transaction);
        long GetBytes(string expr, Filter filter, object[] paramz, long offset, long length, byte[] dest, BeanRepositoryTransaction transaction);

        /// <summary>
        /// Returns an object[], the same shape as the paramz arrays the filter methods take.
        /// </summary>
        object[] ExtractValues(FilterByKeys filter, object obj);

        void AddChangeListener(ChangeListener listener);
        void RemoveChangeListener(ChangeListener listener);
        void AddVetoableChangeListener(VetoableChangeListener listener);
        void RemoveVetoableChangeListener(VetoableChangeListener listener);
    }
}
