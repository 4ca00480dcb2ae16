/*
 * Declares a factory that starts transactions, hands out a BeanRepository per Type, and closes.
 */
using System;
using iAnywhere.QAnywhere.Resources;

namespace iAnywhere.QAnywhere.ClientImpl
{
    interface BeanRepositoryFactory
    {
        BeanRepositoryTransaction StartTransaction();
        BeanRepository GetBeanRepository(Type cls);
        void Close();
    }
}
