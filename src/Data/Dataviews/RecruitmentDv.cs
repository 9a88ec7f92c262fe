/*
 * Recruitment dataview that left-joins the job type and the region entity. Each row then carries
 * the job type's Desc and the region's province, city and district text.
 */
using BelraNo.Cms.Data.Entity;
using BelraNo.Dataview;
using BelraNo.Ms.Data.Entitys;

namespace BelraNo.Cms.Data.Dataviews;

/// <summary>
///     招聘数据视图
/// </summary>
[Dataview(Title = "招聘信息", Alias = "r")]
[LeftJoin<JobType>(Alias = "jt", Expr = "jt.Id==r.JobTypeId")]
[LeftJoin<RegionEntity>(Alias = "re", Expr = "re.Id==r.RegionId")]
public class RecruitmentDv : Recruitment
{
    /// <summary>
    /// Null when JobTypeId matches no job type row.
    /// </summary>
    [JoinColumn(Name = "Desc", Alias = "jt")]
    public string? JobTypeDesc { get; set; }

    [JoinColumn(Name = "CityDesc", Alias = "re")]
    public string? CityDesc { get; set; }

    [JoinColumn(Name = "ProvinceDesc", Alias = "re")]
    public string? ProvinceDesc { get; set; }

    [JoinColumn(Name = "DistrictDesc", Alias = "re")]
    public string? DistrictDesc { get; set; }
}
