using BelraNo.Cms.Data.Entity;
using BelraNo.Dataview;

namespace BelraNo.Cms.Data.Dataviews;

/// <summary>
///     公告信息
/// </summary>
[Dataview(Title = "公告信息", Alias = "a")]
public class AnnouncementDv : Announcement
{
}
