using System;
using System.Data;

namespace iAnywhere.MobiLink.Script
{
    /// <summary>
    /// Defines a parameter of a command.
    /// </summary>
    public class DBParameter
    {
        /// <summary>
        /// Every field except HasChanged can be written through a property, and each setter sets
        /// HasChanged, so any edit marks the parameter as changed.
        /// </summary>
        private SQLType _type;
        private ParameterDirection _direction = ParameterDirection.Input;
        private bool _isNullable = true;
        private string _name;
        private uint _precision;
        private short _scale;
        private uint _size;
        private object _value;

        /// <summary>
        /// Indicates whether the value has been changed.
        /// </summary>
        public bool HasChanged = true;

        /// <summary>
        /// Gets or sets the SQLType of the parameter.
        /// </summary>
        public SQLType DbType
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
                HasChanged = true;

                // The type is checked again on change because Size is only derived for character
                // and binary types.
                checkSize();
            }
        }

        /// <summary>
        /// Gets or sets the ParameterDirection of the parameter.
        /// </summary>
        public ParameterDirection Direction
        {
            get
            {
                return _direction;
            }
            set
            {
                _direction = value;
                HasChanged = true;
            }
        }

        /// <summary>
        /// Indicates whether the parameter is nullable.
        /// </summary>
        public bool IsNullable
        {
            get
            {
                return _isNullable;
            }
            set
            {
                _isNullable = value;
                HasChanged = true;
            }
        }

        /// <summary>
        /// Gets or sets the name of the parameter.
        /// </summary>
        public string ParameterName
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                HasChanged = true;
            }
        }

        /// <summary>
        /// Gets or sets the precision of the parameter.
        /// </summary>
        /// <remarks>
        /// Precision is the maximum number of digits
        /// used to represent the value, both to the left and to the right of the decimal point.
        /// </remarks>
        public uint Precision
        {
            get
            {
                return _precision;
            }
            set
            {
                _precision = value;
                HasChanged = true;
            }
        }

        /// <summary>
        /// Gets or sets the scale of the parameter.
        /// </summary>
        /// <remarks>
        /// Scale is the maximum number of digits to the right of the decimal point.
        /// </remarks>
        public short Scale
        {
            get
            {
                return _scale;
            }
            set
            {
                _scale = value;
                HasChanged = true;
            }
        }

        /// <summary>
        /// Gets or sets the size of the parameter.
        /// </summary>
        public uint Size
        {
            get
            {
                return _size;
            }
            set
            {
                _size = value;
                HasChanged = true;
            }
        }

        /// <summary>
        /// Gets or sets the value of the parameter.
        /// </summary>
        public object Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
                HasChanged = true;
                // Setting Value can overwrite a Size set earlier by hand, when the type is
                // character or binary.
                checkSize();
            }
        }

        private bool isVariableType()
        {
            return (DbType == SQLType.SQL_CHAR || DbType == SQLType.SQL_WCHAR || DbType == SQLType.SQL_VARCHAR ||
                DbType == SQLType.SQL_WVARCHAR || DbType == SQLType.SQL_WLONGVARCHAR || DbType == SQLType.SQL_LONGVARCHAR ||
                DbType == SQLType.SQL_BINARY || DbType == SQLType.SQL_VARBINARY || DbType == SQLType.SQL_LONGVARBINARY);
        }

        /// <summary>
        /// Size is derived only for a string or byte array under a character or binary type; any
        /// other value leaves Size as it was.
        /// </summary>
        private void checkSize()
        {
            if (isVariableType() && _value != null)
            {
                if (_value is string)
                {
                    string strVal = (string)(Value);
                    // Two bytes per UTF-16 character: "abc" gives Size 6, and an empty string
                    // gives 0.
                    Size = (UInt32)(strVal.Length * 2);
                }
                else if (_value is System.Byte[])
                {
                    System.Byte[] bytVal = (System.Byte[])(_value);
                    // Byte arrays use their length as is: 10 bytes give Size 10.
                    Size = (UInt32)(bytVal.Length);
                }
            }
        }
    }
}
