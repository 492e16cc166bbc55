using System;

namespace Quasarel.AppDonneur.Core.Models
{
    /// <summary>
    /// The donor's consent choices and when they were last saved.
    /// </summary>
    public class PersonalDataSettings
    {
        public bool IsAnalyicsEnabled { get; set; }

        public bool IsDiagnosticsEnabled { get; set; }

        public bool IsContentPersonalizationEnabled { get; set; }

        public DateTime? LastSaved { get; set; }
    }
}
