/*
 * Extends the item stack with a bound count limit and a command. MaxItems feeds MaxItemCount, and
 * a tap runs ItemCommand with the item before ItemClicked is raised.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Controls
{
    /// <summary>
    /// An ItemsControl showing at most MaxItems items; a tapped item is passed to ItemCommand.
    /// </summary>
    public class TableItemsControl : ItemsControl
    {
        public static readonly BindableProperty ItemCommandProperty = BindableProperty.Create(nameof(ItemCommand), typeof(ICommand), typeof(TableItemsControl));

        /// <summary>
        /// Changing MaxItems rebuilds the children at once. The int.MaxValue default sets no
        /// practical limit.
        /// </summary>
        public static readonly BindableProperty MaxItemsProperty = BindableProperty.Create(nameof(MaxItems), typeof(int), typeof(TableItemsControl), int.MaxValue,
            propertyChanged: (b, o, n) => ((TableItemsControl)b).Refresh());

        public ICommand ItemCommand { get => (ICommand)GetValue(ItemCommandProperty); set => SetValue(ItemCommandProperty, value); }

        public int MaxItems { get => (int)GetValue(MaxItemsProperty); set => SetValue(MaxItemsProperty, value); }

        protected override int MaxItemCount => MaxItems;

        protected override void OnItemTapped(object item)
        {
            // The tapped item is the command parameter for both CanExecute and Execute. The base
            // still raises ItemClicked even when the command cannot run.
            if (ItemCommand?.CanExecute(item) == true)
                ItemCommand.Execute(item);
            base.OnItemTapped(item);
        }
    }
}
