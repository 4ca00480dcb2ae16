namespace iAnywhere.Data.UltraLite
{
}
