/*
 * Keeps a settable copy of selected TimeZoneInfo fields, filled either at construction or by the
 * parameterless constructor followed by a later copy call.
 */
using System;

namespace LMSShared.Model
{
    public class TimeZoneInformation
    {
        public TimeZoneInformation() { }

        public TimeZoneInformation (TimeZoneInfo tzi)
        {
            copy(tzi);
        }

        public TimeSpan BaseUtcOffset { get; set; }
        public string DaylightName { get; set; }
        public string DisplayName { get; set; }
        public string Id { get; set; }
        public string StandardName { get; set; }
        public bool SupportsDaylightSavingTime { get; set; }

        public void copy (TimeZoneInfo tzi)
        {
            // A null source leaves every property at its current value, so passing null to the
            // constructor gives an object holding only defaults.
            if (tzi != null)
            {
                BaseUtcOffset = tzi.BaseUtcOffset;
                DaylightName = tzi.DaylightName;
                DisplayName = tzi.DisplayName;
                Id = tzi.Id;
                StandardName = tzi.StandardName;
                SupportsDaylightSavingTime = tzi.SupportsDaylightSavingTime;
            }
        }
    }

}
