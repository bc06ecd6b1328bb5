/*
 * Signs in the seeded staff user with the DEMO institution code, and checks that the same
 * credentials under an unknown code give InvalidMerchantCode.
 */
using CyveNo.Core.Domain;
using CyveNo.Web.Utilities;
using Xunit;

namespace CyveNo.Tests.Web
{
    public class AuthenticationTests
    {
        [Fact]
        public void Seeded_staff_user_signs_in_with_the_institution_code_and_an_unknown_code_is_refused()
        {
            Assert.Equal(UserAuthStatus.Success, Authentication.ValidateLogin("hq@demo.example", "Passw0rd!", "DEMO"));
            Assert.Equal(UserAuthStatus.InvalidMerchantCode, Authentication.ValidateLogin("hq@demo.example", "Passw0rd!", "NOPE"));
        }
    }
}
