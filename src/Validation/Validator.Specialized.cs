/*
 * Range-checks and coerces sweep settings: IF bandwidth is snapped to the nearer step of a
 * per-model ladder and mapped to an enum, segment point counts are capped against a running total,
 * and start, stop, span, center and CW frequencies are clamped. Start and stop are also kept apart
 * from the other end of the sweep. Each Validate runs a check that throws VNAArgumentException,
 * but the coercion sits in a finally block. So the ref result and valSpec.Val are updated even
 * when that exception propagates to the caller. Segmented-sweep validators first derive their
 * limits from neighbouring segments' specs and the sweep's start and stop.
 */
#region

using System;
using ObneTec;
using ObneTec.MTEnum;
using ObneTec.Sweep;
using ObneTec.VNAException;

#endregion

namespace VallaLio.Impl.Validation
{
	[Serializable]
	internal class IFBWNumValidator : RangeValidator<double>
	{
		#region Variables

		private MTEnum.IFBWEnum ifbwEnum;

		#endregion

		#region Properties

		public MTEnum.IFBWEnum IfbwEnum
		{
			get { return ifbwEnum; }
			set { ifbwEnum = value; }
		}

		#endregion

		#region Constructor

		public IFBWNumValidator(ValidationSpec<double> validationSpec) : base(validationSpec)
		{
		}

		#endregion

		#region Functions

		/// <summary>
		/// The bounds are inclusive: val equal to min or max passes, and only values strictly
		/// outside them throw.
		/// </summary>
		public override void Compare(double val, double max, double min)
		{
			if (val.CompareTo(max) > 0 || val.CompareTo(min) < 0)
			{
				throw new VNAArgumentException(ExceptionEnum.RANGE_ERROR, "Out of Range", "IFBW out of range");
			}
		}

		private double GetMid(double min, double max)
		{
			return min + (max - min) / 2.0;
		}

