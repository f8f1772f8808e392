/*
 * Declares a class with default internal access and no members, visible only inside this assembly.
 */
using RENVIREL.DataModels;

namespace RENVIREL.BLL;

class SplashPage
{
}
