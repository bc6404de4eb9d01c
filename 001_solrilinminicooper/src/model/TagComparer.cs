/*
 * Orders Tag objects for sorting by the criterion chosen in Options.SortBy, with SortIndex as the
 * final tie-breaker. When options is set, enabled tags come before disabled ones, and two enabled
 * tags are compared by the selected field. For flag criteria, tags with the flag set come first.
 * Numeric readings ascend, and tags without a reading go last. Beacon time puts the newest first.
 * Any pair the criterion leaves equal falls back to SortIndex, so the order stays deterministic.
 * That includes every pair when options is null or SortBy matches no case.
 */
using System;
using System.Collections.Generic;

namespace solrilin.minicooper.model
{
    class TagComparer : IComparer<Tag>
    {
        /// <summary>
        /// Supplies SortBy and TagName. When it is null, as after the parameterless constructor,
        /// Compare orders purely by SortIndex.
        /// </summary>
        private Options options;
        private bool changed;

        public bool OrderChanged 
        { 
            get 
            {
                return changed; 
            } 
        } 

        public TagComparer()
        {
        }

        public TagComparer(Options options)
        {
            this.options = options;
        }

        /// <summary>
        /// Implemented explicitly, so it is reached only through an IComparer&lt;Tag&gt; reference,
        /// such as the one List&lt;Tag&gt;.Sort takes. A negative result places t1 before t2.
        /// </summary>
        int IComparer<Tag>.Compare(Tag t1, Tag t2)
        {
            int result = 0;

            if (options != null)
            {
                // Enabled status dominates. The field criterion applies only when both tags are
                // enabled; otherwise the enabled tag sorts first, and two disabled tags tie here.
                if (t1.Enabled && t2.Enabled)
                {
                    switch (options.SortBy)
                    {
                        case 1:
                            {
                                // TagName picks whether the key is the asset name or the Id. Both
                                // tags use the same choice, so the keys are comparable, and
                                // String.CompareTo compares them culture-sensitively.
                                String assetOrId1 = options.TagName ? t1.AssetName : t1.Id;
                                String assetOrId2 = options.TagName ? t2.AssetName : t2.Id;

                                result = assetOrId1.CompareTo(assetOrId2);
                                break;
                            }
                        case 2:
                            {
                                result = t1.SignPost.CompareTo(t2.SignPost);
                                break;
                            }
                        case 3:
                            {
                                // Newest beacon first; see compareTime.
                                result = compareTime(t1, t2);
                                break;
                            }
                        case 4:
                            {
                                // Values of 40 or more sort ascending and go ahead of anything
                                // below 40. Two values below 40 tie and drop to SortIndex. For
                                // example, SSID 55 vs 30 gives -1, while 20 vs 30 gives 0.
                                if (t1.SSID >= 40 && t2.SSID >= 40)
                                {
                                    if (t1.SSID < t2.SSID) result = -1;
                                    else if (t1.SSID > t2.SSID) result = 1;
                                }
                                else if (t1.SSID >= 40)
                                {
                                    result = -1;
                                }
                                else if (t2.SSID >= 40)
                                {
                                    result = 1;
                                }
                                break;
                            }
                        case 5:
                            {
                                // Here and in cases 6 to 9 and 13 to 15, a tag with the flag set
                                // sorts before one without it. Equal flags tie.
                                if (t1.Motion && !t2.Motion) result = -1;
                                else if (!t1.Motion && t2.Motion) result = 1;
                                break;
                            }
                        case 6:
                            {
                                if (t1.Tamper && !t2.Tamper) result = -1;
                                else if (!t1.Tamper && t2.Tamper) result = 1;
                                break;
                            }
                        case 7:
                            {
                                if (t1.Panic && !t2.Panic) result = -1;
                                else if (!t1.Panic && t2.Panic) result = 1;
                                break;
                            }
                        case 8:
                            {
                                    if (t1.LowBattery && !t2.LowBattery) result = -1;
                                    else if (!t1.LowBattery && t2.LowBattery) result = 1;
                                break;
                            }                     
                        case 9:
                            {
                                    if (t1.Door && !t2.Door) result = -1;
                                    else if (!t1.Door && t2.Door) result = 1;
                                break;
                            }                      
                        case 10:
                            {                               
                                    // Readings ascend among tags that have one, and a tag with a
                                    // reading precedes one without. For example, Temp 18 vs 25
                                    // gives -1, and HasTemp true vs false gives -1. Cases 11 and
                                    // 12 follow the same pattern.
                                    if (t1.HasTemp && t2.HasTemp)
                                    {
                                        if (t1.Temp < t2.Temp) result = -1;
                                        else if (t1.Temp > t2.Temp) result = 1;
                                    }
                                    else if (t1.HasTemp && !t2.HasTemp)
                                    {
                                        result = -1;
                                    }
                                    else if (!t1.HasTemp && t2.HasTemp)
                                    {
                                        result = 1;
                                    }                                
                                break;
                            }
                        case 11:
                            {
                                    if (t1.HasHum && t2.HasHum)
                                    {
                                        if (t1.Humidity < t2.Humidity) result = -1;
                                        else if (t1.Humidity > t2.Humidity) result = 1;
                                    }
                                    else if (t1.HasHum && !t2.HasHum)
                                    {
                                        result = -1;
                                    }
                                    else if (!t1.HasHum && t2.HasHum)
                                    {
                                        result = 1;
                                    }
                                break;
                            }
                        case 12:
                            {                               
                                    if (t1.HasPressure && t2.HasPressure)
                                    {
                                        if (t1.Pressure < t2.Pressure) result = -1;
                                        else if (t1.Pressure > t2.Pressure) result = 1;
                                    }
                                    else if (t1.HasPressure && !t2.HasPressure)
                                    {
                                        result = -1;
                                    }
                                    else if (!t1.HasPressure && t2.HasPressure)
                                    {
                                        result = 1;
                                    }                                
                                break;
                            }
                        case 13:
                            {
                                    if (t1.DryContact && !t2.DryContact) result = -1;
                                    else if (!t1.DryContact && t2.DryContact) result = 1;
                                break;
                            } 
                        case 14:
                            {
                                    if (t1.Fluid && !t2.Fluid) result = -1;
                                    else if (!t1.Fluid && t2.Fluid) result = 1;
                                break;
                            }
                        case 15:
                            {
                                    if (t1.SensorLowBattery && !t2.SensorLowBattery) result = -1;
                                    else if (!t1.SensorLowBattery && t2.SensorLowBattery) result = 1;
                                break;
                            }
                    }
                }
                else if (t1.Enabled && !t2.Enabled)
                {
                    result = -1;
                }
                else if (!t1.Enabled && t2.Enabled)
                {
                    result = 1;
                }
            }

            // A zero from any branch, including an unmatched SortBy, is settled by SortIndex so
            // ties get a fixed order. List.Sort alone is not stable.
            if (result == 0)
            {
                return t1.SortIndex.CompareTo(t2.SortIndex);
            }

            return result;
        }

        /// <summary>
        /// Descending by LastBeacon: the later value returns -1, so the most recently heard tag
        /// sorts first. Equal values return 0.
        /// </summary>
        private int compareTime(Tag t1, Tag t2)
        {
            int result = 0;

            if (t1.LastBeacon > t2.LastBeacon)
            {
                result = -1;
            }
            else if (t1.LastBeacon < t2.LastBeacon)
            {
                result = 1;
            }

            return result;
        }

        public bool equals(object obj)
        {
            return false;
        }
    }
}
