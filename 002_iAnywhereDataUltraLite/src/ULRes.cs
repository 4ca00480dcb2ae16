using System.Resources;

namespace iAnywhere.Data.UltraLite
{
}
