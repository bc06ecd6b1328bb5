/*
 * Hashes passwords with CryptSharp's Blowfish crypt and checks passwords against a stored hash. A
 * blank password hashes to null, and a blank password or blank hash never matches.
 */
using  CryptSharp;
 
namespace CyveNo.Core.Security
{
    public class EncryptionHelper
    {
        public static string HashPassword(string password)
        {
            if (string.IsNullOrWhiteSpace(password))
                return null;
            // A new salt is generated on every call, so the same password gives a different hash
            // each time. CheckPassword reads the salt back out of the stored hash.
            string salt = Crypter.Blowfish.GenerateSalt();
            return Crypter.Blowfish.Crypt(password, salt);
        }

        public static bool CheckPassword(string password, string hashedPassword)
        {
            if (string.IsNullOrWhiteSpace(password) || string.IsNullOrWhiteSpace(hashedPassword))
                return false;

            return Crypter.CheckPassword(password, hashedPassword);
        }
    }
}
