namespace Quasarel.AppDonneur.Core.Entities.EzPlateformObject
{
    /// <summary>
    /// A link shown as a button: its title and its address.
    /// </summary>
    public class EzBlocLien
    {
        public string Titre { get; set; }

        public string Lien { get; set; }
    }

    /// <summary>
    /// Block of links attached to a question.
    /// </summary>
    public class EzBlocLiensList
    {
        public EzBlocLien Bloc1 { get; set; }
    }
}
