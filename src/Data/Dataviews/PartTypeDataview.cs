using BelraNo.Cms.Data.Entity;
using BelraNo.Dataview;


namespace BelraNo.Cms.Data.Dataviews;

/// <summary>
/// 栏目类型
/// </summary>
[Dataview(Title = "栏目类型", Alias = "pt")]
public class PartTypeDataview : PartType
{

}
