/*
 * Adds columns to a part row from three left joins: its part type, its cover article, and its
 * parent, a self-join on ParentId.
 */
using BelraNo.Cms.Data.Entity;
using BelraNo.Dataview;

namespace BelraNo.Cms.Data.Dataviews;

/// <summary>
/// 栏目记录
/// </summary>
[Dataview(Title = "栏目", Alias = "cp")]
[LeftJoin(Expr = "cpt.Id==cp.CmsPartTypeId", Alias = "cpt", Type = typeof(PartType))]
[LeftJoin(Expr = "cca.Id==cp.CmsCoverArticleId", Alias = "cca", Type = typeof(Article))]
[LeftJoin(Expr = "pcp.Id==cp.ParentId", Alias = "pcp", Type = typeof(Part))]
public class PartDataview : Part
{
    /// <summary>
    /// Null when ParentId matches no Part row.
    /// </summary>
    [JoinColumn(Name = "Title", Alias = "pcp")]
    public string? ParentTitle { get; set; }
    /// <summary>
    /// Desc of the matched part type, via CmsPartTypeId.
    /// </summary>
    [JoinColumn(Name = "Desc", Alias = "cpt")]
    public string? TypeDeac { get; set; }
    /// <summary>
    /// Desc of the article matched by CmsCoverArticleId.
    /// </summary>
    [JoinColumn(Name = "Desc", Alias = "cca")]
    public string? CoverArticleDeac { get; set; }
}
