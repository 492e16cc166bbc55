/*
 * Shows which kinds of collection apply by toggling the visibility of label and image pairs
 * declared in the control's XAML. Four bindable booleans drive it. One switches between a fixed
 * pair and a mobile pair. The other three each show or hide their own pair independently, so any
 * mix of them can be visible at once. Each property's static change callback casts the bindable
 * back to this control and sets IsVisible directly, so the view state lives only in those elements
 * and the control keeps no other field for it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quasarel.AppDonneur.Core.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CollectTypeControl : StackLayout
    {
        public CollectTypeControl()
        {
            // Creates the named label and image elements that every change callback writes to;
            // before this runs those fields are null, so a callback firing earlier would throw.
            InitializeComponent();
        }

        #region IsFixedCollect    

        /// <summary>
        /// The default is false, and the callback runs only when the value changes. Until
        /// IsFixedCollect is first set to true, the fixed and mobile elements keep whatever
        /// visibility the markup gives them.
        /// </summary>
        public static readonly BindableProperty IsFixedCollectProperty = BindableProperty.Create(nameof(IsFixedCollect),
                                                                                                 typeof(bool),
                                                                                                 typeof(CollectTypeControl),
                                                                                                 false, 
                                                                                                 propertyChanged: IsFixedCollectPropertyChanged);

        public bool IsFixedCollect
        {
            get => (bool)GetValue(IsFixedCollectProperty);
            set => SetValue(IsFixedCollectProperty, value);
        }

        static void IsFixedCollectPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (oldValue != newValue)
            {
                // The pattern check makes the callback do nothing if the bindable is not this
                // control type.
                if (bindable is CollectTypeControl control)
                {
                    bool value = (bool)newValue;

                    // True shows the fixed pair and hides the mobile pair, and false does the
                    // reverse. Once the property has changed, exactly one of the two pairs is
                    // visible.
                    control.labelFixed.IsVisible = value;
                    control.imageFixed.IsVisible = value;
                    control.labelMobile.IsVisible = !value;
                    control.imageMobile.IsVisible = !value;
                }
            }
        }

        #endregion

        #region IsBlood    

        /// <summary>
        /// Unlike IsFixedCollect, this flag has no opposing pair, so false hides the blood elements
        /// without showing anything else.
        /// </summary>
        public static readonly BindableProperty IsBloodProperty = BindableProperty.Create(nameof(IsBlood),
                                                                                          typeof(bool),
                                                                                          typeof(CollectTypeControl),
                                                                                          false,
                                                                                          propertyChanged: IsBloodChanged);

        public bool IsBlood
        {
            get => (bool)GetValue(IsBloodProperty);
            set => SetValue(IsBloodProperty, value);
        }

        static void IsBloodChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (oldValue != newValue)
            {
                if (bindable is CollectTypeControl control)
                {                   
                    bool value = (bool)newValue;
                    // The label and image always share the same visibility, so they appear and
                    // disappear together.
                    control.labelBlood.IsVisible = value;
                    control.imageBlood.IsVisible = value;

                }
            }
        }

        #endregion

        #region IsPlasma

        /// <summary>
        /// Works like IsBlood but for the plasma label and image; it does not touch the blood or
        /// platelet pairs.
        /// </summary>
        public static readonly BindableProperty IsPlasmaProperty = BindableProperty.Create(nameof(IsPlasma),
                                                                                           typeof(bool),
                                                                                           typeof(CollectTypeControl),
                                                                                           false,
                                                                                           propertyChanged: IsPlasmaChanged);

        public bool IsPlasma
        {
            get => (bool)GetValue(IsPlasmaProperty);
            set => SetValue(IsPlasmaProperty, value);
        }

        static void IsPlasmaChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (oldValue != newValue)
            {
                if (bindable is CollectTypeControl control)
                {
                    bool value = (bool)newValue;
                    control.labelPlasma.IsVisible = value;
                    control.imagePlasma.IsVisible = value;

                }
            }
        }

        #endregion

        #region IsPlatelet

        /// <summary>
        /// Works like IsBlood for the platelet pair. Setting IsBlood, IsPlasma and IsPlatelet all
        /// to true shows all three pairs side by side.
        /// </summary>
        public static readonly BindableProperty IsPlateletProperty = BindableProperty.Create(nameof(IsPlatelet),
                                                                                             typeof(bool),
                                                                                             typeof(CollectTypeControl),
                                                                                             false,
                                                                                             propertyChanged: IsPlateletChanged);

        public bool IsPlatelet
        {
            get => (bool)GetValue(IsPlateletProperty);
            set => SetValue(IsPlateletProperty, value);
        }

        /// <summary>
        /// Follows the same steps as the other callbacks: cast, read the new boolean and set both
        /// elements' visibility to it.
        /// </summary>
        static void IsPlateletChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (oldValue != newValue)
            {
                if (bindable is CollectTypeControl control)
                {
                    bool value = (bool)newValue;
                    control.labelPlatelet.IsVisible = value;
                    control.imagePlatelet.IsVisible = value;

                }
            }
        }

        #endregion
    }
}
