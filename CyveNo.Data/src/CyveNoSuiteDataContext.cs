/*
 * Configures the Entity Framework model for the suite's database and exposes a DbSet for each
 * entity that is queried directly. The parameterless constructor binds the context to the
 * connection string named CyveNoSuiteDataContext in the application's config file. EF calls
 * OnModelCreating while it builds the model, before any query or save runs. That method supplies
 * what EF's naming conventions cannot infer: primary keys not called Id or <Class>Id, identity
 * columns that are not keys, one-to-one pairs, foreign keys with other names and a many-to-many
 * join table. A key or relationship change here changes the SQL that EF generates for every entity
 * involved.
 */
namespace CyveNo.Data
{
    using System.Data.Entity;
    using System.ComponentModel.DataAnnotations.Schema;
    
    public partial class CyveNoSuiteDataContext : DbContext
    {
        /// <summary>
        /// The "name=" form makes EF resolve the connection only from the config file's
        /// connectionStrings section. If no entry has that name, the first use of the context
        /// throws rather than falling back to a database chosen by convention.
        /// </summary>
        public CyveNoSuiteDataContext()
            : base("name=CyveNoSuiteDataContext")
        {
        }
    
        /// <summary>
        /// EF runs this the first time the context type is used in an application domain and then
        /// caches the resulting model, so these rules hold for every instance and cannot differ
        /// between instances.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Keys that are not named Id/<Class>Id.
            modelBuilder.Entity<AssessmentObjection>().HasKey(x => x.ObjectionId);
            modelBuilder.Entity<BusinessTypeClass>().HasKey(x => x.BusinessClassId);
            modelBuilder.Entity<ContactPerson>().HasKey(x => x.ContactId);
            modelBuilder.Entity<Country>().HasKey(x => x.CountryCode);
            modelBuilder.Entity<EmployeeAnnualReturn>().HasKey(x => x.EmployeeReturnsId);
            // Composite key, so a returns-type item appears at most once per employee annual
            // return. The property order in the anonymous type sets the key column order, which is
            // also the order DbSet.Find expects, e.g. Find(employeeReturnsId, returnsTypeItemId).
            modelBuilder.Entity<EmployeeAnnualReturnsItem>().HasKey(x => new { x.EmployeeReturnsId, x.ReturnsTypeItemId });
            modelBuilder.Entity<EmployeeAnnualReturnsTemp>().HasKey(x => x.EmployeeTempId);
            modelBuilder.Entity<EmployeeAnnualReturnsTempSummary>().HasKey(x => x.EmployeeTempSummaryId);
            modelBuilder.Entity<EmployeeMonthlyDeductionAccount>().HasKey(x => x.MonthlyDeductionAccountId);
            modelBuilder.Entity<EmployeeMonthlyReturn>().HasKey(x => x.MonthlyReturnsId);
            modelBuilder.Entity<EmployeeMonthlyReturnsItem>().HasKey(x => new { x.MonthlyReturnsId, x.ReturnsTypeItemId });
            modelBuilder.Entity<EmployeeReturnsApproval>().HasKey(x => x.ReturnsApprovalId);
            modelBuilder.Entity<EmployeeReturnsApprovalDetail>().HasKey(x => x.ReturnsApprovalDetailId);
            modelBuilder.Entity<EmployeeReturnsApprovalType>().HasKey(x => x.ReturnsApprovalTypeId);
            modelBuilder.Entity<EmployerReturnsType>().HasKey(x => x.ReturnsTypeId);
            modelBuilder.Entity<EmployerReturnsTypeItem>().HasKey(x => x.ReturnsTypeItemId);
            modelBuilder.Entity<AssessmentIncomeType>().HasKey(x => x.IncomeTypeId);
            // Both columns together form the key, so a given ssuser and ssrole pairing is stored
            // once and the entity has no separate id.
            modelBuilder.Entity<FcdbUserRole>().HasKey(x => new { x.ssuser, x.ssrole });
            modelBuilder.Entity<FiscalPeriod>().HasKey(x => x.PeriodID);
            modelBuilder.Entity<GeneralLedger>().HasKey(x => x.LedgerId);
            // Item codes are unique only within their lookup type: the same LookupItemCode may
            // appear under two different LookupTypeId values, but not twice under one.
            modelBuilder.Entity<GenericLookupItem>().HasKey(x => new { x.LookupTypeId, x.LookupItemCode });
            modelBuilder.Entity<GenericLookupType>().HasKey(x => x.LookupTypeId);
            // Shares TaxPayer's key, so together with the one-to-one mapping further down there
            // can be at most one enumeration row per taxpayer.
            modelBuilder.Entity<HighNetWorthEnumeration>().HasKey(x => x.TaxPayerReferenceNumber);
            modelBuilder.Entity<IncomeSourceClassification>().HasKey(x => x.IncomeSourceClassifyId);
            modelBuilder.Entity<IncomeSourceClassificationItem>().HasKey(x => x.IncomeSourceClassifyItemId);
            modelBuilder.Entity<IncomeSourceClassificationRelation>().HasKey(x => x.IncomeSourceClassifyRelationId);
            // One setting per merchant per EnumId. MerchantLocalSetting follows the same
            // per-merchant shape, keyed by SettingTypeCode instead.
            modelBuilder.Entity<LocalSetting>().HasKey(x => new { x.MerchantId, x.EnumId });
            modelBuilder.Entity<MaritalStatu>().HasKey(x => x.MaritalStatusId);
            modelBuilder.Entity<MerchantLocalSetting>().HasKey(x => new { x.MerchantId, x.SettingTypeCode });
            modelBuilder.Entity<MerchantLocalSettingType>().HasKey(x => x.SettingTypeCode);
            // MerchantMailSetting and MerchantSetting reuse MerchantId as their own key. This is
            // what lets the one-to-one mappings below make each of them a dependent of Merchant.
            modelBuilder.Entity<MerchantMailSetting>().HasKey(x => x.MerchantId);
            modelBuilder.Entity<MerchantSetting>().HasKey(x => x.MerchantId);
            modelBuilder.Entity<MonthlyDeductionReturn>().HasKey(x => x.MonthlyDeductionId);
            modelBuilder.Entity<PayerReturnsBusinesRelation>().HasKey(x => x.BusinessRelationId);
            modelBuilder.Entity<PayerReturnsBusinessItem>().HasKey(x => x.PayerBusinessItemId);
            modelBuilder.Entity<PayerReturnsChildrenAllowanceItem>().HasKey(x => x.PayerChildAllowanceItemId);
            modelBuilder.Entity<PayerReturnsChildrenAllowanceRelation>().HasKey(x => x.ChildrenAllowanceRelationId);
            modelBuilder.Entity<PayerReturnsDependentRelativeItem>().HasKey(x => x.DependentRelativeItemId);
            modelBuilder.Entity<PayerReturnsEmploymentItem>().HasKey(x => x.PayerEmploymentItemId);
            // Pairs an employment item with a TaxPayerReturnsItem, and the key stops the same
            // returns item being recorded twice for one employment item.
            modelBuilder.Entity<PayerReturnsEmploymentItemDetail>().HasKey(x => new { x.PayerEmploymentItemId, x.ReturnsItemId });
            modelBuilder.Entity<PayerReturnsEmploymentRelation>().HasKey(x => x.EmploymentRelationId);
            modelBuilder.Entity<PayerReturnsHealthInsuranceItem>().HasKey(x => x.HealthInsuranceItemId);
            modelBuilder.Entity<PayerReturnsHousingFundItem>().HasKey(x => x.HousingFundItemId);
            // For a given AssessmentId, each returns item has one income-with-deduction row. The
            // non-taxable income items use the same key shape.
            modelBuilder.Entity<PayerReturnsIncomeWithDeductionItem>().HasKey(x => new { x.AssessmentId, x.ReturnsItemId });
            modelBuilder.Entity<PayerReturnsIncomeWithDeductionRelation>().HasKey(x => x.IncomeWithDeductionRelationId);
            modelBuilder.Entity<PayerReturnsLifeAssuranceItem>().HasKey(x => x.LifeAssuranceItemId);
            modelBuilder.Entity<PayerReturnsLifeAssuranceItemDetail>().HasKey(x => new { x.LifeAssuranceItemId, x.ReturnsItemId });
            modelBuilder.Entity<PayerReturnsNonTaxableIncomeItem>().HasKey(x => new { x.AssessmentId, x.ReturnsItemId });
            modelBuilder.Entity<PayerReturnsNonTaxableRelation>().HasKey(x => x.NonTaxableRelationId);
            modelBuilder.Entity<PayerReturnsOtherIncomeItem>().HasKey(x => x.PayerOtherIncomeItemId);
            modelBuilder.Entity<PayerReturnsOtherIncomeRelation>().HasKey(x => x.OtherIncomeRelationId);
            modelBuilder.Entity<PayerReturnsPensionItem>().HasKey(x => x.PensionItemId);
            modelBuilder.Entity<PayerReturnsSpecialDisabilityItem>().HasKey(x => x.SpecialDisabilityItemId);
            modelBuilder.Entity<PaymentNormalisation>().HasKey(x => x.PaymentId);
            modelBuilder.Entity<PlatformAppMenuCategory>().HasKey(x => x.MenuCategoryId);
            modelBuilder.Entity<PlatformAppMenuItem>().HasKey(x => x.MenuItemId);
            modelBuilder.Entity<PlatformAppUserMenu>().HasKey(x => x.UserMenuId);
            modelBuilder.Entity<PlatformRole>().HasKey(x => x.RoleId);
            modelBuilder.Entity<PlatformUser>().HasKey(x => x.UserId);
            // A maker and supervisor pair can be linked only once, but one maker can still have
            // several supervisors and one supervisor several makers.
            modelBuilder.Entity<PlatformUserApprovalRelation>().HasKey(x => new { x.MakerUserId, x.SupervisorUserId });
            modelBuilder.Entity<PlatformUserRelation>().HasKey(x => x.UserRelationId);
            modelBuilder.Entity<PlatformUserRevenueOffice>().HasKey(x => x.UserRevenueOfficeId);
            modelBuilder.Entity<RegistrationChannel>().HasKey(x => x.RegMode);
            // The pair itself is the key, so adding a StateCode and MerchantCode pair that already
            // exists is rejected.
            modelBuilder.Entity<StateMerchantRelation>().HasKey(x => new { x.StateCode, x.MerchantCode });
            modelBuilder.Entity<TaxAgent>().HasKey(x => x.TaxAgentReferenceNumber);
            modelBuilder.Entity<TaxAgentLedger>().HasKey(x => x.LedgerId);
            modelBuilder.Entity<TaxAgentType>().HasKey(x => x.AgentTypeCode);
            // Certificates are keyed by the string TccNo rather than the numeric TccId. TccNo must
            // therefore be assigned before Add and SaveChanges, because EF does not generate
            // string keys.
            modelBuilder.Entity<TaxCertificate>().HasKey(x => x.TccNo);
            // One payment line per assessment per certificate. AssessmentId 7 can appear once
            // under a given TccNo, and it can appear again under a different TccNo.
            modelBuilder.Entity<TaxCertificatePaymentDetail>().HasKey(x => new { x.TccNo, x.AssessmentId });
            modelBuilder.Entity<TaxCertificateSignatory>().HasKey(x => x.SignatoryId);
            // Taxpayers are keyed by reference number, the value that other rows carry as
            // TaxPayerReferenceNumber. TaxPayerId is only an identity column, configured below.
            modelBuilder.Entity<TaxPayer>().HasKey(x => x.TaxPayerReferenceNumber);
            modelBuilder.Entity<TaxPayerAnnualReturn>().HasKey(x => x.PayerReturnsId);
            modelBuilder.Entity<TaxPayerBiometric>().HasKey(x => x.TaxPayerReferenceNumber);
            // TaxPayerOffice is keyed by RevenueOfficeId, which matches the one-to-one mapping
            // below that makes it the dependent of RevenueOffice.
            modelBuilder.Entity<TaxPayerOffice>().HasKey(x => x.RevenueOfficeId);
            modelBuilder.Entity<TaxPayerReturnsItem>().HasKey(x => x.ReturnsItemId);
            modelBuilder.Entity<TaxPayerReturnsType>().HasKey(x => x.ReturnsTypeId);
            // The key keeps the PaymentAssesmentId spelling, and TaxPaymentAssessmentLog uses the
            // same spelling, so EF's naming convention links the log rows to this header.
            modelBuilder.Entity<TaxPaymentAssessment>().HasKey(x => x.PaymentAssesmentId);
            modelBuilder.Entity<TaxPaymentAssessmentLog>().HasKey(x => x.PaymentAssessmentLogId);
            modelBuilder.Entity<UserActivation>().HasKey(x => x.ActivationId);
            modelBuilder.Entity<UserActivationType>().HasKey(x => x.ActivationTypeId);
            modelBuilder.Entity<UserClassType>().HasKey(x => x.ClassType);

