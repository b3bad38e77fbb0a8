/*
 * Static format checks for user input, each returning a bool. The username, name and email checks
 * lowercase first so letter case is ignored. Callers must pass non-null strings.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace PriteMex.Helpers
{
    class RegexValidations
    {
        public static bool IsValidDDD(string ddd)
        {
            // Exactly two digits, any value, e.g. "11".
            return Regex.IsMatch(ddd, @"^\d{2}$");
        }

        public static bool IsValidCelular(string celular)
        {
            // 8 or 9 digits not starting with 0: "912345678" passes, "012345678" fails.
            return Regex.IsMatch(celular, @"^[1-9]\d{7,8}$");
        }

        public static bool IsValidCelularWithDDD(string ddd_celular)
        {
            // Only the digit count is checked here: 10 or 11 digits.
            return Regex.IsMatch(ddd_celular, @"^\d{10,11}$");
        }

        public static bool IsValidEmail(string email)
        {
            email = email.ToLower();
            return Regex.IsMatch(email, @"\A[a-z0-9]+([-._][a-z0-9]+)*@([a-z0-9]+(-[a-z0-9]+)*\.)+[a-z]{2,4}\z") && Regex.IsMatch(email, @"^(?=.{1,64}@.{4,64}$)(?=.{6,100}$).*");
        }

        //apenas letras, numeros e underline
        public static bool IsValidUsername(string username)
        {
            username = username.ToLower();
            return Regex.IsMatch(username, @"^[a-z0-9_]+$");
        }
        
        //apenas letras
        public static bool IsValidPersonName(string name)
        {
            name = name.ToLower();
            // Only a–z letters pass, so spaces, hyphens and accented letters fail.
            return Regex.IsMatch(name, @"^[a-z]+$");
        }

        //mm/dd/yyyy
        public static bool IsValidDate(string date)
        {
            // Two-digit month and day and a four-digit year are required: "02/03/2020" passes,
            // "2/3/2020" fails.
            return DateTime.TryParseExact(date, "MM/dd/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime _);
        }

    }
}
