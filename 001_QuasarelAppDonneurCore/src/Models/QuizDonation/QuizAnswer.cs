/*
 * Wraps one quiz answer entity for display as a button, exposing its label, the eligibility flag
 * for when it is chosen, and the exclusion pop-up title and text. Clicking runs a command that
 * asks the owning question's step to raise its answer-selected event. The selection state is not
 * changed by the click itself; it is set from outside through SetSelected, which swaps the button
 * between two application styles.
 */
using Quasarel.AppDonneur.Core.Entities.EzPlateformObject;
using System;
using System.Windows.Input;
using Dorbetor.Prileno.Framework.Xamarin.Models;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Models.QuizDonation
{
    public class QuizAnswer : NotifyPropertyChangedBase
    {
        EzAnswer _entity;
        bool _isSelectedAnswer;
        public QuizAnswer(EzAnswer entity, QuizQuestion question)
        {
            _entity = entity;
            this.QuizQuestion = question;
        }

        public QuizQuestion QuizQuestion { get; private set; }

        public string Libelle => _entity?.Libelle_bouton;

        public bool IsEligibleIfSelected => _entity?.Eligible_si ?? false;

        public string PopUpTitle => _entity?.Titre_exclusion;

        public string PopUpText => _entity?.Texte_exclusion;

        /// <summary>
        /// A title of "NA" counts as absent, the same as null or empty.
        /// </summary>
        public bool HasPopUpTitle => !string.IsNullOrEmpty(PopUpTitle) && PopUpTitle != "NA";

        public bool HasPopUpText => !string.IsNullOrEmpty(PopUpText) && PopUpText != "NA";

        public Style ButtonStyle => _isSelectedAnswer ? (Style)Application.Current.Resources["Stl.QuizButtonPreselection"] : (Style)Application.Current.Resources["Stl.QuizButton"];
        /// <summary>
        /// A fresh Command is built on each read; if QuizQuestion is null the click does nothing.
        /// </summary>
        public ICommand OnClickCommand => new Command(() => { this.QuizQuestion?.QuizStep.RaiseAnswerSelected(this); });

        public Tuple<QuizQuestion, QuizAnswer> QuestionAnswer => new Tuple<QuizQuestion, QuizAnswer>(this.QuizQuestion, this);
        public EzAnswer Entity => _entity;

        public bool IsSelected => _isSelectedAnswer;

        public void SetSelected(bool isSelected)
        {
            _isSelectedAnswer = isSelected;
            // Re-notifies ButtonStyle so the bound button picks the preselection style from the
            // new _isSelectedAnswer value.
            NotifyPropertyChanged("ButtonStyle");
        }
    }
}
