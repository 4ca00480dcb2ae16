/*
 * Holds a token's type id and text value, both set only by the constructor and read through
 * getters.
 */
using System;


namespace iAnywhere.QAnywhere.ClientImpl
{
	internal class Token
	{
		private TokenTypeEnum _id;
		private string _value;
		public Token(TokenTypeEnum id, String val)
		{
			_id = id;
			_value = val;
		}
		public TokenTypeEnum Id
		{
			get
			{
				return _id;
			}
		}
		
		public string Value
		{
			get 
			{
				return _value;
			}
		}
	}
}
