/*
 * Part dataview that left-joins its part type, its cover article and its parent part, copying one
 * column from each join into the extra properties.
 */
using BelraNo.Cms.Data.Entity;
using BelraNo.Dataview;

namespace BelraNo.Cms.Data.Dataviews;

/// <summary>
///     栏目 数据视图
/// </summary>
[Dataview(Title = "栏目", Alias = "cp")]
[LeftJoin(Expr = "cpt.Id==cp.CmsPartTypeId", Type = typeof(PartType), Alias = "cpt")]
[LeftJoin(Expr = "cca.Id==cp.CmsCoverArticleId", Type = typeof(Article), Alias = "cca")]
[LeftJoin(Expr = "pcp.Id==cp.ParentId", Type = typeof(Part), Alias = "pcp")]
public class PartDv : Part
{
    /// <summary>
    /// Null for a top-level part whose ParentId is null or matches no row.
    /// </summary>
    [JoinColumn(Name = "Title", Alias = "pcp")]
    public string? ParentTitle { get; set; }

    [JoinColumn(Name = "Desc", Alias = "cpt")]
    public string? TypeDeac { get; set; }

    /// <summary>
    ///     封面文章标题
    /// </summary>
    [JoinColumn(Name = "Desc", Alias = "cca")]
    public string? CoverArticleDeac { get; set; }
}