		/// <summary>
		/// Picks the ladder bracket that holds ifbw, either [1,3] or (lo,hi] above it, and lets
		/// GetClosestIFBWValUtility round to one end. Strata uses 1-3-10 steps; other models use
		/// 1-3-5-7-10 steps, up to 1e6. Outside 1..1e6 no branch matches: ifbw is returned
		/// unchanged and enumVal keeps what the caller passed. Example: 4 on Strata falls in (3,10]
		/// with midpoint 6.5, so it rounds to 3 and IFBW_THREE.
		/// </summary>
		private double GetClosestIFBW(double ifbw, ref IFBWEnum enumVal)
		{
			var temp = ifbw;
			if (NIVNAModel == NIVNAModel.Strata)
			{
				if (ifbw >= 1 && ifbw <= 3)
				{
					temp = GetClosestIFBWValUtility(1, 3, ifbw, ref enumVal);
				}
				else
					if (ifbw > 3 && ifbw <= 10)
					{
						temp = GetClosestIFBWValUtility(3, 10, ifbw, ref enumVal);
					}
					else
						if (ifbw > 10 && ifbw <= 30)
						{
							temp = GetClosestIFBWValUtility(10, 30, ifbw, ref enumVal);
						}

						else
							if (ifbw > 30 && ifbw <= 100)
							{
								temp = GetClosestIFBWValUtility(30, 100, ifbw, ref enumVal);
							}

							else
								if (ifbw > 100 && ifbw <= 300)
								{
									temp = GetClosestIFBWValUtility(100, 300, ifbw, ref enumVal);
								}

								else
									if (ifbw > 300 && ifbw <= 1000)
									{
										temp = GetClosestIFBWValUtility(300, 1000, ifbw, ref enumVal);
									}
									else
										if (ifbw > 1000 && ifbw <= 3000)
										{
											temp = GetClosestIFBWValUtility(1000, 3000, ifbw, ref enumVal);
										}
										else
											if (ifbw > 3000 && ifbw <= 10000)
											{
												temp = GetClosestIFBWValUtility(3000, 10000, ifbw, ref enumVal);
											}
											else
												if (ifbw > 10000 && ifbw <= 30000)
												{
													temp = GetClosestIFBWValUtility(10000, 30000, ifbw, ref enumVal);
												}
												else
													if (ifbw > 30000 && ifbw <= 100000)
													{
														temp = GetClosestIFBWValUtility(30000, 100000, ifbw, ref enumVal);
													}
													else
														if (ifbw > 100000 && ifbw <= 300000)
														{
															temp = GetClosestIFBWValUtility(100000, 300000, ifbw, ref enumVal);
														}
														else
															if (ifbw > 300000 && ifbw <= 1000000)
															{
																temp = GetClosestIFBWValUtility(300000, 1000000, ifbw, ref enumVal);
															}
			}
			else
			{
				if (ifbw >= 1 && ifbw <= 3)
				{
					temp = GetClosestIFBWValUtility(1, 3, ifbw, ref enumVal);
				}
				else
					if (ifbw > 3 && ifbw <= 5)
					{
						temp = GetClosestIFBWValUtility(3, 5, ifbw, ref enumVal);
					}
					else
						if (ifbw > 5 && ifbw <= 7)
						{
							temp = GetClosestIFBWValUtility(5, 7, ifbw, ref enumVal);
						}

						else
							if (ifbw > 7 && ifbw <= 10)
							{
								temp = GetClosestIFBWValUtility(7, 10, ifbw, ref enumVal);
							}

							else
								if (ifbw > 10 && ifbw <= 30)
								{
									temp = GetClosestIFBWValUtility(10, 30, ifbw, ref enumVal);
								}

								else
									if (ifbw > 30 && ifbw <= 50)
									{
										temp = GetClosestIFBWValUtility(30, 50, ifbw, ref enumVal);
									}

									else
										if (ifbw > 50 && ifbw <= 70)
										{
											temp = GetClosestIFBWValUtility(50, 70, ifbw, ref enumVal);
										}

										else
											if (ifbw > 70 && ifbw <= 100)
											{
												temp = GetClosestIFBWValUtility(70, 100, ifbw, ref enumVal);
											}

											else
												if (ifbw > 100 && ifbw <= 300)
												{
													temp = GetClosestIFBWValUtility(100, 300, ifbw, ref enumVal);
												}

												else
													if (ifbw > 300 && ifbw <= 500)
													{
														temp = GetClosestIFBWValUtility(300, 500, ifbw, ref enumVal);
													}

													else
														if (ifbw > 500 && ifbw <= 700)
														{
															temp = GetClosestIFBWValUtility(500, 700, ifbw, ref enumVal);
														}

														else
															if (ifbw > 700 && ifbw <= 1000)
															{
																temp = GetClosestIFBWValUtility(700, 1000, ifbw, ref enumVal);
															}
															else
																if (ifbw > 1000 && ifbw <= 3000)
																{
																	temp = GetClosestIFBWValUtility(1000, 3000, ifbw, ref enumVal);
																}
																else
																	if (ifbw > 3000 && ifbw <= 5000)
																	{
																		temp = GetClosestIFBWValUtility(3000, 5000, ifbw, ref enumVal);
																	}
																	else
																		if (ifbw > 5000 && ifbw <= 7000)
																		{
																			temp = GetClosestIFBWValUtility(5000, 7000, ifbw, ref enumVal);
																		}
																		else
																			if (ifbw > 7000 && ifbw <= 10000)
																			{
																				temp = GetClosestIFBWValUtility(7000, 10000, ifbw, ref enumVal);
																			}
																			else
																				if (ifbw > 10000 && ifbw <= 30000)
																				{
																					temp = GetClosestIFBWValUtility(10000, 30000, ifbw, ref enumVal);
																				}
																				else
																					if (ifbw > 30000 && ifbw <= 50000)
																					{
																						temp = GetClosestIFBWValUtility(30000, 50000, ifbw, ref enumVal);
																					}
																					else
																						if (ifbw > 50000 && ifbw <= 70000)
																						{
																							temp = GetClosestIFBWValUtility(50000, 70000, ifbw, ref enumVal);
																						}
																						else
																							if (ifbw > 70000 && ifbw <= 100000)
																							{
																								temp = GetClosestIFBWValUtility(70000, 100000, ifbw, ref enumVal);
																							}
																							else
																								if (ifbw > 100000 && ifbw <= 300000)
																								{
																									temp = GetClosestIFBWValUtility(100000, 300000, ifbw, ref enumVal);
																								}
																								else
																									if (ifbw > 300000 && ifbw <= 500000)
																									{
																										temp = GetClosestIFBWValUtility(300000, 500000, ifbw, ref enumVal);
																									}
																									else
																										if (ifbw > 500000 && ifbw <= 700000)
																										{
																											temp = GetClosestIFBWValUtility(500000, 700000, ifbw, ref enumVal);
																										}
																										else
																											if (ifbw > 700000 && ifbw <= 1000000)
																											{
																												temp = GetClosestIFBWValUtility(700000, 1000000, ifbw, ref enumVal);
																											}
			}
			return temp;
		}

