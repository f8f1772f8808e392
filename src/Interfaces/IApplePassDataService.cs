/*
 * Declares one asynchronous method that takes Apple pass data and yields a boolean.
 */
using RENVIREL.DataModels;

namespace RENVIREL.Interfaces;

public interface IApplePassDataService
{
    Task<bool> DatabaseValidation(ApplePassRoot applePassRootData);
}
