/*
 * Master-detail page renderer that records the element it was last given. It passes
 * OnDetachedFromWindow on to the base only while that element is non-null; with no element,
 * detaching does nothing.
 */
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android.AppCompat;

namespace Quasarel.AppDonneur.Droid.CustomRenderers
{
    public class CustomMasterDetailsRenderer : MasterDetailPageRenderer
    {
        VisualElement _currentElement;
        public CustomMasterDetailsRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(Xamarin.Forms.VisualElement oldElement, Xamarin.Forms.VisualElement newElement)
        {
            _currentElement = newElement;
            base.OnElementChanged(oldElement, newElement);
        }
        protected override void OnDetachedFromWindow()
        {
            if (_currentElement is not null)
            {
                base.OnDetachedFromWindow();
            }
        }
    }
}
