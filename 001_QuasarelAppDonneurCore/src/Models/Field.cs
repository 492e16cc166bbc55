using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Dorbetor.Prileno.Framework.Xamarin.Models;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Models
{
    /// <summary>
    /// A form field: its value as text, its title, whether it is mandatory and editable, and its
    /// error state, which the view shows.
    /// </summary>
    public abstract class Field : NotifyPropertyChangedBase
    {
        private string _value;
        private string _title;
        private bool _isMandatory;
        private bool _isEditable = true;
        private bool _isNotValid;
        private string _notValidMessageError;

        public string Value { get => _value; set => SetProperty(ref _value, value); }

        public string Title { get => _title; set => SetProperty(ref _title, value); }

        public bool IsMandatory { get => _isMandatory; set => SetProperty(ref _isMandatory, value); }

        public bool IsEditable { get => _isEditable; set => SetProperty(ref _isEditable, value); }

        public bool IsNotValid { get => _isNotValid; set => SetProperty(ref _isNotValid, value); }

        public string NotValidMessageError { get => _notValidMessageError; set => SetProperty(ref _notValidMessageError, value); }
    }

    /// <summary>
    /// A text field. Linked fields (e.g. the three phone numbers) lose their error when this one
    /// is typed in.
    /// </summary>
    public class FieldEntry : Field
    {
        private string _textPlaceHolder;
        private bool _isPassword;

        public FieldEntry() { }

        public FieldEntry(Keyboard keyboard, string value, string title, string placeHolder, string errorMessage, bool editable, bool isMandatory)
        {
            KeyboardFormat = keyboard;
            Value = value;
            Title = title;
            TextPlaceHolder = placeHolder;
            NotValidMessageError = errorMessage;
            IsEditable = editable;
            IsMandatory = isMandatory;
        }

        public string TextPlaceHolder { get => _textPlaceHolder; set => SetProperty(ref _textPlaceHolder, value); }

        public Keyboard KeyboardFormat { get; set; }

        public bool IsPassword { get => _isPassword; set => SetProperty(ref _isPassword, value); }

        public string Hint { get; set; }

        public List<FieldEntry> LinkedField { get; } = new List<FieldEntry>();
    }

    /// <summary>
    /// A choice among (key, text) pairs; Value is the key of the selected choice.
    /// </summary>
    public class FieldPicker : Field
    {
        private int _selectedIndex = -1;

        public FieldPicker() { }

        /// <summary>
        /// Each text is also its own key.
        /// </summary>
        public FieldPicker(List<string> choices)
        {
            foreach (var choice in choices)
            {
                AddChoice(choice, choice);
            }
        }

        public ObservableCollection<KeyValuePair<string, string>> Choices { get; } = new ObservableCollection<KeyValuePair<string, string>>();

        public int SelectedIndex
        {
            get => _selectedIndex;
            set
            {
                if (SetProperty(ref _selectedIndex, value))
                {
                    Value = value >= 0 && value < Choices.Count ? Choices[value].Key : null;
                }
            }
        }

        public void AddChoice(string key, string text) => Choices.Add(new KeyValuePair<string, string>(key, text));

        /// <summary>
        /// Selects the first choice with this key; an unknown key clears the selection.
        /// </summary>
        public void SelectChoiceFromKey(string key) => SelectedIndex = Choices.ToList().FindIndex(c => c.Key == key);
    }

    /// <summary>
    /// A date field; Value is the selected date as dd/MM/yyyy.
    /// </summary>
    public class FieldDatePicker : Field
    {
        private DateTime _selectedDate;

        public FieldDatePicker() { }

        public FieldDatePicker(string title, DateTime date, bool isMandatory, bool editable)
        {
            Title = title;
            SelectedDate = date;
            IsMandatory = isMandatory;
            IsEditable = editable;
        }

        public DateTime SelectedDate
        {
            get => _selectedDate;
            set
            {
                SetProperty(ref _selectedDate, value);
                Value = value.ToString("dd/MM/yyyy");
            }
        }
    }

    /// <summary>
    /// An on/off field.
    /// </summary>
    public class FieldSwitch : Field
    {
        private bool _isToggled;

        public bool IsToggled { get => _isToggled; set => SetProperty(ref _isToggled, value); }
    }
}
