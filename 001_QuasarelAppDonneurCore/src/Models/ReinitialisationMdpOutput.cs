namespace Quasarel.AppDonneur.Core.Models
{
  public class ReinitialisationMdpOutput
    {

        #region [ENUM]

        /// <summary>
        /// The comments give the upper-case code each member stands for; CodeErreur is a string, so
        /// it is not bound to this enum by type.
        /// </summary>
        public enum CodeErreurEnum
        {

            /// <summary>Le code erreur MAUVAIS_APPEL</summary>
            MauvaisAppel = 0,

            /// <summary>Le code erreur TOKEN_INVALIDE</summary>
            TokenInvalide = 1,

            /// <summary>Le code erreur TOKEN_EXPIRE</summary>
            TokenExpire = 2,

            /// <summary>Le code erreur TOKEN_DEJA_UTILISE</summary>
            TokenDejaUtilise = 3,

            /// <summary>Le code erreur DONNEUR_INCONNU</summary>
            DonneurInconnu = 4,

            /// <summary>Le code erreur FORMAT_MDP_INVALIDE</summary>
            FormatMdpInvalide = 5,

            /// <summary>Le code erreur VALIDATION_MDP_INVALIDE</summary>
            ValidationMdpInvalide = 6,
        }

        #endregion [ENUM]



        /// <summary>Valeur de la propriété EstResultatOk</summary>
        public bool EstResultatOk { get; set; }

        /// <summary>Valeur de la propriété CodeErreur</summary>
        public string CodeErreur { get; set; }


    }
}
