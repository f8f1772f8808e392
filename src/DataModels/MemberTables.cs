using SQLite;

namespace RENVIREL.DataModels;

// The member's own tables: statement documents, membership card and wallet passes.

public class Documents
{
    [PrimaryKey]
    public string DisplayReference { get; set; } = string.Empty;
    public string DocumentName { get; set; } = string.Empty;
    /// <summary>The statement PDF, base64-encoded as the backend returns it.</summary>
    public string PdfContent { get; set; } = string.Empty;
}

public class MembershipRoot
{
    public MembershipCardInfo MembershipCardInfo { get; set; } = new MembershipCardInfo();
}

public class MembershipCardInfo
{
    public string Firstname { get; set; } = string.Empty;
    public string Lastname { get; set; } = string.Empty;
    public string CardName { get; set; } = string.Empty;
    public string MembershipNumber { get; set; } = string.Empty;
    public string UserName { get; set; } = string.Empty;
    public DateTime StartDate { get; set; }
    public DateTime ExpiryDate { get; set; }
    /// <summary>What the member still owes on the subscription; above zero the subscription is due.</summary>
    public double TotalOutstandingBalance { get; set; }
}

public class GooglePassRoot
{
    public string Content { get; set; } = string.Empty;
}

public class ApplePassRoot
{
    public string FileContents { get; set; } = string.Empty;
}
