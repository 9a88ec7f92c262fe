
namespace BelraNo.Cms.Data.Entity;

/// <summary>
/// 工作类型
/// </summary>
[SugarTable("mk_cms_job_types")]
public class JobType : BaseEntity 
{
    /// <summary>
    /// 备注
    /// </summary>
    [SugarColumn(ColumnName = "desc", Length = 50)]
    public string Desc { get; set; } = string.Empty;
}
