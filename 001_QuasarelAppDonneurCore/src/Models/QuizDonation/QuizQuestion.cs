/*
 * Builds the view model for one quiz question from its entity, wrapping every answer in a
 * QuizAnswer that points back to this question and, through it, to the owning step. When the
 * entity has an image path, a remote image source is built by joining that path to the configured
 * API base. Title, text, information text and the gender targeting are read straight from the
 * entity. The information command is shared and passed in by the step, not created here.
 */
using static Quasarel.AppDonneur.Core.Configuration.Config;
using Quasarel.AppDonneur.Core.Entities.EzPlateformObject;
using Quasarel.AppDonneur.Core.Extensions;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Dorbetor.Prileno.Framework.Xamarin.Models;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Models.QuizDonation
{
    public class QuizQuestion : NotifyPropertyChangedBase
    {
        public EzQuestion _entity;
        ObservableCollection<QuizAnswer> _answers;
        Command _informationCommand;
        UriImageSource _picture;
        public QuizQuestion(EzQuestion entity, QuizStep quizStep, Command informationCommand)
        {
            this.QuizStep = quizStep;
            _informationCommand = informationCommand;
            _entity = entity;
            // Select never returns null, so Answers is always assigned; the ObservableCollection
            // enumerates the sequence once, so each QuizAnswer is created once.
            var answers = entity.Reponse_list.Select((r, index) => new QuizAnswer(r.Value, this));
            if (answers != default)
            {
                Answers = new ObservableCollection<QuizAnswer>(answers);
            }
            if (entity.Image?.Uri != default)
            {
                // Leading slashes are trimmed and the strings are plainly concatenated, so a base
                // ending in '/' plus "/img/a.png" gives the base followed by "img/a.png" with no
                // doubled slash.
                var uri = AppConfig.ApiEzPlateform + _entity.Image.Uri.TrimStart('/');
                Picture = new UriImageSource()
                {
                    Uri = new Uri(uri),
                };
            }
        }

        public QuizStep QuizStep { get; private set; }

        /// <summary>
        /// Upper-cased with the current culture on every read.
        /// </summary>
        public string Titre => _entity?.Titre_question.ToUpper();

        public string Texte => _entity?.Texte_question;

        public string Informations => _entity?.Texte_information;

        public bool HasInfo => !string.IsNullOrEmpty(_entity.Texte_information);

        public UriImageSource Picture
        {
            get { return _picture; }
            set { SetProperty(ref _picture, value, "Picture"); }
        }

        public ObservableCollection<QuizAnswer> Answers
        {
            get { return _answers; }
            set
            {
                SetProperty(ref _answers, value, "Answers");
            }
        }

        public ICommand InformationCommand => _informationCommand;

        /// <summary>
        /// Casts the Value of the first selection entry to GenderQuestion?; with no entity, choice
        /// or selection the result falls back to the enum's default value.
        /// </summary>
        public GenderQuestion GenderQuestion => (GenderQuestion?)_entity?.Choix_femme_homme?.Selection?.FirstOrDefault().Value ?? default;

        public EzQuestion Entity => _entity;
    }
}
