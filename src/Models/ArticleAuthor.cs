using SQLite;
using System.ComponentModel;

namespace RENVIREL.Models;

[Table("ArticleAuthors")]
public class ArticleAuthor : INotifyPropertyChanged
{
    /// <summary>
    /// SQLite-net fills this on insert; it, not Id, identifies the stored row.
    /// </summary>
    private int localId;
    /// <summary>
    /// 本地数据库ID, 自增(目前不使用)
    /// </summary>
    [PrimaryKey, AutoIncrement]
    public int LocalId
    {
        get { return localId; }
        set
        {
            localId = value;
            OnPropertyChanged(nameof(LocalId));
        }
    }

    /// <summary>
    /// Repeats across fetches, so it cannot serve as a key.
    /// </summary>
    private int id;
    /// <summary>
    /// REST单次获取的ID(0-9循环)
    /// </summary>
    public int Id
    {
        get { return id; }
        set { id = value; OnPropertyChanged(nameof(Id)); }
    }

    string? formatContent;

    /// <summary>
    /// 格式化文本
    /// </summary>
    public string? FormatContent
    {
        get { return formatContent; }
        set { formatContent = value; OnPropertyChanged(nameof(FormatContent)); }
    }

    string? url;
    /// <summary>
    /// URL链接
    /// </summary>
    public string? Url
    {
        get { return url; }
        set { url = value; OnPropertyChanged(nameof(Url)); }
    }

    string? downloadState;

    /// <summary>
    /// 下载状态
    /// </summary>
    public string? DownloadState
    {
        get { return downloadState; }
        set { downloadState = value; OnPropertyChanged(nameof(DownloadState)); }
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Every setter raises this, even when the value is unchanged; with no subscribers nothing
    /// happens.
    /// </summary>
    public void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// These properties raise no change notification, so bindings won't refresh when they are set.
    /// </summary>
    public List<int>? ListId { get; set; }

    public List<int>? CurrentPageId { get; set; }

    public string? GbijVolume { get; set; }
    public string? GbijIssue { get; set; }
    public string? GbijPage { get; set; }

}
