// Stands in for XamForms.Controls SpecialDate and DateTimeEventArgs (XamForms.Controls.Calendar is not served here).
using System;

namespace XamForms.Controls
{
    /// <summary>A date the calendar draws apart; when Selectable it can be picked even with DisableAllDates.</summary>
    public class SpecialDate
    {
        public SpecialDate(DateTime date) => Date = date;

        public DateTime Date { get; set; }

        public bool Selectable { get; set; }

        /// <summary>Border width of the date's button; negative keeps the calendar's own.</summary>
        public int BorderWidth { get; set; } = -1;
    }

    public class DateTimeEventArgs : EventArgs
    {
        public DateTime DateTime { get; set; }
    }
}
