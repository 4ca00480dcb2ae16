using System;

namespace iAnywhere.QAnywhere.Client
{
	/// <summary>
	/// QAnywhere message property types.
	/// </summary>
	public enum PropertyType
	{
      /// <summary>
      /// Boolean property type
      /// </summary>
      BOOLEAN = 0,

      /// <summary>
      /// Byte property type
      /// </summary>
      BYTE = 1,

		/// <summary>
		/// Short property type
		/// </summary>
		SHORT = 2,

		/// <summary>
		/// Int property type
		/// </summary>
		INT = 3,

		/// <summary>
		/// Long property type
		/// </summary>
		LONG = 4,

		/// <summary>
		/// Float property type
		/// </summary>
		FLOAT = 5,

		/// <summary>
		/// Double property type
		/// </summary>
		DOUBLE = 6,

		/// <summary>
		/// String property type
		/// </summary>
		STRING = 7,

		/// <summary>
		/// Unknown property type
		/// </summary>
		UNKNOWN = -1,

	}
}
