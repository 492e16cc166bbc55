/*
 * Declares a CloseClickCommand bindable property on PlacesView so an ICommand can be bound to it
 * from XAML or code.
 */
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.ViewModels;
using System.IO;
using System.Reactive.Subjects;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace Quasarel.AppDonneur.Core.Views
{
    public partial class PlacesView : ContentView
    {
        /// <summary>
        /// The default value is null, the binding mode is two-way, and no validation, coercion or
        /// change callbacks are registered.
        /// </summary>
        public static BindableProperty CloseClickCommandProperty = BindableProperty.Create("CloseClickCommand", typeof(ICommand), typeof(PlacesView), null, BindingMode.TwoWay, null, null, null, null, null);

	}
}
