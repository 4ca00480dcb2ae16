namespace iAnywhere.Data.AsaClient 
{
	using System;


	// Summary:
	//		static class for unmanaged string functions

	internal sealed class AsaUnmanagedString
	{
		/// <summary>
		/// A null str gives a one-element array holding only the terminator, because string
		/// concatenation treats null as empty.
		/// </summary>
		public static char[] GetCharArray( string str )
		{
			// null terminate the string
			return ( str+ '\0' ).ToCharArray();
		}
		
		public static unsafe IntPtr GetUnmanagedString( string str )
		{
			if( null == str )
				return IntPtr.Zero;

			// allocate room for the null terminator
            char* unmanaged_ptr = (char*)(void*)(IntPtr)AsaUnmanagedMemory.Alloc( (str.Length + 1) * 2 );			
			char[] chars = str.ToCharArray();

			for( int i = 0 ; i < chars.Length ; i++ )
				unmanaged_ptr[i] = chars[i];

			return (IntPtr)(void*)unmanaged_ptr;
		}			
	}
}
