/*
 * Keeps a merchant's tax-agent records in line with incoming agent data and links taxpayers to an
 * agent. RegiserOrUpdateTaxAgent splits the incoming DTOs by trimmed UTIN into agents the merchant
 * already has and new ones. UpdateToTaxAgents patches the existing agents in place, while
 * MapToTaxAgents builds the new ones and the method adds them to the context. None of these
 * methods calls SaveChanges, so the caller must save to persist the patched and added agents.
 * MapEmployeeToTaxAgent writes straight to the database, and the remaining helpers return a
 * filtered assessment query or a platform user lookup.
 */
using GalriNo.Extensions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Linq.Expressions;
using Z.EntityFramework.Plus;

namespace CyveNo.Data.Entity
{
    public static partial class ContextExtensions
    {

        /// <summary>
        /// Copies registration-pull data onto the given agent entities. Enumerating the query loads
        /// the agents, and when the context tracks them the edits become pending changes for a
        /// later SaveChanges. The same query object is returned, not a list of the loaded entities.
        /// </summary>
        public static IQueryable<TaxAgent> UpdateToTaxAgents(IQueryable<TaxAgent> taxAgents, List<Core.Domain.Dto.RegistrationPullResponseAgent> agents)
        {
            foreach (var taxAgent in taxAgents)
            {
                // The incoming TIN is trimmed but the stored UTIN is compared as is. When several
                // entries share a TIN the first one wins, and agents with no match are left
                // untouched.
                var agent = agents.FirstOrDefault(x => x.TaxAgentTIN?.Trim() == taxAgent.TaxAgentUtin);

                if (agent != null)
                {
                    taxAgent.TaxAgentName = agent.OrganizationName.NullIfEmptyOrWhiteSpace();
                    taxAgent.RegistrationNo = agent.RegistrationNumber.NullIfEmptyOrWhiteSpace();
                    taxAgent.RegistrationDate = agent.RegistrationDate;
                    taxAgent.PhoneNo = agent.MobileLine.NullIfEmptyOrWhiteSpace();
                    taxAgent.OfficeLandLine = agent.LandLine.NullIfEmptyOrWhiteSpace();
                    taxAgent.Email = agent.Email.NullIfEmptyOrWhiteSpace();
                    taxAgent.BusinessTypeId = agent.BusinessTypeID;
                    taxAgent.RevenueOfficeId = agent.RevenueOfficeId;
                    taxAgent.JtbUtin = agent.JtbTin.NullIfEmptyOrWhiteSpace();
                    // An existing address is edited in place and a missing one is created and
                    // attached, so every matched agent ends up with an address.
                    var address = taxAgent.Address ?? new Address();
                    address.AddressLine1 = agent.Address1.NullIfEmptyOrWhiteSpace();
                    address.AddressLine2 = agent.Address2.NullIfEmptyOrWhiteSpace();
                    address.City = agent.City.NullIfEmptyOrWhiteSpace();
                    address.LgaId = agent.LgaID;
                    taxAgent.Address = address;

                    // Only the first contact person is updated; an agent with none gets a new one.
                    var contact = taxAgent.ContactPersons.FirstOrDefault() ?? new ContactPerson();
                    contact.ContactName = agent.Name.NullIfEmptyOrWhiteSpace();
                    contact.Designation = agent.Designation.NullIfEmptyOrWhiteSpace();
                    contact.PhoneNo = agent.Phone.NullIfEmptyOrWhiteSpace();
                    contact.Email = agent.CPEmail.NullIfEmptyOrWhiteSpace();

                    // A ContactId of 0 marks a contact not yet saved, which is the case for the
                    // one built above, so it is attached here. A contact taken from the collection
                    // with a nonzero id is not added again.
                    if (contact.ContactId == 0)
                    {
                        taxAgent.ContactPersons.Add(contact);
                    }

                }
            }
            return taxAgents;

        }


