/*
 * Places a supplied CustomEntry in the MainView grid below a title, with an optional hint, and
 * re-raises the entry's text changes as this view's TextChanged event. Only the four-argument
 * constructor subscribes to the entry, so calling SetCustomEntry alone forwards no text changes.
 */
using Quasarel.AppDonneur.Core.Controls;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quasarel.AppDonneur.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MaterialEntry
    {
        /// <summary>
        /// Handlers receive the inner entry as sender, not this view.
        /// </summary>
        public event EventHandler<TextChangedEventArgs> TextChanged;

        private CustomEntry _customEntry = null;

        public MaterialEntry()
        {
            InitializeComponent();
        }

        public MaterialEntry(CustomEntry customEntry, string title, string hint, Keyboard keyboard)
            : this()
        {
            SetCustomEntry(customEntry);
            labelTitle.Text = title;

            // A null or empty hint hides the hint label rather than showing blank text.
            if (!string.IsNullOrEmpty(hint))
                labelHint.Text = hint;
            else
                labelHint.IsVisible = false;

            // A null keyboard leaves the entry's existing keyboard unchanged.
            if (keyboard != null)
                customEntry.Keyboard = keyboard;

            _customEntry.TextChanged += EntryFieldTextChanged;
        }

        public void SetCustomEntry(CustomEntry customEntry)
        {
            _customEntry = customEntry;
            MainView.Children.Add(_customEntry, 0, 1);
        }

        private void EntryFieldTextChanged(object sender, TextChangedEventArgs e)
        {
            TextChanged?.Invoke(sender, e);
        }
    }
}
