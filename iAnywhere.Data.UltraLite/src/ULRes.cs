namespace iAnywhere.Data.UltraLite
{
    using System.Reflection;
    using System.Resources;
    using System.Globalization;

    /// <summary>
    /// ResourceUtil class is responsible for provide a method to get a localized string from System.Resources.
    /// </summary>
    /// <include file='Doc/ULRes.doc.xml' path='docs/members[@name="ULRes"]/ULRes/*'/>
	internal class ULRes
	{
        /// <summary>
        /// The placeholder string
        /// </summary>
        public static string _na;
        /// <summary>
        /// This is null when no resource set could be loaded; every lookup then returns the
        /// identifier text itself.
        /// </summary>
        private static ResourceSet _msgs = null;

        static ULRes() 
        {
            ResourceManager resource = new ResourceManager( "Messages", Assembly.GetExecutingAssembly() );

			// CurrentUICulture is the more reliable for getting the
			// resources appropriate for the user.  However, it seems
			// in won't work on Win9x (and VS2005 VB always returns null),
			// so we also fall back to specifically the CurrentCulture
			// in case that still has the translated messages.

			try
			{
				// The UI culture is tried first, then the current culture, then "en"; a lookup
				// failure at any step moves on to the next.
				_msgs = resource.GetResourceSet( CultureInfo.CurrentUICulture, true, true );
			}
			catch( MissingManifestResourceException )
			{
				_msgs = null;
			}
			
			if( _msgs == null )
			{
				try
				{
					_msgs = resource.GetResourceSet( CultureInfo.CurrentCulture, true, true );
				}
				catch( MissingManifestResourceException )
				{
					try
					{
						// The "en" fallback runs only when the current-culture lookup throws, not
						// when it merely returns null.
						_msgs = resource.GetResourceSet( new CultureInfo( "en" ), true, true );
					}
					catch( MissingManifestResourceException )
					{
						//? if no string resources are available at all,
						//? not even the English ones, the GetString calls
						//? will return the resource IDs themselves; there
						//? is nowhere we can usefully log this...
					}
				}
			}

            // The placeholder is looked up by the name of the enum member.
            string repl = ULResID.NA.ToString();

            if( null != _msgs )
            {
                string newMsg = _msgs.GetString( repl );

                // If newMsg is null, then the user hasn't localized the resource.
                if( null != newMsg )
                    _na = newMsg;
            }
            else
            {
                // When a resource set exists but has no entry for the placeholder, _na stays null;
                // "-?-" is used only when no set loaded.
                _na = "-?-";
            }
        }

        /// <summary>
        /// Gets a resource string that contains one or more {0} formatting items.
        /// Each item is replaced with the corresponding string in the given argument list.
        /// </summary>
        public static string GetString(int stringID, string parm)
        {
            string str = GetString(stringID);
            // The format arguments are applied even when the identifier text is returned, so a
            // placeholder in the text still gets filled in.
            return string.Format(str, parm);
        }

        /// <summary>
        /// Gets a resource string that contains one or more {0} formatting items.
        /// Each item is replaced with the corresponding string in the given argument list.
        /// </summary>
        public static string GetString(int stringID, string parm1, string parm2)
        {
            string str = GetString(stringID);
            return string.Format(str, parm1, parm2);
        }

        /// <summary>
        /// Gets a resource string that contains one or more {0} formatting items.
        /// Each item is replaced with the corresponding string in the given argument list.
        /// </summary>
        public static string GetString( int stringID, string parm1, string parm2, string parm3 )
        {
            string str = GetString(stringID);
            return string.Format( str, parm1, parm2, parm3 );
        }

		/// <summary>
		/// Gets a resource string that contains one or more {0} formatting items.
		/// Each item is replaced with the corresponding string in the given argument list.
		/// </summary>
		public static string GetString( ULResID stringID, string parm )
		{
			string str = GetString( stringID );
			return string.Format( str, parm );
		}

		/// <summary>
		/// Gets a resource string that contains one or more {0} formatting items.
		/// Each item is replaced with the corresponding string in the given argument list.
		/// </summary>
		public static string GetString( ULResID stringID, string parm1, string parm2 )
		{
            string str = GetString(stringID);
            return string.Format(str, parm1, parm2);
		}

		/// <summary>
		/// Gets a resource string that contains one or more {0} formatting items.
		/// Each item is replaced with the corresponding string in the given argument list.
		/// </summary>
		public static string GetString( ULResID stringID, string parm1, string parm2, string parm3 )
		{
            string str = GetString(stringID);
            return string.Format( str, parm1, parm2, parm3 );
		}
		
		
		public static string GetString( ULResID stringID )
		{
			// The key is the enum member name, for example "IDS_AMP_INVALID_PARM_TYPE", and that
			// name is also the fallback text.
			string repl = stringID.ToString();

			if( _msgs != null )
			{
				string newMsg = _msgs.GetString( repl );

				// If newMsg is null, then the user hasn't localized the resource, so return repl
				if( null != newMsg )
					return newMsg;
			}
			return repl;
		}

        // the following is here to help debugging
		public static string GetString( int stringID )
		{
			// The key for the int overloads is the decimal text of the number, so a message found
			// this way differs from the one found by enum name.
			string repl = stringID.ToString();

			if( _msgs != null )
			{
				string newMsg = _msgs.GetString( repl );

				// If newMsg is null, then the user hasn't localized the resource, so return repl
				if( null != newMsg )
					return newMsg;
			}
			return repl;
		}
	}
}
