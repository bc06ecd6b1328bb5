namespace CyveNo.Data
{
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    
    public class CyveNoSuiteDataContext : DbContext
    {
        public CyveNoSuiteDataContext()
            : base("name=CyveNoSuiteDataContext")
        {
        }
    
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            throw new UnintentionalCodeFirstException();
        }
    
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
    }
}
