// Stand-in for CryptSharp's Crypter and its Blowfish crypter: bcrypt hashes in the "$2a$NN$..." form,
// computed and checked by BCrypt.Net-Next.
namespace CryptSharp
{
    public static class Crypter
    {
        public static BlowfishCrypter Blowfish { get; } = new BlowfishCrypter();

        /// <summary>True when password hashes to cryptedPassword under the salt held in cryptedPassword.</summary>
        public static bool CheckPassword(string password, string cryptedPassword)
        {
            return BCrypt.Net.BCrypt.Verify(password, cryptedPassword);
        }
    }

    public class BlowfishCrypter
    {
        /// <summary>A new random salt, "$2a$" with the cost and 22 salt characters.</summary>
        public string GenerateSalt()
        {
            return BCrypt.Net.BCrypt.GenerateSalt();
        }

        /// <summary>The full bcrypt string: salt followed by the 31-character hash.</summary>
        public string Crypt(string password, string salt)
        {
            return BCrypt.Net.BCrypt.HashPassword(password, salt);
        }
    }
}
