/*
 * A StackLayout that shows a message label and a refresh button, both declared in its XAML, and
 * exposes four bindable properties that feed those two children. Each property has a static
 * changed callback that casts the bindable object back to RefreshControl and copies the new value
 * onto MessageLabel or RefreshButton. A callback only pushes a value of the expected type, so
 * setting a property to null leaves the child's last value in place. The two style callbacks also
 * check the style's TargetType and throw when it does not fit the child.
 */
using System;
using System.Windows.Input;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quasarel.AppDonneur.Core.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RefreshControl : StackLayout
    {
        #region Properties
        /// <summary>
        /// Holds the text shown in MessageLabel; the changed callback is the only path by which the
        /// label text is updated from this property.
        /// </summary>
        public static BindableProperty MessageProperty = BindableProperty.Create(propertyName: nameof(Message),
                                                                                 returnType: typeof(string),
                                                                                 declaringType: typeof(RefreshControl),
                                                                                 defaultValue: default(string),
                                                                                 defaultBindingMode: BindingMode.OneWay,
                                                                                 propertyChanged: MessageProperty_Changed);

        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }
        static void MessageProperty_Changed(BindableObject bindable, object oldValue, object newValue)
        {
            // A null value fails this pattern, so clearing Message to null keeps the old label
            // text, while an empty string does clear it.
            if (newValue is string newText)
            {
                ((RefreshControl)bindable).MessageLabel.Text = newText;
            }
        }

        /// <summary>
        /// Holds the command handed to RefreshButton, so tapping the button invokes it and the
        /// button's enabled state follows its CanExecute.
        /// </summary>
        public static BindableProperty RefreshCommandProperty = BindableProperty.Create(propertyName: nameof(RefreshCommand),
                                                                                        returnType: typeof(ICommand),
                                                                                        declaringType: typeof(RefreshControl),
                                                                                        defaultValue: default(ICommand),
                                                                                        defaultBindingMode: BindingMode.OneWay,
                                                                                        propertyChanged: RefreshCommandProperty_Changed);

        public ICommand RefreshCommand
        {
            get { return (ICommand)GetValue(RefreshCommandProperty); }
            set { SetValue(RefreshCommandProperty, value); }
        }
        
        static void RefreshCommandProperty_Changed(BindableObject bindable, object oldValue, object newValue)
        {
            // The pattern variable holds the command despite its name; a null value leaves the
            // previously assigned command on the button.
            if (newValue is ICommand newText)
            {
                ((RefreshControl)bindable).RefreshButton.Command = newText;
            }
        }

        /// <summary>
        /// Registered with HintLabelStyleProperty_Changed as its callback, which validates and
        /// applies the style to MessageLabel.
        /// </summary>
        public static BindableProperty MessageLabelStyleProperty = BindableProperty.Create(propertyName: nameof(MessageLabelStyle),
                                                                                           returnType: typeof(Style),
                                                                                           declaringType: typeof(RefreshControl),
                                                                                           defaultValue: default(Style),
                                                                                           defaultBindingMode: BindingMode.OneWay,
                                                                                           propertyChanged: HintLabelStyleProperty_Changed);

        public Style MessageLabelStyle
        {
            get { return (Style)GetValue(MessageLabelStyleProperty); }
            set { SetValue(MessageLabelStyleProperty, value); }
        }
        static void HintLabelStyleProperty_Changed(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue is Style style)
            {
                // A style whose TargetType is Label or a class derived from Label passes; for
                // example, one targeting Button throws here and MessageLabel keeps its previous
                // style.
                if (style.TargetType != typeof(Label) && !style.TargetType.IsSubclassOf(typeof(Label)))
                {
                    throw new ArgumentException($"{nameof(MessageLabelStyle)} must target type 'Xamarin.Forms.Label'.");
                }

                ((RefreshControl)bindable).MessageLabel.Style = style;
            }
        }

        /// <summary>
        /// Holds the style applied to RefreshButton; its callback validates the target type before
        /// assigning it.
        /// </summary>
        public static BindableProperty RefreshButtonStyleProperty = BindableProperty.Create(propertyName: nameof(RefreshButtonStyle),
                                                                                            returnType: typeof(Style),
                                                                                            declaringType: typeof(RefreshControl),
                                                                                            defaultValue: default(Style),
                                                                                            defaultBindingMode: BindingMode.OneWay,
                                                                                            propertyChanged: RefreshButtonStyleProperty_Changed);

        public Style RefreshButtonStyle
        {
            get { return (Style)GetValue(RefreshButtonStyleProperty); }
            set { SetValue(RefreshButtonStyleProperty, value); }
        }
        static void RefreshButtonStyleProperty_Changed(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue is Style style)
            {
                // Same check as for the label style: Button or any subclass of Button is accepted,
                // and any other target type throws ArgumentException, so the button's style is
                // left unchanged.
                if (style.TargetType != typeof(Button) && !style.TargetType.IsSubclassOf(typeof(Button)))
                {
                    throw new ArgumentException($"{nameof(RefreshButtonStyle)} must target type 'Xamarin.Forms.Button'.");
                }

                ((RefreshControl)bindable).RefreshButton.Style = style;
            }
        }
        #endregion

        #region Constructor
        public RefreshControl()
        {
            // Creates MessageLabel and RefreshButton from the XAML; it must run before any
            // property value reaches the changed callbacks, since they dereference those fields
            // directly.
            InitializeComponent();
        }
        #endregion
    }
}
