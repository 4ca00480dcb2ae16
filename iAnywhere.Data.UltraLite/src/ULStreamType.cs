/*
 * Names the four stream kinds as short values, TCPIP through TLS.
 */
using System.Data.Common;
using System.Resources;

namespace iAnywhere.Data.UltraLite
{
    public enum ULStreamType : short
    {
        TCPIP = 0,
        HTTP = 1,
        HTTPS = 2,
        TLS = 3
    }
}
