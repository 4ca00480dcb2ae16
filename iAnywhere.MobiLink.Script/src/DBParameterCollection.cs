using System;
using System.Collections;
using System.Data;

namespace iAnywhere.MobiLink.Script {
	/// <summary>
	/// Collection of DBParameter objects. Can be accessed either via integer index or parameter name.
	/// </summary>
	public class DBParameterCollection : IDataParameterCollection {
		/// <summary>
		/// _names and _params are parallel lists, and every mutator must change both at the same
		/// position or name lookups will return the wrong parameter.
		/// </summary>
		private ArrayList _names;
		private ArrayList _params;

		/// <summary>
		/// Creates empty parameter collection
		/// </summary>
		public DBParameterCollection() {
			_names = new ArrayList();
			_params = new ArrayList();
		}

		// IDataParameterCollection methods
		/// <summary>
		/// Indicates whether a parameter with the specified parameter name exists in the collection.
		/// </summary>
		/// <param name="parameterName">The name of the parameter.</param>
		/// <returns>true if the the collection contains the parameter; otherwise false.</returns>
		public bool Contains(string parameterName) {
			return _names.Contains(parameterName);
		}

		/// <summary>
		/// Gets the location of the parameter in the collection with the specific parameter name.
		/// </summary>
		/// <param name="parameterName">The name of the parameter.</param>
		/// <returns>The one-based location of the parameter.</returns>
		public int IndexOf(string parameterName) {
			// Positions seen by callers are one-based: the first parameter gives 1, and a missing
			// name still gives -1.
			int i = _names.IndexOf(parameterName);
			if (i == -1)
				return i;
			return i + 1;
		}

		/// <summary>
		/// Removes the specified parameter from the collection.
		/// </summary>
		/// <param name="parameterName">The name of the parameter.</param>
		public void RemoveAt(string parameterName) {
			int index = _names.IndexOf(parameterName);
			if (index != -1) {
				_names.RemoveAt(index);
				_params.RemoveAt(index);
			}
		}

		// IList Methods
		/// <summary>
		/// Adds a DBParameter to the DBParameterCollection.
		/// </summary>
		/// <param name="value">A DBParameter to add to the collection.</param>
		/// <returns>The index of the new DBParameter object.</returns>
		public int Add(object value) {
			// The name is copied when the parameter is added, so renaming the parameter later does
			// not update the lookup by name.
			int index1 = _names.Add(((DBParameter)value).ParameterName);
			int index2 = _params.Add(value);

			// Both lists grow together, so their indexes differ only if an earlier change broke
			// the pairing.
			if (index1 != index2)
				throw new FatalException();

			// Add returns a zero-based index, while IndexOf and the int indexer are one-based: the
			// first Add returns 0, but that item is at position 1.
			return index1;
		}

		/// <summary>
		/// Removes all the items from the collection.
		/// </summary>
		public void Clear() {
			_names.Clear();
			_params.Clear();
		}

		/// <summary>
		/// Indicates whether a DBParameter is in the collection.
		/// </summary>
		/// <param name="value">A DBParameter in the DBParameterCollection</param>
		/// <returns>true if the DBParameter exists in the collection; otherwise false.</returns>
		public bool Contains(object value) {
			return _params.Contains(value);
		}

		/// <summary>
		/// Gets the location of a DBParameter in the collection.
		/// </summary>
		/// <param name="value">The DBParameter object to locate.</param>
		/// <returns>The one-based location of the DBParameter.</returns>
		public int IndexOf(object value) {
			int i = _params.IndexOf(value);
			if (i == -1)
				return i;
			return i + 1;
		}

		/// <summary>
		/// Inserts a DBParameter into the collection at the specified index.
		/// </summary>
		/// <param name="index">The index at which the DBParameter is to be Inserted.</param>
		/// <param name="value">The DBParameter to Insert</param>
		public void Insert(int index, object value) {
			// One-based: Insert(1, p) puts p first.
			_names.Insert(index - 1, ((DBParameter)value).ParameterName);
			_params.Insert(index - 1, value);
		}

		/// <summary>
		/// Removes a DBParameter from the DBParameterCollection.
		/// </summary>
		/// <param name="value">The DBParameter to be Removed</param>
		public void Remove(object value) {
			// Matching is by name, so this removes the first parameter with that name, which need
			// not be the object passed in.
			int index = _names.IndexOf(((DBParameter)value).ParameterName);
			if (index != -1) {
				_names.RemoveAt(index);
				_params.RemoveAt(index);
			}
		}

		/// <summary>
		/// Removes a DBParameter from the DBParameterCollection.
		/// </summary>
		/// <param name="index">Index of the DBParameter to be removed.</param>
		public void RemoveAt(int index) {
			_names.RemoveAt(index - 1);
			_params.RemoveAt(index - 1);
		}

		/// <summary>
		/// Copies DBParameters from the DBParameterCollection to an Array.
		/// </summary>
		/// <param name="array">Location of the copy destination.</param>
		/// <param name="index">Index in the array at which copying begins.</param>
		public void CopyTo(Array array, int index) {
			_params.CopyTo(array, index);
		}

		/// <summary>
		/// Provides support for a "for each" loop on the DBParameterCollection.
		/// </summary>
		/// <returns>An enumerator that can iterate through the DBParameterCollection.</returns>
		public IEnumerator GetEnumerator() {
			return _params.GetEnumerator();
		}

		// IList Properties
		/// <summary>
		/// Gets a value indicating whether a DBParameterCollection has a fixed size.
		/// </summary>
		public bool IsFixedSize {
			get {
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether a DBParameterCollection is read-only.
		/// </summary>
		public bool IsReadOnly {
			get {
				return false;
			}
		}

		// ICollection Members
		/// <summary>
		/// Gets the number of DBParameter objects in the DBParameterCollection.
		/// </summary>
		public int Count {
			get {
				return _names.Count;
			}
		}

		/// <summary>
		/// Gets a value indicating whether access to the DBParameterCollection is synchronized (thread-safe).
		/// </summary>
		public bool IsSynchronized
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets an object that can be used to synchronize access to the DBParameterCollection.
		/// </summary>
		public object SyncRoot
		{
			get
			{
				return _params.SyncRoot;
			}
		}

		/// <summary>
		/// Gets or sets the parameter to by get by the parameter name.
		/// </summary>
		public object this[string parameterName] {
			get {
				int i = _names.IndexOf(parameterName);
				if (i == -1)
					return null;
				else
					return _params[i];
			}
			set {
				// Assigning to an unknown name appends it under that name; the name stored on the
				// object itself is not consulted.
				int i = _names.IndexOf(parameterName);
				if (i != -1) {
					_params[i] = value;
				} else {
					_names.Add(parameterName);
					_params.Add(value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the parameter to be get by the parameter index.
		/// </summary>
		public object this[int index] {
			get {
				// One-based: this[1] is the first parameter, and this[0] throws.
				return _params[index - 1];
			}
			set {
				_names[index - 1] = ((DBParameter)value).ParameterName;
				_params[index - 1] = value;
			}
		}
	}
}
