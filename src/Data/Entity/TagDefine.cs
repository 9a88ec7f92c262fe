/*
 * Tag table holding the default-language tag text and icon, plus a second-language variant of each
 * in the _1 columns.
 */
using System.ComponentModel.DataAnnotations;
using SqlSugar;

namespace BelraNo.Cms.Data.Entity;

/// <summary>
///     标签
/// </summary>
[SugarTable("mk_cms_tags")]
public class TagDefine : BaseEntity
{
    /// <summary>
    /// Only Tag is non-nullable in C#; it is limited to 50 characters.
    /// </summary>
    [SugarColumn(ColumnName = "tag", Length = 50)]
    public string Tag { get; set; } = string.Empty;

    [SugarColumn(ColumnName = "tag_1", Length = 50)]
    public string? Tag1 { get; set; }

    [SugarColumn(ColumnName = "icon", Length = 250)]
    public string? Icon { get; set; }

    [SugarColumn(ColumnName = "icon_1", Length = 250)]
    public string? Icon1 { get; set; }
}
