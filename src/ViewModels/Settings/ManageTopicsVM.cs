using RENVIREL.DataModels;
using RENVIREL.Interfaces;

namespace RENVIREL.ViewModels.Settings
{
    /// <summary>
    /// Settings, Manage topics: the My News topics, shown as chosen in NewsTopicsItems, toggled,
    /// and stored again with Done.
    /// </summary>
    public partial class ManageTopicsVM : ManageChoicesVM
    {
        public ManageTopicsVM(ICommonRepo contentRepo, ILogService errorLog)
            : base(contentRepo, errorLog, "settingsmanagetopics",
                   repo => NewsChoices.LoadAsync<Topics, NewsTopicsItems>(repo),
                   (repo, items) => NewsChoices.SaveAsync<NewsTopicsItems>(repo, items))
        {
        }
    }
}
