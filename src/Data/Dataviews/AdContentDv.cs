using BelraNo.Cms.Data.Entity;
using BelraNo.Dataview;

namespace BelraNo.Cms.Data.Dataviews;

/// <summary>
///     广告内容
/// </summary>
[Dataview(Title = "广告内容", Alias = "ac")]
public class AdContentDv : AdContent
{

}