		/// <summary>
		/// Maps an exact ladder value to its enum. Any other value returns false and leaves enumVal
		/// untouched. Every endpoint GetClosestIFBW passes in has a case here.
		/// </summary>
		private bool ConvertMinMaxToIFBWEnum(int value, ref IFBWEnum enumVal)
		{
			var status = true;
			switch (value)
			{
				case 1:
					enumVal = IFBWEnum.IFBW_ONE;
					break;
				case 3:
					enumVal = IFBWEnum.IFBW_THREE;
					break;
				case 5:
					enumVal = IFBWEnum.IFBW_FIVE;
					break;
				case 7:
					enumVal = IFBWEnum.IFBW_SEVEN;
					break;
				case 10:
					enumVal = IFBWEnum.IFBW_TEN;
					break;
				case 30:
					enumVal = IFBWEnum.IFBW_THIRTY;
					break;
				case 50:
					enumVal = IFBWEnum.IFBW_FIFTY;
					break;
				case 70:
					enumVal = IFBWEnum.IFBW_SEVENTY;
					break;
				case 100:
					enumVal = IFBWEnum.IFBW_ONE_HUNDRED;
					break;
				case 300:
					enumVal = IFBWEnum.IFBW_THREE_HUNDRED;
					break;
				case 500:
					enumVal = IFBWEnum.IFBW_FIVE_HUNDRED;
					break;
				case 700:
					enumVal = IFBWEnum.IFBW_SEVEN_HUNDRED;
					break;
				case 1000:
					enumVal = IFBWEnum.IFBW_ONE_KHZ;
					break;
				case 3000:
					enumVal = IFBWEnum.IFBW_THREE_KHZ;
					break;
				case 5000:
					enumVal = IFBWEnum.IFBW_FIVE_KHZ;
					break;
				case 7000:
					enumVal = IFBWEnum.IFBW_SEVEN_KHZ;
					break;
				case 10000:
					enumVal = IFBWEnum.IFBW_TEN_KHZ;
					break;
				case 30000:
					enumVal = IFBWEnum.IFBW_THIRTY_KHZ;
					break;
				case 50000:
					enumVal = IFBWEnum.IFBW_FIFTY_KHZ;
					break;
				case 70000:
					enumVal = IFBWEnum.IFBW_SEVENTY_KHZ;
					break;
				case 100000:
					enumVal = IFBWEnum.IFBW_ONE_HUNDRED_KHZ;
					break;
				case 300000:
					enumVal = IFBWEnum.IFBW_THREE_HUNDRED_KHZ;
					break;
				case 500000:
					enumVal = IFBWEnum.IFBW_FIVE_HUNDRED_KHZ;
					break;
				case 700000:
					enumVal = IFBWEnum.IFBW_SEVEN_HUNDRED_KHZ;
					break;
				case 1000000:
					enumVal = IFBWEnum.IFBW_ONE_MHZ;
					break;
				default:
					status = false;
					break;
			}

			return status;
		}

