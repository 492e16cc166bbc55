/*
 * Declares the app's deep-link table: a protocol prefix plus one entry per link name, each mapping
 * to the view-model stack to open. Some links pass an integer with HomeViewModel. Links to detail
 * screens add a view model with a parameter type and the named values it takes from the link.
 * GetDeepLinkProtocol rebuilds the whole table on each call.
 */
using Quasarel.AppDonneur.Core.Models.Parameters;
using Quasarel.AppDonneur.Core.ViewModels;
using Dorbetor.Prileno.Framework.Xamarin.Core.DeepLinking;

namespace Quasarel.AppDonneur.Core.Configuration
{
    /// <summary>
    /// A static holder; nothing here keeps state between calls.
    /// </summary>
    public static class DeeplinkConfig
    {
        /// <summary>
        /// Public, unlike the link names, and also the prefix of the authentication return
        /// addresses in the IConfig classes.
        /// </summary>
        public const string DEEP_LINK_PROTOCOL = "quasarel://";

        /// <summary>
        /// Each of these ten names is registered exactly once in GetDeepLinkProtocol.
        /// </summary>
        internal const string DEEPLINK_NEWS_DETAILS = "news-details";
        internal const string DEEP_LINK_MES_RDV = "mes-rdv";
        internal const string DEEP_LINK_LOGIN = "login";
        internal const string DEEP_LINK_PROFIL = "profil";
        internal const string DEEP_LINK_OU_DONNER = "trouver-une-collecte";
        internal const string DEEP_LINK_CONTRE_INDICATIONS = "contre-indications-voyage";
        internal const string DEEP_LINK_PUIS_JE_DONNER = "puis-je-donner";
        internal const string DEEP_LINK_RDV = "rdv";
        internal const string DEEP_LINK_FAQ = "faq";
        internal const string DEEP_LINK_PODCASTS = "podcasts";


        /// <summary>
        /// Builds a fresh protocol object on every call, chaining Add so each DeepLink and stack
        /// item is nested under its parent.
        /// </summary>
        internal static DeepLinkProtocol GetDeepLinkProtocol(bool isAlreadyLaunched)
        {
            // The profil and login links open the same stack: HomeViewModel with an inner
            // AuthentificationViewModel. The faq link opens FAQQuestionDetailsViewModel without
            // HomeViewModel and takes Id_Question. For example, a rdv link gives HomeViewModel
            // with an inner CalendarViewModel whose CalendarViewModelParameter takes IdCollecte
            // and TypeDon. The integers passed for puis-je-donner (1), mes-rdv (2), and
            // contre-indications and podcasts (3) are handed to the framework as given.
            DeepLinkProtocol deepLinkProtocol = new DeepLinkProtocol(DEEP_LINK_PROTOCOL)
                .Add(new DeepLink(DEEP_LINK_PUIS_JE_DONNER)
                    .Add(new DeepLinkStackItem(typeof(HomeViewModel), 1))
                )
                .Add(new DeepLink(DEEP_LINK_MES_RDV)                    
                    .Add(new DeepLinkStackItem(typeof(HomeViewModel), 2))
                )

                .Add(new DeepLink(DEEP_LINK_PROFIL)
                    .Add(new DeepLinkStackItem(typeof(HomeViewModel))
                         .AddInner(new DeepLinkStackItemInner(typeof(AuthentificationViewModel))))
                )

                .Add(new DeepLink(DEEP_LINK_LOGIN)
                    .Add(new DeepLinkStackItem(typeof(HomeViewModel))
                         .AddInner(new DeepLinkStackItemInner(typeof(AuthentificationViewModel))))
                )

                .Add(new DeepLink(DEEP_LINK_FAQ)
                    .Add(new DeepLinkStackItem(typeof(FAQQuestionDetailsViewModel), typeof(FAQQuestionDetailsViewModelParameter))
                        .Add(new DeepLinkStackItemParameter("Id_Question"))
                    )
                )

                .Add(new DeepLink(DEEP_LINK_OU_DONNER)
                    .Add(new DeepLinkStackItem(typeof(HomeViewModel))
                        .AddInner(new DeepLinkStackItemInner(typeof(MapViewModel), typeof(MapViewModelParameter))
                            .Add(new DeepLinkStackItemParameter("IdPlace"))
                            .Add(new DeepLinkStackItemParameter("Search"))
                        )
                    )
                )
                .Add(new DeepLink(DEEP_LINK_RDV)
                    .Add(new DeepLinkStackItem(typeof(HomeViewModel))
                        .AddInner(new DeepLinkStackItemInner(typeof(CalendarViewModel), typeof(CalendarViewModelParameter))
                            .Add(new DeepLinkStackItemParameter("IdCollecte"))
                            .Add(new DeepLinkStackItemParameter("TypeDon"))
                        )
                    )
                )
                .Add(new DeepLink(DEEP_LINK_CONTRE_INDICATIONS)
                     .Add(new DeepLinkStackItem(typeof(HomeViewModel), 3)
                         .AddInner(new DeepLinkStackItemInner(typeof(ContraindicationViewModel), typeof(ContreIndicationViewModelParameter))
                             .Add(new DeepLinkStackItemParameter("CountryCode"))
                        )
                    )
                )
                .Add(new DeepLink(DEEP_LINK_PODCASTS)
                    .Add(new DeepLinkStackItem(typeof(HomeViewModel), 3)
                        .AddInner(new DeepLinkStackItemInner(typeof(PodcastsListViewModel), typeof(PodcastsListViewModelParameter))
                             .Add(new DeepLinkStackItemParameter("Id"))
                        )
                    )
                )
                .Add(new DeepLink(DEEPLINK_NEWS_DETAILS)
                    .Add(new DeepLinkStackItem(typeof(HomeViewModel))
                         .AddInner(new DeepLinkStackItemInner(typeof(NewsDetailsViewModel), typeof(NewsDetailsViewModelParameter))
                                             .Add(new DeepLinkStackItemParameter("NewsIndex"))))
                );

            return deepLinkProtocol;
        }

    }
}
