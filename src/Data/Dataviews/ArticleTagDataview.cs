using BelraNo.Cms.Data.Entity;
using BelraNo.Dataview;


namespace BelraNo.Cms.Data.Dataviews;

/// <summary>
/// 文章标签关联
/// </summary>
[Dataview(Title = "文章标签关联", Alias = "ag")]
public class ArticleTagDataview : ArticleTag
{

}
