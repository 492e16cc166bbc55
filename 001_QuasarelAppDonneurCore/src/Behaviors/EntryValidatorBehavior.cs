/*
 * Drives a CustomEntry's error display. Typing non-empty text clears IsBorderErrorVisible, resets
 * the font attributes and marks each field linked from the FieldEntry binding context as valid. A
 * change of IsBorderErrorVisible then swaps the placeholder. Turning it on shows the error text in
 * the error color and empties the entry. Turning it off restores the FieldEntry placeholder and
 * the color saved at attach time.
 */
using System;
using Quasarel.AppDonneur.Core.Controls;
using Quasarel.AppDonneur.Core.Models;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Behaviors
{
    public class EntryValidatorBehavior : Behavior<CustomEntry>
    {
        /// <summary>
        /// Holds a single entry reference, so one instance of the behavior serves one entry at a
        /// time.
        /// </summary>
        private CustomEntry control = null;
        private Color _placeHolderColor;

        protected override void OnAttachedTo(CustomEntry bindable)
        {
            bindable.TextChanged += HandleTextChanged;
            bindable.PropertyChanged += OnPropertyChanged;
            control = bindable;

            // Captured once here, before any error styling, so the off branch can restore the
            // entry's own color.
            _placeHolderColor = bindable.PlaceholderColor;
        }

        private void HandleTextChanged(object sender, TextChangedEventArgs e)
        {
            if (!String.IsNullOrEmpty(e.NewTextValue))
            {
                FieldEntry fieldEntryContext = ((CustomEntry)sender).BindingContext as FieldEntry;

                ((CustomEntry)sender).IsBorderErrorVisible = false;
                ((CustomEntry)sender).FontAttributes = FontAttributes.None;

                if (fieldEntryContext != null && fieldEntryContext.LinkedField.Count > 0)
                {
                    for (int i = 0; i < fieldEntryContext.LinkedField.Count; i++)
                    {
                        fieldEntryContext.LinkedField[i].IsNotValid = false;
                    }                
                }
            }            
        }

        protected override void OnDetachingFrom(CustomEntry bindable)
        {
            bindable.TextChanged -= HandleTextChanged;
            bindable.PropertyChanged -= OnPropertyChanged;
        }

        void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == CustomEntry.IsBorderErrorVisibleProperty.PropertyName && control != null)
            {
                if (control.IsBorderErrorVisible)
                {
                    control.Placeholder = control.TextError;
                    control.PlaceholderColor = control.BorderErrorColor;
                    // Clearing the text raises TextChanged with an empty value, which
                    // HandleTextChanged ignores, so the error stays shown until the user types.
                    control.Text = String.Empty;
                }
                else
                {
                    control.Placeholder = (control.BindingContext as FieldEntry)?.TextPlaceHolder;
                    control.PlaceholderColor = _placeHolderColor;
                }
            }
        }
    }
}
