/*
 * Loads donation questionnaires from the content platform at ApiEzPlateform and turns them into
 * Question and EzQuizStep models. The per-donation-type quiz is kept in the device cache under a
 * key that includes the app version. The general and COVID question lists are kept in instance
 * fields and fetched again only while empty. Each Question gets a yes answer built from the
 * platform's yes text (XML or plain) and a no answer. In the general list, the last no answer is
 * replaced by a closing success message.
 */
namespace Quasarel.AppDonneur.Core.Services
{
    using static Quasarel.AppDonneur.Core.Configuration.Config;
    using Quasarel.AppDonneur.Core.Entities;
    using Quasarel.AppDonneur.Core.Entities.EzPlateformObject;
    using Quasarel.AppDonneur.Core.Models;
    using Quasarel.AppDonneur.Core.Resources;
    using Quasarel.AppDonneur.Core.Services.Contracts;
    using Quasarel.AppDonneur.Core.Services.Core;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Linq;
    using System.Xml;
    using static Models.Donation;

    public class QuestionService : WebClientServiceBase, IQuestionService
    {
        /// <summary>
        /// Routes relative to _baseUri, one per questionnaire.
        /// </summary>
        private const string _getQuestionsActionName = "content-load/puis_je_donner";
        private const string _getQuestionsDonnerV2 = "content-load/donner";
        private const string _getCovidQuestionsActionName = "content-load/questionnaire";
        private const string _getQuestionsDonnerSang = "content-load/donner/sang";
        private const string _getQuestionsDonnerPlasma = "content-load/donner/plasma";
        private const string _getQuestionsDonnerPlaquettes = "content-load/donner/plaquette";
        private readonly ICacheService _cacheService;
        private readonly IAppInfoService _appInfosService;
        private readonly Uri _baseUri;

        /// <summary>
        /// In-memory lists that live as long as this service instance; an empty list counts as not
        /// yet loaded.
        /// </summary>
        private IEnumerable<Question> _questionsList = null;
        private IEnumerable<Question> _bloodQuestionsList = null;
        private IEnumerable<Question> _plasmaQuestionsList = null;
        private IEnumerable<Question> _plateletsQuestionsList = null;
        private List<Question> _covidQuestionsList = null;

