/*
 * String constants naming the data provider, its full assembly identity and a conversion type,
 * shared across the package.
 */
namespace iAnywhere.VSPackage.UltraLite
{
    using System;

    internal class Constants
    {
        public const string ConvertClass = "iAnywhere.Data.UltraLite.ULDataConvert";
        public const string FullProviderName = "iAnywhere.Data.UltraLite, Version=16.0.0.1324, Culture=neutral, PublicKeyToken=ff11483eb5a8c1a5";
        public const string ProviderName = "iAnywhere.Data.UltraLite";
    }
}
