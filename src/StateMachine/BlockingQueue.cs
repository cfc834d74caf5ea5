using System;
using System.Collections;
using System.Threading;

namespace VallaLio.Impl.StateMachine
{
	/// <summary>
	/// A blocking queue class guaranteed to be thread safe.
	/// Wraps an underlying queue protected with a single mutex.
	/// </summary>

	public class BlockingQueue: Queue
	{
	
		/// <summary>
		/// capacity of the underlying array
		/// </summary>
		protected int capacity = 32;
		
		/// <summary>
		/// growth factor of the underlying array
		/// </summary>
		protected float growth = 2.0f;

		/// <summary>
		/// set once Close has been called; Dequeue no longer waits on an empty queue
		/// </summary>
		private bool closed = false;
			
		/// <summary>
		///  Default constructor
		/// </summary>

		public BlockingQueue(): base()
		{
		}  
		
		/// <summary>
		/// Constructor 
		/// </summary>
		/// <param name="col">The collection object 
		/// to be copied from</param>

		public BlockingQueue(ICollection col): base(col)
		{  
		}
						
		/// <summary>
		/// Constructor 
		/// </summary>
		/// <param name="capacity">capacity of the queue</param>

		public BlockingQueue(int capacity): base(capacity)
		{
			// Capacity and growth are stored so Clone can rebuild the queue with the same
			// arguments. The default and ICollection constructors keep 32 and 2.0.
			this.capacity = capacity;
		}
		
		/// <summary>
		/// Constructor 
		/// </summary>
		/// <param name="capacity">capacity of the queue</param>
		/// <param name="growFactor">growth factor of the queue</param>

		public BlockingQueue(int capacity, float growFactor): base(capacity, growFactor)
		{
			this.capacity = capacity;
			growth = growFactor;
		}
		
		/// <summary>
		/// Destructor for the Blocking Queue Class
		/// </summary>
		 ~BlockingQueue()
		{
			// closing the Queue 
			Close();
		}

		/// <summary>
		/// Gets a value indicating whether
        /// access to the Queue is synchronized (thread safe).
		/// Always true for this queue.</summary>
		/// <value>true</value>

		public override bool IsSynchronized
        {
            get
            {
                return true;
            }
        }

		/// <summary>
		/// Removes all objects from the Queue.
		/// </summary>

		public override void Clear()
		{
			// Clear calls this.Dequeue, which takes SyncRoot again; Monitor locks are re-entrant,
			// so this does not deadlock. The Count > 0 check means Dequeue never has to wait here.
			lock ( SyncRoot )
			{
				while ( base.Count > 0 )
				{
					Dequeue();
				}
			}
		}
		
		/// <summary>
		/// Creates a shallow copy of the <see cref="BlockingQueue"/>. 
		/// </summary>
		/// <returns>a shallow copy of the <see cref="BlockingQueue"/></returns>

		public override object Clone()
		{
			object retVal = null;
			// ToArray takes SyncRoot again on the same thread. q is new and has its own SyncRoot,
			// so its Enqueue locks nothing shared.
			lock ( SyncRoot )
			{
				// create a new blocking queue with same constructor parameters
				BlockingQueue q = new BlockingQueue(capacity, growth);
				// put all existing objects in new queue
				object[] items = ToArray();
				foreach ( object obj in items )
				{
					q.Enqueue(obj);
				}
				retVal = q;
			}
			return retVal;
		}

		/// <summary>
		/// Determines whether the <see cref="BlockingQueue"/>
		/// contains a specific object.
		/// Calls the same method of the underlying queue</summary>
		/// <param name="o">The object to locate in the queue</param>
		/// <returns>true if <paramref name="o"/> is found</returns>

		public override bool Contains(object o)
		{
			bool retVal;
			lock ( SyncRoot)
			{
				retVal = base.Contains(o);
			}
			return retVal;
		}

		/// <summary>
		/// Copies the <see cref="BlockingQueue"/> elements to
		/// an existing one-dimensional <see cref="Array"/>, beginning
		/// copying at the specified index.
		/// Calls the <see cref="Queue.CopyTo"/> method of the 
		/// underlying queue.
		/// </summary>
		/// <param name="array"></param>
		/// <param name="index"></param>

		public override void CopyTo(Array array, int index)
		{
			lock ( SyncRoot )
			{
				base.CopyTo(array, index);
			}
		}

		/// <summary>
		/// Returns an enumerator that iterates thru the queue.
		/// </summary>
		/// <returns></returns>

		public override IEnumerator GetEnumerator()
		{
			IEnumerator retEnum;
			// Only fetching the enumerator is locked. Iteration runs after the lock is released,
			// so a caller that enumerates while other threads enqueue or dequeue has to hold
			// SyncRoot itself.
			lock ( SyncRoot )
			{
				// delegate to underlying queue
				retEnum = base.GetEnumerator();
			}
			return retEnum;
		}

		/// <summary>
		/// Returns the object at the head of the <see cref="BlockingQueue"/>
		/// without removing it from the queue.
		/// </summary>
		/// <returns>object at the head of the queue</returns>

		public override object Peek()
		{
			object retVal;
			// Unlike Dequeue, Peek does not wait. On an empty queue base.Peek throws
			// InvalidOperationException.
			lock ( SyncRoot )
			{
				// delegate to underlying queue

				retVal = base.Peek();
			}
			return retVal;
		}
		
		/// <summary>
		/// Copies the <see cref="BlockingQueue"/> to a new array.
		/// </summary>
		/// <returns>the new array with a copy of elements</returns>

		public override object[] ToArray()
		{
			object[] retArray;
			lock ( SyncRoot )
			{
				// delegate to underlying queue

				retArray = base.ToArray();
			}
			return retArray;
		}
		
		/// <summary>
		/// Closes the queue, releasing all blocked threads.
		/// </summary>

		public void Close()
		{
			// base.Clear empties the storage directly instead of going through the overridden
			// Dequeue. PulseAll then wakes every thread blocked in Dequeue so that each re-checks
			// Count.
			lock ( SyncRoot )
			{
				base.Clear();
				closed = true;
				Monitor.PulseAll(SyncRoot);
			}
		}
		
		/// <summary>
		/// Add an object to the end of the queue.
		/// Calls the same method of the underlying queue.
		/// </summary>
		/// <param name="o">The object to enqueue</param>

		public override void Enqueue(object o)
		{
			// Pulse wakes only one waiting thread, which matches the one item just added.
			lock ( SyncRoot)
			{
				// delegate to underlying queue
				base.Enqueue(o);
				// release other threads
 			   	Monitor.Pulse(SyncRoot);		
			}
			
		}
		
			
		/// <summary>
		/// Dequeues an element from the queue.  Waits for
		/// additional elements if the queue is empty.
		/// Calls the same method of the underlying queue.
		/// Waits for object to appear in the queue.
		/// </summary>
		/// <returns>an element from the queue.</returns>

		public override object Dequeue()
		{
			object o = null;
            lock (SyncRoot)
            {
                // This is a loop rather than an if. Between the pulse and re-acquiring the lock,
                // another thread may take the item, and PulseAll from Close wakes all waiters, so
                // Count must be checked again after every wake.
                while (base.Count == 0 && !closed)
                {
                    // release sync lock, and wait until someone enqueues
                    //  and pulses us
                    Monitor.Wait(this.SyncRoot);
                }

                // delegate to the underlying queue; a queue closed while empty gives null

                if (base.Count > 0)
                {
                    o = base.Dequeue();
                }
            }
			return o;
		}

	}
}
