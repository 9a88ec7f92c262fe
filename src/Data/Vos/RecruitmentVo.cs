/*
 * Recruitment query, defaulting to page 1 with 3 items and ids 0.
 */
namespace BelraNo.Cms.Data.Vos;

public class RecruitmentVo
{
    public long JobTypeId { get; set; } = 0;
    public long RegionId { get; set; } = 0;
    public int PageSize { get; set; } = 3;
    public int PageNo { get; set; } = 1;
}
