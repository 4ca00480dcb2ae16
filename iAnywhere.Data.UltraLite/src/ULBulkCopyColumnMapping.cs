namespace iAnywhere.Data.UltraLite
{
    using System;
    using System.Collections;

    /// <summary>
    /// Maps a column of the source (by ordinal or name) to a column of the destination table
    /// (by ordinal or name).
    /// </summary>
    public sealed class ULBulkCopyColumnMapping
    {
        private readonly object _source;
        private readonly object _destination;

        public ULBulkCopyColumnMapping(int sourceColumnOrdinal, int destinationOrdinal)
        {
            _source = sourceColumnOrdinal;
            _destination = destinationOrdinal;
        }

        public ULBulkCopyColumnMapping(int sourceColumnOrdinal, string destinationColumn)
        {
            _source = sourceColumnOrdinal;
            _destination = destinationColumn;
        }

        public ULBulkCopyColumnMapping(string sourceColumn, int destinationOrdinal)
        {
            _source = sourceColumn;
            _destination = destinationOrdinal;
        }

        public ULBulkCopyColumnMapping(string sourceColumn, string destinationColumn)
        {
            _source = sourceColumn;
            _destination = destinationColumn;
        }

        // The source column: its ordinal (int) or its name (string).
        internal object Source
        {
            get { return _source; }
        }

        // The destination column: its ordinal (int) or its name (string).
        internal object Destination
        {
            get { return _destination; }
        }

        /// <summary>
        /// The destination column's name, or null when it is given by ordinal.
        /// </summary>
        public string DestinationColumn
        {
            get { return _destination as string; }
        }

        /// <summary>
        /// The destination column's ordinal, or -1 when it is given by name.
        /// </summary>
        public int DestinationOrdinal
        {
            get { return _destination is int ? (int)_destination : -1; }
        }
    }

    /// <summary>
    /// The column mappings of a ULBulkCopy; they can't change while it writes.
    /// </summary>
    public sealed class ULBulkCopyColumnMappingCollection : CollectionBase
    {
        private bool _allowChanges = true;

        internal ULBulkCopyColumnMappingCollection()
        {
        }

        internal bool AllowChanges
        {
            get { return _allowChanges; }
            set { _allowChanges = value; }
        }

        public ULBulkCopyColumnMapping this[int index]
        {
            get { return (ULBulkCopyColumnMapping)List[index]; }
        }

        public ULBulkCopyColumnMapping Add(ULBulkCopyColumnMapping mapping)
        {
            List.Add(mapping);
            return mapping;
        }

        protected override void OnValidate(object value)
        {
            if (!(value is ULBulkCopyColumnMapping))
            {
                throw new ArgumentException("Only ULBulkCopyColumnMapping objects can be added.", "value");
            }
        }

        protected override void OnInsert(int index, object value)
        {
            CheckAllowChanges();
        }

        protected override void OnRemove(int index, object value)
        {
            CheckAllowChanges();
        }

        protected override void OnClear()
        {
            CheckAllowChanges();
        }

        private void CheckAllowChanges()
        {
            if (!_allowChanges)
            {
                throw new InvalidOperationException("The column mappings can't change while the bulk copy is writing.");
            }
        }
    }
}
