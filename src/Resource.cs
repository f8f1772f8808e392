/*
 * Exposes the Android resource constants under the app's namespace by inheriting them.
 */
using _Microsoft.Android.Resource.Designer;

namespace RENVIREL;

public class Resource : ResourceConstant
{
}
