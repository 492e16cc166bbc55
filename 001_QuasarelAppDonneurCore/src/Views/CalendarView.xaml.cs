/*
 * A Xamarin.Forms page whose calendar is built lazily and driven by the view model through two
 * interactions. Attaching the view model creates both interactions and registers a handler for
 * each. Showing the calendar builds its template into a content view, then fades the root scroll
 * view in after the first layout. The rendered calendar stores itself so the unselect interaction
 * can clear its selection.
 */
using System;
using Dorbetor.Prileno.Framework.Xamarin.Views;
using Quasarel.AppDonneur.Core.Controls;
using Quasarel.AppDonneur.Core.ViewModels;
using Dorbetor.Prileno.Framework.Xamarin.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using XamForms.Controls;

namespace Quasarel.AppDonneur.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalendarView : ViewBase<CalendarViewModel , RootViewControl>
    {

        /// <summary>
        /// Set only by Cal_OnStartRenderCalendar, so it stays null until the template has been
        /// shown and rendered.
        /// </summary>
        private Calendar _cal;

   
        private IInteraction _showCalendar;
        public IInteraction ShowCalendar
        {
            get => _showCalendar;
            set => SetInteraction(ref _showCalendar, vm => vm.ShowCalendar, value, OnShowCalendarRequested);
        }

        private IInteraction _unselectDateInteraction;
        public IInteraction UnselectDateInteraction
        {
            get => _unselectDateInteraction;
            set => SetInteraction(ref _unselectDateInteraction, vm => vm.UnselectDateInteraction, value, OnUnselectDate);
        }

        public CalendarView()
        {
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<iOS>(), true);
            InitializeComponent();

        }

        public override void OnViewModelAttached()
        {
            base.OnViewModelAttached();
            ShowCalendar = new Interaction();
            UnselectDateInteraction = new Interaction();
        }

        void Cal_DateClicked(object sender, DateTimeEventArgs e)
        {
            ViewModel.CanExecute();
        }

        private void OnShowCalendarRequested(object sender, EventArgs eventArgs)
        {
            // Subscribed before Content is assigned, so the layout caused by the new content is
            // observed.
            contentViewCalendar.LayoutChanged += ContentViewCalendar_LayoutChanged;
            contentViewCalendar.Content = calendarTemplate.CreateContent() as View;
        }

        private void ContentViewCalendar_LayoutChanged(object sender, System.EventArgs e)
        {
            // Unsubscribes at once so the fade runs once per show.
            contentViewCalendar.LayoutChanged-= ContentViewCalendar_LayoutChanged;
            scrollViewRoot.FadeTo(1);

        }
        void Cal_OnStartRenderCalendar(object sender, EventArgs e)
        {
            _cal = sender as Calendar;
        }

        private void OnUnselectDate(object sender, EventArgs e)
        {           
            // Needs _cal from a prior render; both the single selection and the list are cleared.
            _cal.SelectedDate = null;
            _cal.SelectedDates.Clear();
           
        }
    }
}
