using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Quasarel.AppDonneur.Core.Behaviors;
using Quasarel.AppDonneur.Core.Controls;
using Quasarel.AppDonneur.Core.Views;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Models
{
    /// <summary>
    /// An ordered list of fields, also reachable by key, that builds the view of each field and
    /// tells when a field changes.
    /// </summary>
    public class Form
    {
        private readonly Dictionary<string, Field> _fieldsByKey = new Dictionary<string, Field>();

        public Form()
        {
            Fields.CollectionChanged += Fields_CollectionChanged;
        }

        /// <summary>
        /// Raised when a value or a validity flag of a field changes.
        /// </summary>
        public event EventHandler OnFieldChanged;

        public ObservableCollection<Field> Fields { get; } = new ObservableCollection<Field>();

        /// <summary>
        /// Setting a new key appends the field; setting a known key replaces its field in place.
        /// </summary>
        public Field this[string key]
        {
            get => _fieldsByKey[key];
            set
            {
                if (_fieldsByKey.TryGetValue(key, out var old) && Fields.IndexOf(old) is int index && index >= 0)
                {
                    Fields[index] = value;
                }
                else
                {
                    Fields.Add(value);
                }
                _fieldsByKey[key] = value;
            }
        }

        /// <summary>
        /// True when no field is flagged invalid.
        /// </summary>
        public bool AllFieldsValide() => !Fields.Any(f => f.IsNotValid);

        /// <summary>
        /// True when no field is flagged invalid and every mandatory field is filled.
        /// </summary>
        public bool AllFieldsValideWithMandatory() => AllFieldsValide() && !Fields.Any(f => f.IsMandatory && string.IsNullOrEmpty(f.Value));

        /// <summary>
        /// Builds the view of the field at index, bound to that field.
        /// </summary>
        public View GetView(int index, out Type fieldType)
        {
            var field = Fields[index];
            fieldType = field.GetType();

            switch (field)
            {
                case FieldEntry entry:
                    var customEntry = new CustomEntry { BindingContext = entry, TextError = entry.NotValidMessageError };
                    customEntry.SetBinding(Entry.TextProperty, nameof(Field.Value), BindingMode.TwoWay);
                    customEntry.SetBinding(Entry.PlaceholderProperty, nameof(FieldEntry.TextPlaceHolder));
                    customEntry.SetBinding(Entry.IsPasswordProperty, nameof(FieldEntry.IsPassword));
                    customEntry.SetBinding(VisualElement.IsEnabledProperty, nameof(Field.IsEditable));
                    customEntry.SetBinding(CustomEntry.IsBorderErrorVisibleProperty, nameof(Field.IsNotValid), BindingMode.TwoWay);
                    entry.PropertyChanged += (s, e) =>
                    {
                        if (e.PropertyName == nameof(Field.NotValidMessageError))
                        {
                            customEntry.TextError = entry.NotValidMessageError;
                        }
                    };
                    customEntry.Behaviors.Add(new EntryValidatorBehavior());
                    return new MaterialEntry(customEntry, entry.Title, entry.Hint, entry.KeyboardFormat);
                case FieldPicker picker:
                    return new MaterialPicker(picker) { IsEnabled = picker.IsEditable };
                case FieldDatePicker datePicker:
                    var dateView = new FieldDatePickerView { BindingContext = datePicker };
                    dateView.SetBinding(VisualElement.IsEnabledProperty, nameof(Field.IsEditable));
                    return dateView;
                case FieldSwitch fieldSwitch:
                    return new FieldSwitchView { BindingContext = fieldSwitch };
                default:
                    return null;
            }
        }

        private void Fields_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (Field field in e.OldItems ?? new Field[0])
            {
                field.PropertyChanged -= Field_PropertyChanged;
            }
            foreach (Field field in e.NewItems ?? new Field[0])
            {
                field.PropertyChanged += Field_PropertyChanged;
            }
        }

        private void Field_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Field.Value) || e.PropertyName == nameof(Field.IsNotValid))
            {
                OnFieldChanged?.Invoke(sender, System.EventArgs.Empty);
            }
        }
    }
}
