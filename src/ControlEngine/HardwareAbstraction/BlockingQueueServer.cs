/*
 * Runs a set of background worker threads that each block on a shared BlockingQueue until a
 * producer calls Enqueue, then do one unit of hardware work per wake-up. In trace mode a worker
 * waits through DequeueTraceData for its channel and then calls the state controller's OnRun for
 * that channel; otherwise it waits through Dequeue and flushes the DSP info queue of the Vesuvius
 * or Krakatoa hardware object. The hardware object is handed to both the server and its queue, so
 * both derive the same model. GetObjectReadyForGC shuts the queue down and joins the started
 * threads.
 */
using System;
using System.Threading;
using ObneTec.MTEnum;
using VallaLio.Impl.HardwareAbstraction;

namespace VallaLio.Impl.ControlEngine.HardwareAbstraction
{
	/// <summary>
	/// Summary description for QueueServer.
	/// </summary>
	public class BlockingQueueServer
	{
		private Thread[] threads;
		private BlockingQueue queue = new BlockingQueue();
		/// <summary>
		/// Volatile because workers read it on every loop pass; a change takes effect only after a
		/// worker's current blocking dequeue returns.
		/// </summary>
		private volatile bool isTraceDataQueue = true;
		private volatile bool isContinue = true;
		/// <summary>
		/// Stays NIVNA_UNKNOWN until a Vesuvius or Krakatoa object is assigned; assigning any other
		/// type keeps the previous value.
		/// </summary>
		private NIVNAModel m_NIVNAModel = NIVNAModel.NIVNA_UNKNOWN;
		private IHardwareAbstraction hamClass;
		internal IHardwareAbstraction HamClass
		{
			get
			{
				return hamClass;
			}
			set
			{
				hamClass = value;
				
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
		private Exception dummyExceptionBucket = null;
		/// <summary>
		/// Incremented once per started thread; GetObjectReadyForGC joins that many entries of
		/// threads.
		/// </summary>
		private int numThreads = 0;

		internal BlockingQueueServer(IHardwareAbstraction hamClass)
		{
			this.HamClass = hamClass;
			queue.HamClass = hamClass;
			if(hamClass is HardwareAbstractionClassVesuvius )
			{
				m_NIVNAModel = NIVNAModel.NIVNA_VESUVIUS;
			}
			else if (hamClass is  HardwareAbstractionClassKrakatoa)
			{
				m_NIVNAModel = NIVNAModel.NIVNA_KRAKATOA;
			}
			return;
		}
		
		/// <summary>
		/// Sets the server and its queue together so both derive their model from the same hardware
		/// object.
		/// </summary>
		internal void SetHamClass(IHardwareAbstraction hmClass)
		{
			this.HamClass = hmClass;
			queue.HamClass = hmClass;
		}

		public bool IsContinue
		{
			get
			{
				return isContinue;
			}
			set
			{
				isContinue = value;
			}
		}

		public bool IsTraceDataQueue
		{
			get
			{
				return isTraceDataQueue;
			}
			set
			{
				isTraceDataQueue = value;
			}
		}

		public object DequeueTraceData(ChannelEnum channel)
		{
			return queue.DequeueTraceData(channel, hamClass);
		}
				
		/// <summary>
		/// The enqueued object is never inspected by the loop; its presence and the event set by
		/// Enqueue are what let one waiting worker proceed.
		/// </summary>
		public void Enqueue()
		{
			queue.Enqueue(new object());
		}

		public void Run(int serverThreadCount, ChannelEnum channel)
		{
			threads = new Thread[serverThreadCount];
			for (int i=0; i< serverThreadCount; i++)
			{
				threads[i] = new 
					Thread(new ParameterizedThreadStart(ThreadLoop),4*1024*1024);
				int getHash = Thread.CurrentThread.GetHashCode();
				// The hash code is taken from the calling thread, so every thread made in one call
				// gets the same name.
				threads[i].Name = channel.ToString() + getHash.ToString();
				threads[i].IsBackground = true;
				ChannelTaskInfo ctInfo = 
					new ChannelTaskInfo(null, channel);
				threads[i].Start(ctInfo);
				numThreads ++;
			}
		}

		public void Run(int serverThreadCount)
		{				             
			threads = new Thread[serverThreadCount];
			for (int i=0; i< serverThreadCount; i++)
			{
				threads[i] = new Thread(new ParameterizedThreadStart(ThreadLoop));
				threads[i].Name = "DSP info thread" + Thread.CurrentThread.GetHashCode();
				threads[i].IsBackground = true;
				ChannelTaskInfo ctInfo = 
					new ChannelTaskInfo(null, ChannelEnum.CHAN_1);
				threads[i].Priority = ThreadPriority.Normal;
				threads[i].Start(ctInfo);

				numThreads ++;
			}
		}


		private void ThreadLoop(Object threadContext)
		{
			ChannelTaskInfo ThreadChannelTaskIndex = (ChannelTaskInfo) threadContext;
			 // Both branches block first, so a cleared IsContinue is seen only after the next
			 // wake-up.
			 while (IsContinue)
			{
				if(IsTraceDataQueue)
				{
					queue.DequeueTraceData(ThreadChannelTaskIndex.ChannelIndex, hamClass);
					this.HamClass.GetStateController().OnRun(ThreadChannelTaskIndex.ChannelIndex);
				}
				else
				{
					queue.Dequeue();
					if(m_NIVNAModel == NIVNAModel.NIVNA_VESUVIUS)
					{   
						(hamClass as HardwareAbstractionClassVesuvius).FlushDspInfoQueue();					
					}
					else if(m_NIVNAModel == NIVNAModel.NIVNA_KRAKATOA)
					{
						(hamClass as HardwareAbstractionClassKrakatoa).FlushDspInfoQueue();					
					}
					else
					{
						// Reached when no Vesuvius or Krakatoa object has been assigned; the
						// exception is thrown on the worker thread.
						throw new Exception("Unidentified mode detected in the ThreadLoop of the Blocking Queue server");
					}
				}
			}			
		}
		
		public void GetObjectReadyForGC()
		{
			try
			{
				if (queue != null)
				{
					// ShutDown empties the queue and sets the event, letting a blocked worker
					// return from its wait.
					queue.ShutDown();
					for(int i=0; i< numThreads; i++)
					{
						threads[i].Join();
					}
				}
			}
			catch(Exception e0)
			{
				// The exception is kept in the field rather than propagated to the caller.
				dummyExceptionBucket = e0;
			}
		}


	}
}
