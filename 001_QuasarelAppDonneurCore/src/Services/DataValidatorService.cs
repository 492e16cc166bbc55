using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Quasarel.AppDonneur.Core.Services.Contracts;

namespace Quasarel.AppDonneur.Core.Services
{
    /// <summary>
    /// Checks the values typed in the forms. Null never passes a format rule.
    /// </summary>
    public class DataValidatorService : IDataValidatorService
    {
        // Words of letters joined by a space, a hyphen or an apostrophe: "Jean-Pierre", "D'Arc".
        private const string TextPattern = @"^\p{L}+(?:[ '’-]+\p{L}+)*$";
        private const string EmailPattern = @"^[\w.+-]+@[\w-]+(?:\.[\w-]+)*\.[A-Za-z]{2,}$";
        // French number, national (0…) or international (+33 / 0033) form, 9 digits after the prefix.
        private const string PhonePattern = @"^(?:0|\+33|0033)[1-9]\d{8}$";
        private const string ZipCodePattern = @"^(?:0[1-9]|[1-8]\d|9[0-8])\d{3}$";
        private const string CityPattern = @"^\p{L}[\p{L}\d '’-]*$";
        private const string AddressPattern = @"^(?=.*\p{L})[\p{L}\d][\p{L}\d ,.'’/-]*$";
        // Rules shown by PopupFormError: 8 to 16 characters, an upper case and a lower case letter,
        // a digit or a special character.
        private const string PasswordPattern = @"^(?=.*\p{Lu})(?=.*\p{Ll})(?=.*[^\p{L}]).{8,16}$";

        public bool IsText(string text) => IsMatch(text?.Trim(), TextPattern);

        public bool IsEmail(string email) => IsMatch(email?.Trim(), EmailPattern);

        public bool IsPhoneNumber(string phoneNumber) => IsMatch(phoneNumber == null ? null : Regex.Replace(phoneNumber, @"[\s.-]", string.Empty), PhonePattern);

        /// <summary>
        /// A real calendar date written dd/MM/yyyy (29/02 only in a leap year).
        /// </summary>
        public bool IsDate(string date) => DateTime.TryParseExact(date?.Trim(), "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out _);

        public bool IsMatch(string value, string pattern) => value != null && Regex.IsMatch(value, pattern);

        public bool CertifiedPassword(string password) => IsMatch(password, PasswordPattern);

        public bool IsSameString(string text1, string text2) => string.Equals(text1, text2, StringComparison.Ordinal);

        public bool IsZipCode(string zipCode) => IsMatch(zipCode?.Trim(), ZipCodePattern);

        public bool IsCity(string city) => IsMatch(city?.Trim(), CityPattern);

        public bool IsAddress(string address) => IsMatch(address?.Trim(), AddressPattern);

        /// <summary>No town list is at hand, so the pair matches when each value is valid.</summary>
        public bool ZipCodeMatchCity(string zipCode, string city) => IsZipCode(zipCode) && IsCity(city);

        public bool IsNotNull(string text) => !string.IsNullOrWhiteSpace(text);
    }
}