        public QuestionService(
            IAuthentificationService authentificationService,
            ICacheService cacheService,
            IAppInfoService appInfosService) : base(authentificationService)
        {
            _baseUri = new Uri(AppConfig.ApiEzPlateform);
            _cacheService = cacheService;
            _appInfosService = appInfosService;
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<EzQuizStep>> GetQuestionsDonation(EDonationType? donnationType)
        {
            Uri actionUri = null;
            // Maps the donation type to a route: null or None use the generic route, and Sang,
            // Plasma and Plaquettes use their own subpaths, so Plasma requests
            // content-load/donner/plasma.
            if (donnationType == null || donnationType == EDonationType.None)
            {
                actionUri = new Uri(_baseUri, _getQuestionsDonnerV2);
            }
            else if (donnationType == EDonationType.Sang)
            {
                actionUri = new Uri(_baseUri, _getQuestionsDonnerSang);
            }
            else if (donnationType == EDonationType.Plasma)
            {
                actionUri = new Uri(_baseUri, _getQuestionsDonnerPlasma);
            }
            else if (donnationType == EDonationType.Plaquettes)
            {
                actionUri = new Uri(_baseUri, _getQuestionsDonnerPlaquettes);
            }

            // The key is the full URL followed by "/" and the app version, so a new app version
            // misses the old entry; fetched data is kept on the device for 24 hours.
            var questionsDictionary = await _cacheService.GetOrFetchAsync(
                $"{actionUri}/{_appInfosService.GetAppVersion()}",
                async () => await Get<Dictionary<string, EzQuizStep>>(actionUri.ToString()),
                CacheMode.Device,
                TimeSpan.FromHours(24));

            // The step keys are dropped and only the values are returned, copied into a list.
            return questionsDictionary.Select(q => q.Value).ToList();
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<Question>> GetAllQuestions()
        {
            // GetQuestions returns its argument unchanged when it is non-empty, so assigning the
            // result back is what keeps the list cached between calls.
            _questionsList = await GetQuestions(_getQuestionsActionName, _questionsList);
            return _questionsList;
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<Question>> GetCovid19Questions()
        {
            // Refetched only when the list is null or empty; otherwise the list from the first
            // fetch is returned again.
            if (_covidQuestionsList is null || !_covidQuestionsList.Any())
            {
                Uri actionUri = new Uri(_baseUri, _getCovidQuestionsActionName);
                var result = await Get<List<EzQuestionWithLink>>(actionUri.ToString());
                // A single No answer instance is shared by every COVID question.
                Answer no = new Answer() { Label = Labels.No, DisplayMessage = false };
                _covidQuestionsList = new List<Question>();
                foreach (var q in result)
                {
                    XmlDocument document = new XmlDocument();
                    // The Yes answer gets a link only when the first link block is present;
                    // otherwise DisplayLink is false and Link and TitleLink are null.
                    Answer yes = new Answer()
                    {
                        Label = Labels.Yes,
                        DisplayLink = q?.Block_lien?.Bloc1 != null,
                        Link = q?.Block_lien?.Bloc1?.Lien,
                        TitleLink = q?.Block_lien?.Bloc1?.Titre
                    };
                    // When the yes text carries XML, it is parsed into the answer; otherwise its
                    // plain text becomes the message.
                    if (q.Texte_oui?.Xml != null)
                    {
                        document.LoadXml(q.Texte_oui.Xml);
                        yes.ParseXml(document);
                    }
                    else
                    {
                        yes.Message = q.Texte_oui.Text;
                    }

                    // The image path is resolved against the platform base, so a relative path
                    // from the platform becomes an absolute URL.
                    Question question = new Question()
                    {
                        Text = q.Texte.FormattedText,
                        EzPicture = new ImageActu()
                        {
                            AlternativeText = q.Image.AlternativeText,
                            Uri = new Uri(_baseUri, q.Image.Uri).ToString()
                        }
                    };
                    question.Answers.Add(yes);
                    question.Answers.Add(no);
                    // COVID questions carry no gender choice and are always shown to both genders.
                    question.GenderQuestion = GenderQuestion.Both;
                    _covidQuestionsList.Add(question);
                }
            }

            return _covidQuestionsList;
        }

        /// <summary>
        /// The cache argument is passed by value: the fresh list is only returned, and the caller
        /// must store it back into its field.
        /// </summary>
        private async Task<IEnumerable<Question>> GetQuestions(string route, IEnumerable<Question> cache)
        {
            if (cache is null || !cache.Any())
            {
                Uri actionUri = new Uri(_baseUri, route);
                var result = await Get<List<EzQuestionObject>>(actionUri.ToString());
                cache = EzQuestionObjectsToQuestions(result);
            }

            return cache;
        }

        /// <summary>
        /// Each question gets Yes at index 0 and No at index 1; that order is what the replacement
        /// after the loop depends on.
        /// </summary>
        private IEnumerable<Question> EzQuestionObjectsToQuestions(IEnumerable<EzQuestionObject> source)
        {
            var questions = new List<Question>();
            foreach (EzQuestionObject q in source)
            {
                XmlDocument document = new XmlDocument();
                Answer yes = new Answer() { Label = Labels.Yes };
                Answer no = new Answer() { Label = Labels.No, DisplayMessage = false };
                if (q.Texte_oui?.Xml != null)
                {
                    document.LoadXml(q.Texte_oui.Xml);
                    yes.ParseXml(document);
                }
                else
                {
                    yes.Message = q.Texte_oui.Text;
                }

                Question question = new Question()
                {
                    Text = q.Texte.FormattedText,
                    EzPicture = new ImageActu()
                    {
                        AlternativeText = q.Image.AlternativeText,
                        Uri = new Uri(_baseUri, q.Image.Uri).ToString()
                    }
                };
                question.Answers.Add(yes);
                question.Answers.Add(no);
                // The gender comes from the Value of the first selected choice, cast to
                // GenderQuestion; a missing choice block or selection gives 0.
                question.GenderQuestion = (GenderQuestion)(q.Choix_femme_homme?.Selection?.FirstOrDefault().Value ?? 0);
                questions.Add(question);
            }

            // The last question's No answer becomes a closing answer that shows the quiz-OK popup,
            // so answering No to the final question ends the quiz with that message. An empty
            // source makes the index -1, and the assignment throws ArgumentOutOfRangeException.
            var endAnswer = new Answer { Label = Labels.No, DisplayMessage = true, TitleMessage = Labels.QuizOKPopupTitle, Message = Labels.QuizOKPopupText };
            questions[questions.Count - 1].Answers[1] = endAnswer;

            return questions;
        }
    }
}
