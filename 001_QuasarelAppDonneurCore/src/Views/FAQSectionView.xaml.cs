/*
 * Shows an FAQ section whose category list is scrolled on request. Once a view model is attached,
 * the view creates an integer interaction and passes it through SetInteraction, together with the
 * view model's CategoryChangedInteraction selector and the OnCategoryChanged handler, so raised
 * category indexes reach the scroll logic.
 */
using Dorbetor.Prileno.Framework.Xamarin.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Quasarel.AppDonneur.Core.Controls;
using Quasarel.AppDonneur.Core.ViewModels;
using Dorbetor.Prileno.Framework.Xamarin.Views;
using Dorbetor.Prileno.Framework.Xamarin.Core;

namespace Quasarel.AppDonneur.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FAQSectionView :  ViewBase<FAQSectionViewModel, RootViewControl>
    {
        #region Fields

        private IInteraction<int> _interactionCategoryChanged;

        #endregion

        #region Constructors
        public FAQSectionView()
        {
            InitializeComponent();
        }

        #endregion

        #region Properties

        public IInteraction<int> CategoryChangedInteraction
        {
            get => _interactionCategoryChanged;
            set => SetInteraction(ref _interactionCategoryChanged, vm => vm.CategoryChangedInteraction, value, OnCategoryChanged);
        }

        #endregion

        #region BaseClass Overrides

        public override void OnViewModelAttached()
        {
            base.OnViewModelAttached();

            // Assigned through the property setter so that SetInteraction receives the new
            // interaction along with OnCategoryChanged.
            CategoryChangedInteraction = new Interaction<int>();
        }

        private void OnCategoryChanged(object sender, ValueEventArgs<int> categoryIndex)
        {
            // Indexes 0 and 1 cause no scroll. For index 3, item 2 is scrolled to the start with
            // animation, one position before the raised index.
            if (categoryIndex.Value > 1)
            {
                CollectionViewCategories.ScrollTo(categoryIndex.Value - 1, position: ScrollToPosition.Start, animate: true);
            }
        }

        #endregion
    }
}
