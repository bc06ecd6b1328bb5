/*
 * Keys 1 to 78 for site settings: service addresses, login names and passwords, certificate text
 * and layout, agency and revenue codes, and approval limits. Blank lines group related keys. Each
 * key's number is fixed by its assignment, so reordering members does not change any key.
 */
namespace CyveNo.Core.Domain
{
    public enum MerchantLocalSettingEnum
    {
        StateId = 1,
        IrsName = 2,
        MerchantUrl = 3,

        TccViewerTemplate = 4,
        CollectionServiceUrl = 5,

        TaxServerUrl = 6,
        TssRegPortalUrl = 7,

        IcmaStateCode = 8,

        /// <summary>
        /// Three separate approval-count keys exist: 9 is general, 20 is for certificate checkers
        /// and 22 is for self-employed returns checkers.
        /// </summary>
        MaxApprovalCount = 9,
        WaveTaxAdequacy = 10,

        TransPrefix = 11,

        TccBackgroundImgPath = 12,
        TccBoardText = 13,
        TccBoardAddress = 14,

        TccIncomeCertificateText = 15,
        TccVerifyText = 16,
        TccVerifyDetails = 17,
        TccPoweredByText = 18,

        TccContentArea = 19,
        MaxTccCheckerApprovalCount = 20,

        TssRegServiceUrl = 21,
        MaxSelfEmployedReturnsCheckerApprovalCount = 22,

        CollectionUsername = 23,
        CollectionPassword = 24,

        AssessmentRepoServiceUrl = 25,
        AssessmentUsername = 26,
        AssessmentPassword = 27,

        AgencyCode = 28,
        AgencyName = 29,
        RevenueCode = 30,
        RevenueName = 31,

        PAYERevenueCode = 32,
        PAYERevenueName = 33,
        StateShortName = 34,
        PaymentCollectionsServiceUrl = 35,
        QrCodeServiceUrl = 36,
        JtbValidationRequired = 37,

        FinacialAct2023TaxCalculatorServiceUrl = 38,
        FinacialAct2023TaxCalculatorActualServiceUrl = 39,

        PayerPortalBaseUrl = 40,
        TaxPayerRegServiceUrl = 41,
        RegistrationApiRemoteUrl = 42,
        RegistrationExportServiceUrl = 43,
        ExemptionServiceUrl = 44,
        DownloadedFileUrl = 45,
        MerchantBaseUrl = 46,
        CyveNoSuiteApi = 47,
        TaxCalculatorServiceUrl = 48,
        TaxCalculatorService = 49,
        RemoteCyveNoServiceBaseUrl = 50,
        StateCode = 51,
        BusinessPartnerCode = 52,
        TccMaxApprovalCount = 53,
        TccConfigTemplate = 54,
        TccConfigHeader = 55,
        TccConfigOfficeAddress = 56,
        TccConfigCertificateType = 57,
        TccConfigInformationText = 58,
        TccConfigResidentStatusText = 59,
        TccConfigRestriction = 60,
        TccConfigBackgroundTemplateImage = 61,
        TccInvalidationText = 62,
        VerifyTcTinOnAssessmentValidation = 63,
        MaximumApprovalCount = 64,
        CyveNoAssessmentMaxApprovals = 65,
        AssessmentFlow = 66,
        MaximumNumberOfPostingOfficer = 67,
        MaximumNumberOfObjectionPostingOfficer = 68,
        CyveNoHandoverSiteUrl = 69,
        PlotName = 70,
        MerchantLogo = 71,
        QrApiUrl = 72,
        PayerRegistrationService = 73,
        CyraliaBankTaxServiceUrl = 74,
        TaxServiceAddress = 75,
        GALVEFENWebsite = 76,
        IgrRequestConfiguredApproval = 77,
        payer_server_host = 78
    }
}
