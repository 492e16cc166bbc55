namespace Dorbetor.Prileno.Framework.Xamarin.ViewModels
{
    /// <summary>
    /// Marks the view models of the MVVM pattern.
    /// </summary>
    public interface IViewModel
    {
    }
}