            // Identity columns that are not the key (the key is the reference number the other tables point at).
            modelBuilder.Entity<HighNetWorthEnumeration>().Property(x => x.HighNetWorthId).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            modelBuilder.Entity<TaxAgent>().Property(x => x.TaxAgentId).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            modelBuilder.Entity<TaxCertificate>().Property(x => x.TccId).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            // On a new TaxPayer, TaxPayerId is filled only after SaveChanges.
            // TaxPayerReferenceNumber must already be set beforehand, because it is the key EF
            // uses to track and insert the row.
            modelBuilder.Entity<TaxPayer>().Property(x => x.TaxPayerId).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            // One-to-one pairs (the dependent shares the principal's key).
            modelBuilder.Entity<Merchant>().HasOptional(x => x.MerchantMailSetting).WithRequired(x => x.Merchant);
            modelBuilder.Entity<Merchant>().HasOptional(x => x.MerchantSetting).WithRequired(x => x.Merchant);
            // A HighNetWorthEnumeration's TaxPayerReferenceNumber must match an existing TaxPayer.
            // The TaxPayerBiometric mapping that follows imposes the same rule on biometric rows.
            modelBuilder.Entity<TaxPayer>().HasOptional(x => x.HighNetWorthEnumeration).WithRequired(x => x.TaxPayer);
            modelBuilder.Entity<TaxPayer>().HasOptional(x => x.TaxPayerBiometric).WithRequired(x => x.TaxPayer);
            // WithRequired() takes no argument because TaxPayerOffice has no navigation back to
            // RevenueOffice. The link can only be followed from RevenueOffice, through its
            // single-valued TaxPayerOffices property.
            modelBuilder.Entity<RevenueOffice>().HasOptional(x => x.TaxPayerOffices).WithRequired();

