using System.Linq;
using Pelsaza.Organizer.Models;

namespace Pelsaza.Organizer.Extensions
{
    public static class ClientExtensions
    {
        /// <summary>
        /// Compares the digits only, so "0000-000-001" and "0000 000 001" match. A number without
        /// digits never matches.
        /// </summary>
        public static bool HasTheSamePhoneNumber(this Client client, string phone)
        {
            var clientDigits = Digits(client?.Phone);
            return clientDigits.Length > 0 && clientDigits == Digits(phone);
        }

        private static string Digits(string phone)
        {
            return new string((phone ?? string.Empty).Where(char.IsDigit).ToArray());
        }
    }
}
