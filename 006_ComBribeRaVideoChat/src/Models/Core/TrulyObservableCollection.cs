/*
 * Keeps the usual add and remove notices and also re-raises any property change of an element as a
 * Replace notice for that element, so bound lists refresh when an item changes. The collection
 * subscribes to its own CollectionChanged to hook added items and unhook removed ones; Clear, whose
 * notice names no items, unhooks them itself.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Com.BribeRa.VideoChat.Models.Core
{
	public sealed class TrulyObservableCollection<T> : ObservableRangeCollection<T>
	where T : INotifyPropertyChanged
	{
		public TrulyObservableCollection()
		{
			CollectionChanged += FullObservableCollectionCollectionChanged;
		}

		/// <summary>
		/// Chaining to this() subscribes the handler before the loop adds items one by one, so each
		/// added item gets hooked.
		/// </summary>
		public TrulyObservableCollection(IEnumerable<T> pItems) : this()
		{
			foreach (var item in pItems)
			{
				this.Add(item);
			}
		}

		private void FullObservableCollectionCollectionChanged(object sender,
		NotifyCollectionChangedEventArgs e)
		{
            // Added items must implement INotifyPropertyChanged, which the type constraint
            // guarantees, so the cast cannot fail.
            if (e.NewItems != null)
			{
				foreach (Object item in e.NewItems)
					((INotifyPropertyChanged)item).PropertyChanged += ItemPropertyChanged;
			}
            if (e.OldItems != null)
			{
				foreach (Object item in e.OldItems)
					((INotifyPropertyChanged)item).PropertyChanged -= ItemPropertyChanged;
			}
		}

		protected override void ClearItems()
		{
			foreach (T item in this)
				item.PropertyChanged -= ItemPropertyChanged;
			base.ClearItems();
		}

		private void ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Both the new and the old item are the same object, at the index of its first
			// occurrence found by IndexOf.
			NotifyCollectionChangedEventArgs args =
			new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, sender,
			sender, IndexOf((T)sender));
			OnCollectionChanged(args);
		}
	}
}
