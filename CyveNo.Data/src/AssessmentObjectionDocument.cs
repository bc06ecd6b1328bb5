/*
 * A document path filed against an objection and linked to it by ObjectionId.
 */
using System;

namespace CyveNo.Data
{
    public partial class AssessmentObjectionDocument
    {
        public long AssessmentObjectionDocumentId { get; set; }
        public int ObjectionId { get; set; }
        public string DocumentPath { get; set; }
    }
}
