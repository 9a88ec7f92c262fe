using BelraNo.Cms.Data.Entity;
using BelraNo.Dataview;

namespace BelraNo.Cms.Data.Dataviews;

/// <summary>
///     标签数据视图
/// </summary>
[Dataview(Title = "文章标签", Alias = "t")]
public class TagDataview : TagDefine
{

}
