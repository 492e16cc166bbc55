namespace Quasarel.AppDonneur.Core.Services.Contracts
{
    public interface IDataValidatorService
    {
        bool IsText(string text);

        bool IsEmail(string email);

        bool IsPhoneNumber(string phoneNumber);

        bool IsDate(string date);

        bool IsMatch(string value, string pattern);


        /// <summary>
        /// Returns true when the password meets the required strength.
        /// </summary>
        bool CertifiedPassword(string password);

        bool IsSameString(string text1, string text2);

        bool IsZipCode(string zipCode);

        bool IsCity(string city);
        bool IsAddress(string address);

        /// <summary>
        /// Checks the two values together, so each should pass IsZipCode and IsCity first.
        /// </summary>
        bool ZipCodeMatchCity(string zipCode, string city);

        /// <summary>
        /// Return true if the word is not empty.
        /// </summary>
        /// <returns><c>true</c>, if not null was ised, <c>false</c> otherwise.</returns>
        /// <param name="text">Text.</param>
        bool IsNotNull(string text);
    }
}
