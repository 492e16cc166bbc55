// Stands in for Rg.Plugins.Popup.Services.PopupNavigation / IPopupNavigation (Rg.Plugins.Popup is not served here).
// No native overlay: the stack is kept here, pages are parented to the main page as the platforms do,
// and get their appearing on push and disappearing on pop. Popping an empty stack throws, as the package does.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }

        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);

        Task RemovePageAsync(PopupPage page, bool animate = true);
    }

    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupStackNavigation();

        private sealed class PopupStackNavigation : IPopupNavigation
        {
            private readonly List<PopupPage> _stack = new List<PopupPage>();

            public IReadOnlyList<PopupPage> PopupStack => _stack;

            public Task PushAsync(PopupPage page, bool animate = true)
            {
                _stack.Add(page);
                page.Parent = Application.Current?.MainPage;
                page.SendAppearing();
                return Task.CompletedTask;
            }

            public Task PopAsync(bool animate = true)
            {
                if (_stack.Count == 0)
                    throw new IndexOutOfRangeException("No page in the popup stack.");
                return RemovePageAsync(_stack[_stack.Count - 1], animate);
            }

            public Task RemovePageAsync(PopupPage page, bool animate = true)
            {
                if (_stack.Remove(page))
                {
                    page.SendDisappearing();
                    page.Parent = null;
                }
                return Task.CompletedTask;
            }
        }
    }
}
