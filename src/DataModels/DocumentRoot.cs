/*
 * Holds one document response, made of a success flag, its Documents object, and a validation code
 * and description.
 */
using SQLite;

namespace RENVIREL.DataModels;

public class DocumentRoot
{
    public bool Successful { get; set; }
    public Documents Documents { get; set; } = new Documents();
    public string ValidationCode { get; set; } = string.Empty;
    public string ValidationDescription { get; set; } = string.Empty;
}
