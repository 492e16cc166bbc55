/*
 * A Grid control that displays a caller-supplied view while an inner picker named pickerDummy
 * handles item selection. Each bindable property's change callback forwards the new value either
 * to that picker or to the viewTemplate content holder. The picker's SelectedIndexChanged handler
 * copies its selection back into SelectedItem, which binds two-way so the bound source receives
 * the user's choice.
 */
using System;
using System.Collections;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quasarel.AppDonneur.Core.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TemplatedPickerView : Grid
	{
		public static readonly BindableProperty TemplateProperty = BindableProperty.Create(
			"Template",
			typeof(View),
			typeof(TemplatedPickerView),
			defaultValue: null,
			BindingMode.OneWay,
			null,
			TemplateProperty_Changed);

		public static BindableProperty ItemsSourceProperty = BindableProperty.Create(
			"ItemsSource",
			typeof(IList),
			typeof(TemplatedPickerView),
			defaultValue: null,
			BindingMode.OneWay,
			null,
			ItemSourceProperty_Changed);

		public static BindableProperty SelectedItemProperty = BindableProperty.Create(
			"SelectedItem",
			typeof(object),
			typeof(TemplatedPickerView),
			defaultValue: null,
			BindingMode.TwoWay,
			null,
			SelectedItemProperty_Changed);

		public static BindableProperty ItemDisplayBindingProperty = BindableProperty.Create(
			"ItemDisplayBinding",
			typeof(string),
			typeof(TemplatedPickerView),
			defaultValue: null,
			BindingMode.OneWay,
			null,
			ItemDisplayBindingProperty_Changed);

		public TemplatedPickerView()
		{
			InitializeComponent();
		}

		public View Template
		{
			get { return (View)GetValue(TemplateProperty); }
			set { SetValue(TemplateProperty, value); }
		}

		static void TemplateProperty_Changed(BindableObject bindable, object oldValue, object newValue)
		{
			// A null or non-View value is ignored, so the previously shown content stays in place.
			if (newValue is View view &&
				bindable is TemplatedPickerView instance)
			{
				instance.viewTemplate.Content = view;
			}
		}

		public IList ItemsSource
		{
			get { return (IList)GetValue(ItemsSourceProperty); }
			set { SetValue(ItemsSourceProperty, value); }
		}

		static void ItemSourceProperty_Changed(BindableObject bindable, object oldValue, object newValue)
		{
			// Setting ItemsSource to null is not forwarded, so the picker keeps its old list.
			if (newValue is IList newItems &&
				bindable is TemplatedPickerView instance)
			{
				instance.pickerDummy.ItemsSource = newItems;
			}
		}

		public object SelectedItem
		{
			get
			{
				return GetValue(SelectedItemProperty);
			}
			set
			{
				SetValue(SelectedItemProperty, value);
			}
		}

		static void SelectedItemProperty_Changed(BindableObject bindable, object oldValue, object newValue)
		{
			// Null is never forwarded, so clearing SelectedItem leaves the picker's current
			// selection untouched; both comparisons are by reference because the values are typed
			// as object.
			if (newValue != oldValue && newValue != null)
			{
				object val = newValue;
				// When the change came from PickerDummy_SelectedIndexChanged, the picker already
				// holds this item, so the redundant assignment is skipped.
				if (bindable is TemplatedPickerView instance &&
					instance.pickerDummy.SelectedItem != val)
				{
					instance.pickerDummy.SelectedItem = val;
				}
			}
		}

		public string ItemDisplayBinding
		{
			get { return (string)GetValue(ItemDisplayBindingProperty); }
			set { SetValue(ItemDisplayBindingProperty, value); }
		}

		static void ItemDisplayBindingProperty_Changed(BindableObject bindable, object oldValue, object newValue)
		{
			if(oldValue != newValue
				&& newValue is string bindingPath
				&& bindable is TemplatedPickerView instance)
			{
				// The string is a binding path evaluated against each item, so "Name" shows each
				// item's Name property as its picker text.
				BindingBase binding = new Binding(bindingPath);
				instance.pickerDummy.ItemDisplayBinding = binding;
			}
		}

		private void PickerDummy_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Raises SelectedItemProperty_Changed, which finds the picker already matching and
			// stops there.
			this.SelectedItem = this.pickerDummy.SelectedItem;
		}
	}
}
