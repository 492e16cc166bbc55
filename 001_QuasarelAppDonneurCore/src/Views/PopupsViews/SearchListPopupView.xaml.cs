/*
 * Shows a popup list of queryable items that narrows as the user types in the search entry,
 * matching a case-insensitive substring of each item's Tag. Selecting an item, or pressing the
 * close or empty-list button, first closes the popup and then hands the chosen item, or null, to
 * Callback. The full constructor keeps the unfiltered sequence in _allItems so that every search
 * rebuilds the list from it. A null sequence hides the list and search entry and shows the
 * empty-list message instead.
 */
using Quasarel.AppDonneur.Core.ViewModels;
using Quasarel.AppDonneur.Core.Interfaces;
using Rg.Plugins.Popup.Services;
using Dorbetor.Prileno.Framework.Xamarin.Extensions;
using System.Linq;
using Xamarin.CommunityToolkit.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quasarel.AppDonneur.Core.Views.PopupsViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchListPopupView : Controls.PopupPage
    {
        /// <summary>
        /// Unfiltered source kept for every search, so filtering restarts from all items rather
        /// than narrowing the previous result.
        /// </summary>
        IEnumerable<IStringQueryableItem> _allItems;
	    public SearchListPopupView ()
		{
			InitializeComponent ();
		}

        public SearchListPopupView(IEnumerable<IStringQueryableItem> stringQueryableItems, DataTemplate itemTemplate, bool HasUnevenRow, Action<IStringQueryableItem> callback, string emptyListMessage) : this()
        {
            _allItems = stringQueryableItems;
            Callback = callback;
            // With no items the search entry is hidden, so the TextChanged handler is not reached
            // through it.
            if (_allItems!=null)
                            ItemsListView.ItemsSource = new ObservableCollection<IStringQueryableItem>(_allItems);
                        else
                        {
                            ItemsListView.IsVisible = false;
                            SearchEntry.IsVisible = false;
                            gridEmptyList.IsVisible = true;
                            labelEmptyList.Text = emptyListMessage;
                        }
                        ItemsListView.ItemTemplate = itemTemplate;
                        ItemsListView.HasUnevenRows = HasUnevenRow;
        }

        public Action<IStringQueryableItem> Callback { get; set; }

        async void ItemsListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // The popup is closed before the callback runs, so the callback sees the popup already
            // gone.
            await PopupNavigation.Instance.PopAsync(true);
            Callback.Invoke(ItemsListView.SelectedItem as IStringQueryableItem);
        }


        void SearchEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(SearchEntry.Text))
            {
                ItemsListView.ItemsSource = new ObservableCollection<IStringQueryableItem>(_allItems);
            }
            else
            {
                // Both sides are lowered, so typing "Ab" matches a Tag of "cabin"; items with a
                // null Tag never match a non-empty search.
                ItemsListView.ItemsSource = new ObservableCollection<IStringQueryableItem>(_allItems.Where(o=>o.Tag!=null && o.Tag.ToLower().Contains(SearchEntry.Text.ToLower())));
            }
        }

        async void EmptyListButton_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync(true);
            // Null tells the caller that nothing was chosen.
            Callback.Invoke(null);
        }

        async void CloseButton_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync(true);
            Callback.Invoke(null);
        }
    }
}
