using System.Data.Common;

namespace iAnywhere.Data.UltraLite
{
}
