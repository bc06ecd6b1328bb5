/*
 * Manages the remote registry and JTB service for the test classes that use it as a class fixture,
 * and tests registration through the registration controllers. `RemoteServices` starts the built
 * service under mono only when nothing is listening on its port yet, and on disposal stops only
 * the process it started itself. `RegistrationTests` covers the payer and agent lists and how they
 * are filtered, editable fields, office changes that must first be accepted by the registry,
 * localisation, registry lookups by UTIN, contact and JTB updates, photographs, the directory used
 * by other systems, and the lookups. `OwnPayer` registers payers owned by one test so that the
 * fields they change do not touch the seeded payers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Web.Http.Results;
using CyveNo.Controllers;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.Dto;
using CyveNo.Core.Domain.ViewModel;
using CyveNo.Data.Entity;
using CyveNo.Models;
using CyveNo.Tests.Web;
using DevExtreme.AspNet.Data.ResponseModel;
using Xunit;

namespace CyveNo.Tests.Jobs
{
    /// <summary>
    /// The remote registration service and JTB check the seeded settings point at (127.0.0.1:9100): the shared
    /// stand-in when it runs, else the built stand-in started for these tests and stopped after them.
    /// </summary>
    public sealed class RemoteServices : IDisposable
    {
        /// <summary>
        /// Stays null when a service was already listening; `Dispose` then leaves that service
        /// running.
        /// </summary>
        private readonly Process _process;
        /// <summary>
        /// A unique temporary folder given to the started service through `--records`, so each
        /// fixture's run writes its records to its own place.
        /// </summary>
        private readonly string _records = Path.Combine(Path.GetTempPath(), "cyveno-test-stubs-" + Guid.NewGuid().ToString("N"));

        public RemoteServices()
        {
            // A service that is already running is reused, and nothing is started.
            if (IsListening()) return;
            var root = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(root.FullName, "CyveNo.sln"))) root = root.Parent;
            var exe = Path.Combine(root.FullName, "stubs/CyveNoRemoteServices/bin/Debug/net48/CyveNoRemoteServices.exe");
            // The service runs under mono, with the executable path quoted so that spaces in it
            // survive.
            _process = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" --records \"{_records}\"") { UseShellExecute = false });
            // Polls up to 100 times, 100 ms apart (about ten seconds), until the port accepts a
            // connection.
            for (var i = 0; i < 100 && !IsListening(); i++) Thread.Sleep(100);
        }

        private static bool IsListening()
        {
            try
            {
                // A completed connection means something is listening; the client is disposed at
                // once.
                using (var client = new TcpClient()) client.Connect("127.0.0.1", 9100);
                return true;
            }
            catch (SocketException)
            {
                // A refused connection is reported as not listening; exceptions of other types are
                // not caught here.
                return false;
            }
        }

        public void Dispose()
        {
            // Nothing is stopped when the service was reused or has already exited.
            if (_process == null || _process.HasExited) return;
            _process.Kill();
            // Waits up to five seconds for the process to end before its records folder is
            // deleted.
            _process.WaitForExit(5000);
            if (Directory.Exists(_records)) Directory.Delete(_records, true);
        }
    }

    /// <summary>
    /// xUnit creates one `RemoteServices` for this class and disposes it after the class's tests,
    /// because the registry calls here need the service.
    /// </summary>
    public class RegistrationTests : IClassFixture<RemoteServices>
    {
        /// <summary>
        /// A user whose only revenue office is 2; the office-filter test uses it to see office 2
        /// payers only.
        /// </summary>
        private const string Office2User = "{\"UserId\":2,\"Username\":\"officer@demo.example\",\"Fullname\":\"Obi Officer\",\"RevenueOffices\":[2],\"UserType\":1}";

        /// <summary>
        /// Controllers are built for the staff user unless another user JSON, or null, is passed.
        /// </summary>
        private static RegistrationController Registration(string user = WebTestContext.StaffUser) => WebTestContext.Controller<RegistrationController>(user);

        /// <summary>
        /// Any result other than an OK with content of type T throws on the cast.
        /// </summary>
        private static T Content<T>(object result) => ((OkNegotiatedContentResult<T>)result).Content;

        private static List<string> Utins(object result) =>
            Content<LoadResult>(result).data.Cast<TaxPayerViewModel>().Select(x => x.PayerUtin).ToList();

        /// <summary>A payer of this test's own, made through the registration the localise and portal jobs end in.</summary>
        private static string OwnPayer(string utin)
        {
            // The reference is "DEMOh13" followed by the UTIN, so a test can rebuild it from the
            // UTIN.
            var prn = "DEMOh13" + utin;
            using (var entityManager = new EntityManager("DEMO"))
                Assert.True(entityManager.RegisterOrUpdateTaxPayers(new List<TaxPayerDto>
                {
                    new TaxPayerDto { TaxPayerReferenceNumber = prn, PayerUtin = utin, LastName = "Ojo", FirstName = "Tunde", Email = "tunde@example.com", PhoneNo = "08010000000", RevenueOfficeId = 1, IsActive = true }
                }).Status);
            return prn;
        }

        [Fact]
        public void Payer_list_gives_employed_or_self_employed_payers_of_the_callers_offices_only()
        {
            // `pt: 1` is expected to list employed payers and `pt: 2` self-employed ones; each
            // seeded UTIN shows up in one of the two lists only.
            var employed = Utins(Registration().GetPayerList(new DataSourceLoadOptions(), pt: 1));
            var selfEmployed = Utins(Registration().GetPayerList(new DataSourceLoadOptions(), pt: 2));
            Assert.Contains("1000000003", employed);
            Assert.DoesNotContain("1000000001", employed);
            Assert.Contains("1000000001", selfEmployed);
            Assert.DoesNotContain("1000000003", selfEmployed);

            // With no type filter, the office 2 user still gets only payers of office 2.
            var office2 = Utins(Registration(Office2User).GetPayerList(new DataSourceLoadOptions()));
            Assert.Contains("1000000002", office2);
            Assert.DoesNotContain("1000000001", office2);
            // A null user is refused as a bad request.
            Assert.IsType<BadRequestErrorMessageResult>(Registration(null).GetPayerList(new DataSourceLoadOptions()));
        }

        [Fact]
        public void Agent_list_and_an_agents_employees()
        {
            var agents = Content<LoadResult>(Registration().GetAgentList(new DataSourceLoadOptions())).data.Cast<TaxAgentViewModel>().ToList();
            Assert.Contains(agents, x => x.TaxAgentUtin == "2000000001");

            // Only payers employed by the given agent are listed; a seeded payer outside it is
            // absent.
            var employees = Utins(Registration().TaxAgentPayerList(new DataSourceLoadOptions(), "DEMOb0000000000000000000000000000001"));
            Assert.Contains("1000000003", employees);
            Assert.Contains("1000000004", employees);
            Assert.DoesNotContain("1000000006", employees);
        }

        [Fact]
        public void Agent_office_is_changed_and_cleared_and_an_unknown_field_is_refused()
        {
            const string agent = "DEMOb0000000000000000000000000000002";
            // The office is sent as text and stored as the number 3.
            var changed = Content<CyveNoResponse>(Registration().PostViewAgentEditable(new TaxPayerEditableField { Name = "revOffice", Pk = agent, Value = "3" }));
            Assert.Equal("Update Successful", changed.StatusMessage);
            using (var entityManager = new EntityManager("DEMO")) Assert.Equal(3, entityManager.GeTaxAgent(agent).RevenueOfficeId);

            // "-1" clears the agent's office to null instead of setting office −1.
            Registration().PostViewAgentEditable(new TaxPayerEditableField { Name = "revOffice", Pk = agent, Value = "-1" });
            using (var entityManager = new EntityManager("DEMO")) Assert.Null(entityManager.GeTaxAgent(agent).RevenueOfficeId);
            // The test ends by leaving the agent at office 2.
            Registration().PostViewAgentEditable(new TaxPayerEditableField { Name = "revOffice", Pk = agent, Value = "2" });

            // An unknown field name is refused as a bad request, for agents and for payers alike.
            var unknown = Registration().PostViewAgentEditable(new TaxPayerEditableField { Name = "colour", Pk = agent, Value = "2" });
            Assert.Equal("Unknown field name", ((BadRequestErrorMessageResult)unknown).Message);
            var unknownPayerField = Registration().PostViewPayerEditableAsync(new TaxPayerEditableField { Name = "colour", Pk = "DEMOa0000000000000000000000000000002", Value = "2" }).Result;
            Assert.Equal("Unknown field name", ((BadRequestErrorMessageResult)unknownPayerField).Message);
        }

        [Fact]
        public void Payer_jtb_tin_is_checked_with_the_jtb_service_before_the_update()
        {
            // A JTB TIN that is not ten digits is refused before any update, with the reason in
            // the message.
            var result = Registration().PostViewPayerEditableAsync(new TaxPayerEditableField { Name = "jtbUtinId", Pk = "DEMOa0000000000000000000000000000002", Value = "12AB" }).Result;
            Assert.Equal("Invalid JTB TIN '12AB': a JTB TIN has 10 digits.", ((BadRequestErrorMessageResult)result).Message);
        }

        [Fact]
        public void Payer_office_is_saved_in_the_central_registry_and_locally_only_when_the_registry_took_it()
        {
            var prn = OwnPayer("2100000001");
            // Office 2 and then office 1: each change must show both locally and in the registry's
            // record for the UTIN.
            foreach (var office in new long[] { 2, 1 })
            {
                // The async action is awaited with `Wait` so that both reads below see the change.
                Registration().PostViewPayerEditableAsync(new TaxPayerEditableField { Name = "revOffice", Pk = prn, Value = office.ToString() }).Wait();
                using (var entityManager = new EntityManager("DEMO")) Assert.Equal(office, entityManager.GeTaxPayer(prn).RevenueOfficeId);
                Assert.Equal(office, Content<CyveNoResponse<TaxPayerDto>>(Registration().GetPayerData("2100000001")).ResponseObject.RevenueOfficeId);
            }

            // A payer the registry does not know: the registry does not take the change, so the
            // local office stays 1.
            var unregistered = OwnPayer("9130000002");
            Registration().PostViewPayerEditableAsync(new TaxPayerEditableField { Name = "revOffice", Pk = unregistered, Value = "2" }).Wait();
            using (var entityManager = new EntityManager("DEMO")) Assert.Equal(1, entityManager.GeTaxPayer(unregistered).RevenueOfficeId);
        }

        [Fact]
        public void Payer_and_agent_are_localised_from_the_registry_once()
        {
            var payers = new List<TaxPayerLocalise> { new TaxPayerLocalise { PayerUtin = "2100000006", RevenueOffice = 3 } };
            // Localising copies a registry payer into the local list under office 3.
            Assert.True(Content<CyveNoResponse>(Registration().PostLocalisePayer(payers)).Status);
            var payer = Utins(Registration().GetPayerList(new DataSourceLoadOptions()));
            Assert.Contains("2100000006", payer);
            // Localising the same payer again is refused; the message names the payer first and
            // the office last.
            var repeat = Content<CyveNoResponse>(Registration().PostLocalisePayer(payers)).StatusMessage;
            Assert.StartsWith("Payer already localised: Ovie Blessing", repeat);
            Assert.EndsWith("to North Tax Office", repeat);

            var agents = new List<TaxPayerLocalise> { new TaxPayerLocalise { PayerUtin = "3100000003", RevenueOffice = 3 } };
            // Agents are localised the same way, and a repeat is refused the same way.
            Assert.True(Content<CyveNoResponse>(Registration().PostLocaliseAgent(agents)).Status);
            Assert.StartsWith("Agent already localised: Warri Riverside Hotels Limited",
                Content<CyveNoResponse>(Registration().PostLocaliseAgent(agents)).StatusMessage);
            // An empty localisation list is refused as a bad request.
            Assert.IsType<BadRequestErrorMessageResult>(Registration().PostLocalisePayer(new List<TaxPayerLocalise>()));
        }

        [Fact]
        public void Registry_record_is_read_by_utin_and_an_unknown_utin_gets_the_callers_message()
        {
            // Payer and agent data are read from the registry by UTIN.
            var known = Content<CyveNoResponse<TaxPayerDto>>(Registration().GetPayerData("2100000005"));
            Assert.True(known.Status);
            Assert.Equal("Nwosu Chinedu Paul", known.ResponseObject.PayerName);
            Assert.Equal("Delta Petroserve Limited", Content<CyveNoResponse<TaxAgentDto>>(Registration().GetAgentData("3100000001")).ResponseObject.OrganizationName);

            // For a UTIN the registry does not know, the reply has a false status and the
            // controller's own message.
            var unknown = Content<CyveNoResponse<TaxPayerDto>>(Registration().GetPayerData("2100000099"));
            Assert.False(unknown.Status);
            Assert.Equal("Error retrieving payer information", unknown.StatusMessage);
        }

        [Fact]
        public void Contact_and_jtb_tin_are_updated_by_utin_for_a_known_payer_type_only()
        {
            OwnPayer("9130000001");
            var result = Registration().UpdateUserJtb(new UpdateViewPayerInfoRequestModel
                { PayerUtin = "9130000001", PayerType = "PA", Email = " Tunde.Ojo@Example.com ", PhoneNo = "08019999999", JTBTin = "1099999999" }).Result;
            Assert.Equal("Update successful", Content<CyveNoResponse>(result).StatusMessage);
            using (var entityManager = new EntityManager("DEMO"))
            {
                var payer = entityManager.GeTaxPayer("DEMOh139130000001");
                Assert.Equal("tunde.ojo@example.com", payer.Email);
                Assert.Equal("1099999999", payer.JtbUtin);
            }

            // An unsupported payer type is refused with 400 and the type named in the message.
            var wrongType = (NegotiatedContentResult<CyveNoResponse>)Registration().UpdateUserJtb(new UpdateViewPayerInfoRequestModel
                { PayerUtin = "9130000001", PayerType = "XX", Email = "a@b.c", PhoneNo = "1" }).Result;
            Assert.Equal(HttpStatusCode.BadRequest, wrongType.StatusCode);
            Assert.Equal("Unsupported payer type: XX", wrongType.Content.StatusMessage);
            // A UTIN with no local payer is refused, with the UTIN named in the message.
            var unknown = (NegotiatedContentResult<CyveNoResponse>)Registration().UpdateUserJtb(new UpdateViewPayerInfoRequestModel
                { PayerUtin = "9139999999", PayerType = "PA", Email = "a@b.c", PhoneNo = "1" }).Result;
            Assert.Equal("No tax payer found with UTIN: 9139999999", unknown.Content.StatusMessage);
        }

        [Fact]
        public void Payer_photograph_is_kept_and_fetched_and_a_non_multipart_upload_is_refused()
        {
            // A second call with this UTIN updates the payer that the office test already
            // registered, if it exists.
            var prn = OwnPayer("9130000002");
            using (var entityManager = new EntityManager("DEMO"))
            {
                // The stored photograph path is a "~/" path under the payer's reference; an
                // unknown payer is refused.
                Assert.Equal("Picture Update Successful", entityManager.PostPictureUpload(prn, $"~/PicUploads/DEMO/{prn}.png").StatusMessage);
                Assert.Equal("Unknown payer information", entityManager.PostPictureUpload("DEMOnobody", "~/PicUploads/DEMO/x.png").StatusMessage);
            }

            var photo = Content<Response<CyveNo.Data.TaxPayerBiometric>>(Registration().GetPayerPhoto(prn).Result);
            // `EndsWith` allows the returned path to differ from the stored "~/" path in what
            // comes before "PicUploads".
            Assert.EndsWith($"PicUploads/DEMO/{prn}.png", photo.Data.Photograph);
            // A payer with no stored photograph gets 404.
            var none = (NegotiatedContentResult<Response<CyveNo.Data.TaxPayerBiometric>>)Registration().GetPayerPhoto("DEMOa0000000000000000000000000000004").Result;
            Assert.Equal(HttpStatusCode.NotFound, none.StatusCode);

            var controller = Registration();
            // Plain string content is not multipart, so the upload is refused with 415 before
            // anything is read.
            controller.Request.Content = new StringContent("pk=" + prn);
            Assert.Equal(HttpStatusCode.UnsupportedMediaType, ((StatusCodeResult)controller.PostPictureUpload()).StatusCode);
        }

        [Fact]
        public void Directory_for_other_systems_lists_payers_by_type_and_searches_agents()
        {
            // The directory controller for other systems is called with no user, and its listing
            // is by payer type only.
            var controller = WebTestContext.Controller<RegistrationExternalController>(null);
            var employed = Content<LoadResult>(controller.GetPayerList(new DataSourceLoadOptions(), 1)).data.Cast<TaxPayerBasicInfoDto>().Select(x => x.PayerUtin).ToList();
            Assert.Contains("1000000004", employed);
            Assert.DoesNotContain("1000000002", employed);

            var agents = WebTestContext.Controller<RegistrationExternalController>(null).GetAgentList(new DataSourceLoadOptions(), "Consulting");
            // The content's type is not named here, so its `count` property is read through
            // reflection; one agent matches "Consulting".
            var content = agents.GetType().GetProperty("Content").GetValue(agents);
            Assert.Equal(1, content.GetType().GetProperty("count").GetValue(content));
        }

        [Fact]
        public void Registration_lookups_and_health_ping()
        {
            var relations = Content<List<global::GalriNo.Utilities.NameValue<int>>>(Registration().GetDependentRelativeNature());
            Assert.Contains(relations, x => x.Name == "Widowed Spouse");
            // The home endpoint's text ends with the merchant code and "is True".
            Assert.EndsWith("for DEMO is True", Content<string>(Registration().GetHome()));
        }
    }
}
