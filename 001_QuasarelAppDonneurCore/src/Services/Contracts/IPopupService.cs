/*
 * Shows and hides popups: plain messages, messages with an image, two-button dialogs, filter
 * editing, form and request-access errors, link-button lists, searchable lists and info screens.
 * Choices come back through Action callbacks rather than return values, and HidePopup is the
 * separate call to dismiss.
 */
using Quasarel.AppDonneur.Core.Interfaces;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Views.PopupsViews;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Services.Contracts
{
    public interface IPopupService
    {
        Task ShowPopup(string title = null, string message = null, string moreInformation = null, string textButton = "OK", TextAlignment messageTextAlignment = TextAlignment.Center);

        Task ShowPopupWithImage(string title, string message, string pathImage, string textButton = "OK", string messageBeforeImage = null);

        /// <summary>
        /// Overload with a title Color; a call passing only strings binds to the first ShowPopup,
        /// since this one needs a Color second.
        /// </summary>
        Task ShowPopup(string title, Color titleColor, string message = null, string moreInformation = null, string textButton = "OK");

        /// <summary>
        /// callback receives a bool for the chosen button; title2, message2, moreInformation and
        /// pathImage are optional.
        /// </summary>
        Task ShowDialogPopup(string title, string message, string positiveButtonText, string negativeButtonText, Action<bool> callback, string title2 = null, string message2 = null, string moreInformation = null, string pathImage = null);

        Task ShowFilterPopup(Filter filter, string textButton = "Appliquer", Action<Filter> callback = null);

        Task ShowRequestAccessErrorPopup(CreateDonneurInput userInput, string textButton = "OK");

        Task ShowPopupFormError(bool mdpError = false, bool dateError = false);

        Task ShowDialogLinkButtons(string title, Color titleColor, string message, IList<LinkButton> linkButtons, string title2 = null, string message2 = null, string moreInformation = null);

        Task ShowSearchListPopup(IEnumerable<IStringQueryableItem> stringQueryableItems, DataTemplate itemTemplate, bool hasUnevenRow, Action<IStringQueryableItem> callback, string emptyListMessage);

        Task ShowInfoScreenPopup(string infoSource, string actionUrl);

        Task HidePopup();
    }
}