            // Relationships whose foreign key is not named after the principal's key.
            modelBuilder.Entity<TaxPayer>().HasOptional(x => x.State).WithMany(x => x.TaxPayers).HasForeignKey(x => x.StateOfOrigin);
            // Month1 is the navigation and Month is its foreign-key property. HasRequired means
            // every MonthlyDeductionReturn must reference an existing Month row.
            modelBuilder.Entity<MonthlyDeductionReturn>().HasRequired(x => x.Month1).WithMany(x => x.MonthlyDeductionReturns).HasForeignKey(x => x.Month);
            // This self-reference builds the menu tree: ParentMenuItemId points at the parent
            // (PlatformAppMenuItem2), and PlatformAppMenuItem1 collects the children. Because the
            // link is optional, top-level items have no parent.
            modelBuilder.Entity<PlatformAppMenuItem>().HasOptional(x => x.PlatformAppMenuItem2).WithMany(x => x.PlatformAppMenuItem1).HasForeignKey(x => x.ParentMenuItemId);
            // Links a PlatformUser to the approval relations in which it is the maker, through
            // MakerUserId, the first column of the composite key configured above.
            modelBuilder.Entity<PlatformUserApprovalRelation>().HasRequired(x => x.PlatformUser).WithMany(x => x.PlatformUserApprovalRelations).HasForeignKey(x => x.MakerUserId);
            // The PlatformRoleMenuItems join table has no entity class. MenuItemId holds the menu
            // item's key and RoleId holds the role's key. Adding a role to an item's
            // PlatformRoles, or an item to a role's PlatformAppMenuItems, makes EF insert the join
            // row on SaveChanges.
            modelBuilder.Entity<PlatformAppMenuItem>().HasMany(x => x.PlatformRoles).WithMany(x => x.PlatformAppMenuItems)
                .Map(x => x.ToTable("PlatformRoleMenuItems").MapLeftKey("MenuItemId").MapRightKey("RoleId"));
        }
    
