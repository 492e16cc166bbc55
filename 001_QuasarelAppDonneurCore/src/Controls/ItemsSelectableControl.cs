/*
 * Extends the item stack so that a tap stores the tapped item in SelectedItem, which binds two-way
 * by default, and then raises ItemClicked.
 */
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Controls
{
    /// <summary>
    /// An ItemsControl whose tapped item becomes SelectedItem.
    /// </summary>
    public class ItemsSelectableControl : ItemsControl
    {
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(ItemsSelectableControl), null, BindingMode.TwoWay);

        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }

        protected override void OnItemTapped(object item)
        {
            // Selection is set before the base raises ItemClicked, so handlers already see the new
            // SelectedItem.
            SelectedItem = item;
            base.OnItemTapped(item);
        }
    }
}
