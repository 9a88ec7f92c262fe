/*
 * Recruitment posting table in mk_cms_recruitments, referring to a job type and a region by id.
 */
using System.ComponentModel.DataAnnotations;
using SqlSugar;

namespace BelraNo.Cms.Data.Entity;

/// <summary>
///     岗位类型
/// </summary>
[SugarTable("mk_cms_recruitments")]
public class Recruitment : BaseEntity
{
    /// <summary>
    /// Matched against jt.Id in RecruitmentDv's left join.
    /// </summary>
    [SugarColumn(ColumnName = "job_type_id")]
    public long JobTypeId { get; set; }

    /// <summary>
    /// Matched against re.Id for the region columns.
    /// </summary>
    [SugarColumn(ColumnName = "region_id")]
    public long RegionId { get; set; }

    [SugarColumn(ColumnName = "title", Length = 50)]
    public string Title { get; set; } = string.Empty;

    [SugarColumn(ColumnName = "tag", Length = 250)]
    public string Tag { get; set; } = string.Empty;

    [SugarColumn(ColumnName = "address", Length = 250)]
    public string Address { get; set; } = string.Empty;

    /// <summary>
    /// Property Description maps to column desc, up to 1000 characters.
    /// </summary>
    [SugarColumn(ColumnName = "desc", Length = 1000)]
    public string Description { get; set; } = string.Empty;
}
