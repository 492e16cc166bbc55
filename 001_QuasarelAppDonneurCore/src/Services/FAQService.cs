/*
 * Loads FAQ content from the platform API in two forms and keeps each in an instance field after
 * the first load. GetNewFAQ fetches FAQ sections, fetching them first if needed when
 * InitSearchQuestions runs. InitSearchQuestions flattens the sections' categories into one
 * question list, and both keyword search and lookup by id run against that list. GetFAQ parses the
 * XML of each FAQ page into question and answer pairs. ReadXml builds those pairs by walking title
 * and para elements in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static Quasarel.AppDonneur.Core.Configuration.Config;
using Quasarel.AppDonneur.Core.Entities.EzPlateformObject;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.Services.Core;

namespace Quasarel.AppDonneur.Core.Services
{
	#region FAQService

	public class FAQService : WebClientServiceBase, IFAQService
	{
		private const string _getNewsActionName = "content-load/faq_page";
        private const string _getNewFaqActionName = "content-load/faq";

        #region Fields
        private readonly Uri _baseUri;
		/// <summary>
		/// Liste des bloc de FAQ récupérée via l'API.
		/// </summary>
		private FAQ _faq = null;

        /// <summary>
        /// Liste des sections de FAQ
        /// </summary>
        private IList<EZFAQSection> _faqSections;

        /// <summary>
        /// Equivalent plat des questions de FAQ, sans les catégories, aplaties. Nous utilisons cette propriété afin d'effectuer nos recherches.
        /// </summary>
        private IList<FaqAutocompleteSuggestion> _flatQuestions;

        #endregion

        #region Constructors

        public FAQService(IAuthentificationService authentificationService) : base(authentificationService)
		{
			_baseUri = new Uri(AppConfig.ApiEzPlateform);
		}

		#endregion

		#region Methods

		public async Task<IList<EZFAQSection>> GetNewFAQ()
		{
			if (_faqSections == null)
			{
                var actionUri = new Uri(_baseUri, _getNewFaqActionName);
                var faqSections = await Get<Dictionary<string, EZFAQSection>>(actionUri.ToString(), false);
				// Dictionary keys are dropped; sections keep the order of the returned values.
				_faqSections = faqSections.Select(fs => fs.Value).ToList();
			}

			return _faqSections;
        }


        /// <summary>
        /// Initialise la liste <c>_flatQuestions</c> avec la liste de questions FAQ plates, issue de la structure hierarchique de la FAQ.
        /// </summary>
        private async Task InitSearchQuestions()
        {
            // Runs only while _flatQuestions is null, so the flat list is built once per service
            // instance.
            if (_flatQuestions == null)
            {
                if (_faqSections == null)
                {
                    await GetNewFAQ();
                }

                _flatQuestions = new List<FaqAutocompleteSuggestion>();

     
                foreach (var section in _faqSections)
                {
                    foreach(var category in section.Category_list)
                    {
                        // Categories with a null value or no question list are skipped; each
                        // flattened question keeps a reference to its section.
                        if (category.Value?.Question_list != null)
                        {
                            foreach (var question in category.Value.Question_list)
                            {
                                _flatQuestions.Add(new FaqAutocompleteSuggestion(question.Value, section));
                            }
                        }
                    }
                }
            }
        }

        public async Task<IList<FaqAutocompleteSuggestion>> GetFaqAutocompleteSuggestions(string searchValue)
        {
            await InitSearchQuestions();
            // Both query and keywords are lowercased with the current culture, so matching ignores
            // case. An empty or all-space query yields no words and therefore no suggestions.
            searchValue = searchValue.ToLower();
            // Each space-separated word is matched on its own, so a question matches if any one
            // word is a substring of any of its keywords. Spaces make no empty words.
            var splittedQuestionQuery = searchValue.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            // Example: the query "don sang" matches a question whose keywords include "Donneur",
            // since "donneur" contains "don". Questions without keywords are never suggested.
            return _flatQuestions.Where(q => q.Entity.Mots_cles != null && splittedQuestionQuery.Any(s => q.Entity.Mots_cles.Values.Select(m => m.Value.ToLower()).Any(m => m.Contains(s)))).ToList();
        }

        public async Task<EZFAQQuestion> GetQuestionById(string questionId)
        {
            await InitSearchQuestions();
            // The first flat question with exactly this id is used; no match returns null.
            var question = _flatQuestions.FirstOrDefault(q => q.Id_Question == questionId);

            return question?.Entity;
        }


        public async Task<FAQ> GetFAQ()
		{
			if (_faq == null)
			{
				var faq = new FAQ();
                Uri actionUri = new Uri(_baseUri, _getNewsActionName);
				var result = await Get<List<EzFAQObject>>(actionUri.ToString(), false);
                System.Xml.XmlDocument document = new System.Xml.XmlDocument();
                // One XmlDocument is reused and cleared before each load; the index i tells
                // AddListToFAQ which page the pairs came from.
                for (int i = 0; i < result.Count(); i++)
                {
                    document.RemoveAll();
                    document.LoadXml(result.ElementAt(i).Texte_faq_page.Xml);
                    var items = await ReadXml(document);
                    faq.AddListToFAQ(items, i);
                }
                _faq = faq;
			}

			return _faq;
		}

		/// <summary>
		/// Lit le xml pour une question
		/// </summary>
		/// <param name="document"></param>
		/// <returns>Le couple question-rep</returns>
		private Task<IEnumerable<QuestionAnswer>> ReadXml(System.Xml.XmlDocument document)
		{
			//Lire le contenu xml
			List<QuestionAnswer> questions = new List<QuestionAnswer>();
			System.Xml.XmlNodeList nodes = document.DocumentElement.ChildNodes;

			// Pairs are built by position. A title starts a new pair and stores the previous one,
			// the first para after it becomes TitleAnswer, and later paras are appended to Answer,
			// each followed by a newline. Example: title Q1, para A, para B, title Q2, para C
			// gives {Q1, TitleAnswer A, Answer "B" plus newline} and {Q2, TitleAnswer C, Answer
			// ""}.
			QuestionAnswer questionAnswer = null;
			bool hasMultiRep = true;
            for (int i = 0; i < nodes.Count; i++)
			{
				switch (nodes[i].Name)
				{
					case "title":
						{
                            if (questionAnswer != null)
                            {
								questions.Add(questionAnswer);
                            }
							hasMultiRep = true;
							questionAnswer = new QuestionAnswer { Answer = "" };
							questionAnswer.Question = nodes[i].InnerText;

                            break;
						}
					case "para":
						// Paras before the first title have no pair and are dropped; elements with
						// other names are ignored entirely.
						if (questionAnswer != null)
						{
                            if (hasMultiRep)
                            {
                                hasMultiRep = false;
                            questionAnswer.TitleAnswer = nodes[i].InnerText;
                            }
                            else
                            {
							questionAnswer.Answer += nodes[i].InnerText + Environment.NewLine;
							}
						}
						break;
				}
			}
			// The last pair has no following title to store it, so it is added here.
			if (questionAnswer != null)
				questions.Add(questionAnswer);
            // No asynchronous work happens here; the list is wrapped in an already completed task.
            return Task.FromResult(questions.AsEnumerable());
		}
        #endregion
    }
	#endregion
}
