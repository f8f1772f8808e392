/*
 * Fields of one product record: references, status, dates, balances and segment codes.
 */
namespace RENVIREL.Models
{
    public class ProductListItems
    {
        /// <summary>
        /// The strings without a nullable mark have no initializer either, so they are null until
        /// set.
        /// </summary>
        public string? displayReference { get; set; }
        /// <summary>
        /// DateTime fields are not nullable, so a value that is never set stays DateTime.MinValue.
        /// </summary>
        public DateTime effectiveDate { get; set; }
        public DateTime expiryDate { get; set; }
        public string? statusCode { get; set; }
        public string? statusDescription { get; set; }
        public DateTime termInception { get; set; }
        public string policyNumber { get; set; }
        public string sequentialPolicyNumber { get; set; }
        public string productTypeCode { get; set; }
        public double totalOutstandingBalance { get; set; }
        public double totalSubscription { get; set; }
        public DateTime subscriptionTermInceptionDate { get; set; }
        public DateTime subscriptionRenewalDate { get; set; }
        public string? SegmentDescription { get; set; }
        public string? SegmentCode { get; set; }
        public string? SubSegmentCode { get; set; }
        public string? SubSegmentDescription { get; set; }
    }
}
