/*
 * Holds Link objects in a typed list on CollectionBase. Its own enumerator hides the base one, so
 * foreach yields Link values read by index through Item.
 */
using System;
using System.Collections;

namespace Mint.Common
{
	public class LinkCollection : CollectionBase, IEnumerable
	{

		#region Link Enumerator

		/// <summary>
		/// Walks the live collection by index, starting one before the first element. Current reads
		/// Item at that index, so reading it before MoveNext or past the end throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public class LinkEnumerator : IEnumerator
		{
			private int _nIndex;
			private LinkCollection _collection;
			
			public LinkEnumerator(LinkCollection links)
			{
				_collection = links;
				_nIndex = -1;
			}

			public void Reset()
			{
				_nIndex = -1;
			}

			public bool MoveNext()
			{
				_nIndex++;
				return(_nIndex < _collection.Count);
			}

			public Link Current { get { return (_collection.Item(_nIndex));} }
			object IEnumerator.Current { get { return (Current); } }
		}

		#endregion

		#region Constructors

		public LinkCollection()
		{
			
		}

		#endregion

		#region Methods

		public void Add(Link link)
		{
			this.List.Add(link);
		}

		public void Remove(int index)
		{
			// Accepts 0 to Count - 1, so an empty collection rejects every index.
			if(index > Count - 1 || index < 0)
			{
				throw(new System.Exception("Index out of bounds"));
			}

			List.RemoveAt(index);
		}

		public Link Item(int index)
		{
			// The appropriate item is retrieved from the List object and
			// explicitly cast to the Link type, then returned to the 
			// caller.
			return (Link) List[index];
		}

		public new LinkEnumerator GetEnumerator()
		{
			return new LinkEnumerator(this);
		}
		

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion
	}
}
