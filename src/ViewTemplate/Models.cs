/*
 * Plain data models handed to the Razor page templates: PageModel carries the fields shared by
 * every page, and the list and article models add paging and article data.
 */
namespace BelraNo.Cms.ViewTemplate.Models;

/// <summary>
/// 页面模板模型
/// </summary>
public class PageModel
{
    /// <summary>
    /// 当前应用部署虚拟目录（预览时为模板资源地址）
    /// </summary>
    public string BasePath { get; set; } = string.Empty;
    public long PartId { get; set; }
    public string Title { get; set; } = string.Empty;
    public string Keywords { get; set; } = string.Empty;
    public string Desc { get; set; } = string.Empty;
    public string Content { get; set; } = string.Empty;
    public string Lang { get; set; } = string.Empty;
    public string PagePath { get; set; } = string.Empty;
    public int LangId { get; set; }
    public int IsHome { get; set; }
}

/// <summary>
/// 列表页模板模型
/// </summary>
public class ListPageModel : PageModel
{
    public int PageSize { get; set; }
    public int PageNo { get; set; }
    /// <summary>
    /// Pager starts as an empty ListPager so a template can read its URLs and NumList without a
    /// null check.
    /// </summary>
    public ListPager Pager { get; set; } = new ListPager();
}

/// <summary>
/// 文章页模板模型
/// </summary>
public class ArticlePageModel : PageModel
{
    public long ArticleId { get; set; }
    public DateTime ReleaseDate { get; set; }
}

/// <summary>
/// 列表分页，地址相对于发布目录，空地址表示没有该页
/// </summary>
public class ListPager
{
    public string PrevUrl { get; set; } = string.Empty;
    public string NextUrl { get; set; } = string.Empty;
    public List<ListPagerNum> NumList { get; set; } = new List<ListPagerNum>();
}

/// <summary>
/// 分页按钮，NO 为页码或 "..."
/// </summary>
public class ListPagerNum
{
    public string NO { get; set; } = string.Empty;
    public string Url { get; set; } = string.Empty;
    public bool IsCurrent { get; set; }
}
