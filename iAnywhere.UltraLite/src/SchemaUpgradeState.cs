namespace iAnywhere.UltraLite
{
	/** An enumeration of SchemaUpgrade states.  This is useful when keeping track 
	* of the SchemaUpgrade progress with the SchemaUpgradeListener. 
	* @see SchemaUpgradeListener 
	*/
	public enum SchemaUpgradeState : short
	{
		/// <summary>
		/// The first states take the values 0 to 4 in order, so inserting a member shifts the
		/// numbers of every later one.
		/// </summary>
		STATE_STARTING,
		STATE_UPGRADING,
		STATE_ABORT,
		STATE_ERROR,
		STATE_DONE,
		/// <summary>
		/// STATE_LAST is fixed at 128 and stands apart from the counted states.
		/// </summary>
		STATE_LAST = 128
	}
}
