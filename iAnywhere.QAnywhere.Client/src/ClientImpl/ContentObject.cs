using System;

namespace iAnywhere.QAnywhere.ClientImpl
{
    /// <summary>
    /// Props and Content hold raw bytes; the Content getter may throw on a database error.
    /// </summary>
    interface ContentObject : BaseMessageObject
    {
        /**
	     * Returns properties field as byte array.
	     * @return Byte array representation of properties field.
	     */
	    byte[] Props{get; set;}   

        /**
	     * Get content as byte array.
	     * @return Get content as byte array.
	     * @throws DatabaseError Database error occurred.
	     */
        byte[] Content { get; set; }
    }
}
