/*
 * Bindable quiz question with text, an optional picture and an observable list of answers. Setting
 * EzPicture also raises a change for the derived Picture, so bound images refresh. Answers starts
 * as an empty collection.
 */
using Quasarel.AppDonneur.Core.Entities;
using Dorbetor.Prileno.Framework.Xamarin.Models;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Models
{
    public class Question : NotifyPropertyChangedBase
    {
        #region Fields

        private ImageActu _ezPicture;
        private string _text;
        private ObservableCollection<Answer> _answers;

        #endregion

        #region Ctor

        public Question()
        {
            // Answers is non-null after construction unless a caller later assigns null.
            Answers = new ObservableCollection<Answer>();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Rebuilt on every read from EzPicture.Uri. A null, relative or malformed URI string makes
        /// the System.Uri constructor throw.
        /// </summary>
        public ImageSource Picture
        {
            get
            {
                if(_ezPicture != null)
                {
                    System.Uri uri = new System.Uri(EzPicture.Uri);
                    ImageSource source = ImageSource.FromUri(uri);
                    return source;
                }
                else { return null; }
                
            }
        }

        public ImageActu EzPicture
        {
            get { return _ezPicture; }
            set {
                // Picture has no setter, so its change is announced by hand whenever SetProperty
                // reports that EzPicture changed.
                if (SetProperty(ref _ezPicture, value))
                {
                    NotifyPropertyChanged(nameof(Picture));
                }
            }
        }

        public string Text
        {
            get { return _text; }
            set { SetProperty(ref _text, value); }
        }

        public ObservableCollection<Answer> Answers
        {
            get { return _answers; }
            set { SetProperty(ref _answers, value); }
        }

        public GenderQuestion GenderQuestion { get; set; }

        #endregion
    }
}
