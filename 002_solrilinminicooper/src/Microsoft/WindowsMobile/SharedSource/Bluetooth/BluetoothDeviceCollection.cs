using System;
using System.Collections;
using Microsoft.WindowsMobile.SharedSource.Bluetooth;

namespace Microsoft.WindowsMobile.SharedSource.Bluetooth
{
	#region Class BluetoothDeviceCollection
	/// <summary>
	/// Collection of device information
	/// </summary>
	public class BluetoothDeviceCollection : IList
	{
		/// <summary>
		/// Untyped list, so the object overloads below accept any element, not only
		/// BluetoothDevice.
		/// </summary>
		private ArrayList devices;

		/// <summary>
		/// Construct an empty instance.
		/// </summary>
		internal BluetoothDeviceCollection()
		{
			// Internal, so only code in this assembly can create a collection.
			this.devices = new ArrayList();
		}

		#region ICollection Members

		/// <summary>
		/// Copies the elements of the collection to an
		/// System.Array, starting at a particular System.Array index.
		/// </summary>
		/// <param name="array">The System.Array that is the destination of the elements copied from collection. 
		/// The System.Array must have zero-based indexing.</param>
		/// <param name="index">The zero-based index in array at which copying begins.</param>
		public void CopyTo(Array array, int index)
		{
			this.devices.CopyTo(array, index);
		}

		/// <summary>
		/// Copies the elements of the collection into another collection, which grows to take
		/// them, starting at a particular index.
		/// </summary>
		/// <param name="array">The collection that is the destination of the elements copied from collection.</param>
		/// <param name="index">The zero-based index in array at which copying begins.</param>
		public void CopyTo(BluetoothDeviceCollection array, int index)
		{
			array.devices.InsertRange(index, this.devices);
		}

		/// <summary>
		/// Gets the number of elements contained in the collection.
		/// </summary>
	    public int Count
	    {
		    get { return this.devices.Count; }
	    }

		/// <summary>
		/// Gets a value indicating whether access to the collection is synchronized (thread-safe).
		/// </summary>
	    public bool IsSynchronized
	    {
		    // A plain ArrayList reports false here, so callers sharing the collection across
		    // threads must lock SyncRoot themselves.
		    get { return this.devices.IsSynchronized; }
	    }

		/// <summary>
		/// Gets an object that can be used to synchronize access to the collection.
		/// </summary>
	    public object SyncRoot
	    {
		    get { return this.devices.SyncRoot; }
	    }

	    /// <summary>
	    /// Changing the collection during enumeration makes the enumerator throw
	    /// InvalidOperationException.
	    /// </summary>
	    public IEnumerator GetEnumerator()
	    {
		    return this.devices.GetEnumerator();
	    }

		#endregion

		#region IList Members

		/// <summary>
		/// Satisfies IList; no type check is made, so any object can be stored.
		/// </summary>
		public int Add(object value)
		{
			return this.devices.Add(value);
		}

		/// <summary>
		/// Adds a type-safe device info to the collection
		/// </summary>
		/// <param name="value">device to add</param>
		/// <returns>index of where device was added</returns>
		public int Add(BluetoothDevice value)
		{
			return this.devices.Add(value);
		}

		/// <summary>
		/// Clear out all devices in collection
		/// </summary>
	    public void Clear()
	    {
		    this.devices.Clear();
	    }

		/// <summary>
		/// Matches by Equals and returns -1 when the value is absent.
		/// </summary>
		public int IndexOf(object value)
		{
			return this.devices.IndexOf(value);
		}

		public int IndexOf(BluetoothDevice value)
		{
			return this.devices.IndexOf(value);
		}

		public bool Contains(object value)
		{
			return this.devices.Contains(value);
		}

		public bool Contains(BluetoothDevice value)
		{
			return this.devices.Contains(value);
		}

		public void Insert(int index, object value)
		{
			this.devices.Insert(index, value);
		}

		public void Insert(int index, BluetoothDevice value)
		{
			this.devices.Insert(index, value);
		}

		/// <summary>
		/// Removes only the first match and does nothing when the value is absent.
		/// </summary>
		public void Remove(object value)
		{
			this.devices.Remove(value);
		}

		public void Remove(BluetoothDevice value)
		{
			this.devices.Remove(value);
		}

		/// <summary>
		/// Throws ArgumentOutOfRangeException unless 0 &lt;= index &lt; Count.
		/// </summary>
		public void RemoveAt(int index)
		{
			this.devices.RemoveAt(index);
		}

	    public bool IsFixedSize
	    {
		    get { return this.devices.IsFixedSize; }
	    }

	    public bool IsReadOnly
	    {
		    get { return this.devices.IsReadOnly; }
	    }

	    /// <summary>
	    /// Returns object, so callers must cast to BluetoothDevice.
	    /// </summary>
	    public object this[int index]
	    {
		    get { return this.devices[index]; }
		    set { this.devices[index] = value; }
	    }

		#endregion
	}
	#endregion


}