		/// <summary>
		/// Rounds to the nearer bracket end; a value exactly at the midpoint goes to min because
		/// the test is strict. Example: 20 in (10,30] has midpoint 20, so the result is 10 and
		/// IFBW_TEN. The int casts are exact because every bracket end is a whole number.
		/// </summary>
		private double GetClosestIFBWValUtility(double min, double max, double ifbw, ref IFBWEnum enumVal)
		{
			var temp = 0;
			if (ifbw > GetMid(min, max))
			{
				temp = (int) max;
			}
			else
			{
				temp = (int) min;
			}

			ConvertMinMaxToIFBWEnum(temp, ref enumVal);

			return temp;
		}

		/// <summary>
		/// Compare throws when newValue is out of range, yet the finally still clamps it. Below Min
		/// gives Min, and above Max gives Max, each with a fixed per-model enum rather than one
		/// derived from valSpec. In-range values are snapped to the ladder. The chosen value is
		/// stored in valSpec.Val before any exception leaves.
		/// </summary>
		public void Validate(double newValue, ref double result, ref IFBWEnum enumVal)
		{
			try
			{
				Compare(newValue, valSpec.Max, valSpec.Min);
			}
			finally
			{
				if (newValue < valSpec.Min)
				{
					result = valSpec.Min;
					if (NIVNAModel == NIVNAModel.Strata)
					{
						enumVal = IFBWEnum.IFBW_TEN;
					}
					else if (NIVNAModel == NIVNAModel.ENA)
					{
						enumVal = IFBWEnum.IFBW_ONE;
					}
					else
						enumVal = IFBWEnum.IFBW_ONE;
				}
				else if (newValue > valSpec.Max)
				{
					result = valSpec.Max;
					if (NIVNAModel == NIVNAModel.Strata)
					{
						enumVal = IFBWEnum.IFBW_THIRTY_KHZ;
					}
					else if (NIVNAModel == NIVNAModel.ENA)
					{
						enumVal = IFBWEnum.IFBW_FIVE_HUNDRED_KHZ;
					}
					else
						enumVal = IFBWEnum.IFBW_ONE_MHZ;
				}
				else
				{
					// This seed is what enumVal receives when newValue is in range but below 1 or
					// above 1e6, since no bracket then sets the enum.
					var tempEnum = IFBWEnum.IFBW_ONE_KHZ;
					result = GetClosestIFBW(newValue, ref tempEnum);
					enumVal = tempEnum;
				}
				valSpec.Val = result;
			}
		}

		#endregion
	}
	[Serializable]
	internal class SegPointValidator : RangeValidator<Int32>
	{
		#region Properties

		/// <summary>
		/// Running count of points already given to earlier segments. Each successful Validate adds
		/// its result here, and nothing in this class resets it, so call order matters.
		/// </summary>
		public Int32 TotalPoint { get; set; }

		#endregion

		#region Constructor

		public SegPointValidator(ValidationSpec<Int32> validationSpec) : base(validationSpec)
		{
		}

		#endregion

		#region Functions

		/// <summary>
		/// After the inclusive bounds check, a second check fails when the running total would
		/// reach Max; equality counts. Example: Max 3201, TotalPoint 3000, val 201 gives 3201 and
		/// throws TOO_MANY_POINTS_ERROR.
		/// </summary>
		public override void Compare(Int32 val, Int32 max, Int32 min)
		{
			if (val.CompareTo(max) > 0 || val.CompareTo(min) < 0)
			{
				throw new VNAArgumentException(ExceptionEnum.RANGE_ERROR, "Out of Range", "Too Many Points");
			}
			var testVal = TotalPoint + val;
			if (testVal >= valSpec.Max)
			{
				throw new VNAArgumentException(ExceptionEnum.TOO_MANY_POINTS_ERROR, "Too Many Points", "Segmented Sweep");
			}
		}

