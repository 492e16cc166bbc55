using Quasarel.AppDonneur.Core.Interfaces;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Resources;
using Quasarel.AppDonneur.Core.ViewModels.Popups;
using Quasarel.AppDonneur.Core.Views.PopupsViews;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Services
{
    /// <summary>
    /// Every method pushes or pops a page on the shared Rg.Plugins.Popup navigation stack, so
    /// pop-ups stack and are closed in reverse order.
    /// </summary>
    public class PopupService : Contracts.IPopupService
    {

        /// <summary>
        /// Hides any pop up on display.
        /// </summary>
        public Task HidePopup()
        {
            // Pops only the top pop-up; when several are stacked, the ones underneath stay on
            // screen.
            return PopupNavigation.Instance.PopAsync();
        }

        /// <summary>
        /// Displays a pop up with title and text.
        /// </summary>
        /// <param name="title">The title of the pop up.</param>
        /// <param name="message">The message of the pop up.</param>
        /// <param name="textButton">The text of button.</param>
        public Task ShowPopup(string title = null, string message = null, string moreInformation = null, string textButton = "Ok", TextAlignment messageTextAlignment = TextAlignment.Center)
        {
            // The title colour comes from the "MidnightBlue" application resource; the cast throws
            // if that key is missing or does not hold a Color.
            return DisplayPopUp(title, (Color)Xamarin.Forms.Application.Current.Resources["MidnightBlue"], message, moreInformation, textButton, messageTextAlignment);
        }

        /// <summary>
        /// Displays a pop up with title and text.
        /// </summary>
        /// <param name="title">The title of the pop up.</param>
        /// <param name="titleColor">The title color of the pop up.</param>
        /// <param name="message">The message of the pop up.</param>
        /// <param name="textButton">The text of button.</param>
        public Task ShowPopup(string title, Color titleColor, string message = null, string moreInformation = null, string textButton = "Ok")
        {
            return DisplayPopUp(title, titleColor, message, moreInformation, textButton);
        }

        /// <summary>
        /// Displays a dialog PopUp.
        /// </summary>
        /// <param name="title">The title of the pop up.</param>
        /// <param name="message">The text of the pop up.</param>
        /// <param name="positiveButtonText">The text of the positive button.</param>
        /// <param name="negativeButtonText">The text of the negative button.</param>
        /// <param name="callback">A closure that handle the answer of the user.</param>
        public Task ShowDialogPopup(string title, string message, string positiveButtonText, string negativeButtonText, Action<bool> callback, string title2 = null, string message2 = null, string moreInformation = null, string pathImage = null)
        {
            // Uses the same "MidnightBlue" resource title colour as the simple pop-up; the
            // callback receives the user's yes or no answer.
            return DisplayDialog(title, (Color)Xamarin.Forms.Application.Current.Resources["MidnightBlue"], message, positiveButtonText, negativeButtonText, callback, title2, message2, moreInformation, pathImage);
        }

        /// <summary>
        /// The filter view model is built from the given filter; the callback receives the filter
        /// the user applies and may be null.
        /// </summary>
        public Task ShowFilterPopup(Filter filter, string textButton = "Appliquer", Action<Filter> callback = null)
        {
            PopupFilterView popupFilter = new PopupFilterView()
            {
                Callback = callback,
                BindingContext = new PopupFilterViewModel(filter, textButton)
            };
            return PopupNavigation.Instance.PushAsync(popupFilter);
        }

        public Task ShowRequestAccessErrorPopup(CreateDonneurInput userInput, string textButton = "OK")
        {
            return PopupNavigation.Instance.PushAsync(new PopupRequestAccessErrorView(userInput, textButton));
        }

        public Task ShowPopupFormError(bool mdpError, bool dateError)
        {
            // The two flags choose which error messages the form pop-up shows; both may be true
            // together.
            PopupFormError popup = new PopupFormError();
            popup.DisplayMessageMDPError = mdpError;
            popup.DisplayMessageDateError = dateError;
            return PopupNavigation.Instance.PushAsync(popup);
        }

        public Task ShowPopupWithImage(string title, string message, string pathImage, string textButton = "OK", string messageBeforeImage = null)
        {
            // Unlike the other image-free alerts, the title colour is fixed here and cannot be
            // passed in.
            return PopupNavigation.Instance.PushAsync(new AlertPopupViewWithImage()
            {
                TitlePopUp = title,
                Message = message,
                PathImage = pathImage,
                TextButton = textButton,
                TitleColor = (Color)Xamarin.Forms.Application.Current.Resources["MidnightBlue"],
                MessageBeforeImage = messageBeforeImage
            });
        }

        /// <summary>
        /// Displays a search popup.
        /// </summary>
        /// <param name="stringQueryableItems">Items to apply the search on.</param>
        /// <param name="itemTemplate">The template used to represent an item of the list.</param>
        /// <param name="hasUnevenRow">Whether or not to take Heigth into account.</param>
        /// <param name="callback">A closure that handle the answer of the user.</param>
        public Task ShowSearchListPopup(
            IEnumerable<IStringQueryableItem> stringQueryableItems,
            DataTemplate itemTemplate,
            bool hasUnevenRow,
            Action<IStringQueryableItem> callback,
            string emptyListMessage)
        {
            // The empty-list message is what the view is given to show when no items match.
            return PopupNavigation.Instance.PushAsync(
                new SearchListPopupView(stringQueryableItems, itemTemplate, hasUnevenRow, callback, emptyListMessage));
        }

        /// <summary>
        /// Displays a pop up with specified parameters.
        /// </summary>
        /// <param name="title">The title of the pop up.</param>
        /// <param name="titleColor">The title color of the pop up.</param>
        /// <param name="message">The message of the pop up.</param>
        /// <param name="textButton">The text of button.</param>
        private Task DisplayPopUp(
            string title,
            Color titleColor,
            string message,
            string moreInformation,
            string textButton,
            TextAlignment messageTextAlignment = TextAlignment.Center)
        {
            // The shared builder for the simple alert pop-ups; the alignment applies to the
            // message text only.
            return PopupNavigation.Instance.PushAsync(
              new AlertPopupView()
              {
                  TitlePopUp = title,
                  Message = message,
                  MoreInformation = moreInformation,
                  TitleColor = titleColor,
                  TextButton = textButton,
                  MessageTextAlignment = messageTextAlignment
              });
        }

        /// <summary>
        /// Displays a dialog PopUp with link buttons.
        /// </summary>
        /// <param name="title2">The second title of the pop up.</param>
        /// <param name="message2">The second text of the pop up.</param>
        /// <param name="moreInformation">Some more information to do something.</param>
        /// <param name="title">The title of the pop up.</param>
        /// <param name="message">The text of the pop up.</param>
        /// <param name="linkButtons">Buttons that represent a link.</param>
        /// <param name="titleColor">The color of the title.</param>
        public Task ShowDialogLinkButtons(string title, Color titleColor, string message, IList<LinkButton> linkButtons, string title2 = null, string message2 = null, string moreInformation = null)
        {
            // The link buttons are handed to the view as they are, and no callback is set, so the
            // caller gets no answer from this dialog.
            return PopupNavigation.Instance.PushAsync(new DialogPopupLinksView()
            {
                TitlePopUp = title,
                Message = message,
                Title2 = title2,
                Message2 = message2,
                MoreInformation = moreInformation,
                TitleColor = titleColor,
                LinkButtons = linkButtons
            });
        }

        /// <summary>
        /// Displays a dialog PopUp.
        /// </summary>
        /// <param name="title">The title of the pop up.</param>
        /// <param name="titleColor">The title color of the pop up.</param>
        /// <param name="message">The text of the pop up.</param>
        /// <param name="positiveButtonText">The text of the positive button.</param>
        /// <param name="negativeButtonText">The text of the negative button.</param>
        /// <param name="callback">A closure that handle the answer of the user.</param>
        private Task DisplayDialog(string title, Color titleColor, string message, string positiveButtonText, string negativeButtonText, Action<bool> callback, string title2 = null, string message2 = null, string moreInformation = null, string pathImage = null)
        {
            // The optional second title, second message, extra information and image are passed
            // through unchanged, even when null.
            return PopupNavigation.Instance.PushAsync(new DialogPopupView()
            {
                TitlePopUp = title,
                Message = message,
                Title2 = title2,
                Message2 = message2,
                MoreInformation = moreInformation,
                TitleColor = titleColor,
                PositiveButtonText = positiveButtonText,
                NegativeButtonText = negativeButtonText,
                Callback = callback,
                PathImage = pathImage
            });
        }

        /// <summary>
        /// Displays a pop up with a web view.
        /// </summary>
        /// <param name="infoSource">The source of the web view.</param>
        /// <param name="actionUrl">Describe what append if the user clic on a button.</param>
        public Task ShowInfoScreenPopup(string infoSource, string actionUrl)
        {
            // The view receives the web content source and the URL that its button acts on.
            return PopupNavigation.Instance.PushAsync(new InfoScreenPopupView
            {
                InfoSource = infoSource,
                ActionUrl = actionUrl
            });
        }
    }
}
