// Stands in for XamForms.Controls.Calendar (XamForms.Controls.Calendar is not served here).
// The month of StartDate drawn as a grid: title, weekday names from StartDay, one button per day of the month.
// Days are enabled unless DisableAllDates, and selectable special dates always are; a click selects the day and raises DateClicked.
// Once the view has a parent or a binding context, every property change draws it again and raises OnStartRenderCalendar first.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace XamForms.Controls
{
    /// <summary>
    /// Each Render builds a new Grid and replaces Content, so the day buttons and their click
    /// handlers are made again on every redraw. With MultiSelectDates off, a day click sets
    /// SelectedDate, and its change callback clears SelectedDates, adds that day and draws again.
    /// With it on, a click adds or removes the day in SelectedDates directly and leaves
    /// SelectedDate as it was.
    /// </summary>
    public class Calendar : ContentView
    {
        static BindableProperty P<T>(string name, T defaultValue) =>
            BindableProperty.Create(name, typeof(T), typeof(Calendar), defaultValue, propertyChanged: Changed);

        public static readonly BindableProperty SpecialDatesProperty = P<ICollection<SpecialDate>>(nameof(SpecialDates), null);
        public static readonly BindableProperty StartDateProperty = P(nameof(StartDate), DateTime.Today);
        public static readonly BindableProperty SelectedDateProperty =
            BindableProperty.Create(nameof(SelectedDate), typeof(DateTime?), typeof(Calendar), null, BindingMode.TwoWay, propertyChanged: SelectedDateChanged);
        public static readonly BindableProperty DisableAllDatesProperty = P(nameof(DisableAllDates), false);
        public static readonly BindableProperty MultiSelectDatesProperty = P(nameof(MultiSelectDates), false);
        public static readonly BindableProperty StartDayProperty = P(nameof(StartDay), DayOfWeek.Sunday);
        public static readonly BindableProperty TitleLeftArrowIsVisibleProperty = P(nameof(TitleLeftArrowIsVisible), true);
        public static readonly BindableProperty TitleRightArrowIsVisibleProperty = P(nameof(TitleRightArrowIsVisible), true);
        public static readonly BindableProperty EnableTitleMonthYearViewProperty = P(nameof(EnableTitleMonthYearView), false);
        public static readonly BindableProperty TitleLabelFormatProperty = P(nameof(TitleLabelFormat), "MMM yyyy");
        public static readonly BindableProperty TitleLabelFontFamilyProperty = P<string>(nameof(TitleLabelFontFamily), null);
        public static readonly BindableProperty TitleLabelTextColorProperty = P(nameof(TitleLabelTextColor), Color.Black);
        public static readonly BindableProperty WeekdaysFormatProperty = P(nameof(WeekdaysFormat), "ddd");
        public static readonly BindableProperty WeekdaysFontFamilyProperty = P<string>(nameof(WeekdaysFontFamily), null);
        public static readonly BindableProperty WeekdaysTextColorProperty = P(nameof(WeekdaysTextColor), Color.Black);
        public static readonly BindableProperty WeekdaysFontSizeProperty = P(nameof(WeekdaysFontSize), 14.0);
        public static readonly BindableProperty BorderColorProperty = P(nameof(BorderColor), Color.LightGray);
        public static readonly BindableProperty BorderWidthProperty = P(nameof(BorderWidth), 1);
        public static readonly BindableProperty OuterBorderWidthProperty = P(nameof(OuterBorderWidth), 1);
        public static readonly BindableProperty DatesFontFamilyProperty = P<string>(nameof(DatesFontFamily), null);
        public static readonly BindableProperty DatesFontAttributesProperty = P(nameof(DatesFontAttributes), FontAttributes.None);
        public static readonly BindableProperty DatesFontSizeProperty = P(nameof(DatesFontSize), 14.0);
        public static readonly BindableProperty DatesBackgroundColorProperty = P(nameof(DatesBackgroundColor), Color.White);
        public static readonly BindableProperty DatesTextColorProperty = P(nameof(DatesTextColor), Color.Black);
        public static readonly BindableProperty DisabledBackgroundColorProperty = P(nameof(DisabledBackgroundColor), Color.Gray);
        public static readonly BindableProperty DisabledTextColorProperty = P(nameof(DisabledTextColor), Color.Gray);
        public static readonly BindableProperty DisabledBorderColorProperty = P(nameof(DisabledBorderColor), Color.Gray);
        public static readonly BindableProperty DisabledBorderWidthProperty = P(nameof(DisabledBorderWidth), 1);
        public static readonly BindableProperty DisabledFontSizeProperty = P(nameof(DisabledFontSize), 14.0);
        public static readonly BindableProperty SelectedBackgroundColorProperty = P(nameof(SelectedBackgroundColor), Color.Default);
        public static readonly BindableProperty SelectedTextColorProperty = P(nameof(SelectedTextColor), Color.Default);
        public static readonly BindableProperty SelectedBorderColorProperty = P(nameof(SelectedBorderColor), Color.Blue);
        public static readonly BindableProperty SelectedBorderWidthProperty = P(nameof(SelectedBorderWidth), 3);
        public static readonly BindableProperty SelectedFontSizeProperty = P(nameof(SelectedFontSize), 14.0);

        public event EventHandler<DateTimeEventArgs> DateClicked;

        public event EventHandler OnStartRenderCalendar;

        /// <summary>The picked days: the selected one alone, or every toggled one with MultiSelectDates.</summary>
        public List<DateTime> SelectedDates { get; } = new List<DateTime>();

        public ICollection<SpecialDate> SpecialDates { get => (ICollection<SpecialDate>)GetValue(SpecialDatesProperty); set => SetValue(SpecialDatesProperty, value); }
        public DateTime StartDate { get => (DateTime)GetValue(StartDateProperty); set => SetValue(StartDateProperty, value); }
        public DateTime? SelectedDate { get => (DateTime?)GetValue(SelectedDateProperty); set => SetValue(SelectedDateProperty, value); }
        public bool DisableAllDates { get => (bool)GetValue(DisableAllDatesProperty); set => SetValue(DisableAllDatesProperty, value); }
        public bool MultiSelectDates { get => (bool)GetValue(MultiSelectDatesProperty); set => SetValue(MultiSelectDatesProperty, value); }
        public DayOfWeek StartDay { get => (DayOfWeek)GetValue(StartDayProperty); set => SetValue(StartDayProperty, value); }
        public bool TitleLeftArrowIsVisible { get => (bool)GetValue(TitleLeftArrowIsVisibleProperty); set => SetValue(TitleLeftArrowIsVisibleProperty, value); }
        public bool TitleRightArrowIsVisible { get => (bool)GetValue(TitleRightArrowIsVisibleProperty); set => SetValue(TitleRightArrowIsVisibleProperty, value); }
        /// <summary>Kept for the callers; the month/year picker view is not drawn.</summary>
        public bool EnableTitleMonthYearView { get => (bool)GetValue(EnableTitleMonthYearViewProperty); set => SetValue(EnableTitleMonthYearViewProperty, value); }
        public string TitleLabelFormat { get => (string)GetValue(TitleLabelFormatProperty); set => SetValue(TitleLabelFormatProperty, value); }
        public string TitleLabelFontFamily { get => (string)GetValue(TitleLabelFontFamilyProperty); set => SetValue(TitleLabelFontFamilyProperty, value); }
        public Color TitleLabelTextColor { get => (Color)GetValue(TitleLabelTextColorProperty); set => SetValue(TitleLabelTextColorProperty, value); }
        public string WeekdaysFormat { get => (string)GetValue(WeekdaysFormatProperty); set => SetValue(WeekdaysFormatProperty, value); }
        public string WeekdaysFontFamily { get => (string)GetValue(WeekdaysFontFamilyProperty); set => SetValue(WeekdaysFontFamilyProperty, value); }
        public Color WeekdaysTextColor { get => (Color)GetValue(WeekdaysTextColorProperty); set => SetValue(WeekdaysTextColorProperty, value); }
        public double WeekdaysFontSize { get => (double)GetValue(WeekdaysFontSizeProperty); set => SetValue(WeekdaysFontSizeProperty, value); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public int BorderWidth { get => (int)GetValue(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }
        public int OuterBorderWidth { get => (int)GetValue(OuterBorderWidthProperty); set => SetValue(OuterBorderWidthProperty, value); }
        public string DatesFontFamily { get => (string)GetValue(DatesFontFamilyProperty); set => SetValue(DatesFontFamilyProperty, value); }
        public FontAttributes DatesFontAttributes { get => (FontAttributes)GetValue(DatesFontAttributesProperty); set => SetValue(DatesFontAttributesProperty, value); }
        public double DatesFontSize { get => (double)GetValue(DatesFontSizeProperty); set => SetValue(DatesFontSizeProperty, value); }
        public Color DatesBackgroundColor { get => (Color)GetValue(DatesBackgroundColorProperty); set => SetValue(DatesBackgroundColorProperty, value); }
        public Color DatesTextColor { get => (Color)GetValue(DatesTextColorProperty); set => SetValue(DatesTextColorProperty, value); }
        public Color DisabledBackgroundColor { get => (Color)GetValue(DisabledBackgroundColorProperty); set => SetValue(DisabledBackgroundColorProperty, value); }
        public Color DisabledTextColor { get => (Color)GetValue(DisabledTextColorProperty); set => SetValue(DisabledTextColorProperty, value); }
        public Color DisabledBorderColor { get => (Color)GetValue(DisabledBorderColorProperty); set => SetValue(DisabledBorderColorProperty, value); }
        public int DisabledBorderWidth { get => (int)GetValue(DisabledBorderWidthProperty); set => SetValue(DisabledBorderWidthProperty, value); }
        public double DisabledFontSize { get => (double)GetValue(DisabledFontSizeProperty); set => SetValue(DisabledFontSizeProperty, value); }
        public Color SelectedBackgroundColor { get => (Color)GetValue(SelectedBackgroundColorProperty); set => SetValue(SelectedBackgroundColorProperty, value); }
        public Color SelectedTextColor { get => (Color)GetValue(SelectedTextColorProperty); set => SetValue(SelectedTextColorProperty, value); }
        public Color SelectedBorderColor { get => (Color)GetValue(SelectedBorderColorProperty); set => SetValue(SelectedBorderColorProperty, value); }
        public int SelectedBorderWidth { get => (int)GetValue(SelectedBorderWidthProperty); set => SetValue(SelectedBorderWidthProperty, value); }
        public double SelectedFontSize { get => (double)GetValue(SelectedFontSizeProperty); set => SetValue(SelectedFontSizeProperty, value); }

        static void Changed(BindableObject bindable, object oldValue, object newValue) => ((Calendar)bindable).RenderIfShown();

        static void SelectedDateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var calendar = (Calendar)bindable;
            if (!calendar.MultiSelectDates)
                calendar.SelectedDates.Clear();
            if (newValue is DateTime date && !calendar.SelectedDates.Contains(date.Date))
                calendar.SelectedDates.Add(date.Date);
            calendar.RenderIfShown();
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            RenderIfShown();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            RenderIfShown();
        }

        void RenderIfShown()
        {
            if (Parent != null || BindingContext != null)
                Render();
        }

        void Render()
        {
            OnStartRenderCalendar?.Invoke(this, EventArgs.Empty);
            var month = new DateTime(StartDate.Year, StartDate.Month, 1);
            var first = month.AddDays(-(((int)month.DayOfWeek - (int)StartDay + 7) % 7));
            var grid = new Grid
            {
                Padding = OuterBorderWidth,
                ColumnSpacing = BorderWidth,
                RowSpacing = BorderWidth,
                BackgroundColor = BorderColor,
            };
            for (var i = 0; i < 7; i++)
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            grid.Children.Add(Arrow("<", TitleLeftArrowIsVisible, -1), 0, 0);
            grid.Children.Add(new Label
            {
                Text = month.ToString(TitleLabelFormat),
                FontFamily = TitleLabelFontFamily,
                TextColor = TitleLabelTextColor,
                HorizontalTextAlignment = TextAlignment.Center,
            }, 1, 6, 0, 1);
            grid.Children.Add(Arrow(">", TitleRightArrowIsVisible, 1), 6, 0);

            for (var i = 0; i < 7; i++)
                grid.Children.Add(new Label
                {
                    Text = first.AddDays(i).ToString(WeekdaysFormat),
                    FontFamily = WeekdaysFontFamily,
                    FontSize = WeekdaysFontSize,
                    TextColor = WeekdaysTextColor,
                    HorizontalTextAlignment = TextAlignment.Center,
                }, i, 1);

            for (var day = month; day < month.AddMonths(1); day = day.AddDays(1))
            {
                var cell = (int)(day - first).TotalDays;
                grid.Children.Add(DayButton(day), cell % 7, 2 + cell / 7);
            }
            Content = grid;
        }

        Button Arrow(string text, bool visible, int months)
        {
            var arrow = new Button { Text = text, IsVisible = visible, TextColor = TitleLabelTextColor, BackgroundColor = Color.Transparent };
            arrow.Clicked += (s, e) => StartDate = StartDate.AddMonths(months);
            return arrow;
        }

        Button DayButton(DateTime day)
        {
            var special = SpecialDates?.FirstOrDefault(d => d.Date.Date == day);
            var enabled = special?.Selectable ?? !DisableAllDates;
            var selected = SelectedDates.Contains(day);
            var button = new Button
            {
                Text = day.Day.ToString(),
                AutomationId = day.ToString("yyyy-MM-dd"),
                IsEnabled = enabled,
                FontFamily = DatesFontFamily,
                FontAttributes = DatesFontAttributes,
                FontSize = selected ? SelectedFontSize : enabled ? DatesFontSize : DisabledFontSize,
                TextColor = selected ? SelectedTextColor : enabled ? DatesTextColor : DisabledTextColor,
                BackgroundColor = selected ? SelectedBackgroundColor : enabled ? DatesBackgroundColor : DisabledBackgroundColor,
                BorderColor = selected ? SelectedBorderColor : enabled ? BorderColor : DisabledBorderColor,
                BorderWidth = selected ? SelectedBorderWidth : special != null && special.BorderWidth >= 0 ? special.BorderWidth : enabled ? BorderWidth : DisabledBorderWidth,
            };
            button.Clicked += (s, e) => Select(day);
            return button;
        }

        void Select(DateTime day)
        {
            if (MultiSelectDates && SelectedDates.Remove(day))
                RenderIfShown();
            else if (MultiSelectDates)
            {
                SelectedDates.Add(day);
                RenderIfShown();
            }
            else
                SelectedDate = day;
            DateClicked?.Invoke(this, new DateTimeEventArgs { DateTime = day });
        }
    }
}