        /// <summary>
        /// Returns the merchant's matched existing agents, updated, followed by the newly built
        /// ones, all still unsaved.
        /// </summary>
        public static List<TaxAgent> RegiserOrUpdateTaxAgent(this CyveNoSuiteDataContext context, Merchant merchant, List<Core.Domain.ViewModel.TaxAgentDto> agents, string createdBy = null)
        {
            var taxAgents = new List<TaxAgent>();
            // UTINs are trimmed, blank ones dropped and duplicates removed, so the lookup only
            // asks for real values.
            var utinList = agents.Select(x => x.TaxAgentUtin?.Trim()).Where(x => x.IsNotNullOrWhiteSpace()).Distinct();
            // This query is deferred: Any, the update loop, AddRange and the filter below each run
            // it against the database again.
            var existingAgents = context.TaxAgents.Where(x => x.MerchantId == merchant.MerchantId && utinList.Contains(x.TaxAgentUtin));

            if (existingAgents.Any())
            {
                UpdateToTaxAgents(existingAgents, agents);
                taxAgents.AddRange(existingAgents);
            }
            // An agent counts as new when its trimmed UTIN is not among the existing rows' UTINs,
            // and the inner query runs once per incoming agent. Existing rows only carry non-blank
            // UTINs from utinList, so an agent with a blank UTIN is always mapped as new.
            var newAgents = agents.Where(x => !existingAgents.Select(y => y.TaxAgentUtin).Contains(x.TaxAgentUtin?.Trim())).ToList();
            if (newAgents.Any())
            {
                var _newAgents = newAgents.MapToTaxAgents(merchant, createdBy);
                if (_newAgents.Any())
                {
                    context.TaxAgents.AddRange(_newAgents);
                    taxAgents.AddRange(_newAgents);
                }

            }
            return taxAgents;
        }
        public static List<TaxAgent> MapToTaxAgents(this List<Core.Domain.ViewModel.TaxAgentDto> payers, Merchant merchant, string createdBy = null)
        {
            // Builds unsaved TaxAgent entities, one per DTO with no filtering. The first
            // projection fixes each reference number once, using the supplied one or generating
            // one from the merchant code when it is blank; the second builds the entity. The name
            // is trimmed and title-cased, the email is trimmed and lowercased, CreatedBy falls
            // back to "N/A" and CreatedDate is the local time.
            return payers.Select(x =>
            {
                var refNum = x.TaxAgentReferenceNumber.IsNullOrWhiteSpace() ? Core.Extensions.StringExtensions.GenerateTaxPayerReferenceNumber(merchant.MerchantCode) : x.TaxAgentReferenceNumber;
                return new
                {
                    x,
                    refNum

                };
            }).Select(a => new TaxAgent
            {
                MerchantId = merchant.MerchantId,
                TaxAgentReferenceNumber = a.refNum.Trim(),
                TaxAgentName = a.x.OrganizationName.NullIfEmptyOrWhiteSpace()?.Trim().ToTitleCase(),
                TaxAgentUtin = a.x.TaxAgentUtin.NullIfEmptyOrWhiteSpace()?.Trim(),
                RegistrationNo = a.x.RegistrationNumber.NullIfEmptyOrWhiteSpace(),
                RegistrationDate = a.x.RegistrationDate,
                PhoneNo = a.x.MobileLine.NullIfEmptyOrWhiteSpace(),
                OfficeLandLine = a.x.LandLine.NullIfEmptyOrWhiteSpace(),
                Email = a.x.Email.NullIfEmptyOrWhiteSpace()?.Trim().ToLower(),
                BusinessTypeId = a.x.BusinessSubClassId,
                RevenueOfficeId = a.x.RevenueOfficeId,
                JtbUtin = a.x.JtbUtin,
                IsActive = a.x.IsActive,
                CreatedDate = DateTime.Now,
                CreatedBy = createdBy ?? "N/A",
                Address = new Address
                {
                    AddressLine1 = a.x.Address1.NullIfEmptyOrWhiteSpace()?.ToTitleCase(),
                    AddressLine2 = a.x.Address2.NullIfEmptyOrWhiteSpace()?.ToTitleCase(),
                    City = a.x.City.NullIfEmptyOrWhiteSpace()?.ToTitleCase(),
                    LgaId = a.x.LgaId,
                    LgaName = a.x.LgaName.NullIfEmptyOrWhiteSpace()?.ToTitleCase(),
                    StateName = a.x.StateName.NullIfEmptyOrWhiteSpace()?.ToTitleCase()
                }
            }).ToList();


        }

