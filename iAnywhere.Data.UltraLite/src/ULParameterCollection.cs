namespace iAnywhere.Data.UltraLite
{
    using System;
    using System.Collections;
    using System.Data;
    using System.Data.Common;

    public sealed class ULParameterCollection : DbParameterCollection
    {
        /// <summary>
        /// Below this many items, lookups scan the ArrayList; at or above it, a hashtable also
        /// tracks membership.
        /// </summary>
        private const	int					_threshold = 100;
        private			ArrayList			_parms;
        private			Hashtable			_hashTable;
        // determines hashtable cutover threshold

        internal ULParameterCollection()
		{
			_parms = new ArrayList();
            // The hashtable is built lazily, so small collections never pay for it.
            _hashTable = null; // wait until we have enough items
        }

        private void CreateHashtable()
        {
            _hashTable = new Hashtable();
            for(int i = 0; i < _parms.Count; i++)
            {
                // Parameters are keyed by object identity and value, so membership is tested per
                // instance, not by name.
                _hashTable.Add(_parms[i],null);
            }
        }

        private void CheckArgumentNull(String arg, Object value)
        {
            if (null == value) 
            {
                throw new ArgumentNullException(arg);
            }
        }

        private void CheckArgumentType(Object value)
        {
            // A null value would throw NullReferenceException here, so callers check for null
            // first.
            if(!(value is ULParameter))
                throw new InvalidCastException(ULRes.GetString(ULResID.IDS_AMP_INVALID_PARM_TYPE, value.GetType().Name));
        }

        private void CheckIndex(int index)
        {
            if ((index < 0) || (index >= _parms.Count)) 
            {
                throw new IndexOutOfRangeException(ULRes.GetString(ULResID.IDS_AMP_INVALID_PARM_INDEX_INT, index.ToString(), _parms.Count.ToString()));
            }
        }

        private void CheckIndex(String parameterName)
        {
            int index = FindIndex(parameterName);
            if (index < 0) 
            {
               throw new IndexOutOfRangeException(ULRes.GetString(ULResID.IDS_AMP_INVALID_PARM_INDEX_STRING, parameterName));
            }
        }

        private int FindIndex(String parameterName)
        {
            for(int i = 0; i < _parms.Count; i++) 
            {
                // The name match is case-sensitive and ordinal, and returns the first match when
                // names are duplicated.
                if(((ULParameter)_parms[i]).ParameterName == parameterName) 
                {
                    return i;
                }
            }
            return -1;
        }

        //! Gets the number of System.Data.IDataParameter objects in the collection.
        public override int Count
		{
			get { return (int) _parms.Count; }
        }

        //! Gets a value indicating whether the System.Data.IDataParameterCollection has a fixed size.
        public override bool IsFixedSize
		{
			get { return false; }
        }

        //! Gets a value indicating whether the System.Data.IDataParameterCollection is read-only.
        public override bool IsReadOnly
		{
			get { return false; }
        }

        //! Gets a value indicating whether access to the System.Data.IDataParameterCollection is synchornized (thread-safe).
        public override bool IsSynchronized
		{
			get { return false; }
        }

        //! Gets an object that can be used to synchronize access to the System.Data.IDataParameterCollection.
        public override object SyncRoot
		{
			get { return this; }
        }

        private ULParameter AddParameter()
		{
			// The generated name "p" plus the current count can clash with a name the caller
			// already used, for example "p2" when there are two items.
			return this.Add(new ULParameter("p" + _parms.Count.ToString(), null));
        }

        //! Adds the specified System.Data.IDataParameter object to the ULParameterCollection.
        public override int Add(Object value)
        {
            CheckArgumentNull("value", value);
            CheckArgumentType(value);
            // Adding the same instance twice is rejected; two different instances with the same
            // name are both allowed.
            if(Contains(value))
            {
                throw new ArgumentException(ULRes.GetString(ULResID.IDS_AMP_PARM_ALREADY_CONTAINED, ((ULParameter)value).ParameterName), "value");
            }
            // The hashtable is built from the existing items before the new one is added, so once
            // created it always mirrors _parms.
            if( (null == _hashTable) && (_parms.Count >= _threshold)) 
            {
                CreateHashtable();
            }

            if (null != _hashTable) 
            {
                _hashTable.Add(value, null);
            }

            return _parms.Add((ULParameter) value);
        }

		public ULParameter Add(ULParameter value)
		{
			// The cast to the base class selects the object overload, so this call does the checks
			// and does not recurse into itself.
			return (ULParameter)_parms[((DbParameterCollection)this).Add( value )];
		}
		
		public ULParameter Add( string parameterName, object value )
		{
			return Add( new ULParameter( parameterName, value ) );
		}
		
		public ULParameter Add( string parameterName, ULDbType ulDbType )
		{
			return Add( new ULParameter( parameterName, ulDbType ) );
		}

		public ULParameter Add( string parameterName, ULDbType ulDbType, int size )
		{
			return Add( new ULParameter( parameterName, ulDbType, size ) );
		}

		public ULParameter Add( string parameterName, ULDbType ulDbType, int size, string sourceColumn )
		{
			return Add( new ULParameter( parameterName, ulDbType, size, sourceColumn ) );
		}
		
        public override void AddRange( Array values )
        {
            if( values == null )
                throw new ArgumentNullException( "values" );

			foreach( object obj in values )
			{
				// This is an exact type match; because ULParameter is sealed, it is the same as
				// the is check in Add(Object).
				if( obj.GetType() != typeof( ULParameter ) )
					throw new ArgumentException(
							ULRes.GetString(
								ULResID.IDS_AMP_ADD_RANGE_TYPE,
								obj.GetType().ToString() ),
							"values" );
				((DbParameterCollection)this).Add( obj );
			}
		}
		
		public void AddRange( ULParameter[] values )
		{
            if( values == null )
                throw new ArgumentNullException( "values" );
                
			foreach( ULParameter parm in values )
				Add( parm );
        }

        public override void Clear()
        {
            _parms.Clear();
            if (null != _hashTable) 
            {
                _hashTable.Clear();
            }
        }

        //! Determines whether the specified System.Data.IDataParameter is in this ULParameterCollection.
        public override bool Contains(Object value)
        {
            if(null != _hashTable)
            {
                return _hashTable.Contains(value);
            }
            // Without the hashtable, ArrayList.Contains uses Equals, which for ULParameter is the
            // same as reference identity.
            return _parms.Contains(value);
        }

        //! Determines whether the specified System.Data.IDataParameter is in this ULParameterCollection.
        public override bool Contains(String value)
        {
            return (-1 != FindIndex(value));
        }

        //! Copies the elements of the System.Data.IDataParameter to the specified System.Data.IDataParameter array.
        //! @param array The System.Data.IDataParameterCollection that is built from the specified array.
        public override void CopyTo( Array array, int index )
        {
            _parms.CopyTo( array, index );
        }
        
        //! Returns an System.Collections.IEnumerator that can be used to iterate through this ULParameterCollection.
        public override IEnumerator GetEnumerator()
        {
            return _parms.GetEnumerator();
        }

        protected override DbParameter GetParameter( int index )
        {
            CheckIndex( index );
            return (DbParameter) _parms[index];
        }

        protected override DbParameter GetParameter( string parameterName )
        {
            CheckIndex( parameterName );
			return (DbParameter) _parms[ FindIndex( parameterName ) ];
        }

        //! Gets the location of the specified System.Data.IDataParameter with the specified name.
        public override int IndexOf(Object value)
        {
            if( null != value )
            {
                CheckArgumentType( value );
                return _parms.IndexOf( value );
            }
            return -1;
        }

        //! Gets the location of the specified System.Data.IDataParameter with the specified name.
        public override int IndexOf(String parameterName)
        {
            return FindIndex(parameterName);
        }

		// IList methods for parameters

		//! Inserts the specified System.Data.IDataParameter object into the ULParameterCollection object at the specified index.
		public override void Insert(int index, Object value)
        {
            CheckArgumentNull("value", value);
            CheckArgumentType(value);
            // Insert does not check for duplicates; inserting an instance already held throws from
            // Hashtable.Add only after the hashtable exists.
            if((null == _hashTable) && (_parms.Count >= _threshold))
            {
                CreateHashtable();
            }
            if(null != _hashTable)
            {
                _hashTable.Add(value, null);
            }
            _parms.Insert(index, value);
        }

        //! Removes the specified System.Data.IDataParameter from the ULParameterCollection object.
        public override void Remove(Object value)
        {
            CheckArgumentNull("value", value);
            CheckArgumentType(value);
            // Removing a parameter that is not in the collection is an error, not a silent no-op.
            if(!Contains(value))
            {
                throw new ArgumentException(ULRes.GetString(ULResID.IDS_AMP_REMOVE_NOT_CONTAINED_PARM), "value");
            }
            if(null != _hashTable)
            {
                _hashTable.Remove(value);
            }
            _parms.Remove(value);
        }

        //! Removes the specified System.Data.IDataParameter from the ULParameterCollection object.
        public override void RemoveAt(int index)
        {
            CheckIndex(index);
            if(null != _hashTable)
            {
                // The hashtable entry is removed before the list slot so the item can still be
                // read by its index.
                _hashTable.Remove(_parms[index]);
            }
            _parms.RemoveAt(index);
        }

        //! Removes the specified System.Data.IDataParameter from the ULParameterCollection object.
        public override void RemoveAt(String parameterName)
        {
            CheckIndex(parameterName);
            int index = FindIndex(parameterName);
            if(null != _hashTable)
            {
                _hashTable.Remove(_parms[index]);
            }
            _parms.RemoveAt(index);
        }

        //! Sets the parameter at the specified index.
        protected override void SetParameter( int index, DbParameter parm )
        {
            CheckIndex( index );
            CheckArgumentNull( "value", parm );
            if( null != _hashTable ) 
            {
                // The hashtable is swapped to the new item to keep it in step with the list;
                // adding an instance already held throws here.
                _hashTable.Remove( _parms[index] );
                _hashTable.Add( parm, null );
            }
            _parms[index] = parm;
        }

        //! Sets the System.Data.IDataParameter with the specified name.
        protected override void SetParameter( string parameterName, DbParameter parm )
        {
            CheckIndex( parameterName );
            CheckArgumentNull( "value", parm );

			int index = FindIndex( parameterName );
			if( null != _hashTable )
			{
				_hashTable.Remove( _parms[index] );
				_hashTable.Add( parm, null );
			}
			// The replacement takes the name it was stored under, so a later lookup by that name
			// finds it.
			_parms[index] = parm;
			((ULParameter)_parms[index]).ParameterName = parameterName;
        }
		
		#region public methods
		
		public new ULParameter this[ int index ]
		{
			get {  return (ULParameter) GetParameter( index ); }
			set {  SetParameter( index, value );}
		}

		public new ULParameter this[ string parameterName ]
		{
			get {  return (ULParameter) GetParameter( parameterName ); }
			set {  SetParameter( parameterName, value );}
		}
		
		#endregion
    }
}