		public void Validate(Int32 newValue, ref Int32 result, ref Int32 totalVal)
		{
		}

		/// <summary>
		/// Clamping, the total cap and the bookkeeping all run in the finally, even after Compare
		/// throws. A throw inside the finally, such as the zero-result case below, replaces any
		/// exception from Compare.
		/// </summary>
		public override void Validate(Int32 newValue, ref Int32 result)
		{
			try
			{
				Compare(newValue, valSpec.Max, valSpec.Min);
			}
			finally
			{
				if (newValue < valSpec.Min)
				{
					result = valSpec.Min;
				}
				else
					if (newValue > valSpec.Max)
					{
						result = valSpec.Max;
					}
					else
					{
						result = newValue;
					}
				// When the running total would reach Max, result is recomputed against a fixed
				// per-model constant rather than valSpec.Max. Example for Strata: TotalPoint 3000
				// and result 300 give testVal 3300, so result becomes 3201 - 3000 = 201.
				var testVal = TotalPoint + result;
				if (testVal >= valSpec.Max)
				{
					if (NIVNAModel == NIVNAModel.Strata)
					{
						result = 3201 - TotalPoint;
					}
					else if (NIVNAModel == NIVNAModel.ENA)
					{
						result = 20001 - TotalPoint;
					}
					else
					{
						result = 25000 - TotalPoint;
					}
				}

				// result becomes 0 when TotalPoint already equals the model constant used above,
				// for example TotalPoint 3201 on Strata.
				if (result == 0)
				{
					throw new VNAArgumentException(ExceptionEnum.RANGE_ERROR, "Too Many Points",
						"This case should not occur");
				}

				// Because this runs in the finally, the total also grows when Compare threw and
				// its exception is still on its way out.
				valSpec.Val = result;
				TotalPoint += result;
			}
		}

		#endregion
	}
	[Serializable]
	internal abstract class FrequencyValidator : Validator<double>
	{
		#region Variables

		/// <summary>
		/// These are cached by the ChannelObjects setter and stay null until it runs. Subclasses
		/// read them in DependencyCheck, so ChannelObjects must be assigned before Validate.
		/// </summary>
		protected IFrequencySweep iFreqSweep;
		protected ICwMode iCwMode;

		#endregion

		#region Functions

		public FrequencyValidator(FreqValidationSpec validationSpec) : base(validationSpec)
		{
		}

		public abstract void DependencyCheck(double newValue, ref double result);

		public override IIApplicationAccessPoint ChannelObjects
		{
			get { return base.ChannelObjects; }
			set
			{
				base.ChannelObjects = value;
				iFreqSweep = ChannelObjects.FrequencySweep;
				iCwMode = ChannelObjects.CwMode;
			}
		}

		/// <summary>
		/// The RANGE_ERROR only reports the problem. DependencyCheck runs in the finally either
		/// way, so result and valSpec.Val hold a coerced value even when the caller catches the
		/// exception.
		/// </summary>
		public override void Validate(double newValue, ref double result)
		{
			try
			{
				if (newValue > valSpec.Max || newValue < valSpec.Min)
				{
					throw new VNAArgumentException(ExceptionEnum.RANGE_ERROR, "Out of Range",
						"Invalid Frequency entered");
				}
			}
			finally
			{
				DependencyCheck(newValue, ref result);
			}
		}

		#endregion
	}
	[Serializable]
	internal class StartFrequencyValidator : FrequencyValidator
	{
		#region Constructor

