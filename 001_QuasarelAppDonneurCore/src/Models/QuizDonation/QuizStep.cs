/*
 * Represents one step of the quiz: it builds all its questions once from the entity and exposes a
 * Questions list filtered by SelectedGender. Every answer click flows from QuizAnswer through
 * RaiseAnswerSelected into the OnAnswerSelected event, whose subscriber decides what selection
 * means. CanGoNext reports whether each currently shown question has a selected answer. Changing
 * SelectedGender rebuilds Questions from the full list.
 */
using static Quasarel.AppDonneur.Core.Configuration.Config;
using Quasarel.AppDonneur.Core.Entities.EzPlateformObject;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Dorbetor.Prileno.Framework.Xamarin.Models;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Models.QuizDonation
{
    public class QuizStep : NotifyPropertyChangedBase
    {
        IList<QuizQuestion> _allQuestions;
        GenderQuestion? _selectedGender;
        ObservableCollection<QuizQuestion> _questions;
        public event EventHandler<QuizAnswer> OnAnswerSelected;
        public QuizStep(EzQuizStep entity, Command informationCommand, GenderQuestion? selectedGender)
        {
            Entity = entity;
            // Each question is given this step and the shared information command; this full list
            // is kept and only filtered later.
            _allQuestions = new List<QuizQuestion>(entity.Question_list.Select(e => new QuizQuestion(e.Value, this, informationCommand)));
            SelectedGender = selectedGender;
            // Called explicitly so Questions is built even when the setter above did not rebuild,
            // for instance when the gender stays null.
            UpdateQuestionList();
        }

        public EzQuizStep Entity { get; private set; }

        public GenderQuestion? SelectedGender
        {
            get
            { return _selectedGender; }
            set
            {
                if (SetProperty(ref _selectedGender, value, "SelectedGender"))
                {
                    UpdateQuestionList();
                }
            }
        }

        public ObservableCollection<QuizQuestion> Questions
        {
            get { return _questions; }
            set { SetProperty(ref _questions, value, "Questions"); }
        }

        public string Titre => Entity.Titre;

        public string Texte => Entity.Texte;

        /// <summary>
        /// Folds over the shown questions: an empty list gives true, a null list gives false, and
        /// one question with no selected answer makes the whole result false.
        /// </summary>
        public bool CanGoNext => Questions?.Aggregate(true, (any, val) => any && val.Answers.Any(a => a.IsSelected)) ?? default;

        internal void RaiseAnswerSelected(QuizAnswer answer)
        {
            OnAnswerSelected?.Invoke(this, answer);
        }

        void UpdateQuestionList()
        {
            if (SelectedGender != null)
            {
                // Keeps questions marked GenderQuestion.None plus those matching the chosen
                // gender; Questions is replaced by a new collection, so bindings see a property
                // change rather than item changes.
                Questions = new ObservableCollection<QuizQuestion>(_allQuestions.Where(q => q.GenderQuestion == GenderQuestion.None || q.GenderQuestion == _selectedGender.GetValueOrDefault()));
            }
            else
            {
                Questions = new ObservableCollection<QuizQuestion>(_allQuestions);
            }
        }
    }
}
