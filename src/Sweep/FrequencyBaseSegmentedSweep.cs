using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml;
using System.Windows.Forms;

using ObneTec;
using ObneTec.Sweep;
using ObneTec.VNAException;
using VallaLio.Impl.ActionClass;

namespace VallaLio.Impl.Sweep
{
	[Serializable()]
	class FrequencyBaseSegmentedSweep : SegmentedSweepBase, IFreqBasedSegmentedSweep,ISerializable
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="chanNum"></param>
		/// <param name="min"></param>
		/// <param name="max"></param>
		public FrequencyBaseSegmentedSweep(ObneTec.MTEnum.ChannelEnum chanNum, double min, double max, IIApplicationAccessPoint accessPt)
			: base(chanNum, min, max, accessPt)
		{
		}

		/// <summary>
		/// Constructor used when doing serialization
		/// </summary>
		/// <param name="info">store serialized data</param>
		/// <param name="context">streaming context used for serialization</param>
		protected FrequencyBaseSegmentedSweep(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			//restore the class variable that are not restored by the base class
			try
			{
				// A stream without this key leaves the default frequency display mode and is only
				// logged.
				isFrequencyDisplayMode = info.GetBoolean("IsFrequencyBase");
			}
			catch (Exception exp)
			{
				MtELWrapper.WriteErrorToEventLog("error in Serialization of FrequencyBaseSegmentedSweep.", exp);
			}
		}