        /// <summary>
        /// DbContext finds these public DbSet properties and assigns them when an instance is
        /// constructed, so they can be queried without being set. Entities with no DbSet here, such
        /// as TaxPayerOffice, are still mapped because the model builder reaches them.
        /// </summary>
        public virtual DbSet<AssessmentApprovalDetail> AssessmentApprovalDetails { get; set; }
        public virtual DbSet<AssessmentDetail> AssessmentDetails { get; set; }
        public virtual DbSet<AssessmentDocument> AssessmentDocuments { get; set; }
        public virtual DbSet<AssessmentIncomeType> AssessmentIncomeTypes { get; set; }
        public virtual DbSet<AssessmentObjectionDetail> AssessmentObjectionDetails { get; set; }
        public virtual DbSet<AssessmentObjectionDocument> AssessmentObjectionDocuments { get; set; }
        public virtual DbSet<AssessmentObjection> AssessmentObjections { get; set; }
        public virtual DbSet<Assessment> Assessments { get; set; }
        public virtual DbSet<GeneralLedger> GeneralLedgers { get; set; }
        public virtual DbSet<HighNetWorthEnumeration> HighNetWorthEnumerations { get; set; }
        public virtual DbSet<IncomeSourceCategory> IncomeSourceCategories { get; set; }
        public virtual DbSet<IncomeSourceClassification> IncomeSourceClassifications { get; set; }
        public virtual DbSet<IncomeSourceClassificationItem> IncomeSourceClassificationItems { get; set; }
        public virtual DbSet<IncomeSourceClassificationRelation> IncomeSourceClassificationRelations { get; set; }
        public virtual DbSet<IncomeSourceType> IncomeSourceTypes { get; set; }
        public virtual DbSet<PayerReturnsBusinesRelation> PayerReturnsBusinesRelations { get; set; }
        public virtual DbSet<PayerReturnsBusinessItem> PayerReturnsBusinessItems { get; set; }
        public virtual DbSet<PayerReturnsChildrenAllowanceItem> PayerReturnsChildrenAllowanceItems { get; set; }
        public virtual DbSet<PayerReturnsChildrenAllowanceRelation> PayerReturnsChildrenAllowanceRelations { get; set; }
        public virtual DbSet<PayerReturnsDependentRelativeItem> PayerReturnsDependentRelativeItems { get; set; }
        public virtual DbSet<PayerReturnsEmploymentItemDetail> PayerReturnsEmploymentItemDetails { get; set; }
        public virtual DbSet<PayerReturnsEmploymentItem> PayerReturnsEmploymentItems { get; set; }
        public virtual DbSet<PayerReturnsEmploymentRelation> PayerReturnsEmploymentRelations { get; set; }
        public virtual DbSet<PayerReturnsHealthInsuranceItem> PayerReturnsHealthInsuranceItems { get; set; }
        public virtual DbSet<PayerReturnsHousingFundItem> PayerReturnsHousingFundItems { get; set; }
        public virtual DbSet<PayerReturnsIncomeWithDeductionItem> PayerReturnsIncomeWithDeductionItems { get; set; }
        public virtual DbSet<PayerReturnsIncomeWithDeductionRelation> PayerReturnsIncomeWithDeductionRelations { get; set; }
        public virtual DbSet<PayerReturnsLifeAssuranceItemDetail> PayerReturnsLifeAssuranceItemDetails { get; set; }
        public virtual DbSet<PayerReturnsLifeAssuranceItem> PayerReturnsLifeAssuranceItems { get; set; }
        public virtual DbSet<PayerReturnsNonTaxableIncomeItem> PayerReturnsNonTaxableIncomeItems { get; set; }
        public virtual DbSet<PayerReturnsNonTaxableRelation> PayerReturnsNonTaxableRelations { get; set; }
        public virtual DbSet<PayerReturnsOtherIncomeItem> PayerReturnsOtherIncomeItems { get; set; }
        public virtual DbSet<PayerReturnsOtherIncomeRelation> PayerReturnsOtherIncomeRelations { get; set; }
        public virtual DbSet<PayerReturnsPensionItem> PayerReturnsPensionItems { get; set; }
        public virtual DbSet<PayerReturnsSpecialDisabilityItem> PayerReturnsSpecialDisabilityItems { get; set; }
        public virtual DbSet<TaxPayerAnnualReturn> TaxPayerAnnualReturns { get; set; }
        public virtual DbSet<TaxPayerReturnsItem> TaxPayerReturnsItems { get; set; }
        public virtual DbSet<TaxPayerReturnsType> TaxPayerReturnsTypes { get; set; }
        public virtual DbSet<BusinessType> BusinessTypes { get; set; }
        public virtual DbSet<BusinessTypeClass> BusinessTypeClasses { get; set; }
        public virtual DbSet<Country> Countries { get; set; }
        public virtual DbSet<FiscalPeriod> FiscalPeriods { get; set; }
        public virtual DbSet<Gender> Genders { get; set; }
        public virtual DbSet<GenericLookupItem> GenericLookupItems { get; set; }
        public virtual DbSet<GenericLookupType> GenericLookupTypes { get; set; }
        public virtual DbSet<LedgerTransType> LedgerTransTypes { get; set; }
        public virtual DbSet<LGA> LGAs { get; set; }
        public virtual DbSet<MaritalStatu> MaritalStatus { get; set; }
        public virtual DbSet<Merchant> Merchants { get; set; }
        public virtual DbSet<MerchantLocalSetting> MerchantLocalSettings { get; set; }
        public virtual DbSet<MerchantLocalSettingType> MerchantLocalSettingTypes { get; set; }
        public virtual DbSet<MerchantMailSetting> MerchantMailSettings { get; set; }
        public virtual DbSet<MerchantSetting> MerchantSettings { get; set; }
        public virtual DbSet<Month> Months { get; set; }
        public virtual DbSet<RegistrationChannel> RegistrationChannels { get; set; }
        public virtual DbSet<RevenueOffice> RevenueOffices { get; set; }
        public virtual DbSet<State> States { get; set; }
        public virtual DbSet<StateMerchantRelation> StateMerchantRelations { get; set; }
        public virtual DbSet<TaxAgentType> TaxAgentTypes { get; set; }
        public virtual DbSet<TaxPayerType> TaxPayerTypes { get; set; }
        public virtual DbSet<UserClassType> UserClassTypes { get; set; }
        public virtual DbSet<PlatformAppMenuCategory> PlatformAppMenuCategories { get; set; }
        public virtual DbSet<PlatformAppMenuItem> PlatformAppMenuItems { get; set; }
        public virtual DbSet<PlatformAppUserMenu> PlatformAppUserMenus { get; set; }
        public virtual DbSet<PlatformRole> PlatformRoles { get; set; }
        public virtual DbSet<PlatformUser> PlatformUsers { get; set; }
        public virtual DbSet<PlatformUserApprovalRelation> PlatformUserApprovalRelations { get; set; }
        public virtual DbSet<PlatformUserRelation> PlatformUserRelations { get; set; }
        public virtual DbSet<PlatformUserRevenueOffice> PlatformUserRevenueOffices { get; set; }
        public virtual DbSet<UserActivation> UserActivations { get; set; }
        public virtual DbSet<UserActivationType> UserActivationTypes { get; set; }
        public virtual DbSet<PaymentNormalisation> PaymentNormalisations { get; set; }
        public virtual DbSet<TaxPaymentAssessment> TaxPaymentAssessments { get; set; }
        public virtual DbSet<AnnualRemittanceUpload> AnnualRemittanceUploads { get; set; }
        public virtual DbSet<EmployeeAnnualReturn> EmployeeAnnualReturns { get; set; }
        public virtual DbSet<EmployeeAnnualReturnsItem> EmployeeAnnualReturnsItems { get; set; }
        public virtual DbSet<EmployeeAnnualReturnsTemp> EmployeeAnnualReturnsTemps { get; set; }
        public virtual DbSet<EmployeeAnnualReturnsTempSummary> EmployeeAnnualReturnsTempSummaries { get; set; }
        public virtual DbSet<EmployeeMonthlyDeductionAccount> EmployeeMonthlyDeductionAccounts { get; set; }
        public virtual DbSet<EmployeeMonthlyReturn> EmployeeMonthlyReturns { get; set; }
        public virtual DbSet<EmployeeMonthlyReturnsItem> EmployeeMonthlyReturnsItems { get; set; }
        public virtual DbSet<EmployeeReturnsApprovalDetail> EmployeeReturnsApprovalDetails { get; set; }
        public virtual DbSet<EmployeeReturnsApproval> EmployeeReturnsApprovals { get; set; }
        public virtual DbSet<EmployeeReturnsApprovalType> EmployeeReturnsApprovalTypes { get; set; }
        public virtual DbSet<EmployerReturnsType> EmployerReturnsTypes { get; set; }
        public virtual DbSet<EmployerReturnsTypeItem> EmployerReturnsTypeItems { get; set; }
        public virtual DbSet<MonthlyDeductionReturn> MonthlyDeductionReturns { get; set; }
        public virtual DbSet<TaxAgentLedger> TaxAgentLedgers { get; set; }
        public virtual DbSet<Address> Addresses { get; set; }
        public virtual DbSet<ContactPerson> ContactPersons { get; set; }
        public virtual DbSet<TaxAgent> TaxAgents { get; set; }
        public virtual DbSet<TaxPayer> TaxPayers { get; set; }
        public virtual DbSet<TaxPayerBiometric> TaxPayerBiometrics { get; set; }
        public virtual DbSet<TaxCertificatePaymentDetail> TaxCertificatePaymentDetails { get; set; }
        public virtual DbSet<TaxCertificate> TaxCertificates { get; set; }
        public virtual DbSet<TaxCertificateSignatory> TaxCertificateSignatories { get; set; }
        public virtual DbSet<TccApplication> TccApplications { get; set; }
        public virtual DbSet<TccApprovalDetail> TccApprovalDetails { get; set; }
        public virtual DbSet<TccReversal> TccReversals { get; set; }
        public virtual DbSet<TaxPaymentAssessmentLog> TaxPaymentAssessmentLogs { get; set; }
        public virtual DbSet<MailLog> MailLogs { get; set; }
        public virtual DbSet<LocalSetting> LocalSettings { get; set; }
        public virtual DbSet<TaxCredit> TaxCredits { get; set; }
        public virtual DbSet<FcdbUserRole> FcdbUserRoles { get; set; }
    }
}