		public StartFrequencyValidator(FreqValidationSpec validationSpec) : base(validationSpec)
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// This cast needs iFreqSweep to be the concrete Sweep.FrequencySweep; any other
		/// IFrequencySweep implementation throws InvalidCastException.
		/// </summary>
		private double StopFreq
		{
			get { return ((Sweep.FrequencySweep) iFreqSweep).FrequencySweepStopFreq; }
			set { ((Sweep.FrequencySweep) iFreqSweep).FrequencySweepStopFreq = value; }
		}

		#endregion

		#region Functions

		/// <summary>
		/// At or above Max, the result is Max, or Max - 20 when stop already sits at Max, so start
		/// stays below stop. Example: Max 6e9, stop 6e9, input 7e9 gives 5999999980. Below Min, the
		/// result is Min, or Min + 20 when stop is at Min. An in-range start above stop becomes
		/// stop - 10, while start equal to stop is accepted as is.
		/// </summary>
		public override void DependencyCheck(double newValue, ref double result)
		{
			result = newValue;
			if (newValue >= valSpec.Max)
			{
				if (StopFreq == valSpec.Max)
				{
					result = valSpec.Max - 20;
				}
				else
				{
					result = valSpec.Max;
				}
			}
			else
				if (newValue < valSpec.Min)
				{
					if (StopFreq == valSpec.Min)
					{
						result = valSpec.Min + 20;
					}
					else
					{
						result = valSpec.Min;
					}
				}
				else
					if (newValue > StopFreq)
					{
						result = StopFreq - 10;
					}
			valSpec.Val = result;
		}

		#endregion
	}
	[Serializable]
	internal class StopFrequencyValidator : FrequencyValidator
	{
		#region Constructor

		public StopFrequencyValidator(FreqValidationSpec validationSpec) : base(validationSpec)
		{
		}

		#endregion

		#region Properties

		private double StartFreq
		{
			get { return ((Sweep.FrequencySweep) iFreqSweep).FrequencySweepStartFreq; }
			set { ((Sweep.FrequencySweep) iFreqSweep).FrequencySweepStartFreq = value; }
		}

		#endregion

		#region Functions

		/// <summary>
		/// Above Max, the result is Max. At or below Min, it is Min, or Min + 20 when start sits at
		/// Min. An in-range stop below start becomes start + 20. Example: start 1e9, input 5e8
		/// gives 1000000020.
		/// </summary>
		public override void DependencyCheck(double newValue, ref double result)
		{
			result = newValue;
			if (newValue > valSpec.Max)
			{
				result = valSpec.Max;
			}
			else
				if (newValue <= valSpec.Min)
				{
					if (StartFreq == valSpec.Min)
					{
						result = valSpec.Min + 20;
					}
					else
					{
						result = valSpec.Min;
					}
				}
				else
					if (newValue < StartFreq)
					{
						result = StartFreq + 20;
					}
			valSpec.Val = result;
		}

		#endregion
	}
	[Serializable]
	internal class SpanFrequencyValidator : FrequencyValidator
	{
		#region Constructor

		public SpanFrequencyValidator(FreqValidationSpec validationSpec) : base(validationSpec)
		{
		}

		#endregion

		#region Functions

		/// <summary>
		/// A plain clamp to [Min, Max] with no link to start or stop; the center and CW validators
		/// below do the same.
		/// </summary>
		public override void DependencyCheck(double newValue, ref double result)
		{
			result = newValue;
			if (newValue > valSpec.Max)
			{
				result = valSpec.Max;
			}
			else
				if (newValue < valSpec.Min)
				{
					result = valSpec.Min;
				}
			valSpec.Val = result;
		}

		#endregion
	}
	[Serializable]
	internal class CenterFrequencyValidator : FrequencyValidator
	{
		#region Constructor

		public CenterFrequencyValidator(FreqValidationSpec validationSpec) : base(validationSpec)
		{
		}

		#endregion

		#region Functions

		public override void DependencyCheck(double newValue, ref double result)
		{
			result = newValue;
			if (newValue > valSpec.Max)
			{
				result = valSpec.Max;
			}
			else
				if (newValue < valSpec.Min)
				{
					result = valSpec.Min;
				}
			valSpec.Val = result;
		}

