#region

using System.Collections.Generic;

#endregion

namespace solrilin.minicooper.model
{
	/// <summary>
	/// Comparer to sort a Tag list by its various criteria.
	/// </summary>
	internal class TagComparer : IComparer<Tag>
	{
		private Options options;
		private bool changed;

		public bool OrderChanged
		{
			get { return changed; }
		}

		/// <summary>
		/// Constructor to create the TagComparer without sorting criteria.
		/// </summary>
		public TagComparer()
		{
		}

		/// <summary>
		/// Constructor to create the TagComparer with the global Options
		///  (sorting) object.
		/// </summary>
		/// <param name="options">Given set of sorting criteria.</param>
		public TagComparer(Options options)
		{
			this.options = options;
		}

		/// <summary>
		/// The method to compare two Tags.
		/// </summary>
		/// <param name="t1">The first tag to compare.</param>
		/// <param name="t2">The second tag to compare.</param>
		/// <returns>a value less than 0 if the first tags less than the second tag,
		///			a value greater than 0 if the first value is greater than the second tag,
		///			0 if they are equal.</returns>
		int IComparer<Tag>.Compare(Tag t1, Tag t2)
		{
			int rslt = 0;
			// With no options every pair compares equal here and falls through to SortIndex, so
			// the list keeps its raw order.
			if (options != null)
			{
				// only disabled to the end of the list
				if (t1.Enabled && t2.Enabled)
				{
					switch (options.SortBy)
					{
						// ByType
						case 1:
							// Sorts by the text shown in the row: asset name when TagName is set,
							// else the id. A null AssetName or Id on t1 throws here.
							string s1 = (options.TagName ? t1.AssetName : t1.Id);
							string s2 = (options.TagName ? t2.AssetName : t2.Id);
							rslt = s1.CompareTo(s2);
							break;
						// ByZone
						case 2:
							rslt = t1.SignPost.CompareTo(t2.SignPost);
							break;
						// ByRecent
						case 3:
							rslt = compareTime(t1, t2);
							break;
						// BySignal
						case 4:
							// Signals of 40 or more sort weakest first; anything under 40 counts
							// as weak and goes after every strong one. Two weak tags tie and fall
							// back to SortIndex.
							if ((t1.SSID >= 40) && (t2.SSID >= 40))
							{
								if (t1.SSID < t2.SSID)
									rslt = -1;
								else if (t1.SSID > t2.SSID)
									rslt = 1;
							}
							// move weak signals to the end
							else if ((t1.SSID >= 40))
								rslt = -1;
							else if ((t2.SSID >= 40))
								rslt = 1;
							break;
						// ByMotion
						case 5:
							// Boolean criteria put tags with the flag set ahead of those without;
							// equal flags tie.
							if (t1.Motion && (t2.Motion == false))
								rslt = -1;
							else if ((t1.Motion == false) && t2.Motion)
								rslt = 1;
							break;
						// ByTamper
						case 6:
							if (t1.Tamper && (t2.Tamper == false))
								rslt = -1;
							else if ((t1.Tamper == false) && t2.Tamper)
								rslt = 1;
							break;
						// ByPanic
						case 7:
							if (t1.Panic && (t2.Panic == false))
								rslt = -1;
							else if ((t1.Panic == false) && t2.Panic)
								rslt = 1;
							break;
						// ByBattery
						case 8:
							if (t1.LowBattery && (t2.LowBattery == false))
								rslt = -1;
							else if ((t1.LowBattery == false) && t2.LowBattery)
								rslt = 1;
							break;
						// ByDoor
						case 9:
							if (t1.Door && (t2.Door == false))
								rslt = -1;
							else if ((t1.Door == false) && t2.Door)
								rslt = 1;
							break;
						// ByTemp
						case 10:
							// Tags with a reading come first, ascending by value; tags without one
							// go last. Humidity and pressure below follow the same rule.
							if (t1.HasTemp && t2.HasTemp)
							{
								if (t1.Temp < t2.Temp)
									rslt = -1;
								else if (t1.Temp > t2.Temp)
									rslt = 1;
							}
							// always first if available
							else if (t1.HasTemp && (t2.HasTemp == false))
								rslt = -1;
							else if ((t1.HasTemp == false) && t2.HasTemp)
								rslt = 1;
							break;
						// ByHumidity
						case 11:
							if (t1.HasHum && t2.HasHum)
							{
								if (t1.Humidity < t2.Humidity)
									rslt = -1;
								else if (t1.Humidity > t2.Humidity)
									rslt = 1;
							}
							// always first if available
							else if (t1.HasHum && (t2.HasHum == false))
								rslt = -1;
							else if ((t1.HasHum == false) && t2.HasHum)
								rslt = 1;
							break;
						// ByPressure
						case 12:
							if (t1.HasPressure && t2.HasPressure)
							{
								if (t1.Pressure < t2.Pressure)
									rslt = -1;
								else if (t1.Pressure > t2.Pressure)
									rslt = 1;
							}
							// always first if available
							else if (t1.HasPressure && (t2.HasPressure == false))
								rslt = -1;
							else if ((t1.HasPressure == false) && t2.HasPressure)
								rslt = 1;
							break;
						// ByDryContact
						case 13:
							if (t1.DryContact && (t2.DryContact == false))
								rslt = -1;
							else if ((t1.DryContact == false) && t2.DryContact)
								rslt = 1;
							break;
						// ByFluid
						case 14:
							if (t1.Fluid && (t2.Fluid == false))
								rslt = -1;
							else if ((t1.Fluid == false) && t2.Fluid)
								rslt = 1;
							break;
						// BySensorLowBattery
						case 15:
							if (t1.SensorLowBattery && (t2.SensorLowBattery == false))
								rslt = -1;
							else if ((t1.SensorLowBattery == false) && t2.SensorLowBattery)
								rslt = 1;
							break;
					}
				}
				else if (t1.Enabled && (t2.Enabled == false))
					rslt = -1;
				else if ((t1.Enabled == false) && t2.Enabled)
					rslt = 1;
			}

			// in case they are identical, we should use the raw order to make the sorting stable
			if (rslt == 0)
			{
				// SortIndex breaks every tie, so Compare only returns 0 for tags with the same
				// SortIndex and the result does not depend on the sort algorithm's stability.
				return t1.SortIndex.CompareTo(t2.SortIndex);
			}
			return rslt;
		}

		/// <summary>
		/// Larger LastBeacon sorts first, so the newest beacon is at the top of the list.
		/// </summary>
		private int compareTime(Tag t1, Tag t2)
		{
			int rslt = 0;
			// most recent ones to the top
			if (t1.LastBeacon > t2.LastBeacon)
				rslt = -1;
			else if (t1.LastBeacon < t2.LastBeacon)
				rslt = 1;
			return rslt;
		}

		/// <summary>
		/// Lower-case name, so this overloads rather than overrides Object.Equals and is only
		/// reached by a direct call.
		/// </summary>
		public bool equals(object obj)
		{
			return false;
		}
	}
}
