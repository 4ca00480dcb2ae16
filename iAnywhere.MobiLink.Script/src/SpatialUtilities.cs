using System;

namespace iAnywhere.MobiLink.Script
{

	/// <summary>
	/// Contains methods for manipulating (Oracle) SDO_GEOMETRY objects with known SDO_SRID values.
	/// Since Oracle SDO_GEOMETRY values and SDO_SRID values are sent as a byte array (byte[]),
	/// this class provides methods to access SDO_SRID values and SDO_GEOMETRY blob values.
	/// </summary>
	public sealed class SpatialUtilities
	{

		/// <summary>
		/// Gets the SDO_SRID value from a byte array containing an SDO_GEOMETRY value.
		/// </summary>
		/// <param name="spatial_value">The byte array containing the SDO_SRID and SDO_GEOMETRY values.</param>
		/// <returns>The SDO_SRID value.</returns>
		public static int GetSRID( byte[] spatial_value ) {
			// The SRID is the first four bytes, read little-endian: 0xE6,0x10,0,0 gives 4326. The
			// array must hold at least four bytes.
			return ( spatial_value[0] & 0x000000ff ) +
				( ( spatial_value[1] & 0x000000ff ) << 8 ) +
				( ( spatial_value[2] & 0x000000ff ) << 16 ) +
				( ( spatial_value[3] & 0x000000ff ) << 24 );
		}

		/// <summary>
		/// Sets the SDO_SRID value in a byte array containing an SDO_GEOMETRY value.
		/// </summary>
		/// <param name="spatial_value">The byte array containing the SDO_SRID and SDO_GEOMETRY values.</param>
		/// <param name="srid">The SDO_SRID value to set.</param>
		public static void SetSRID( byte[] spatial_value, int srid ) {
			// Writes the same four-byte little-endian header that GetSRID reads; the bytes after
			// it are left as they were.
			spatial_value[0] = (byte)( srid & 0xff);
			spatial_value[1] = (byte)( ( srid >> 8 ) & 0xff);
			spatial_value[2] = (byte)( ( srid >> 16 ) & 0xff);
			spatial_value[3] = (byte)( ( srid >> 24 ) & 0xff );
		}

		/// <summary>
		/// Gets the SDO_GEOMETRY value from a byte array containing an SDO_GEOMETRY value.
		/// </summary>
		/// <param name="spatial_value">The byte array containing the SDO_SRID and SDO_GEOMETRY values.</param>
		/// <returns>The array of bytes containing the SDO_GEOMETRY value.</returns>
		public static byte[] GetBytes( byte[] spatial_value ) {
			// Removes the four-byte SRID header; an array shorter than four bytes gives a negative
			// length and throws.
			byte[] sdo_geometry_value = new byte[spatial_value.Length - 4];
			Array.Copy( spatial_value, 4, sdo_geometry_value, 0, sdo_geometry_value.Length );
			return sdo_geometry_value;
		}

		/// <summary>
		/// Gets the SDO_GEOMETRY value from a byte array containing an SDO_GEOMETRY value.
		/// </summary>
		/// <param name="spatial_value">The byte array containing the SDO_GEOMETRY value.</param>
		/// <param name="srid">The new SDO_SRID value of the spatial_value.</param>
		/// <returns>A new byte array containing the SDO_GEOMETRY value with an SDO_SRID header.</returns>
		public static byte[] CreateSpatialValue( int srid, byte[] spatial_value ) {
			// Copies the geometry in after a four-byte header, so the array passed in is never
			// changed.
			byte[] spatial_value_with_srid = new byte[spatial_value.Length + 4];
			Array.Copy( spatial_value, 0, spatial_value_with_srid, 4, spatial_value.Length );
			SetSRID( spatial_value_with_srid, srid );
			return spatial_value_with_srid;
		}

	}
}
