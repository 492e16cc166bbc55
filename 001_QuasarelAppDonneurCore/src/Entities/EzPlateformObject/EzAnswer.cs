namespace Quasarel.AppDonneur.Core.Entities.EzPlateformObject
{
    /// <summary>
    /// One quiz answer. Titre_reponse is the answer's code (e.g. "Sexe_homme", "CIV"); "NA" in the
    /// exclusion texts means none.
    /// </summary>
    public class EzAnswer
    {
        public string Titre_reponse { get; set; }

        public string Libelle_bouton { get; set; }

        public bool? Eligible_si { get; set; }

        public string Titre_exclusion { get; set; }

        public string Texte_exclusion { get; set; }
    }
}