		#endregion
	}
	[Serializable]
	internal class CwFrequencyValidator : FrequencyValidator
	{
		#region Constructor

		public CwFrequencyValidator(FreqValidationSpec validationSpec) : base(validationSpec)
		{
		}

		#endregion

		#region Functions

		public override void DependencyCheck(double newValue, ref double result)
		{
			if (newValue < valSpec.Min)
			{
				result = valSpec.Min;
			}
			else
				if (newValue > valSpec.Max)
				{
					result = valSpec.Max;
				}
				else
				{
					result = newValue;
				}
			valSpec.Val = result;
		}

		#endregion
	}
	[Serializable]
	internal abstract class SegFrequencyValidator : Validator<double>
	{
		#region Variables

		/// <summary>
		/// Specs of the neighbouring segments; null means there is no neighbour on that side.
		/// GetMinMax reads their Val to fence this segment in.
		/// </summary>
		private SegFreqValidationSpec<double> prevStopValSpec;
		private SegFreqValidationSpec<double> nextStartValSpec;
		/// <summary>
		/// The spec of the segment being edited. The four-argument DependencyCheck writes into it,
		/// so it must be non-null before Validate. The one-argument constructor leaves it null.
		/// </summary>
		private SegFreqValidationSpec<double> segValSpec;

		#endregion

		#region Variables

		protected IFrequencySweep iFreqSweep;
		protected ICwMode iCwMode;
		#endregion

		#region Properties

		internal SegFreqValidationSpec<double> SegValSpec
		{
			get { return segValSpec; }
			set { segValSpec = value; }
		}

		public SegFreqValidationSpec<double> PrevStopValSpec
		{
			get { return prevStopValSpec; }
			set { prevStopValSpec = value; }
		}

		public SegFreqValidationSpec<double> NextStartValSpec
		{
			get { return nextStartValSpec; }
			set { nextStartValSpec = value; }
		}

		#endregion

		#region Functions

		public SegFrequencyValidator(ValidationSpec<double> validationSpec) : base(validationSpec)
		{
		}

		public SegFrequencyValidator(ValidationSpec<double> validationSpec, SegFreqValidationSpec<double> val)
			: base(validationSpec)
		{
			SegValSpec = val;
		}

		public override IIApplicationAccessPoint ChannelObjects
		{
			get { return base.ChannelObjects; }
			set
			{
				base.ChannelObjects = value;
				iFreqSweep = ChannelObjects.FrequencySweep;
				iCwMode = ChannelObjects.CwMode;
			}
		}

		public abstract void GetMinMax(ref double min, ref double max);

		/// <summary>
		/// This is the overload Validate uses. Out-of-range input is pulled 10 inside the violated
		/// limit rather than onto it. Example: max 1e9 and input 2e9 give 999999990, which is
		/// stored in both specs.
		/// </summary>
		public void DependencyCheck(double newValue, ref double result, double min, double max)
		{
			result = newValue;
			if (newValue > max)
			{
				result = max - 10;
			}
			else
				if (newValue < min)
				{
					result = min + 10;
				}
			valSpec.Val = result;
			SegValSpec.Val = result;
		}

		public abstract void DependencyCheck(double newValue, ref double result);

		/// <summary>
		/// The defaults 10 and 6e9 are only starting values; GetMinMax overwrites or narrows them.
		/// The limits are stored in valSpec before the check, and the finally coerces the value
		/// even when RANGE_ERROR is thrown.
		/// </summary>
		public override void Validate(double newValue, ref double result)
		{
			var max = 6e9;
			double min = 10;
			GetMinMax(ref min, ref max);
			valSpec.Max = max;
			valSpec.Min = min;

			try
			{
				if (newValue > max || newValue < min)
				{
					throw new VNAArgumentException(ExceptionEnum.RANGE_ERROR, "Out of Range",
						"Invalid Frequency entered for Segmented Sweep");
				}
			}
			finally
			{
				DependencyCheck(newValue, ref result, min, max);
			}
		}

