using BelraNo.Cms.Data.Entity;
using BelraNo.Dataview;


namespace BelraNo.Cms.Data.Dataviews;

/// <summary>
/// 文章图集
/// </summary>
[Dataview(Title = "文章图集", Alias = "aa")]
public class ArticleAtlasDataview : ArticleAtlas
{

}
