/*
 * Renders a collection as a stack of views, one per item, each made from ItemTemplate with the
 * item as its binding context. A change of ItemsSource or ItemTemplate, or of the contents of an
 * observable source, clears all children and creates every view again; nothing is updated item by
 * item. Subclasses limit the count through MaxItemCount and react to taps by overriding
 * OnItemTapped.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Controls
{
    /// <summary>
    /// A stack of one view per item of ItemsSource, made from ItemTemplate with the item as
    /// binding context; rebuilt when the source or its content changes. A tapped item is passed
    /// to ItemClicked.
    /// </summary>
    public class ItemsControl : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ItemsControl),
            propertyChanged: OnItemsSourceChanged);

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ItemsControl),
            propertyChanged: (b, o, n) => ((ItemsControl)b).Refresh());

        public event EventHandler<object> ItemClicked;

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }

        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }

        /// <summary>
        /// The most items shown.
        /// </summary>
        protected virtual int MaxItemCount => int.MaxValue;

        /// <summary>
        /// Makes the view of one item.
        /// </summary>
        protected virtual View CreateItemView(object item)
        {
            var content = ItemTemplate.CreateContent();
            // A template may give a ViewCell, whose View is used, or a View directly. Any other
            // content type makes the cast throw.
            var view = content is ViewCell cell ? cell.View : (View)content;
            view.BindingContext = item;
            // The closure captures the item, so a tap reports the item this view was made for
            // until the next Refresh replaces the view.
            view.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => OnItemTapped(item)) });
            return view;
        }

        protected virtual void OnItemTapped(object item) => ItemClicked?.Invoke(this, item);

        protected void Refresh()
        {
            // Children are cleared first, so a null source or a null template leaves the stack
            // empty.
            Children.Clear();
            if (ItemsSource == null || ItemTemplate == null)
                return;
            foreach (var item in ItemsSource)
            {
                // The limit is checked before each add, so at most MaxItemCount views are made.
                // For example, with a limit of 3 and five items, items 4 and 5 are skipped. A
                // limit of 0 or less shows nothing.
                if (Children.Count >= MaxItemCount)
                    break;
                Children.Add(CreateItemView(item));
            }
        }

        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (ItemsControl)bindable;
            // The handler moves from the old collection to the new one, so a replaced collection
            // no longer triggers refreshes of this control.
            if (oldValue is INotifyCollectionChanged oldCollection)
                oldCollection.CollectionChanged -= control.OnCollectionChanged;
            if (newValue is INotifyCollectionChanged newCollection)
                newCollection.CollectionChanged += control.OnCollectionChanged;
            control.Refresh();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Refresh();
    }
}
