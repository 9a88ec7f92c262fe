/*
 * Part type table holding a description plus an optional content publish service string for each
 * type.
 */
using System.ComponentModel.DataAnnotations;
using SqlSugar;

namespace BelraNo.Cms.Data.Entity;

/// <summary>
///     栏目类型
/// </summary>
[SugarTable("mk_cms_part_types")]
public class PartType : BaseEntity
{
    /// <summary>
    /// Joined into PartDv as TypeDeac.
    /// </summary>
    [SugarColumn(ColumnName = "desc", Length = 50)]
    public string Desc { get; set; } = string.Empty;

    [SugarColumn(ColumnName = "content_publish_service", Length = 255, IsNullable = true)]
    public string? ContentPublishService { get; set; }
}
