/*
 * Article dataview that left-joins the owning part (pcp) and the modifier's account (m) to add
 * display text, and cascades saves and deletes to Atlas.
 */
using BelraNo.Cms.Data.Entity;
using BelraNo.Dataview;
using BelraNo.Ms.Data.Entitys;

namespace BelraNo.Cms.Data.Dataviews;

/// <summary>
///     文章
/// </summary>
[Dataview(Title = "文章", Alias = "ca")]
[LeftJoin(Expr = "pcp.Id==ca.CmsPartId", Type = typeof(Part), Alias = "pcp")]
[LeftJoin(Expr = "m.Id==ca.Modifier", Type = typeof(MsAccount), Alias = "m")]
[CascadeDelete(Name = "Atlas")]
[CascadeSave(Name = "Atlas")]
public class ArticleDv : Article
{
    /// <summary>
    /// Null when CmsPartId matches no part.
    /// </summary>
    [JoinColumn(Name = "Title", Alias = "pcp")]
    public string? PartTitle { get; set; }
    
    [JoinColumn(Name = "Account", Alias = "m")]
    public string? ModifierName { get; set; }
}
