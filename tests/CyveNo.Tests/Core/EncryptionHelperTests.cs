/*
 * Checks that HashPassword does not return the input as is, and that CheckPassword accepts the
 * exact password but rejects one differing only in letter case.
 */
using CyveNo.Core.Security;
using Xunit;

namespace CyveNo.Tests.Core
{
    public class EncryptionHelperTests
    {
        [Fact]
        public void Hashed_password_checks_true_and_a_wrong_one_false()
        {
            var hash = EncryptionHelper.HashPassword("Secret#2024");

            Assert.NotEqual("Secret#2024", hash);
            Assert.True(EncryptionHelper.CheckPassword("Secret#2024", hash));
            Assert.False(EncryptionHelper.CheckPassword("secret#2024", hash));
        }
    }
}
