// Namespaces that files import without using a type from them.
namespace RENVIREL.Resources.Strings { }
namespace RENVIREL.Resx { }
namespace RENVIREL.Helpers { }
namespace RENVIREL.MVVMHelper { }
namespace RENVIREL.Models.Common { }
namespace RENVIREL.ModelRepositories { }
namespace RENVIREL.Repository { }
namespace RENVIREL.Handlers { }
namespace RENVIREL.CustomControls { }
namespace RENVIREL.ViewModels.Constants { }
namespace RENVIREL.Common { }
namespace RENVIREL.Data { }
