using BelraNo.Cms.Data.Entity;
using BelraNo.Dataview;

namespace BelraNo.Cms.Data.Dataviews;

/// <summary>
///     数据视图
/// </summary>
[Dataview(Title = "职位类型", Alias = "jt")]
public class JobTypeDv : JobType
{

}
