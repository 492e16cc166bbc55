/*
 * Opens a URL in a Chrome Custom Tab with a fixed toolbar colour, a shown title and a hiding URL
 * bar, launched from the activity given at construction; Close does nothing.
 */
using Android.Content;
using Android.Graphics;
using Android.Net;
using AndroidX.Browser.CustomTabs;
using Quasarel.AppDonneur.Core.Services.Contracts;
using System;

namespace Quasarel.AppDonneur.Droid.Services
{
    public class ChromeCustomTabsService : IBrowserService
    {
        private readonly Android.App.Activity _context;
        public ChromeCustomTabsService(Android.App.Activity context)
        {
            _context = context;
        }

        public void Close()
        {
        }

        public void Open(string url)
        {
            CustomTabsActivityManager customTabsHelper = new CustomTabsActivityManager(_context);
            CustomTabsIntent.Builder builder = new CustomTabsIntent.Builder(customTabsHelper.Session);
            builder.SetToolbarColor((int)Color.Argb(255, 0, 176, 209));
            builder.SetShowTitle(true);
            builder.EnableUrlBarHiding();

            CustomTabsIntent customTabsIntent = builder.Build();
            // NoHistory keeps the tab's activity off the back stack once the user leaves it.
            customTabsIntent.Intent.AddFlags(ActivityFlags.NoHistory);
            customTabsIntent.LaunchUrl(_context, Android.Net.Uri.Parse(url));

        }
    }
}