		/// <summary> 
		/// populates a SerializationInfo with the data needed to serialize the target object
		/// </summary>
		/// <param name="info">the SerializationInfo to populate with data</param>
		/// <param name="context">the destination for this serialization</param>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			try
			{
				base.GetObjectData(info, context);

				//class variables that are in need to be serilizable
				info.AddValue("IsFrequencyBase", isFrequencyDisplayMode);
			}
			catch (Exception exp)
			{
				MtELWrapper.WriteErrorToEventLog("error in GetObjectData of FrequencyBaseSegmentedSweep.cs", exp);
			}
		}

		//Event handler for datachanaged
		[NonSerialized]
		EventHandler<ThreeParamEventArgs<bool>> m_IsFrequencyBasedDisplayModeChangedEvent;
		public event EventHandler<ThreeParamEventArgs<bool>> IsFrequencyBasedDisplayModeChangedEvent
		{
			add { m_IsFrequencyBasedDisplayModeChangedEvent += value; }
			remove { m_IsFrequencyBasedDisplayModeChangedEvent -= value; }
		}

		/// <summary>
		/// Holds the way data is display - frequency or index base
		/// </summary>
		bool isFrequencyDisplayMode = true;

		//Event handler for datachanaged
		EventHandler<ThreeParamEventArgs<double>> m_StartFreqChangedEvent;
		public event EventHandler<ThreeParamEventArgs<double>> StartFreqChangedEvent
		{
			add { m_StartFreqChangedEvent += value; }
			remove { m_StartFreqChangedEvent -= value; }
		}

		//Event handler for datachanaged
		EventHandler<ThreeParamEventArgs<double>> m_StopFreqChangedEvent;
		public event EventHandler<ThreeParamEventArgs<double>> StopFreqChangedEvent
		{
			add { m_StopFreqChangedEvent += value; }
			remove { m_StopFreqChangedEvent -= value; }
		}

		/// <summary>
		/// Segmented SweepType
		/// </summary>
		public override ObneTec.MTEnum.SegSweepType SegmentedSweepType
		{
			get { return ObneTec.MTEnum.SegSweepType.FrequencyBased; }
		}

		/// <summary>
		/// Start Frequency of the first segment
		/// </summary>
		public double StartFreqOfFirstSeg
		{
			// Reading this needs a generated frequency list. StopFreqOFLastSeg likewise needs
			// TotalNumPoints to match that list.
			get { return FreqList[0]; }
		}

		public double StartFreqOfFirstActiveSeg
		{
			// GetFirstActiveSeg and GetLastActiveSeg select which segments bound the active range.
			get { return Segments[GetFirstActiveSeg()].StartFreq; }
		}
		/// <summary>
		/// Stop freq of last segment
		/// </summary>
		public double StopFreqOFLastSeg
		{
			get { return FreqList[TotalNumPoints - 1]; }
		}

		/// <summary>
		/// The Last active point of the last Active segment,
		/// </summary>
		public double StopFreqOfLastActiveSeg
		{
			get { return Segments[GetLastActiveSeg()].StopFreq; }
		}


		/// <summary>
		/// StartFreq
		/// </summary>
		public double StartFreq
		{
			get { return this.startFreq; }
			set
			{
				try
				{
					double startFreqOfFirstSeg = StartFreqOfFirstSeg;

					//check to see if the start freq is less that the minmum freq
					if (value < startFreqOfFirstSeg)
					{
						startFreq = startFreqOfFirstSeg;
					}
					else
					{
						// The requested start is snapped to the nearest point of the frequency
						// list through fullFreqIndex, so startFreq always holds an actual sweep
						// point rather than the raw value.
						int indexVal = ActionHelper.FindClosestValue(value, false, false, freqList, fullFreqIndex);
						double actualStartFreq = freqList[indexVal];

						if (actualStartFreq > this.stopFreq)
						{
							// When the snapped start passes the stop, the stop moves to the next
							// point. If the next index entry is the -1 end marker, the stop lands
							// on the same point as the start.
							if (fullFreqIndex[indexVal + 1] == -1)
							{
								this.stopFreq = freqList[indexVal];
							}
							else
							{
								this.stopFreq = freqList[indexVal + 1];
							}
						}

						this.startFreq = actualStartFreq;
					}
				}
				catch (VNAArgumentException vnaExp)
				{
					// rethrow the customer specific exception to the caller
					throw vnaExp;
				}
				catch (Exception exp)
				{
					MtELWrapper.WriteErrorToEventLog("Error in setting StartFreq of FreqBaseSegmented Sweep.", exp);
				}
				finally
				{
					//informing our client the new start freq
					if (m_StartFreqChangedEvent != null)
					{
						m_StartFreqChangedEvent(this, new ThreeParamEventArgs<double>(this.startFreq));
					}

					//sets the range of change so the system can adjust the data 
					//array to the appropriate start and stop freq.
					this.SetRangeChangeAction();

				}
			}
		}

		/// <summary>
		/// StopFreq
		/// </summary>
		public double StopFreq
		{
			get { return this.stopFreq; }
			set
			{
				try
				{
					double stopFreqOfLastSeg = StopFreqOFLastSeg;

					//check to see if the stop freq exceed the max freq
					if (value > stopFreqOfLastSeg)
					{
						stopFreq = stopFreqOfLastSeg;
					}
					else
					{
						int indexVal = ActionHelper.FindClosestValue(value, false, false, freqList, fullFreqIndex);
						double actualStopFreq = freqList[indexVal];

						if (actualStopFreq < startFreq)
						{
							// A snapped stop below the start pulls the start back one point. For
							// example, indexVal 5 sets the start to freqList[4]. Index 0 or 1 goes
							// to the else branch instead, where start and stop collapse onto the
							// same point.
							if (indexVal - 1 > 0)
							{
								this.startFreq = freqList[indexVal - 1];
							}
							else
							{
								this.stopFreq = freqList[indexVal];
								this.startFreq = freqList[indexVal];
							}
						}

						// The stop is assigned only after any start adjustment, so the start is
						// settled before the new stop is stored.
						stopFreq = actualStopFreq;
					}
				}
				catch (VNAArgumentException vnaExp)
				{
					throw vnaExp;
				}
				catch (Exception exp)
				{
					MtELWrapper.WriteErrorToEventLog("Error in setting StopFreq of FreqBaseSegmented Sweep.", exp);
				}
				finally
				{
					//informing our client the new stop freq
					if (m_StopFreqChangedEvent != null)
					{
						// The stop-change event and the range action fire on every assignment,
						// including clamped and failed ones.
						m_StopFreqChangedEvent(this, new ThreeParamEventArgs<double>(this.stopFreq));
					}

					//sets the range of change so the system can adjust the data 
					//array to the appropriate start and stop freq.
					this.SetRangeChangeAction();
				}
			}
		}


		#region SweepSegmentationBase Abstract methods

		/// <summary>
		/// Add seg at the end of the list (end of add and delete). The add in between will use 
		/// its own algorithm
		/// </summary>
		/// <param name="segment"></param>
		/// <param name="segNum"></param>
		/// <param name="assignNumPoints"></param>
		protected override bool AddSegmentAtEnd(ref FrequencySweepSegment segment, int segNum, int assignNumPoints)
		{
			//frequency difference of 10.
			bool retVal = true;

			//get the stop freq of the last segment
			FrequencySweepSegment lastSegment = (FrequencySweepSegment)Segments[segNum - 1];
			// The new segment starts 10 Hz above the previous stop and spans 10 Hz. For example, a
			// last stop of 1e9 gives a new segment from 1e9+10 to 1e9+20.
			segment = new FrequencyBaseSweepSegment((SegmentedSweepBase)this, (uint)(segNum + 1), lastSegment.StopFreq + 10.0, lastSegment.StopFreq + 20.0, assignNumPoints, 2,  lastSegment, (MTEnum.NIVNAModel)this.SysCtrl.RENROTIXModel,ChannelComponents);
			segment.PrevSegment = lastSegment;
			lastSegment.NextSegment = segment;
			segment.NextSegment = null;
			// The stop is assigned before the start, the same order used for the range in
			// FinalizeRecallTable.
			double tempV = lastSegment.StopFreq + 10.0;
			segment.StopFreq = tempV + 10.0;
			segment.StartFreq = tempV;

			//setting the flag to max out freq
			NeedToSetRangeToMax = true;
			return retVal;
		}


		/// <summary>
		/// This function adds a segment in between the segNumber and segnumber - 1
		/// </summary>
		/// <param name="segment">the new segement to be added</param>
		/// <param name="segNum">seg number where the new seg will be created</param>
		/// <param name="numPoints">number of points to be given to the new seg.</param>
		protected override bool AddInBetweenSeg(ref FrequencySweepSegment segment, int segNum, int assignNumPoints)
		{
			bool isSuccessful = false;
			//create new blank seg
			segment = new FrequencyBaseSweepSegment((SegmentedSweepBase)this, (uint)(segNum + 1), (MTEnum.NIVNAModel)SysCtrl.RENROTIXModel, ChannelComponents);

			//check to see if you can add between segment
			FrequencySweepSegment leftSeg = (FrequencySweepSegment)Segments[segNum - 1];
			FrequencySweepSegment rightSeg = (FrequencySweepSegment)Segments[segNum];

			// The new segment occupies 10 to 20 Hz above the left stop, so it needs a gap of at
			// least 20.1 to stay below the right start. For example, a left stop of 100 and a
			// right start of 125 give a new segment of 110 to 120. Otherwise the method returns
			// false and leaves the blank segment in the out parameter.
			if ((rightSeg.StartFreq - leftSeg.StopFreq) >= 20.1)
			{
				segment = new FrequencyBaseSweepSegment((SegmentedSweepBase)this,
														(uint)segNum,
														leftSeg.StopFreq + 10.0,
														leftSeg.StopFreq + 20.0,
														assignNumPoints,
														2,
														leftSeg,
														(MTEnum.NIVNAModel)this.SysCtrl.RENROTIXModel,
														ChannelComponents);
				// The segment is linked into the chain in both directions so that neighbour walks
				// find it.
				segment.PrevSegment = leftSeg;
				segment.NextSegment = rightSeg;
				leftSeg.NextSegment = segment;
				rightSeg.PrevSegment = segment;
				isSuccessful = true;
			}
			return isSuccessful;
		}
		/// <summary>
		/// remove points from the frequency index. This is done by eiher
		/// removing the first point or the last point.
		/// </summary>
		protected override void RemoveUnneededItemFromFreqIndex()
		{

			// Start and stop are mapped back to positions in freqList. The loop below then trims
			// freqIndex so it keeps only the entries between those positions.
			int indexForStartFreq = ActionHelper.FindClosestValue(startFreq, false, false, freqList, fullFreqIndex);
			int indexForStopFreq = ActionHelper.FindClosestValue(stopFreq, false, false, freqList, fullFreqIndex);

			//check to see if there is a problem with the rounding and that there
			//is only one segment
			if ((indexForStartFreq == indexForStopFreq) && (this.TotalNumPoints == 2))
			{
				indexForStartFreq = 0;
				indexForStopFreq = 1;
			}

			int removeFromFirstIndex = 0;
			int removeToSecondIndex = 0;

			bool foundFirstDeletion = false;
			bool foundSecondDeletion = false;

			//populating the indexs
			int i = 0;
			for (; i < freqIndex.Count; i++)
			{
				// freqIndex is terminated by a -1 entry, and the scan stops there.
				if (freqIndex[i] == -1)
					break;

				if ((freqIndex[i] == indexForStartFreq) && !foundFirstDeletion)
				{
					foundFirstDeletion = true;
					removeFromFirstIndex = i;

				}
				if ((freqIndex[i] >= indexForStopFreq) && !foundSecondDeletion)
				{
					foundSecondDeletion = true;
					removeToSecondIndex = i;

				}

				if (foundFirstDeletion && foundSecondDeletion)
				{
					break;
				}
			}

			// Count - 2 is the last real entry, because the final slot holds the -1 end marker.
			int lastIndex = freqIndex.Count - 2;
			//if the first and second deletions are not found check to see
			//if the new startFreq or stopFreq exceed the the current list
			//then set it to the min or max freq index	
			if (!foundFirstDeletion && !foundSecondDeletion)
			{
				// Neither bound matched an entry, so the range lies wholly outside the current
				// index. The violated bound is pulled to the first or last indexed point, and its
				// listeners are told.
				if (indexForStopFreq < freqIndex[0])
				{
					this.stopFreq = freqList[freqIndex[0]];

					//used to inform our client of the newly modified stopfreq
					if (m_StopFreqChangedEvent != null)
					{
						m_StopFreqChangedEvent(this, new ThreeParamEventArgs<double>(this.stopFreq));
					}
				}
				else if (indexForStartFreq > freqIndex[lastIndex])
				{
					this.startFreq = freqList[freqIndex[lastIndex]];

					//used to inform our client of the newly modified start freq
					if (m_StartFreqChangedEvent != null)
					{
						m_StartFreqChangedEvent(this, new ThreeParamEventArgs<double>(this.startFreq));
					}
				}
			}
			else
			{
				//this attempt to check the first to cases where the user switch the 
				//StartFreq and the Stop freq to the same segment.
				if (indexForStopFreq == indexForStartFreq)
				{
					//only if two deletes have been affirmed
					if (foundSecondDeletion)
					{
						// Start and stop are on the same point, so the index shrinks to that
						// single entry plus the end marker.
						freqIndex.Clear();
						freqIndex.Add((int)indexForStopFreq);
						freqIndex.Add(-1);
					}
				}
				else
				{
					//delete the last portion of the index;
					if (removeToSecondIndex <= lastIndex)
					{
						if (foundSecondDeletion)
						{
							if (indexForStopFreq == freqIndex[removeToSecondIndex])
							{
								if (lastIndex > removeToSecondIndex)
								{
									int delFrom = removeToSecondIndex + 1;
									// The stop matched exactly, so everything after it up to the
									// marker is dropped. For example, with removeToSecondIndex 3
									// and lastIndex 6, entries 4 to 6 go.
									freqIndex.RemoveRange(delFrom, lastIndex - removeToSecondIndex);
								}
							}
							else
							{
								// The stop fell between entries, so the cut starts one entry
								// earlier. When that would be entry 0, the cut starts at the
								// matched entry instead.
								int currentDelPt = removeToSecondIndex - 1;

								if (currentDelPt == 0)
								{
									freqIndex.RemoveRange(removeToSecondIndex, lastIndex - currentDelPt);
								}
								else
								{
									freqIndex.RemoveRange(currentDelPt, lastIndex - currentDelPt + 1);
								}
							}
						}
					}
					//removing excess before our calculated point
					if (removeFromFirstIndex != 0)
					{
						freqIndex.RemoveRange(0, (int)removeFromFirstIndex);
					}
				}
			}

			//resetting the end of the list
			freqIndex[freqIndex.Count - 1] = -1;

		}

		/// <summary>
		/// Help function CreateInitialSeg. This function only get used when an
		/// object is created.
		/// </summary>
		/// <param name="min">freq min</param>
		/// <param name="max">freq max</param>
		protected override void CreateInitialSeg(double min, double max, IIApplicationAccessPoint accessPt)
		{
            FrequencySweepSegment seg;
            // PNA and LPTRX models use the given maximum. Other models fix the initial stop at
            // 1e10 Hz. Both start with 15 points.
            if (SysCtrl.RENROTIXModel == ObneTec.MTEnum.RENROTIXModel.PNA || SysCtrl.RENROTIXModel == ObneTec.MTEnum.RENROTIXModel.LPTRX)
            {
                seg = new FrequencyBaseSweepSegment(this, 1, min, max, 15, 2, (MTEnum.NIVNAModel)SysCtrl.RENROTIXModel, accessPt);
            }
            else
            {
                seg = new FrequencyBaseSweepSegment(this, 1, min, 10000000000.0, 15, 2, (MTEnum.NIVNAModel)SysCtrl.RENROTIXModel, accessPt);
            }
            //add in the seg to the segment list
            Segments.Add(seg);
            //setting the first freq and last freq
            startFreq = seg.StartFreq;
            stopFreq = seg.StopFreq;
			TotalNumPoints = Segments[0].NumPoints;

			//generate seg freq list
			this.NeedToGenerateFreqList = true;
			// The frequency list must exist before the setters below run, because they read
			// FreqList and fullFreqIndex.
			this.GenerateSegFreqList();
			//generated a new freq list, now calculate the indexes
			this.StartFreq = FreqList[0];
			this.StopFreq = FreqList[TotalNumPoints - 1];

		}
		/// <summary>
		/// Override the base method. .
		/// The function will calculate the index corresponding to the freqList index, and also
		/// adjust the the values corresponding to the index of the freq list.
		/// </summary>
		/// <param name="index"></param>
		internal override void CalcIndividualSegIndex(List<int> index, List<int> displayIndex, int freqStartPt, int startPt, IFrequencySweepSegment seg)
		{
			// A CW segment still fills NonCwNumPoints slots in the full index. It contributes only
			// one display point, the list entry closest to CwFreq, and only when the segment is
			// on.
			if (seg.CwMode)
			{
				int indexInFreqList = freqStartPt;

				int totalDelPt = ((FrequencySweepSegment)seg).NonCwNumPoints + freqStartPt;
				for (indexInFreqList = freqStartPt; indexInFreqList < totalDelPt; indexInFreqList++)
				{
					index[indexInFreqList] = indexInFreqList;
				}
				if (seg.IsOn)
				{
					displayIndex[startPt] = ActionHelper.FindClosestPositionalValue(seg.CwFreq, freqList, freqList.Count - 1);
				}

			}
			else
			{
				int indexInFreqList = freqStartPt;

				int totalDelPt = seg.NumPoints + freqStartPt;

				//since we only popuate the display index we need an index
				int ctrOfPtVisible = startPt;
				int ctrForVisiblePt = ctrOfPtVisible + seg.NumPoints;

				// Every point goes into the full index. Only segments that are on write display
				// positions, starting at startPt.
				for (indexInFreqList = freqStartPt; indexInFreqList < totalDelPt; indexInFreqList++)
				{
					index[indexInFreqList] = indexInFreqList;
					if (seg.IsOn && (ctrOfPtVisible < ctrForVisiblePt))
					{
						displayIndex[ctrOfPtVisible] = indexInFreqList;
					}

					ctrOfPtVisible++;
				}
			}
		}

		/// <summary>
		/// Override the base. meethod. Used to give the sweep segmented the
		/// number points it requires. To multiplex the freq from different segments.
		/// For example Linear segment must split first and last points the others between the
		/// other segment. 
		/// </summary>
		/// <param name="list"></param>
		internal override void CalcIndividualSegFreq(List<double> list, int startPt, IFrequencySweepSegment seg)
		{
			//knowing the start freq the seg that created it will know what type it is
			double tempActStartFreq = ((FrequencySweepSegment)seg).ActualStartFreq;
			double tempActStopFreq = ((FrequencySweepSegment)seg).ActualStopFreq;
			int tempNonCwNumPt = ((FrequencySweepSegment)seg).NonCwNumPoints;

			double startFreqTemp = tempActStartFreq;
			double stepSizeTemp = ((FrequencySweepSegment)seg).ActualStepSize;

			int totalPoint = tempNonCwNumPt + startPt;
			// Points step up by ActualStepSize, and once a value reaches the actual stop it is
			// held there. For example, 1e9 to 2e9 with 3 points and a step of 5e8 gives 1e9, 1.5e9
			// and 2e9.
			for (int i = startPt; i < totalPoint; i++)
			{
				list[i] = startFreqTemp;
				if (startFreqTemp >= tempActStopFreq)
				{
					startFreqTemp = tempActStopFreq;
				}
				else
				{
					startFreqTemp += stepSizeTemp;
				}
			}

			//stop freq resolution effects.
			list[totalPoint - 1] = tempActStopFreq;

		}

		/// <summary>
		/// Override the base. based on rounding the startFreq and stop freq may change slightly
		/// </summary>
		internal override void ComputeNewStartStop()
		{

			double minFreq = StartFreqOfFirstSeg;
			double maxFreq = StopFreqOFLastSeg;

			// After a segment is added, the range is first widened to the full sweep and the flag
			// is cleared so this happens only once.
			if (NeedToSetRangeToMax)
			{
				this.startFreq = minFreq;
				this.stopFreq = maxFreq;
				this.NeedToSetRangeToMax = false;
			}

			// A start at or past the maximum falls back to the last active point. A stop at or
			// below the minimum moves up to the second indexed point, which keeps start below
			// stop.
			if (startFreq < minFreq)
			{
				startFreq = minFreq;
			}
			else if (startFreq >= maxFreq)
			{
				startFreq = FreqList[fullFreqIndex[totalActiveNumPoints - 1]];
			}

			if (stopFreq <= minFreq)
			{
				stopFreq = FreqList[fullFreqIndex[1]];
			}
			else if (stopFreq > maxFreq)
			{
				stopFreq = maxFreq;
			}

			//check to see if the startfreq and stopfreq is outside the segment
			double startOfFirst = StartFreqOfFirstActiveSeg;
			// A range ending before the first active segment, or starting after the last one, is
			// moved onto that segment's nearest indexed point.
			if (stopFreq <= startOfFirst)
			{
				int indexVal = ActionHelper.FindClosestValue(startOfFirst, false, false, freqList, fullFreqIndex);
				stopFreq = FreqList[fullFreqIndex[indexVal]];
			}
			double stopOfLast = StopFreqOfLastActiveSeg;
			if (startFreq >= stopOfLast)
			{
				int indexVal =  ActionHelper.FindClosestValue(stopOfLast, false, false, freqList, fullFreqIndex);
				startFreq = FreqList[fullFreqIndex[indexVal]];
			}
		}

		#endregion

		#region ISegmentedSweep methods

		/// <summary>
		/// Gets set what mode the display mode is in
		/// </summary>
		public bool IsFrequencyBasedDisplayMode
		{
			get { return this.isFrequencyDisplayMode; }
			set
			{
				this.isFrequencyDisplayMode = value;
				
				// The channel's horizontal sweep type is refreshed only when channel components
				// exist.
				if (ChannelComponents != null)
				{
					((Channel)SysCtrl.ChannelCollection[ChannelComponents.ChanNum]).UpdateHorizontalSweepType();
				}

				//send the state to the system
				if (m_IsFrequencyBasedDisplayModeChangedEvent != null)
				{
					m_IsFrequencyBasedDisplayModeChangedEvent(this, new ThreeParamEventArgs<bool>(value, ChannelComponents.ChanNum, MTEnum.ApplicationEnum.VallaTix));
				}
			}
		}

		/// <summary>
		/// Generates the header present in the xml file.
		/// </summary>
		protected override void GenerateHeader(XmlTextWriter w)
		{
			w.WriteStartElement(SegmentTableRoot);

			w.WriteStartAttribute("SweepType");
			w.WriteValue(SegmentedSweepType.ToString());
			w.WriteEndAttribute();

			w.WriteStartAttribute("TotalSegments");
			w.WriteValue(NumSegments);
			w.WriteEndAttribute();

			w.WriteComment("Note all units are in MKS.");
			w.WriteComment("Point is read-Only and is base on the range");

			//write out the display information
			w.WriteStartElement("Display");

			w.WriteStartAttribute("StartRange");
			w.WriteValue(StartFreq);
			w.WriteEndAttribute();

			w.WriteStartAttribute("StopRange");
			w.WriteValue(StopFreq);
			w.WriteEndAttribute();

			w.WriteStartAttribute("Points");
			w.WriteValue(TotalDisplayPoints);
			w.WriteEndAttribute();


			// The XML uses "FreqBase" or "IndexBase", and ReadXMLFile accepts only these two
			// values.
			string tempString = "IndexBase";
			if (IsFrequencyBasedDisplayMode == true)
			{
				tempString = "FreqBase";
			}

			w.WriteStartAttribute("DisplayMode");
			w.WriteValue(tempString);
			w.WriteEndAttribute();
		}

		/// <summary>
		/// Read through the file to get the essential sweep information
		/// </summary>
		/// <param name="info"></param>
		/// <returns></returns>
		internal override bool ReadXMLFile(XmlTextReader r, IISegSweepSetup setup, ref MTEnum.SegSweepType displayType)
		{
			bool retVal = true;



			try
			{
				//get the range and display information
				r.ReadToFollowing("Display");

                setup.StartFreq = Convert.ToDouble(r.GetAttribute("StartRange"));
                setup.StopFreq = Convert.ToDouble(r.GetAttribute("StopRange"));

				string displayMode = r.GetAttribute("DisplayMode");

				//Check to see if the display range is correct
				if (setup.StartFreq > setup.StopFreq)
				{
					throw new VNAArgumentException(ExceptionEnum.BadRangeError, "StartFreq range must be smaller than StopFreq Range.", "GenRange.");
				}

				// The DisplayMode values match those written by GenerateHeader. A missing
				// attribute makes CompareTo throw, so the error is logged and false is returned.
				if (displayMode.CompareTo("FreqBase") == 0)
				{
					displayType = MTEnum.SegSweepType.FrequencyBased;
				}
				else if (displayMode.CompareTo("IndexBase") == 0)
				{
					displayType = MTEnum.SegSweepType.IndexBased;
				}
				else
				{
					throw new VNAArgumentException(ExceptionEnum.BadFreqRange, "DisplayMode is incorrect.", "Invalid.");
				}
				setup.Type = displayType;

				ReadSegmentedList(r, setup);
			}
			catch (VNAArgumentException vnaExp)
			{
				// VNAArgumentException is passed to the caller, while other errors are only
				// logged.
				retVal = false;
				throw vnaExp;
			}
			catch (Exception exp)
			{
				retVal = false;
				MtELWrapper.WriteErrorToEventLog("Error in ReadXMLFile of FrequencyBaseSegmentedSweep.", exp);
			}

			return retVal;
		}

		/// <summary>
		/// Copies over the temp segmented sweep list to the current oject. Also does the
		/// neccessary readjustment of the StartFreq and StopFreqlist
		/// </summary>
		/// <param name="segSetup"></param>
		protected override void FinalizeRecallTable(IISegSweepSetup segSetup)
		{
			// The display mode read from the file is taken only here, once the recall has passed its checks.
			IsFrequencyBasedDisplayMode = (segSetup.Type == MTEnum.SegSweepType.FrequencyBased);
			//copy over the new segment list
			Segments.Clear();
			// Recalled segments are cloned with the instrument model from
			// SysCtrl.RENROTIXModel.
			int tempTotalPoints = 0;

			//cloning the segments only use the initial start and stop
			HelperFunctions.CloneSegmentList(segSetup.Segments, Segments, SegmentedSweepType, ref tempTotalPoints, this, SysCtrl.RENROTIXModel, ChannelComponents);
			TotalNumPoints = tempTotalPoints;

			//generate seg freq list
			this.NeedToGenerateFreqList = true;
			this.GenerateSegFreqList();
			//setting the stop freq first, then the start freq
			StopFreq = segSetup.StopFreq;

			StartFreq = segSetup.StartFreq;
		}

		/// <summary>
		/// Sets the range of the segmented sweep to its maximum
		/// </summary>
		public override void SetRangeToMax()
		{
			StartFreq = freqList[0];
			StopFreq = freqList[TotalNumPoints - 1];
		}
		#endregion

		/// <summary>
		/// Gets the display start freq
		/// </summary>
		public double DisplayStartFreq
		{
			get { return freqList[freqIndex[0]]; }
		}

		/// <summary>
		/// Gets the display stop freq
		/// </summary>
		public double DisplayStopFreq
		{
			// TotalDisplayPoints - 1 is the last display entry before the -1 end marker.
			get { return freqList[freqIndex[TotalDisplayPoints - 1]]; }
		}

		/// <summary>
		/// Check if currently the channel can allow to do an action depending
		/// on the calibration chosen.
		/// </summary>
		/// <returns></returns>
		internal override bool CheckIFAllowDueToCal()
		{
			bool retVal = true;

			// Actions are refused only while a calibration is on, that calibration was taken in
			// segmented sweep, and interpolation is off.
			if (Calibrator.CalStatus && Calibrator.ExistingCal.CalSweepType == MTEnum.SweepTypeEnum.SEGMENTSWEEP && !Calibrator.Interpolation)
			{
				retVal = false;
			}

			return retVal;
		}

		/// <summary>
		/// Checks whether the channel is in the segmented sweep type
		/// </summary>
		/// <returns></returns>
		internal override bool CheckIfChannelInSameTypeSweepType()
		{
			bool retVal = false;

			if (this.ChannelComponents.ApplicationConfiguration.ActiveSweepType == MTEnum.SweepTypeEnum.SEGMENTSWEEP)
			{
				retVal = true;
			}
			return retVal;
		}

		/// <summary>
		/// Set the frequency
		/// </summary>
		/// <param name="newList"></param>
		internal override void SetDiscreteFreqList(List<double> newList)
		{
			//close CAL
			if (CheckIFAllowDueToCal() == false)
			{
				// A calibration that would block the change is switched off before the segments
				// are replaced.
				this.ChannelComponents.TrCalibrator.CalStatus = false;
			}

			Segments.Clear();

			// The segment gets one fewer point than newList holds, and its stop is taken from
			// newList[newNumPt - 1].
			int newNumPt = newList.Count - 1;
			double newStart = newList[0];
			double newStop = newList[newNumPt - 1];

			TotalNumPoints = newNumPt;

			//we only need to create a new SEG since that is the only
			//SEG that will have one number
			FrequencyBaseSweepSegment seg;
			seg = new FrequencyBaseSweepSegment(this,
												1,
												newStart,
												newStop,
												newNumPt,
												2,
                                                (MTEnum.NIVNAModel)SysCtrl.RENROTIXModel,
												ChannelComponents);

			Segments.Add(seg);
			// The segment is marked discrete before the list is generated from newList.
			seg.IsDiscrete = true;

			GenerateDiscreteSegFreqList(newList);

			//recalc index and freqlist
			this.StartFreq = FreqList[0];
			this.StopFreq = FreqList[TotalNumPoints - 1];

			if (ChannelComponents.ApplicationConfiguration.ActiveSweepType != MTEnum.SweepTypeEnum.SEGMENTSWEEP)
			{
				((IApplication)this.SysCtrl.ChannelCollection[ChannelComponents.ChanNum].TransmisionReflection).SweepType = MTEnum.SweepTypeEnum.SEGMENTSWEEP;
			}

            // The list, index, sweep configuration and data buffers all change together, so every
            // dependent piece is refreshed and averaging restarts.
            InformClientOfChange(null, true, ActionBitField.Flag.UpdateFreqList |
								    ActionBitField.Flag.SendFreqList |
                                    ActionBitField.Flag.SendStopSweep |
									ActionBitField.Flag.SendStartSweep |
									ActionBitField.Flag.SendSegSweepConfig |
									ActionBitField.Flag.SendFreqIndex |
									ActionBitField.Flag.ClearDataBuffer |
									ActionBitField.Flag.ReconfigureDataBuffer |
									ActionBitField.Flag.ResetAvgCount|
									ActionBitField.Flag.UpdateRcvrFreqList, true);
		}


		/// <summary>
		/// check to see if the sweep is valid
		/// </summary>
		/// <param name="msStart"></param>
		/// <param name="msStop"></param>
		public override bool CheckIfSweepIsValid(double msStart, double msStop)
		{
			bool successFull = true;

			try
			{
				//boundary check on the full segmented sweep min and max
				double startSwp = StartFreqOfFirstSeg;
				double endSwp = StopFreqOFLastSeg;
				double reqStart = msStart;
				double reqStop = msStop;
				// The check passes only when the requested range covers the whole sweep. For
				// example, a sweep from 1e9 to 2e9 passes with a request of 0.5e9 to 3e9 and fails
				// with 1.5e9 to 3e9.
				if ((startSwp > reqStop) || (endSwp < reqStart))
				{
					successFull = false;
				}
				else if (startSwp < reqStart)
				{
					successFull = false;
				}
				else if (endSwp > reqStop)
				{
					successFull = false;
				}

				if (!successFull)
				{
					//setup for exception
					ChannelComponents.InformClientOfDisplayMessage(this.chanNum, "Freq range of linear segmented sweep is outside of band equation, not allowed at this time.", MTEnum.DisplayInfoType.Error);
					throw new VNAArgumentException(ExceptionEnum.BadRangeError, "Freq range of segmented sweep is outside range of band equation.", "Genrange error.");
				}
			}
			catch (VNAArgumentException exp)
			{
				throw exp;
			}


			return successFull;

		}

		/// <summary>
		/// Checks whether the active sweep type suits this sweep
		/// </summary>
		/// <returns></returns>
		protected override bool IsAppropriateType()
		{
			bool retVal = false;

			if (ChannelComponents.ApplicationConfiguration.ActiveSweepType == MTEnum.SweepTypeEnum.SEGMENTSWEEP)
			{
				retVal = true;
			}
			return retVal;
		}


		/// <summary>
		/// Harmonic sweep state as given by the base
		/// </summary>
		public override bool IsHarmonicSweep
		{
			get { return base.IsHarmonicSweep; }
		}
	}
}
