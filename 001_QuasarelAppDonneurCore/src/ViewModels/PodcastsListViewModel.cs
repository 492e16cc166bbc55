using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Dorbetor.Prileno.Framework.Xamarin.Core.Enums;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Quasarel.AppDonneur.Core.Models.Parameters;
using Quasarel.AppDonneur.Core.Models.Podcasts;
using Quasarel.AppDonneur.Core.Resources;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.ViewModels.Core;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.ViewModels
{
    /// <summary>
    /// The podcast show, its podcasts and its listening links. The selected podcast is the source
    /// of the page's audio player, which plays it through the media manager as soon as it is set
    /// and on Play / Pause of its AudioPlayerSource.
    /// </summary>
    public class PodcastsListViewModel : QuasarelViewModelBase<PodcastsListViewModelParameter>
    {
        /// <summary>
        /// Slug of the show read from the podcast server.
        /// </summary>
        private const string SHOW_SLUG = "les-voix-du-don";

        private readonly IPodcastService _podcastService;
        private Show _show;
        private ObservableCollection<Podcast> _podcastsList;
        private Podcast _selectedPodcast;
        private Podcast _selectedDetailsPodcast;
        private bool _isDetailsVisible;
        private bool _isSubscribeVisible;

        public PodcastsListViewModel(INavigationService navigationService, IPodcastService podcastService, ILogProvider logProvider)
            : base(logProvider, navigationService)
        {
            _podcastService = podcastService;
        }

        public override string Title => Labels.PodcastsListTitle;

        public override string AnalyticsViewName => "Podcasts";

        public Show Show { get => _show; set => SetProperty(ref _show, value); }

        public ObservableCollection<Podcast> PodcastsList { get => _podcastsList; set => SetProperty(ref _podcastsList, value); }

        /// <summary>
        /// The podcast in the audio player; null hides the player.
        /// </summary>
        public Podcast SelectedPodcast { get => _selectedPodcast; set => SetProperty(ref _selectedPodcast, value); }

        public Podcast SelectedDetailsPodcast { get => _selectedDetailsPodcast; set => SetProperty(ref _selectedDetailsPodcast, value); }

        public bool IsDetailsVisible { get => _isDetailsVisible; set => SetProperty(ref _isDetailsVisible, value); }

        public bool IsSubscribeVisible { get => _isSubscribeVisible; set => SetProperty(ref _isSubscribeVisible, value); }

        public ICommand SubscribeCommand => new Command(() => IsSubscribeVisible = true);

        public ICommand PodcastClickedCommand => new Command<Podcast>(podcast =>
        {
            SelectedDetailsPodcast = podcast;
            IsDetailsVisible = true;
        });

        public ICommand PodcastPlayCommand => new Command<Podcast>(Play);

        public ICommand DetailPodcastPlayCommand => new Command(() => Play(SelectedDetailsPodcast));

        public ICommand PodcastPauseCommand => new Command(() => SelectedPodcast?.AudioPlayerSource.Pause());

        public ICommand NextPodcastCommand => new Command(() => PlayNeighbour(1));

        public ICommand PreviousPodcastCommand => new Command(() => PlayNeighbour(-1));

        /// <summary>
        /// Called by the player once it has stopped.
        /// </summary>
        public ICommand OnStopCommand => new Command(() => SelectedPodcast = null);

        public ICommand ShowLinkClickedCommand => new Command<ShowLink>(async link => await Launcher.OpenAsync(link.Url));

        public override async Task InitializeAfterNavigationAsync()
        {
            await ProcessDataLoad(LoadPodcasts);
        }

        public override Task InitializeBeforeNavigationAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Back closes the links, then the podcast details, before leaving the page.
        /// </summary>
        public override bool OnBackKeyPressed(BackKeyPressedSource source, object parameter = null)
        {
            if (IsSubscribeVisible)
            {
                IsSubscribeVisible = false;
                return true;
            }
            if (IsDetailsVisible)
            {
                IsDetailsVisible = false;
                return true;
            }
            return base.OnBackKeyPressed(source, parameter);
        }

        /// <summary>
        /// The show is read by its slug; the podcasts listed are those of the show id given by the
        /// parameter (deep link), else of that show.
        /// </summary>
        private async Task LoadPodcasts()
        {
            Show = await _podcastService.GetShow(SHOW_SLUG);
            var podcasts = await _podcastService.GetAllPodcasts(Parameter?.Id ?? Show.Id);
            foreach (var podcast in podcasts)
            {
                // The player shows the show name as the album.
                podcast.ShowName = Show.Name;
            }
            PodcastsList = new ObservableCollection<Podcast>(podcasts);
        }

        /// <summary>
        /// A new podcast goes to the player, which starts it; the podcast already in the player
        /// resumes.
        /// </summary>
        private void Play(Podcast podcast)
        {
            if (podcast == null)
            {
                return;
            }
            if (podcast == SelectedPodcast)
            {
                podcast.AudioPlayerSource.Play();
            }
            else
            {
                SelectedPodcast = podcast;
            }
        }

        private void PlayNeighbour(int offset)
        {
            var index = PodcastsList?.IndexOf(SelectedPodcast) ?? -1;
            if (index >= 0 && index + offset >= 0 && index + offset < PodcastsList.Count)
            {
                Play(PodcastsList[index + offset]);
            }
        }
    }
}
