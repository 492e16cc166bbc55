/*
 * Shows a list of HomeOfDonation objects in an Android Spinner by putting each item's Title into
 * an ArrayAdapter, and maps the selected row back to its object. Rows are added in list order, so
 * a row position is also the index into the items list that SelectedObject reads and writes.
 */
using Android.Content;
using Android.Widget;
using Quasarel.AppDonneur.Core.Models;
using System;
using System.Collections.Generic;
using Xamarin.Forms.Platform.Android;

namespace Quasarel.AppDonneur.Droid
{
    public class MySpinner : Spinner
    {

        private IList<HomeOfDonation> items = new List<HomeOfDonation>();

        // Hold a reference to the adapter so that we can clear it when
        // the list source changes
        private ArrayAdapter adapter;

        public IList<HomeOfDonation> ItemsSource
        {
            get => items;
            set
            {
                // Compares references, so reassigning the same list instance does nothing, and
                // items added to that list afterwards are not shown until a different list is set.
                if (items != value)
                {
                    items = value;

                    adapter.Clear();

                    if (items != null)
                    foreach (var item in items)
                    {
                        adapter.Add(item.Title);
                    }
                }
            }
        }

        public HomeOfDonation SelectedObject
        {
            get
            {
                // InvalidPosition is returned when no row is selected; the count check covers a
                // position past the end of the list.
                if (SelectedItemPosition == InvalidPosition || SelectedItemPosition >= items.Count)
                {
                    return null;
                }

                return items[SelectedItemPosition];
            }
            set
            {
                if (items != null)
                {
                    var indexOfItem = items.IndexOf(value);

                    if (indexOfItem != InvalidPosition)
                    {
                        SetSelection(indexOfItem);
                    }
                }
            }
        }

        public MySpinner(Context context) : base(context)
        {
            ItemSelected += OnBindableSpinnerItemSelected;

            adapter = new ArrayAdapter(context, Resource.Layout.support_simple_spinner_dropdown_item);

            adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);

            Adapter = adapter;
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
            // Opens the drop-down just below the spinner and as wide as it; for example, a
            // 48-pixel-tall view gives an offset of 48.
            this.DropDownVerticalOffset = h;
            this.DropDownWidth = w;
        }

        private void OnBindableSpinnerItemSelected(object sender, AdapterView.ItemSelectedEventArgs args)
        {
            SelectedObject = items[args.Position];
        }
    }
}
