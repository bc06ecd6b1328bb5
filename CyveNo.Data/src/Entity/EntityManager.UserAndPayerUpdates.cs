/*
 * Updates a platform user's revenue-office and menu access, edits single fields on tax payers and
 * tax agents, stores a payer's photograph path, and reads lookup data such as role menus, tax
 * certificates, income-source categories, types and classifications, and assessments under
 * validation. The write methods follow one pattern: they load a record limited to the current
 * merchant through _merchant.MerchantId, change the tracked entity, call _context.SaveChanges and
 * report through Status and StatusMessage on a CyveNoResponse. Validation exceptions are turned
 * into a JSON message, and any other exception's message is returned. For a "jtbUtinId" field, the
 * payer update first calls ValidatePayerAsync against a remote endpoint, then runs a stored
 * procedure, and saves only when that procedure's output id is positive.
 */
namespace CyveNo.Data.Entity
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using GalriNo;
    using GalriNo.EntityFramework.Extensions;    
    using GalriNo.Json.Extensions;
    using GalriNo.Linq.Extensions;
    using CyveNo.Core.Domain;
    using CyveNo.Core.Domain.Dto;
    using CyveNo.Core.Domain.ViewModel;
    using GalriNo.WebApi.Clients;
    using CyveNo.Core.Logging;
    using CyveNo.Core.Utilities;
    using GalriNo.Extensions;
    using System.Data.Entity.Validation;
    using System.Data.SqlClient;    
    using System.Data;        
    using System.Text;
    using Newtonsoft.Json;
    using System.Net.Http;
    using System.Threading.Tasks;    
    using JtbPayerResponseData = CyveNo.Core.Domain.Dto.PayerData;
    
    public partial class EntityManager : DisposableObject
    {
        /// <summary>
        /// Posts the user update.
        /// </summary>
        /// <param name="userAccountViewModel">The user account view model.</param>
        /// <param name="userInfo">The user information.</param>
        /// <returns>CyveNoResponse.</returns>
        public CyveNoResponse PostUpdateUser(
            UserAccountViewModel userAccountViewModel, 
            ServiceUserInfo userInfo)
        {
            var response = new CyveNoResponse();
            try
            {
                // The user is looked up within the current merchant. When no user is found, the
                // method returns before any property is changed or saved.
                var user = _context.IsPlatformUserExist(_merchant.MerchantId, userAccountViewModel.UserId);
                if (user == null)
                {
                    response.StatusMessage = $"Unknown user information for [{userAccountViewModel.FirstName} {userAccountViewModel.LastName}].";
                    return response;
                }

                //ensure the Dashboard Menu Id is 1
                if (!userAccountViewModel.AccessRight.Any(x => x == 1))
                {
                    // Adding menu 1 here, before the differences below are worked out, keeps it in
                    // the requested set. It is therefore created if missing and never lands in
                    // menuDeleteList.
                    userAccountViewModel.AccessRight.Add(1);
                }

                user.Telephone = userAccountViewModel.Telephone;
                user.RoleId = userAccountViewModel.RoleId;

                // This is a two-way set difference on office ids. For example, if the user is
                // linked to {2, 5} and the request holds {5, 7}, link 2 is deleted, a link to 7 is
                // created and 5 is left alone. ToList fixes both lists before the collection is
                // changed, so links added below are not re-evaluated by these filters.
                var revOfficeDeleteList = user.PlatformUserRevenueOffices.Where(x => !userAccountViewModel.RevenueOffices.Contains(x.RevenueOfficeId)).ToList();
                var revOfficeCreateList = userAccountViewModel.RevenueOffices.Where(x=>!user.PlatformUserRevenueOffices.Select(a=>a.RevenueOfficeId).Contains(x)).ToList();
                //Add new access rights for assessment validation
                if (revOfficeCreateList.Any())
                {
                    foreach (var item in revOfficeCreateList)
                    {
                        // Only RevenueOfficeId is set, because adding the link to the user's
                        // navigation collection lets Entity Framework fill in the owning user's
                        // key on save.
                        user.PlatformUserRevenueOffices.Add(new PlatformUserRevenueOffice
                        {
                            RevenueOfficeId = item
                        });
                    }
                }

                //Remove access rights not granted for assessment validation
                if (revOfficeDeleteList.Any())
                {
                    // Removing through the DbSet marks these link rows as deleted in the context,
                    // rather than just taking them out of the user's collection.
                    _context.PlatformUserRevenueOffices.RemoveRange(revOfficeDeleteList);
                }

                // This is the same two-way difference as for offices, but keyed by MenuItemId
                // against AccessRight. For example, existing {1, 4} with a request of {1, 9}
                // deletes 4 and creates 9.
                var menuDeleteList = user.PlatformAppUserMenus.Where(x => !userAccountViewModel.AccessRight.Contains(x.MenuItemId)).ToList();
                var menuCreateList = userAccountViewModel.AccessRight.Where(x => !user.PlatformAppUserMenus.Select(a=>a.MenuItemId).Contains(x)).ToList();
                //Add new access rights for assessment validation
                if (menuCreateList.Any())
                {
                    foreach (var item in menuCreateList)
                    {
                        user.PlatformAppUserMenus.Add(new PlatformAppUserMenu
                        {
                            MenuItemId = item
                        });
                    }
                }

                //Remove access rights not granted for assessment validation
                if(menuDeleteList.Any())
                {
                    _context.PlatformAppUserMenus.RemoveRange(menuDeleteList);
                }

                // The telephone, role, office links and menu links are written together by this
                // single SaveChanges. If it throws, control goes to the catch blocks and the
                // success message is never set.
                _context.SaveChanges();
                response.StatusMessage = "Transaction Successful";
                response.Status = true;
            }
            catch (DbEntityValidationException ex)
            {
                // The validation errors are converted, serialized to JSON and used both as the
                // returned message and as the log entry.
                var exceptionMessages = ex.Humanize();
                response.StatusMessage = exceptionMessages.ToJsonString(true);
                CyveNoLog.Log.Error(exceptionMessages.ToJsonString(true));
                CyveNoLog.Log.ErrorException("DbEntityValidationException Exception", ex);
            }
            catch (Exception ex)
            {
                response.StatusMessage = ex.Message;
                CyveNoLog.LogException(ex);
            }

            return response;
        }

        /// <summary>
        /// Gets the user access by role.
        /// </summary>
        /// <param name="roleId">The role identifier.</param>
        /// <returns>List&lt;UserAccountAccessViewModel&gt;.</returns>
        public List<UserAccountAccessViewModel> GetUserAccessByRole(int roleId)
        {
            // Menu items whose MenuCategoryId appears in this list are left out of the result. The
            // whole filter, including this Contains, runs as one database query when ToList is
            // called.
            var exemptedCategory = new List<int> { 1 };
            return _context.PlatformAppMenuItems
                .Where(a => a.PlatformRoles.Any(x => x.RoleId == roleId) && a.IsActive && !exemptedCategory.Contains(a.MenuCategoryId))
                .Select(a => new UserAccountAccessViewModel
                {
                    Key = a.MenuItemId,
                    Name = a.Caption,
                    CategoryName = a.PlatformAppMenuCategory.MenuCategoryName,
                    CategoryId = a.MenuCategoryId,
                    ParentId = a.ParentMenuItemId,
                }).ToList();
        }

        /// <summary>
        /// Posts the tax payer field update.
        /// </summary>
        /// <param name="field">The field.</param>
        /// <returns>CyveNoResponse.</returns>
        public async Task<CyveNoResponse<JtbPayerResponseData>> PostTaxPayerFieldUpdateAsync(TaxPayerEditableField field)
        {
            var response = new CyveNoResponse<JtbPayerResponseData>();
            // Both values keep their initial null and empty string unless their own branch sets
            // them. Both are always sent to the stored procedure, so a "revOffice" update sends an
            // empty JtbTin and a "jtbUtinId" update sends a null RevenueOfficeId.
            long? revenueOfficeId = null;
            var jtbTin = "";
            try
            {
                TaxPayer payer = null;
                if(field.Name == "revOffice")
                {
                    payer = _context.TaxPayers
                    .FirstOrDefault(
                        x => x.MerchantId == _merchant.MerchantId &&
                             x.TaxPayerReferenceNumber == field.Pk);
                    if (payer != null && string.IsNullOrWhiteSpace(field.Value) == false)
                    {
                        // A value of -1 clears the office, so "-1" stores null and "12" stores 12.
                        // The value read back on the next step is what goes to the stored
                        // procedure.
                        if (field.Value.To<long>() == -1)
                        {
                            payer.RevenueOfficeId = null;
                        }
                        else
                        {
                            payer.RevenueOfficeId = field.Value.To<long>();
                        }
                        revenueOfficeId = payer.RevenueOfficeId;
                        response.Status = true;
                    }
                }
                // Each branch is chosen by an exact, case-sensitive match on field.Name, so only
                // one of the two can run for a call.
                if(field.Name == "jtbUtinId")
                {
                    payer = _context.TaxPayers
                    .FirstOrDefault(
                        x => x.MerchantId == _merchant.MerchantId &&
                             x.TaxPayerReferenceNumber == field.Pk);
                    if(payer != null && string.IsNullOrWhiteSpace(field.Value) == false)
                    {
                        // The new JtbUtin is set on the tracked payer before remote validation. It
                        // reaches the database only if the SaveChanges further down runs.
                        payer.JtbUtin = field.Value;
                        jtbTin = field.Value;

                        var validateResult = new MiHttpServiceWrapper(GetMerchantLocalSettingValue(MerchantLocalSettingEnum.CyveNoSuiteApi));
                        // "PA" makes ValidatePayerAsync send payer_type 1. The payer's stored
                        // names are sent along with the new UTIN.
                        var response1 = await ValidatePayerAsync("PA", payer.FirstName, payer.LastName, payer.Othernames, field.Value);

                        // The body is read into an ApiResponse first, and only then is the HTTP
                        // response disposed. ValidatePayerAsync hands ownership of that response
                        // to this caller.
                        var result = await response1.Content.ReadAsAsync<ApiResponse>();
                        response1.Dispose();
                        if (result != null && result.Succeeded)
                        {
                            Console.WriteLine($"Succeeded: {result.Succeeded}");
                            Console.WriteLine("Message: " + result.Message);
                            Console.WriteLine("First Name: " + result.Data.FirstName);
                            Console.WriteLine("Last Name: " + result.Data.LastName);
                            response.Status = true;
                        }
                        else
                        {

                            // A body that could not be read into an ApiResponse gives a fixed
                            // support message. Otherwise the remote service's own message is
                            // passed back.
                            response.StatusMessage = result == null ? "Request failed. Kindly contact support" : result.Message;
                            response.Status = false;
                        }

                    }
                }

                // payer stays null either when the name matches neither branch or when no payer
                // has that reference number, and both cases get this message. A payer that was
                // found but given a blank value passes this check without Status being set to
                // true.
                if (payer == null)
                {
                    response.StatusMessage = "Unknown field name";
                    return response;
                }

                // The stored procedure runs only after a successful office change or a successful
                // remote UTIN validation.
                if (response.Status)
                {
                    response.StatusMessage = "Update Successful";
                    var command = new SqlCommand("[dbo].[UpdatePayerInformationFromCyveNo]")
                    {
                        CommandType = CommandType.StoredProcedure,
                    };
                    command.Parameters.AddWithValue("@MerchantCode", Convert.ToString(_merchant.MerchantCode));
                    command.Parameters.AddWithValue("@TaxPayerReferenceNumber", Convert.ToString(field.Pk));
                    command.Parameters.AddWithValue("@RevenueOfficeId", revenueOfficeId);
                    command.Parameters.AddWithValue("@JtbTin", jtbTin);
                    // PayerType is always sent as "ind" here, whichever field was updated.
                    command.Parameters.AddWithValue("@PayerType", "ind");

                    // Both error parameters are added as outputs so their values can be read from
                    // the command after it runs.
                    command.Parameters.Add("@ErrMsg", SqlDbType.VarChar, 500);
                    command.Parameters["@ErrMsg"].Direction = ParameterDirection.Output;
                    command.Parameters.Add("@ErrID", SqlDbType.Int, 2);
                    command.Parameters["@ErrID"].Direction = ParameterDirection.Output;

                    DBUtility.ExecuteSqlCommand(command, Constants.Conns);

                    string err_msg = (string)command.Parameters["@ErrMsg"].Value;
                    int err_id = (int)command.Parameters["@ErrID"].Value;

                    // Tracked changes to the payer are written only when the procedure returns a
                    // positive ErrID. For zero or below, this method does not call SaveChanges,
                    // yet the message already reads "Update Successful".
                    if(err_id > 0 )
                    {
                        _context.SaveChanges();
                    }

                    var resultSet = DBUtility.SqlSelectDataSet(command, Constants.Conns);

                }

            }
            catch (DbEntityValidationException ex)
            {
                var exceptionMessages = ex.Humanize();
                response.StatusMessage = exceptionMessages.ToJsonString(true);
                CyveNoLog.Log.Error(exceptionMessages.ToJsonString(true));
                CyveNoLog.Log.ErrorException("DbEntityValidationException Exception", ex);
            }
            catch (Exception ex)
            {
                response.StatusMessage = ex.Message;
                CyveNoLog.LogException(ex);
            }

            return response;
        }

        /// <summary>
        /// One static client is shared by every EntityManager instance and call, so connections are
        /// reused rather than a new client being built per request.
        /// </summary>
        private static readonly HttpClient _jtbValidationClient = new HttpClient();

        public async Task<HttpResponseMessage> ValidatePayerAsync(string payerType, string firstname, string lastname = null, string othername = null, string JTBTin = null)
        {
            HttpClient client = _jtbValidationClient;
            // The endpoint path is appended directly to this setting, so the stored base URL must
            // end with a slash for the address to be well formed.
            var baseUrl = GetMerchantLocalSettingValue(MerchantLocalSettingEnum.CyveNoSuiteApi);
            // Only "AG" maps to payer_type 2. Every other value, such as "PA", maps to 1.
            var mode = payerType == "AG";
            var jtbApiJson = new
            {
                jtb_utin = JTBTin,
                payer_type = mode ? 2 : 1,
                first_name = firstname,
                last_name = lastname,
                other_name = othername
            };
            // The request is disposed once SendAsync completes. The returned response is not
            // disposed here, so the caller must dispose it.
            using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, $"{baseUrl}api/v1/PayerRegistration/validate-payer-jtb"))
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(jtbApiJson), Encoding.UTF8, "application/json");//CONTENT-TYPE header

                return await client.SendAsync(request);
            }
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so "image/jpg" or "IMAGE/PNG" returns an empty
        /// string.
        /// </summary>
        public string GetFileExtension(string contentType)
        {
            switch (contentType)
            {
                case "image/png":
                    return ".png";
                case "image/jpeg":
                    return ".jpeg";
                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// Only the given path is stored, not the image itself. An existing biometric record keeps
        /// its other data and has just its Photograph replaced, while a payer without one gets a
        /// new record holding only the path.
        /// </summary>
        public CyveNoResponse PostPictureUpload(string taxPayerReferenceNumber, string filePath)
        {
            var response = new CyveNoResponse();
            try
            {
                var payer = _context.TaxPayers
                   .FirstOrDefault(
                       x => x.MerchantId == _merchant.MerchantId &&
                            x.TaxPayerReferenceNumber == taxPayerReferenceNumber);

                if (payer == null)
                {
                    response.StatusMessage = "Unknown payer information";
                    return response;
                }

                if (payer.TaxPayerBiometric != null)
                {
                    payer.TaxPayerBiometric.Photograph = filePath;
                }
                else
                {
                    payer.TaxPayerBiometric = new TaxPayerBiometric
                    {
                        Photograph = filePath
                    };
                }

                _context.SaveChanges();
                response.Status = true;
                response.StatusMessage = "Picture Update Successful";
            }
            catch (DbEntityValidationException ex)
            {
                var exceptionMessages = ex.Humanize();
                response.StatusMessage = exceptionMessages.ToJsonString(true);
                CyveNoLog.Log.Error(exceptionMessages.ToJsonString(true));
                CyveNoLog.Log.ErrorException("DbEntityValidationException Exception", ex);
            }
            catch (Exception ex)
            {
                response.StatusMessage = ex.Message;
                CyveNoLog.LogException(ex);
            }

            return response;
        }

        /// <summary>
        /// Only the "revOffice" field name is handled here. Any other name leaves payer null and
        /// returns "Unknown field name" without saving.
        /// </summary>
        public CyveNoResponse PostTaxAgentFieldUpdate(TaxPayerEditableField field)
        {
            var response = new CyveNoResponse();
            try
            {
                TaxAgent payer = null;
                if (field.Name == "revOffice")
                {
                    payer = _context.TaxAgents
                       .FirstOrDefault(
                           x => x.MerchantId == _merchant.MerchantId &&
                                x.TaxAgentReferenceNumber == field.Pk);
                    // If the agent is found but the value is blank, nothing changes, yet the
                    // method still saves and reports "Update Successful". A value of -1 clears the
                    // office, as in the payer version.
                    if (payer != null && string.IsNullOrWhiteSpace(field.Value) == false)
                    {
                        if (field.Value.To<long>() == -1)
                        {
                            payer.RevenueOfficeId = null;
                        }
                        else
                        {
                            payer.RevenueOfficeId = field.Value.To<long>();
                        }
                    }
                }

                if (payer == null)
                {
                    response.StatusMessage = "Unknown field name";
                    return response;
                }

                _context.SaveChanges();
                response.Status = true;
                response.StatusMessage = "Update Successful";
            }
            catch (DbEntityValidationException ex)
            {
                var exceptionMessages = ex.Humanize();
                response.StatusMessage = exceptionMessages.ToJsonString(true);
                CyveNoLog.Log.Error(exceptionMessages.ToJsonString(true));
                CyveNoLog.Log.ErrorException("DbEntityValidationException Exception", ex);
            }
            catch (Exception ex)
            {
                response.StatusMessage = ex.Message;
                CyveNoLog.LogException(ex);
            }

            return response;
        }

        /// <summary>
        /// Gets the tax clearance certificate.
        /// </summary>
        /// <param name="tccNo">The TCC no.</param>
        /// <param name="utin">The utin.</param>
        /// <returns>TccDto.</returns>
        public TccDto GetTaxCertificates(string tccNo, string utin)
        {
            // Only approved, non-deleted certificates for this merchant that match both the number
            // and the UTIN are returned. SingleOrDefault gives null when none match and throws
            // when more than one match, and with no try block here that exception reaches the
            // caller.
            return _context.TaxCertificates.Where(x => x.MerchantId == _merchant.MerchantId && x.TccNo == tccNo && x.Utin == utin && x.IsDeleted == false && x.IsApproved == true)
                .MapToTccDto(_merchantCode).SingleOrDefault();
        }

        public IEnumerable<IncomeSourceCategoryDto> GetIncomeSourceCategoryDtos()
        {

            // The query is returned without being run. It executes each time the result is
            // enumerated, so the context must still be alive at that point.
            return _context.IncomeSourceCategories.Where(x => x.IsActive)
               .Select(x => new IncomeSourceCategoryDto
               {
                   IncomeSourceCategoryId = x.IncomeSourceCategoryId,
                   IncomeSourceCategoryName = x.IncomeSourceCategoryName,
                   HasIncomeType = x.HasIncomeType,
                   IncomeSourceClassifyId = x.IncomeSourceClassifyId
               });

        }

        public IEnumerable<IncomeSourceTypeDto> GetIncomeSourceTypeDtos(int? categoryId = null)
        {

            // When categoryId is null, HasValue is false, and that false is the condition handed
            // to WhereIf for the category filter. Like the category list above, the query runs
            // only when enumerated.
            return _context.IncomeSourceTypes.Where(x => x.IsActive).WhereIf(categoryId.HasValue, x => x.IncomeSourceCategoryId == categoryId)
               .Select(x => new IncomeSourceTypeDto
               {
                   IncomeSourceTypeId = x.IncomeSourceTypeId,
                   IncomeSourceTypeName = x.IncomeSourceTypeName,
                   IncomeSourceCategoryId = x.IncomeSourceCategoryId,
                   IncomeSourceClassifyId = x.IncomeSourceClassifyId
               });

        }

        public IEnumerable<IncomeSourceClassifyItem> GetIncomeSourceClassification(int classifyId)
        {
            // Items are reached through the relation rows for the given classification, producing
            // one result per relation row.
            return _context.IncomeSourceClassificationRelations.Where(x => x.IncomeSourceClassifyId == classifyId)
                .Select(x => new IncomeSourceClassifyItem
                {
                    IncomeSourceClassifyItemId = x.IncomeSourceClassificationItem.IncomeSourceClassifyItemId,
                    IncomeSourceClassifyItemName = x.IncomeSourceClassificationItem.IncomeSourceClassifyItemName,
                    IncomeSourceClassifyItemDescription = x.IncomeSourceClassificationItem.IncomeSourceClassifyItemDescription,
                    IncomeSourceClassifyItemGroup = x.IncomeSourceClassificationItem.IncomeSourceClassifyItemGroup,
                    IncomeSourceClassifyItemCode = x.IncomeSourceClassificationItem.IncomeSourceClassifyItemCode
                });
        }

        public CyveNoResponse<List<AssessmentDisplayView>> GetAssessmentDisplayForValidation(string payerReferenceNumber, AssessmentValidationTranStatus transType, ServiceUserInfo userInfo)
        {
            var response = new CyveNoResponse<List<AssessmentDisplayView>>();
            // AssessmentYear is compared with the Name of each current TCC assessment year, so
            // both must use the same text format.
            var currentAssessmentYears = _context.GetCurrentTccAssessmentYearList();
            var years = currentAssessmentYears.Select(x => x.Name).ToList();
            // Assessments come back newest year first. The mapping receives true only when
            // transType is View, along with the caller's user id.
            var assessmentDisplays = _context.Assessments
                .Where(x => x.MerchantId == _merchant.MerchantId && x.TaxPayerReferenceNumber == payerReferenceNumber && x.IsValid && x.IsDeleted == false && years.Contains(x.AssessmentYear))
                .OrderByDescending(x => x.AssessmentYear)
                .MapToAssessmentDisplayViews(transType == AssessmentValidationTranStatus.View, userInfo.UserId).ToList();

            // A successful result therefore holds between one and three assessments. For example,
            // four valid assessments across the current years fail the count check below even
            // though each one matches the filter.
            if (assessmentDisplays.Any() == false)
            {
                response.StatusMessage = "Unknown Assessment Information or Assessment is not within the 3 Fiscal Years.";
                return response;
            }

            if (assessmentDisplays.Count > 3)
            {
                response.StatusMessage = "Inconsistent Assessments Count";
                return response;
            }

            response.ResponseObject = assessmentDisplays;
            response.Status = true;
            response.StatusMessage = "Transaction Successful";
            return response;
        }
    }
}
