using BelraNo.Cms.Data.Entity;
using BelraNo.Dataview;

namespace BelraNo.Cms.Data.Dataviews;

/// <summary>
///     广告
/// </summary>
[Dataview(Title = "广告", Alias = "ad")]
[CascadeDelete(Name = "Contents")]
[CascadeSave(Name = "Contents")]
public class AdDefineDv : AdDefine
{

}