        /// <summary>
        /// Overload for view-model DTOs, matched by trimmed TaxAgentUtin. Unlike the
        /// registration-pull overload it maps BusinessSubClassId to BusinessTypeId and also fills
        /// the address's LGA and state names. It leaves JtbUtin and contact persons unchanged.
        /// </summary>
        public static IQueryable<TaxAgent> UpdateToTaxAgents(IQueryable<TaxAgent> taxAgents, List<Core.Domain.ViewModel.TaxAgentDto> agents)
        {
            foreach (var taxAgent in taxAgents)
            {
                var agent = agents.FirstOrDefault(x => x.TaxAgentUtin?.Trim() == taxAgent.TaxAgentUtin);

                if (agent != null)
                {
                    taxAgent.TaxAgentName = agent.OrganizationName.NullIfEmptyOrWhiteSpace();
                    taxAgent.RegistrationNo = agent.RegistrationNumber.NullIfEmptyOrWhiteSpace();
                    taxAgent.RegistrationDate = agent.RegistrationDate;
                    taxAgent.PhoneNo = agent.MobileLine.NullIfEmptyOrWhiteSpace();
                    taxAgent.OfficeLandLine = agent.LandLine.NullIfEmptyOrWhiteSpace();
                    taxAgent.Email = agent.Email.NullIfEmptyOrWhiteSpace();
                    taxAgent.BusinessTypeId = agent.BusinessSubClassId;
                    taxAgent.RevenueOfficeId = agent.RevenueOfficeId;
                    var address = taxAgent.Address ?? new Address();
                    address.AddressLine1 = agent.Address1.NullIfEmptyOrWhiteSpace();
                    address.AddressLine2 = agent.Address2.NullIfEmptyOrWhiteSpace();
                    address.City = agent.City.NullIfEmptyOrWhiteSpace();
                    address.LgaId = agent.LgaId;
                    address.LgaName = agent.LgaName?.ToTitleCase()?.NullIfEmptyOrWhiteSpace();
                    address.StateName = agent.StateName?.ToTitleCase()?.NullIfEmptyOrWhiteSpace();
                    taxAgent.Address = address;
                }
            }
            return taxAgents;
        }
        /// <summary>
        /// Points each listed taxpayer at the given agent reference number in two steps: a batch
        /// update, then one stored-procedure call per reference number. merchant defaults to null,
        /// but its MerchantCode is read on every call, so a merchant must be passed whenever the
        /// list is non-empty.
        /// </summary>
        public static void MapEmployeeToTaxAgent(this CyveNoSuiteDataContext context, IEnumerable<string> taxPayers, string taxAgentReferenceNumber, Merchant merchant = null)
        {
            // This Z.EntityFramework.Plus batch update runs at once as a single SQL UPDATE,
            // bypasses change tracking and needs no SaveChanges. Rows already linked to this agent
            // are skipped.
            context.TaxPayers.Where(x => taxPayers.Contains(x.TaxPayerReferenceNumber) && x.TaxAgentReferenceNumber != taxAgentReferenceNumber).Update(x => new TaxPayer
            {
                TaxAgentReferenceNumber = taxAgentReferenceNumber
            });

            foreach (var item in taxPayers)
            {
                // Only the stored-procedure call gets the trimmed reference; the batch update
                // above matches the values untrimmed.
                var refNum = item.Trim();

                var sqlCommand = new SqlCommand("[dbo].[mapEmployeeToTaxAgent]")
                {
                    CommandType = CommandType.StoredProcedure,
                };
                sqlCommand.Parameters.AddWithValue("@MerchantCode", System.Convert.ToString(merchant.MerchantCode));
                sqlCommand.Parameters.AddWithValue("@TaxAgentReferenceNumber", System.Convert.ToString(taxAgentReferenceNumber));
                sqlCommand.Parameters.AddWithValue("@TaxPayerReferenceNumber", System.Convert.ToString(refNum));
                sqlCommand.Parameters.Add("@ErrMsg", SqlDbType.VarChar, 500);
                sqlCommand.Parameters["@ErrMsg"].Direction = ParameterDirection.Output;
                sqlCommand.Parameters.Add("@ErrID", SqlDbType.Int, 2);
                sqlCommand.Parameters["@ErrID"].Direction = ParameterDirection.Output;
                Core.Utilities.DBUtility.ExecuteSqlCommand(sqlCommand, Core.Utilities.Constants.Conns);

                var smesg = (string)sqlCommand.Parameters["@ErrMsg"].Value;

                var iErrID = (int)sqlCommand.Parameters["@ErrID"].Value;
            }
        }

        public static IQueryable<Assessment> ValidAssessments(this CyveNoSuiteDataContext context, Expression<Func<Assessment, bool>> func)
        {

            // The caller's predicate is added after the valid and not-deleted filter, and the
            // query stays deferred.
            return context.Assessments.Where(x => x.IsValid && !x.IsDeleted).Where(func);
        }

        public static PlatformUser IsPlatformUserExist(this CyveNoSuiteDataContext context, int merchantId, string username)
        {
            // Returns the first user matching the merchant and username, or null when there is
            // none.
            return context.PlatformUsers.FirstOrDefault(x => x.MerchantId == merchantId && x.Username == username);
        }

        public static PlatformUser IsPlatformUserExist(this CyveNoSuiteDataContext context, int merchantId, long userId)
        {
            return context.PlatformUsers.FirstOrDefault(x => x.MerchantId == merchantId && x.UserId == userId);
        }
    }
}
