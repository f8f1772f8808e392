using System.Net.Http;
using CommunityToolkit.Maui.Services;
using RENVIREL.Models;
using RENVIREL.Service;
using RENVIREL.SharedModle;

namespace RENVIREL.Views;

public partial class JournalDetailPage : ContentPage
{
    public string RectImg { get; set; }

    public TimeSpan ElapsedTime { get; set; } = App.elapsedTime;
    public string SelectedType { get; set; }
    public List<string> Types { get; set; }
    public List<string> Categories { get; set; } = ["所有频道"];
    public string SelectedCategory { get; set; }
    public List<string> Sorts { get; set; } = ["发布时间", "置顶时间"];
    public string SelectedSort { get; set; }
    private IConnectivity _connectivity;
    _00B4WindowsService ws = new _00B4WindowsService();
    private NewsService _infoservice = new NewsService();
    List<IntrestedArticle> allJournalResults = new List<IntrestedArticle>();

    public ImageSource SourceTime { get; set; }
    public int HomeTabIndex { get; set; }
    public event Action StatusChanged;
    public int Value { get; set; }
    public IntrestedArticle Article { get; set; }

    public async Task<List<IntrestedArticle>> GetInfo()
    {
        _connectivity = IPlatformApplication.Current.Services.GetService<IConnectivity>();
        if (_connectivity.NetworkAccess == NetworkAccess.Internet)
        {
            return await App.service.GetJournalNews(1);
        }
        return null;
    }

    public async Task<List<IntrestedArticle>> refreshInfo()
    {
        var newInfos = await GetInfo();
        if (newInfos != null && newInfos.Count > 0)
        {
            return newInfos;
        }
        return null;
    }

    public async Task loadedInfo(List<IntrestedArticle> newInfos)
    {
        if (newInfos == null || newInfos.Count == 0)
            return;

        allJournalResults.AddRange(newInfos);

        // 开始设置透明度并添加新的可见新闻  
        for (int i = 0; i < newInfos.Count; i++)
        {
            var up = newInfos[i];
            if (!up.MaiYa)
            {
                up.IsNotVisibleImage = false;
                up.IsVisibleImage = true;
                up.IntrestedImage = "include"; }else
 {
                up.IsNotVisibleImage = false;
                up.IsVisibleImage = true;
                up.IntrestedImage = "mai";
            }
            if (infoversation.Contains("点赞")) { up.ArticleTypeName = "点赞"; }
            if (infoversation.Contains("评论")) { up.ArticleTypeName = "评论"; }
            if (infoversation.Contains("收藏")) { up.ArticleTypeName = "收藏"; }
            else
            {
                up.IsNotVisibleImage = true;
                up.IsVisibleImage = false;
                up.ArticleTypeName = "完成!";
            }
                        if (up.IsOT)
            {              
                continue;
            }
            up.Opcity = 1;
                        up.ElapsedTime = ws.GetWindowsTime(up.Media.CreatedTime);

#if ANDROID
            JournalList.AddInfo(up);         
#endif
#if WINDOWS
            JournalList.AddInfo(up);
#endif
        }
    }
}