		#endregion
	}
	[Serializable]
	internal class SegStartFrequencyValidator : SegFrequencyValidator
	{
		#region Constructor

		public SegStartFrequencyValidator(ValidationSpec<double> valSpec) : base(valSpec)
		{
		}

		public SegStartFrequencyValidator(ValidationSpec<double> valSpec, SegFreqValidationSpec<double> segValSpec)
			: base(valSpec, segValSpec)
		{
		}

		#endregion

		#region Functions

		/// <summary>
		/// The 6e9 default is always replaced: max is the sweep stop minus 10, and min is the
		/// previous segment's stop plus 10 when there is one. Example: previous stop 2e9 and sweep
		/// stop 3e9 give [2000000010, 2999999990].
		/// </summary>
		public override void GetMinMax(ref double min, ref double max)
		{
			max = 6e9;
			min = 10;
			max = iFreqSweep.StopFreq - 10;
			if (PrevStopValSpec != null)
			{
				min = PrevStopValSpec.Val + 10;
			}
			valSpec.Max = max;
			valSpec.Min = min;
		}

		/// <summary>
		/// The same clamp as the start validator, but it compares against the sweep's stop
		/// frequency and steps by 10. It writes the result into both valSpec and SegValSpec.
		/// </summary>
		public override void DependencyCheck(double newValue, ref double result)
		{
			result = newValue;
			if (newValue > valSpec.Max)
			{
				if (iFreqSweep.StopFreq == valSpec.Max)
				{
					result = valSpec.Max - 10;
				}
				else
				{
					result = valSpec.Max;
				}
			}
			else if (newValue < valSpec.Min)
			{
				if (iFreqSweep.StopFreq == valSpec.Min)
				{
					result = valSpec.Min + 10;
				}
				else
				{
					result = valSpec.Min;
				}
			}
			valSpec.Val = result;
			SegValSpec.Val = result;
		}

		#endregion
	}
	[Serializable]
	internal class SegStopFrequencyValidator : SegFrequencyValidator
	{
		#region Constructor

		public SegStopFrequencyValidator(ValidationSpec<double> valSpec) : base(valSpec)
		{
		}

		public SegStopFrequencyValidator(ValidationSpec<double> valSpec, SegFreqValidationSpec<double> segValSpec)
			: base(valSpec, segValSpec)
		{
		}

		#endregion

		#region Functions

		/// <summary>
		/// max is the next segment's start minus 10, or 6e9 without a next segment. min is the
		/// sweep start plus 10, or 20 when the sweep start is 0. Unlike the start variant, this
		/// does not write valSpec; Validate does that.
		/// </summary>
		public override void GetMinMax(ref double min, ref double max)
		{
			max = 6e9;
			min = 10;
			if (NextStartValSpec != null)
			{
				max = NextStartValSpec.Val - 10;
			}
			if (iFreqSweep.StartFreq == 0)
			{
				min = 20;
			}
			else
			{
				min = iFreqSweep.StartFreq + 10;
			}
		}

		/// <summary>
		/// Above Max, the result is Max. Below Min, it is Min, or Min + 10 when the sweep start
		/// sits at Min. The result is mirrored into SegValSpec.
		/// </summary>
		public override void DependencyCheck(double newValue, ref double result)
		{
			result = newValue;
			if (newValue > valSpec.Max)
			{
				result = valSpec.Max;
			}
			else
				if (newValue < valSpec.Min)
				{
					if (iFreqSweep.StartFreq == valSpec.Min)
					{
						result = valSpec.Min + 10;
					}
					else
					{
						result = valSpec.Min;
					}
				}
			valSpec.Val = result;
			SegValSpec.Val = result;
		}

		#endregion
	}
}
