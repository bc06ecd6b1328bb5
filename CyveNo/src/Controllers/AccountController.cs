/*
 * ASP.NET Web API endpoints under api/account that list users, look up a user by role, apply a
 * bulk action to user ids, create or update a user, and read a role's access. Each action first
 * calls ValidateMerchant, then loads GetServiceUserInfo into the inherited serviceUserInfo field,
 * and hands the work to _entityManager. A successful creation also queues a Hangfire job that
 * sends an account activation email.
 */
using DevExtreme.AspNet.Data;
using Hangfire;
using GalriNo.Utilities;
using GalriNo.WebApi.Extensions;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using CyveNo.Core;
using CyveNo.Core.Domain.Dto;
using CyveNo.Core.Logging;
using CyveNo.Models;
using CyveNo.Service.Mail;

namespace CyveNo.Controllers
{
    [RoutePrefix("api/account")]
    public class AccountController : BaseController
    {
        #region account list
        [Route("users")]
        [HttpGet]
        public IHttpActionResult GetUsers(DataSourceLoadOptions loadOptions)
        {
            if (!ValidateMerchant())
                return BadRequest("Invalid parameters");
            // Stored in the inherited field, so the value is set before the entity manager is
            // called.
            serviceUserInfo = GetServiceUserInfo;
            if (serviceUserInfo == null)
                return BadRequest("Invalid parameters type");

            var list = _entityManager.GetUsers(true);
            // Names UserId as the key that DataSourceLoader uses to identify rows when it applies
            // the grid's filter, sort and paging options.
            loadOptions.PrimaryKey = new string[] { "UserId" };
            var loadResult = DataSourceLoader.Load(list, loadOptions);
            return Ok(loadResult);
        }

        [Route("user-details-by-roleId/{roleId}")]
        [HttpGet]
        public IHttpActionResult GetUserDetailsByRoleId(int roleId)
        {
            if (!ValidateMerchant())
                return BadRequest("Invalid parameters");
            serviceUserInfo = GetServiceUserInfo;

            // Only 0 is rejected here, so negative role ids go on to the lookup.
            if (roleId == 0)
                return BadRequest("Invalid role Id");
            var list = _entityManager.GetUserByRoleId(roleId);
            // Returns only the first matching user, or null when the role has none.
            return Ok(list.FirstOrDefault());
        }

        [Route("users/action")]
        [HttpPost]
        public IHttpActionResult PostUserAction([FromBody] List<long> userIds)
        {
            if (!ValidateMerchant())
                return BadRequest("Invalid parameters");
            serviceUserInfo = GetServiceUserInfo;
            if (serviceUserInfo == null)
                return BadRequest("Invalid parameters type");

            if (userIds == null || !userIds.Any())
                return BadRequest("No parameter found!");

            // The requested action comes from the ACT request header rather than the body, and a
            // value of 0 means no action.
            var mHeader = Request.GetHeaderValue<long>("ACT");
            if (mHeader == 0)
                return BadRequest("No action parameter found!");


            // The header value is narrowed to int and then cast to the enum, so a header of 2
            // becomes (UserAccountAction)2.
            var response = _entityManager.ProcessUserAction((UserAccountAction)(int)mHeader, userIds, serviceUserInfo);
            return Ok(response);
        }

        #endregion


        [Route("users/createUpdateUser")]
        [HttpPost]
        public IHttpActionResult PostCreateAndUpdateUser([FromBody] UserAccountViewModel userAccountViewModel)
        {
            if (!ValidateMerchant())
                return BadRequest("Invalid parameters");
            serviceUserInfo = GetServiceUserInfo;
            if (serviceUserInfo == null)
                return BadRequest("Invalid parameters type");

            if (userAccountViewModel == null)
                return BadRequest("Invalid parameters type");
            
            NameValue nameValue = null;
            // A TransType of 1 creates the user and fills nameValue, and any other value updates
            // the user, leaving nameValue null.
            var response = userAccountViewModel.TransType == 1
                ? _entityManager.PostCreateUser(userAccountViewModel, serviceUserInfo,out nameValue)
                : _entityManager.PostUpdateUser(userAccountViewModel, serviceUserInfo);

            // Activation mail is sent only for a creation that reports success, never for an
            // update.
            if (userAccountViewModel.TransType == 1 && response.Status)
            {
                // The base URL is resolved here, while the request is being handled, and is passed
                // as a job argument with the created object, nameValue and the role id cast to
                // UserType.
                var jobId = BackgroundJob.Enqueue<MailManagerService>(x => x.SendAccountActivationEmail(_merchantCode, new Core.Domain.Dto.TssServerDto()
                {
                    BaseUrl = GalriNo.Web.Utilities.MiWebHelper.ResolveServerUrl(PageRedirectionUrl.Home)
                }, response.ResponseObject, nameValue,(Core.Domain.UserType)userAccountViewModel.RoleId));
                CyveNoLog.Log.InfoFormat("Send Account Activation Job ID = {jobId}", jobId);


            }
                return Ok(response);
           
        }

        #region User Access

        [Route("users/userAccess")]
        [HttpGet]
        public IHttpActionResult GetUserAccess(int roleId)
        {
            if (!ValidateMerchant())
                return BadRequest("Invalid parameters");
            serviceUserInfo = GetServiceUserInfo;
            if (serviceUserInfo == null)
                return BadRequest("Invalid parameters type");

            // The role id must be positive.
            if (roleId <= 0)
                return BadRequest("Invalid parameters");

            var userAccess = _entityManager.GetUserAccessByRole(roleId);
            return Ok(userAccess);
        }



        #endregion

    }
}
