/*
 * A Xamarin.Forms view that shows a title and a date picker, exposing both as two-way bindable
 * properties so a parent page can bind to them. When IsEnabled changes, the property-changed
 * handler restyles the frame and the picker to match the new state.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quasarel.AppDonneur.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FieldDatePickerView : ContentView
    {
        #region ----- Properties -----
        /// <summary>
        /// The title property.
        /// </summary>
        public static BindableProperty TitleProperty =
          BindableProperty.Create(propertyName: "Title",
                                  returnType: typeof(string),
                                  declaringType: typeof(FieldDatePickerView),
                                  defaultValue: default(string),
                                  defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Wraps TitleProperty so XAML bindings and code read and write one stored value, which
        /// starts as null.
        /// </summary>
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// The selected date property.
        /// </summary>
        public static readonly BindableProperty DateTimeSelectedProperty =
          BindableProperty.Create(propertyName: "DateTimeSelected",
                                  returnType: typeof(DateTime),
                                  declaringType: typeof(FieldDatePickerView),
                                  defaultValue: DateTime.Now,
                                  defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// The DateTime.Now default is evaluated once, when the static field is initialized, so
        /// every unbound instance starts at that same moment rather than at its own creation time.
        /// </summary>
        public DateTime DateTimeSelected
        {
            get { return (DateTime)GetValue(DateTimeSelectedProperty); }
            set { SetValue(DateTimeSelectedProperty, value); }
        }
        #endregion

        #region ----- Constructors -----
        public FieldDatePickerView()
        {
            // Builds frameInput and datePicker from the XAML, which the handler below relies on.
            InitializeComponent();
        }
        #endregion



        /// <summary>
        /// Only IsEnabled changes are handled; every other property name is ignored.
        /// </summary>
        private void ContentView_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IsEnabled))
            {
                if (IsEnabled)
                {
                    // Enabled state uses fixed white and black colors.
                    frameInput.BackgroundColor = Color.White;
                    datePicker.BackgroundColor = Color.White;
                    datePicker.TextColor = Color.Black;
                }
                else
                {
                    // Disabled colors come from application-wide resources; the indexer throws if
                    // a key is missing, and the cast fails if the value is not a Color.
                    frameInput.BackgroundColor = (Color)Xamarin.Forms.Application.Current.Resources["DisabledBackground"];
                    datePicker.BackgroundColor = (Color)Xamarin.Forms.Application.Current.Resources["DisabledBackground"];
                    datePicker.TextColor = (Color)Xamarin.Forms.Application.Current.Resources["DisabledTextColor"];
                }
            }
        }
    }
}
