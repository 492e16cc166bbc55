namespace Quasarel.AppDonneur.Core.Models
{
    /// <summary>
    /// Names where an appointment comes from: kept in the app, or taken from the WebDonneur source.
    /// </summary>
    public enum AppointmentProvider
    {
        Local,
        WebDonneur
    }

    /// <summary>
    /// Outcome of a donor account creation; Created is the only success value.
    /// </summary>
    public enum DonneurCreationStatus
    {
        Created,
        ErrorAlreadyExists,
        ErrorNotFound,
        ErrorOther
    }

    public enum EnumEmailRef_Theme
    {
        AdresseRegion,
        Admin,
        StdeRelationDonneurs
    }

    public enum GenderQuestion
    {
        Both,
        Woman,
        Man,
        // Other names callers use for the same values: None and NotApplicable mean both sexes.
        None = Both,
        NotApplicable = Both,
        Female = Woman,
        Male = Man
    }
}
