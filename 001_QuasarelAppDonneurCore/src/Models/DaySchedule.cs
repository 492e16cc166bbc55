/*
 * DaySchedule describes one day's opening hours as optional morning and afternoon start and end
 * times. IsOpen is true when any of the four times is set. FormattedMultiLinesDailySchedule picks
 * a localized format depending on which pairs are present, while FormattedDailySchedule is
 * separate text set from outside.
 */
using System;

namespace Quasarel.AppDonneur.Core.Models
{
    public class DaySchedule
    {
        public string DayName { get; set; }
        public DateTime? MorningStart { get; set; }
        public DateTime? MorningEnd { get; set; }
        public DateTime? AfternoonStart { get; set; }
        public DateTime? AfternoonEnd { get; set; }
        public string FormattedDailySchedule { get; set; }
        public bool IsOpen
        {
            get
            {
                return MorningStart.HasValue || MorningEnd.HasValue || AfternoonStart.HasValue || AfternoonEnd.HasValue;
            }
        }
        /// <summary>
        /// Checks run from most to least complete. All four times use the double format with four
        /// arguments. Failing that, a full morning pair, then a full afternoon pair, then morning
        /// start with afternoon end use the simple format. Example: 8:00 to 12:00 with no afternoon
        /// formats those two times. A lone morning end returns null even though IsOpen is true.
        /// </summary>
        public string FormattedMultiLinesDailySchedule
        {
            get
            {
                if (MorningStart.HasValue && MorningEnd.HasValue && AfternoonStart.HasValue && AfternoonEnd.HasValue)
                {
                    return string.Format(Resources.Labels.DayScheduleMultilineFormatedTextDouble,
                        new object[] { this.MorningStart, this.MorningEnd, this.AfternoonStart, this.AfternoonEnd });
                }
                if (MorningStart.HasValue && MorningEnd.HasValue)
                {
                    return string.Format(Resources.Labels.DayScheduleMultilineFormatedTextSimple,
                        this.MorningStart, this.MorningEnd);
                }
                if (AfternoonStart.HasValue && AfternoonEnd.HasValue)
                {
                    return string.Format(Resources.Labels.DayScheduleMultilineFormatedTextSimple,
                        this.AfternoonStart, this.AfternoonEnd);
                }
                if (MorningStart.HasValue && AfternoonEnd.HasValue)
                {
                    return string.Format(Resources.Labels.DayScheduleMultilineFormatedTextSimple,
                        this.MorningStart, this.AfternoonEnd);
                }
                return null;
            }

        }
    }
}
