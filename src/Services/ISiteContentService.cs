using System.Collections.Generic;
using System.Threading.Tasks;
using BelraNo.Cms.Data.Dtos;
using BelraNo.Cms.Data.Entity;
using BelraNo.Cms.Data.Vos;


namespace BelraNo.Cms.Services;

/// <summary>
/// 各种类型的发布
/// </summary>
public interface ISiteContentService
{
    /// <summary>
    /// 获取职位类型列表表
    /// </summary>
    Task<List<JobTypeDto>> GetJobTypes();

    /// <summary>
    /// 获取招聘地区列表表
    /// </summary>
    Task<List<RegionDto>> GetRecruitmentRegions();

    /// <summary>
    /// 获取职位列表
    /// </summary>
    /// <returns></returns>
    Task<(int total, List<RecruitmentDto> rows)> GetRecruitmentList(RecruitmentVo data);

    /// <summary>
    /// 获取广告数据
    /// </summary>
    /// <param name="languageId">语言ID</param>
    /// <param name="key">广告代码</param>
    /// <returns></returns>
    List<CmsAdContentDto> GetAdvertisingByKey(int languageId, string key);

    /// <summary>
    /// 获取公告列表
    /// </summary>
    List<Announcement> GetAnnouncement();
}
