using System;
using System.IO.Ports;

namespace solrilin.minicooper.util
{
	/// <summary>
	/// This class reprents a curcular queue object. The queue will be
	/// allocated a fixed memeory size and passed to this method.
	/// </summary>
	public class CircularQueue
	{
		private object[] _data;
		private long _writeIndex = 0;
		private long _readIndex = 0;
		private long _items = 0;
		private long _size;
		private bool _full = false;
		private bool _empty = true;
		private bool _overwrite = true;

		/// <summary>
		/// public constructor to initialize the circular queue.
		/// </summary>
		/// <param name="size">the size of the queue.</param>
		public CircularQueue(long size) {
			// Size must be at least 1, because advance takes the position modulo _size.
			_data = new Object[size];
			_size = size;
		}

		/// <summary>
		/// public accessor for getting the size of the curcular queue 
		/// </summary>
		public long Capacity {
			get { return _size; } 
		}

		/// <summary>
		/// public accessor for getting the number of itmes in the curcular queue
		/// </summary>
		public long Count {
			get { return _items; }
		}

		/// <summary>
		/// public accessor for determining if this queue is empty, ie. no new
		/// itmes.
		/// </summary>
		public bool Empty {
			get { return _empty; }
		}

		
		protected bool Full {
			get { return _full; }
		}

		/// <summary>
		/// public accessor for setting the overwrite flag.  If this flag is set
		/// adding items to the queue that is full will cause the oldest item
		/// to be discarded.  If this flag is not set than the queue will 
		/// simply not accept new itms.
		/// </summary>
		public bool Overwrite {
			set { _overwrite = value; }
		}

		///<summary>
		/// public method for adding an item to the queue.
		/// </summary>
		/// <param name="item">the item to be added.</param>
		/// <returns>True if successful.  False if the item cannot be added.</returns> 
		public bool add(object item) {
			bool retValue = false;
			if(!Full) {
				_data[_writeIndex] = item;
                _items++;
				// Full is set once the next write slot would reach the read slot, that is when the
				// queue holds size items.
				_full = ((_writeIndex + 1) % _size == _readIndex);
				_empty = false;
				_writeIndex = advance(_writeIndex);
				retValue = true;
			}
			else {
				if(_overwrite) {
					// When overwriting, the new item takes the slot of the oldest one, and the read
					// position moves on with the write position to the next oldest. The queue stays
					// full and Count stays at Capacity.
					_data[_writeIndex] = item;
					_writeIndex = advance(_writeIndex);
					_readIndex = _writeIndex;
		            retValue = true;
				}
			}
			return retValue;
		}

		///<summary>
		/// public method for removing the oldest item from the queue.
		/// </summary>
		/// <returns>the oldest item in the queue list that 
		/// has not yet been read. Returns null if teh queue has been emptied.
		/// </returns>
		public object remove() {
			object obj = null;
			if(!Empty) {
				obj = _data[_readIndex];
				_items -= 1;
				// Empty is set once the read position reaches the write position.
				_empty = ((_readIndex + 1) % _size == _writeIndex);
				_full = false;
				_readIndex = advance(_readIndex);
			}
			return obj;
		}

		///<summary>
		/// public function for peeking at the current "oldest" item in the queue
		/// without actually removing it.  This object will remain the one at the 
		/// head of the queue.
		/// </summary>
		/// <returns>the oldest item in the queue list that 
		/// has not yet been seen. Returns null if there are no items in the 
		/// queue.
		/// </returns>
		public object peek() {
			object obj = null;
			if(!Empty) {
				obj = _data[_readIndex];
			}
			return obj;
		}

		///<summary>
		/// public function for peeking at the current "youngest" item in the queue
		/// without actually removing it.
		/// </summary>
		/// <returns>the newest item in the queue list. 
		/// </returns>
		public object peekLast()
		{
			object obj = null;
			if(!Empty)
			{
				long index = _readIndex;
				// Walks from the oldest item, Count - 1 steps along, with wrap; for example read
				// 3, count 2, size 4 gives slot 0.
				for(long l = 0;l < _items - 1;l++)
				{
					index = advance(index);
				}
				obj = _data[index];
			}
			return obj;
		}

		/// <summary>
		/// Advance the index taking into consideration the wrap issues.
		/// </summary>
		/// <param name="position">the position to increment</param>
		/// <returns>The new position.</returns>
		private long advance(long position) {
			position = (position + 1) % _size;
			return position;
		}
	}
} // end namespace
