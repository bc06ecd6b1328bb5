/*
 * File descriptors tied to an income type. Each one casts its stored int to
 * AssessmentIncomeTypeEnum on read.
 */
using CyveNo.Core.Extensions;

using GalriNo.Extensions;

namespace CyveNo.Core.Domain
{
    public class FileUploadDetails
    {
        public string FileName { get; set; }
        public int FileType { get; set; }
        public AssessmentIncomeTypeEnum GetIncomeTypeEnum => (AssessmentIncomeTypeEnum)FileType;
    }

    public class DocumentUploadDetails
    {
        public int IncomeType { get; set; }
        public string SupportDocumentBase64 { get; set; }
        public string DocumentName { get; set; }
        public string DocumentType { get; set; }
        /// <summary>
        /// Calls FileConverter.GetFileMetadataFromBase64 on every read, so each access repeats the
        /// conversion; keep the result in a local rather than reading it repeatedly.
        /// </summary>
        public FileMetadata SupportDocument => FileConverter.GetFileMetadataFromBase64(SupportDocumentBase64, DocumentName);
        public AssessmentIncomeTypeEnum GetIncomeTypeEnum => (AssessmentIncomeTypeEnum)IncomeType;
    }

    public class AssessmentDocItem
    {
        public string FilePath { get; set; }
        public int FileType { get; set; }
        public AssessmentIncomeTypeEnum GetIncomeTypeEnum => (AssessmentIncomeTypeEnum)FileType;
    }
}
