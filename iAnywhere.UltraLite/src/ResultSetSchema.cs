namespace iAnywhere.UltraLite
{
	/// <summary>The columns of a query's <see cref="ResultSet"/>.</summary>
	public sealed class ResultSetSchema : CursorSchema
	{
		internal ResultSetSchema()
		{
		}

		/// <summary>A query's result has no name: this is empty.</summary>
		public override string Name { get { return System.String.Empty; } }
	}
}
