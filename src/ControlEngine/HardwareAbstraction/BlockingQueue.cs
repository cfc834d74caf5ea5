using System;
using System.Collections;
using System.Threading;
using ObneTec.MTEnum;
using VallaLio.Impl.HardwareAbstraction;

namespace VallaLio.Impl.ControlEngine.HardwareAbstraction
{
	/// <summary>
	/// A blocking queue class guaranteed to be thread safe.
	/// Wraps an underlying array protected with a single mutex.
	/// </summary>
	/// <remarks>
	/// <para>The BlockingQueue derives from the .NET Queue
	/// collection class and adds an extra level of synchronization
	/// in order to make it thread safe as per a normal blocking
	/// queue.</para>
	/// </remarks>

	public class BlockingQueue: Queue
	{
		private IHardwareAbstraction hamClass;
		private Exception dummyExceptionBucket = null;
		
		/// <summary>
		/// AutoResetEvent lets one waiting thread through per Set and then resets itself. Sets made
		/// while nobody waits do not add up, so several Enqueue calls before a reader arrives leave
		/// a single signal.
		/// </summary>
		protected AutoResetEvent availableEvent = new AutoResetEvent(false);
		/// <summary>
		/// capacity of the underlying array
		/// </summary>
		protected int capacity = 32;
		
		/// <summary>
		/// growth factor of the underlying array
		/// </summary>
		protected float growth = 2.0f;

		/// <summary>
		/// This is derived from the runtime type of HamClass. It stays NIVNA_UNKNOWN until a
		/// Vesuvius or Krakatoa object is assigned, and until then Dequeue does not re-arm the event from hardware state.
		/// </summary>
		private NIVNAModel m_NIVNAModel = NIVNAModel.NIVNA_UNKNOWN;
		internal IHardwareAbstraction HamClass
		{
			get
			{
				return hamClass;
			}
			set
			{
				hamClass = value;
				
				// A value of neither type leaves m_NIVNAModel as it was.
				if(hamClass is HardwareAbstractionClassVesuvius )
				{
					m_NIVNAModel = NIVNAModel.NIVNA_VESUVIUS;
				}
				else if (hamClass is  HardwareAbstractionClassKrakatoa)
				{
					m_NIVNAModel = NIVNAModel.NIVNA_KRAKATOA;
				}

			}
		}
			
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
			// ToArray takes SyncRoot again on the same thread, and Monitor allows this. The copy
			// gets its own event, and each q.Enqueue sets it.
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
		/// Calls the same method of the underlying queue
		/// </summary>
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
		/// Add an object to the end of the queue.
		/// Calls the same method of the underlying queue.
		/// </summary>
		/// <param name="o">The object to enqueue</param>

		public override void Enqueue(object o)
		{
			lock ( SyncRoot) 
			{
				// delegate to underlying queue
				base.Enqueue(o);
				// release other threads
				if (base.Count > 0)
				{
					availableEvent.Set();
				}
			}
			
		}
		
			
		/// <summary>
		/// Dequeues an element from the queue.  Waits for
		/// additional elements if the queue is empty.
		/// Calls the same method of the underlying queue.
		/// </summary>
		/// <returns>an element from the queue.</returns>

		public override object Dequeue() 
		{
			object o = null;
			// The wait happens before taking SyncRoot, so Enqueue can take the lock and Set while
			// readers are blocked.
			availableEvent.WaitOne();
		
			lock ( SyncRoot ) 
			{
				// delegate to the underlying queue
				if (this.Count > 0)
				{
					// Count can be zero after the wait, for example after ShutDown or when the
					// event was re-armed from hardware state. In that case o stays null.
					o = base.Dequeue();
				}
				if (base.Count > 0)
				{
					availableEvent.Set();
				}
				// The event is set again while the hardware still reports DSP info data, so the
				// next Dequeue passes the wait even if no Enqueue follows.
				if(m_NIVNAModel == NIVNAModel.NIVNA_VESUVIUS)
				{
					if((HamClass is HardwareAbstractionClassVesuvius) &&
						(HamClass as HardwareAbstractionClassVesuvius).IsGotDspInfoData())
					{
						availableEvent.Set();
					}
				}
				else if(m_NIVNAModel == NIVNAModel.NIVNA_KRAKATOA)
				{
					if((HamClass is HardwareAbstractionClassKrakatoa) &&
						(HamClass as HardwareAbstractionClassKrakatoa).IsGotDspInfoData())
					{
						availableEvent.Set();
					}
				}

			}
			return o;
		}

		/// <summary>
		/// This works like Dequeue, but it re-arms on new data for the given channel. hmClass is
		/// dereferenced under the lock, so it must not be null. The method returns null when woken
		/// with an empty queue.
		/// </summary>
		internal object DequeueTraceData(ChannelEnum channel, IHardwareAbstraction hmClass)
		{
			object retObject = null;
			availableEvent.WaitOne();
		
			lock ( SyncRoot ) 
			{
				// delegate to the underlying queue
				if (this.Count > 0)
				{
					retObject = base.Dequeue();
				}
				if (base.Count > 0)
				{
					availableEvent.Set();
				}
				
				if(hmClass.IsGotNewChannelData(channel))
				{
					availableEvent.Set();
				}
			}
			return retObject;
		}
		
		/// <summary>
		/// Closes the queue, releasing all blocked threads.
		/// </summary>

		public void ShutDown()
		{	
			// Clear drops pending items, and a single Set then releases one blocked reader, which
			// finds Count zero and returns null. Exceptions are kept in a field and never
			// rethrown.
			try 
			{
				lock ( SyncRoot ) 
				{
					base.Clear();
					
					availableEvent.Set();		
				}
			}
			catch(Exception e0)
			{
				dummyExceptionBucket = e0;
			}
		}
	}
}
