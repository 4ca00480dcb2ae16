/*
 * Opens registry keys in a chosen 32-bit or 64-bit view and returns them as ordinary RegistryKey
 * objects. RegKeyOpenEx64 and RegKeyOpenEx32 add the matching view flag to read access and pass
 * the call to RegKeyOpenEx. RegKeyOpenEx opens the raw handle through RegOpenKeyEx, then wraps it
 * using non-public SafeRegistryHandle and RegistryKey constructors found by reflection.
 * FindConstructorInfo matches constructors by parameter type names, and HasRegistryView tells
 * which form of the RegistryKey constructor was found.
 */
using System;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Reflection;


namespace iAnywhere.VSIntegration.SQLAnywhere
{
	class RegKeyUtil64
	{
		/// <summary>
		/// Returns zero on success and a Win32 error code otherwise, writing the opened handle to
		/// hkResult.
		/// </summary>
		[DllImport("advapi32.dll", CharSet = CharSet.Auto)]
		private static extern Int32 RegOpenKeyEx(
					UIntPtr hKey,
					string subKey, 
					Int32 ulOptions,
					Int32 samDesired,
					out IntPtr hkResult);		
		
	    private const int KEY_READ = 131097;
	    /// <summary>
	    /// These flags select the 32-bit or 64-bit registry view whatever the bitness of the
	    /// calling process; each is OR-ed with KEY_READ.
	    /// </summary>
	    private const int KEY_WOW64_32KEY = 0x0200;
	    private const int KEY_WOW64_64KEY = 0x0100;
	    public static UIntPtr HKEY_LOCAL_MACHINE = new UIntPtr(0x80000002u);
	    public static UIntPtr HKEY_CURRENT_USER = new UIntPtr(0x80000001u);

        // return true if windows 64-bit; false otherwise
        public static bool IsWin64()
        {
            // PROCESSOR_ARCHITEW6432 is set for a 32-bit process running under WOW64, so either
            // variable reading AMD64 or IA64 (ignoring case) means 64-bit Windows; a missing
            // variable is null and matches nothing.
            string arch = Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE",
                EnvironmentVariableTarget.Machine);
            string arch2 = Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432",
                EnvironmentVariableTarget.Process);
            if (string.Compare("AMD64", arch, true) == 0 || string.Compare("IA64", arch, true) == 0 ||
                string.Compare("AMD64", arch2, true) == 0 || string.Compare("IA64", arch2, true) == 0)
            {
                return true;
            }
            return false;
        }

        public static RegistryKey RegKeyOpenEx64(UIntPtr hKeyRoot, string strKey, bool writable)
        {
            return RegKeyOpenEx(hKeyRoot, strKey, KEY_READ | KEY_WOW64_64KEY, writable);
        }

        public static RegistryKey RegKeyOpenEx32(UIntPtr hKeyRoot, string strKey, bool writable)
        {
            return RegKeyOpenEx(hKeyRoot, strKey, KEY_READ | KEY_WOW64_32KEY, writable);
        }

        public static RegistryKey RegKeyOpenEx(UIntPtr hKeyRoot, string strKey, Int32 samDesired, bool writable)
        {
            IntPtr hkResult;
            object key = null;
            // A nonzero code skips the wrapping, so a missing or inaccessible key gives null
            // rather than an exception.
            Int32 win32ErrorCode = RegOpenKeyEx(hKeyRoot, strKey, 0, samDesired, out hkResult);
            if (win32ErrorCode == 0)
            {
                Assembly asm = typeof(RegistryKey).Assembly;
                ConstructorInfo registryKeyCI;
                
                // ownsHandle is true, so the handle wrapper, and through it the returned
                // RegistryKey, closes the native handle.
                object safeRegistryHandle = FindConstructorInfo(
                        asm.GetType("Microsoft.Win32.SafeHandles.SafeRegistryHandle"),
                            "IntPtr", "Boolean").Invoke(new object[] { hkResult, true });

                // If no constructor takes a RegistryView, FindConstructorInfo accepts one with
                // only the first two parameters, which is why the branch below checks which form
                // came back.
                registryKeyCI = FindConstructorInfo(typeof(RegistryKey),
                                    "SafeRegistryHandle", "Boolean", "RegistryView");
                if (HasRegistryView(registryKeyCI))
                {
                    // The key is marked as the 32-bit view when opened with the 32-bit flag, else the 64-bit view.
                    object regView = Enum.Parse(asm.GetType("Microsoft.Win32.RegistryView"),
                        (samDesired & KEY_WOW64_32KEY) != 0 ? "Registry32" : "Registry64");
                    key = registryKeyCI.Invoke(new object[] { safeRegistryHandle, writable, regView });
                }
                else
                {
                    key = registryKeyCI.Invoke(new object[] { safeRegistryHandle, writable });
                }
            }
            return key as RegistryKey;
        }     

        /// <summary>
        /// Accepts a constructor whose parameter count equals the names given or is one fewer,
        /// comparing short type names such as "IntPtr" position by position. The first constructor
        /// with a fitting count decides the result: it is returned if all names match, otherwise
        /// null, without trying later constructors.
        /// </summary>
        private static ConstructorInfo FindConstructorInfo(Type type, params string[] parmTypes)
        {
            ConstructorInfo[] ci = type.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            for (int i = 0; i < ci.Length; i++)
            {
                ParameterInfo[] pi = ci[i].GetParameters();
                if (pi.Length == parmTypes.Length || pi.Length == parmTypes.Length - 1)
                {
                    for (int j = 0; j < pi.Length; j++)
                    {
                        if (!pi[j].ParameterType.Name.Equals(parmTypes[j]))
                        {
                            return null;
                        }
                    }
                    return ci[i];
                }
            }
            return null;
        }

        private static bool HasRegistryView(ConstructorInfo ci)
        {
            ParameterInfo[] parms = ci.GetParameters();
            foreach (ParameterInfo p in parms)
            {
                if (p.ParameterType.Name.Equals("RegistryView"))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
