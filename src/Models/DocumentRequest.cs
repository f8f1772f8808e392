/*
 * Three string fields of a document request, all empty by default.
 */
namespace RENVIREL.Models
{
    public  class DocumentRequest
    {
        public string ParentRefTypeCodeIn { get; set; } = string.Empty;
        public string ReturnPDF { get; set; } = string.Empty;
        public string DocumentName { get; set; } = string.Empty;
    }
}
