/*
 * Delegate with the same ChangeEvent signature as ChangeListener, registered separately on
 * BeanRepository.
 */
namespace iAnywhere.QAnywhere.ClientImpl
{
    delegate void VetoableChangeListener(ChangeEvent evt);
}
