/*
 * Wraps an ArrayList of reader entries behind the non-generic IList interface and forwards every
 * member to it. The ReaderInfo overloads call the same ArrayList methods as the object overloads,
 * so they add no type check. The object overloads accept any value. Only code in the same assembly
 * can create one, because the constructor is internal.
 */
using System;
using System.Collections;

namespace solrilin.minicooper.reader
{
    /// <summary>
    /// A collection of RFReaders
    /// </summary>
    public class RFReaderCollection : IList
    {
        private ArrayList devices;

        internal RFReaderCollection()
	    {
            devices = new ArrayList();
	    }

        /// <summary>
        /// Copies into an existing array starting at index. Unlike the RFReaderCollection overload,
        /// the destination must already have room, or ArrayList throws.
        /// </summary>
        public void CopyTo(Array array, int index)
        {
            devices.CopyTo(array, index);
        }

        /// <summary>
        /// Inserts the readers into the target collection at index; the target grows to take them.
        /// </summary>
        public void CopyTo(RFReaderCollection array, int index)
        {
            // Items already in the target at or after index shift right. Index may equal the
            // target's Count, which appends.
            array.devices.InsertRange(index, devices);
        }

        public int Count
        {
            get
            {
                return devices.Count;
            }
        }
        
        public bool IsSynchronized 
        {
            get 
            {
                return devices.IsSynchronized;
            }
        }

        /// <summary>
        /// Callers sharing the collection across threads must lock on SyncRoot, since a plain new
        /// ArrayList is not synchronized.
        /// </summary>
        public object SyncRoot
        {
            get
            {
                return devices.SyncRoot;
            }
        }

        /// <summary>
        /// Enumerates the live list, so adding or removing during enumeration makes the enumerator
        /// throw.
        /// </summary>
        public IEnumerator GetEnumerator() 
        {
            return devices.GetEnumerator();
        }

        public int Add(object value)
        {
            // Returns the new item's index, which equals Count before the add.
            return devices.Add(value);
        }

        public int Add(ReaderInfo value)
        {
            return devices.Add(value);
        }

        public void Clear()
        {
            devices.Clear();
        }

        public int IndexOf(object value)
        {
            return devices.IndexOf(value);
        }

        public int IndexOf(ReaderInfo value)
        {
            return devices.IndexOf(value);
        }

        public bool Contains(object value)
        {
            return devices.Contains(value);
        }

        public bool Contains(ReaderInfo value)
        {
            return devices.Contains(value);
        }

        public void Insert(int index, object value)
        {
            devices.Insert(index, value);
        }

        public void Insert(int index, ReaderInfo value)
        {
            devices.Insert(index, value);
        }

        public void Remove(object value)
        {
            devices.Remove(value);
        }

        public void Remove(ReaderInfo value)
        {
            devices.Remove(value);
        }

        public void RemoveAt(int index)
        {
            devices.RemoveAt(index);
        }

        public bool IsFixedSize 
        {
            get
            {
                return devices.IsFixedSize;
            }
        }
        
        public bool IsReadOnly
        {
            get
            {
                return devices.IsReadOnly;
            }
        }

        /// <summary>
        /// An index outside 0 to Count-1 throws ArgumentOutOfRangeException from the ArrayList.
        /// </summary>
        public object this[int index]
        {
            get
            {
                return devices[index];
            }
            set
            {
                devices[index] = value;
            }
        }
    }
}
