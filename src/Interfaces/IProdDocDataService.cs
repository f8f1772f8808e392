/*
 * Validation takes one ProductRoot together with a list of DocumentRoot items and returns a bool.
 */
using RENVIREL.DataModels;

namespace RENVIREL.Interfaces
{
    public interface IProdDocDataService
    {
        Task<bool> DatabaseValidation(ProductRoot productRootData, List<DocumentRoot> documentRoot);
    }
}
