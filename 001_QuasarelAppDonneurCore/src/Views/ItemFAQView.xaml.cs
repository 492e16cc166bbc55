/*
 * An FAQ entry that shows or hides its answer when tapped. One tap recognizer on the header, arrow
 * and title runs a lazily created command that calls ShowAnswer, which flips the answer's
 * visibility, rotates the arrow and recolors the title frame border.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quasarel.AppDonneur.Core.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ItemFAQView : Grid
{
    private System.Windows.Input.ICommand _displayQuestionDetails;
    public System.Windows.Input.ICommand DisplayQuestionDetails => _displayQuestionDetails ??= new Command(ShowAnswer);

    public ItemFAQView()
    {
        InitializeComponent();
        TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
        tapGestureRecognizer.Command = DisplayQuestionDetails;
        Entete.GestureRecognizers.Add(tapGestureRecognizer);
        Arrow.GestureRecognizers.Add(tapGestureRecognizer);
        Title.GestureRecognizers.Add(tapGestureRecognizer);
    }

    public void ShowAnswer()
    {
        Answer.IsVisible = !Answer.IsVisible;
        // The arrow points at 180 degrees while the answer is shown and at 0 while it is hidden.
        Arrow.Rotation = Answer.IsVisible ? 180 : 0;
        // The application resources must hold Color entries named "MidnightBlue" and
        // "GreySeparator", or the lookup or cast throws.
        frameTitle.BorderColor = Answer.IsVisible ? (Color)Application.Current.Resources["MidnightBlue"] : (Color)Application.Current.Resources["GreySeparator"];
    }
}
