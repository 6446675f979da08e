using CoDIA.Services.Application.Communication;
using System;
using System.Collections;


namespace ZenbeFen.Components.CIPBasedAdapter
{
	/// <summary>
	/// ConnectionHandleDictionary
	/// Dictionary for storing ConnectionReferences and ConnectionHandle
	/// </summary>
	public class ConnectionHandleDictionary : DictionaryBase
	{
		/// <summary>
		/// ConnectionHandleDictionary Constructor
		/// </summary>
		public ConnectionHandleDictionary()
		{
		}
		
		/// <summary>
		/// Add New Connection To Connection Properties
		/// </summary>
		/// <param name="ConnectionReference">Connection Reference</param>
		/// <param name="handle">Connection Handle</param>
		public void Add(string ConnectionReference, ConnectionHandle handle)
		{
			// Backed by the non-generic Hashtable of DictionaryBase, so adding a reference that is
			// already stored throws ArgumentException rather than replacing the handle; use the
			// indexer to overwrite.
			Dictionary.Add(ConnectionReference, handle);
		}


		/// <summary>
		/// Remove Connection 
		/// </summary>
		/// <param name="ConnectionReference">Connection Reference</param>
		public void Remove(string ConnectionReference)
		{
			// Removing a reference that is not stored is a silent no-op.
			Dictionary.Remove(ConnectionReference);
		}


		/// <summary>
		/// Contains Connection
		/// </summary>
		/// <param name="ConnectionReference">Connection Reference</param>
		/// <returns>true if the connection reference is stored</returns>
		public bool Contains(string ConnectionReference)
		{
			return Dictionary.Contains(ConnectionReference);
		}
		/// <summary>
		/// Indexer for accessing Dictionary
		/// </summary>
		public ConnectionHandle this[string ConnectionReference]
		{
			get 
			{
				// Yields null both for an unknown reference and for a stored value that is not a
				// ConnectionHandle.
				return Dictionary[ConnectionReference] as ConnectionHandle;
			}

			set
			{
				 // Adds the entry if absent, otherwise replaces it without error.
				 Dictionary[ConnectionReference] = value;
			}

		}

	}
}
