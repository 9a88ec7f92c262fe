/*
 * Adds two left-joined columns to an article row: the part's title, matched on CmsPartId, and the
 * modifier's account, matched on Modifier. Atlas is named for cascading save and delete.
 */
using BelraNo.Cms.Data.Entity;
using BelraNo.Dataview;
using BelraNo.Ms.Data.Entitys;

namespace BelraNo.Cms.Data.Dataviews;

/// <summary>
/// 文章记录
/// </summary>
[Dataview(Title = "文章", Alias = "ca")]
[LeftJoin(Expr = "pcp.Id==ca.CmsPartId", Alias = "pcp", Type = typeof(Part))]
[LeftJoin(Expr = "m.Id==ca.Modifier", Alias = "m", Type = typeof(MsAccount))]
[CascadeDelete(Name = "Atlas")]
[CascadeSave(Name = "Atlas")]
public class ArticleDataview : Article
{
    /// <summary>
    /// Null when no Part row matches CmsPartId, since the join is left.
    /// </summary>
    [JoinColumn(Name = "Title", Alias = "pcp")]
    public string? PartTitle { get; set; }

    /// <summary>
    /// Null when Modifier matches no MsAccount Id.
    /// </summary>
    [JoinColumn(Name = "Account", Alias = "m")]
    public string? ModifierName { get; set; }
}
