using System;
using System.ComponentModel;
using System.Collections;
using System.Reflection;

namespace Jalvanor.JalvaNor.Framework.DataTypes
{
	/// <summary>
	/// BindingList that supports sorting and searching by property.
	/// </summary>
	public class SortableSearchableList<T> : BindingList<T>
	{
		ArrayList m_SortedList;
		ListSortDirection m_SortDirectionValue;
		PropertyDescriptor m_SortPropertyValue;
		ArrayList m_UnsortedItems;

		public SortableSearchableList()
		{
		}

		#region Behaviours

		/// <summary>
		/// Tell Windows Forms we support sorting.
		/// </summary>
		protected override bool SupportsSortingCore
		{
			get{return true;}
		}

		/// <summary>
		/// Tell Windows Forms we support searching.
		/// </summary>
		protected override bool SupportsSearchingCore
		{
			get{return true;}
		}

		/// <summary>
		/// Re-sorts the collection when an item is added.
		/// </summary>
		public override void EndNew(int itemIndex)
		{
			if (m_SortPropertyValue != null)
			{
				if (itemIndex > 0)
				{
					if (itemIndex == Count - 1)
					{
						this.ApplySortCore(m_SortPropertyValue, m_SortDirectionValue);
					}
				}
			}
			base.EndNew(itemIndex);
		}

		/// <summary>
		/// Removes sorting properties.
		/// </summary>
		public void RemoveSort()
		{
			RemoveSortCore();
		}

		/// <summary>
		/// Does sorting based upon the given property.
		/// </summary>
		protected override PropertyDescriptor SortPropertyCore
		{
			get{return m_SortPropertyValue;}
		}

		/// <summary>
		/// Behaviour when sorted.
		/// </summary>
		protected override ListSortDirection SortDirectionCore
		{
			get{return m_SortDirectionValue;}
		}

		/// <summary>
		/// Does the actual searching.
		/// </summary>
		public int Find(string property, object key)
		{
			// Check the properties for a property with the specified name.
			PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(typeof(T));
			PropertyDescriptor prop = properties.Find(property, true);

			if (prop == null)
			{
				return -1;
			}
			return FindCore(prop, key);
		}
		#endregion

		/// <summary>
		/// When sorting you have to do something a little different.
		/// 
		/// 1. First we have to go through each object in the list. Get its value for the property 
		/// and place that into a seperate collection.
		/// 
		/// 2. Then we have to sort that collection. If a custom object and it doesnt already 
		/// implement IComparable then we must create a custom comparer that derives from 
		/// IComparer and handles comparision of objects.
		/// 
		/// 3. Last we go through the seperate sorted list of values and compare it against the 
		/// unsorted list of objects we made in 1 and each time it matches, add it to the sorted 
		/// list of items.
		/// </summary>
		protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction)
		{
			// This is the sorted list to hold just the values of the property.
			m_SortedList = new ArrayList();

			// You can only sort by properties that implement IComparable! For this example's 
			// sake, we will just use the default comparer. You could always build a custom 
			// one that implements IComparable or improve of us having to derive from Icomparer.
			if (prop.PropertyType.GetInterface("IComparable") != null)
			{
				m_SortPropertyValue = prop;
				m_SortDirectionValue = direction;

				// This is the unsorted list whose items we shouldnt muck with, for the sake
				// of safety, and how properties should continue to work.
				// This list will always contain the original, unsorted list. So once sorted,
				// and then searches are done - we can get back to base values and work from there.
				if (m_UnsortedItems == null)
				{
					m_UnsortedItems = new ArrayList(this.Items as ICollection);
				}

				// Now loop through each item, adding it the the sortedList
				foreach (T Item in this.Items)
				{
					m_SortedList.Add(prop.GetValue(Item));
				}

				// This will use the default comparer to sort. This means that the type of the property
				// which you are sorting by must implement IComparable, like a string! If you are
				// wanting to sort objects you should create your own IComparer implementation that
				// handles your type of objects. Please see the MSDN SDK for Sort(IComparer).
				m_SortedList.Sort();

				if (direction == ListSortDirection.Descending)
				{
					// Reverse the sortedlist if descending
					m_SortedList.Reverse();
				}

				// This will find each matching object for each sorted value and insert it into
				// the boundlist in the proper order. 
				for (int i = 0; i < this.Count; i++)
				{
					// Look for the value among the slots not yet placed (i and after)
					int position = FindFrom(i, Item => Equals(prop.GetValue(Item), m_SortedList[i]));
					if (position != i)
					{
						// Shuffle the list
						T temp = this[i];
						this[i] = this[position];
						this[position] = temp;
					}
				}
				// Alert any binding controls that we have changed.
				this.OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
				// Done!
			}
			else
			{
				// The property that you are trying to sort by (ie: prop.Name) does not
				// implement IComparable, so it cannot by sorted!
				throw new NotSupportedException("Cannot sort by " + prop.Name + ". This" + 
					prop.PropertyType.ToString() + " does not implement IComparable");
			}
		}

		/// <summary>
		/// This will restore the original order of objects. Also, another method which you don't
		/// need to implement explicitly! 
		/// 
		/// This works by looping through the originally unsorted items list. First, it finds
		/// the index of that original item in the current sorted list, from i on. Next, it compares
		/// the two Items for that location, i.e. are they the same item..if not, we should put 
		/// the items that are at that location currently to the position. Now the lists are
		/// the same.
		/// </summary>
		protected override void RemoveSortCore()
		{
			// New items are no longer sorted in.
			m_SortPropertyValue = null;
			// Only try t restore an unsorted list if it sorted.
			if (m_UnsortedItems != null)
			{
				int i = 0;
				while (i < m_UnsortedItems.Count)
				{
					// If this is m_UnsortedItems[i]'s position, then don't change it, and don't
					// incremement i or delete the item in unsortedItems
					// First look for the original item itself among the slots not yet restored (i and after).
					int position = FindFrom(i, Item => Equals(Item, m_UnsortedItems[i]));
					if (position >= 0 && position != i)
					{
						T Old = this[i];
						this[i] = this[position];
						this[position] = Old;
						i++;
					}
					else if (position == i)
					{
						i++;
					}
					else
					{
						m_UnsortedItems.RemoveAt(i);
					}
				}
				// Notify any binding list controls to refresh.
				OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
			}
		}

		/// <summary>
		/// This is the meat of the searching algorithm. Returns the index of the first 
		/// item whose property value equals the key.
		/// </summary>
		protected override int FindCore(PropertyDescriptor prop, object key)
		{
			// Get the property of the item type in question.
			PropertyInfo propInfo = typeof(T).GetProperty(prop.Name);

			if (key != null)
			{
				for (int i = 0; i < this.Count; i++)
				{
					// Get the object at the specified index, and call the property
					// on it to get its value, then compare it.
					T LookupItem = this.Items[i];
					if (Object.Equals(propInfo.GetValue(LookupItem, null), key))
					{
						return i;
					}
				}
			}
			// No object found.
			return -1;
		}

		/// <summary>
		/// Returns the index of the first item from Start on that matches, else -1.
		/// </summary>
		private int FindFrom(int Start, Predicate<object> Match)
		{
			for (int i = Start; i < this.Count; i++)
			{
				if (Match(this[i]))
				{
					return i;
				}
			}
			return -1;
		}
	}
}
