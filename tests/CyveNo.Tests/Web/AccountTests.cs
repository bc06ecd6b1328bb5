/*
 * Creates users through the account controller, then activates and signs them in through the
 * entity manager against the DEMO data. A first create returns an activation code, and a second
 * create with the same email comes back with a refusal message. Activating with a password moves
 * the sign-in check from pending activation to success. Each test uses its own email, so one
 * test's user can't trigger the other's duplicate refusal.
 */
using System.Collections.Generic;
using System.Web.Http.Results;
using CyveNo.Controllers;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.Dto;
using CyveNo.Data.Entity;
using Xunit;

namespace CyveNo.Tests.Web
{
    public class AccountTests
    {
        private static UserAccountViewModel NewUser(string email) => new UserAccountViewModel
        {
            FirstName = "Bola", LastName = "Ade", Email = email, Telephone = "08011112222", RoleId = 1,
            RevenueOffices = new List<long> { 1 }, AccessRight = new List<int>(), TransType = 1
        };

        private static CyveNoResponse Create(string email) =>
            ((OkNegotiatedContentResult<CyveNoResponse>)WebTestContext.Controller<AccountController>().PostCreateAndUpdateUser(NewUser(email))).Content;

        [Fact]
        public void Created_user_gets_an_activation_code_and_the_same_email_is_refused()
        {
            var created = Create("created@demo.example");
            Assert.True(created.Status, created.StatusMessage);
            // ResponseObject carries the activation code that the second test passes to
            // ProcessAccountActivation.
            Assert.False(string.IsNullOrWhiteSpace(created.ResponseObject));

            Assert.Equal("User [created@demo.example] already exist.", Create("created@demo.example").StatusMessage);
        }

        [Fact]
        public void Activated_user_signs_in_with_the_password_set_at_activation()
        {
            var code = Create("activated@demo.example").ResponseObject;
            using (var entityManager = new EntityManager("DEMO"))
            {
                // Before activation, even the intended password yields PendingActivation rather
                // than Success.
                Assert.Equal(UserAuthStatus.PendingActivation, entityManager.ValidateUserLogin("activated@demo.example", "Activ8!x"));
                Assert.True(entityManager.ProcessAccountActivation(code, "Activ8!x", UserActivationTypeEnum.NormalUser, false).Status);
            }
            // Sign-in is checked with a fresh manager after the one that did the activation is
            // disposed.
            using (var entityManager = new EntityManager("DEMO"))
            {
                Assert.Equal(UserAuthStatus.Success, entityManager.ValidateUserLogin("activated@demo.example", "Activ8!x"));
            }
        }
    }
}
