/*
 * Answers site-content queries through the SqlSugar client passed to the constructor:
 * announcements, the job types and regions that have recruitment records, and a filtered, paged
 * recruitment list. Advertising lookups go to an AdvertisingServiceImpl built on the same client.
 * Region text is built in memory by joining the province, city and region descriptions with "/"
 * after repeated parts are dropped.
 */
using BelraNo.Cms.Data.Dtos;
using BelraNo.Cms.Data.Entity;
using BelraNo.Cms.Data.Vos;
using BelraNo.Ms.Data.Entitys;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace BelraNo.AppStatistics.AppCms.Services
{
    public class SiteContentServiceImpl : BelraNo.Cms.Services.ISiteContentService
    {

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ISqlSugarClient db;

        public SiteContentServiceImpl(ISqlSugarClient db) { this.db = db; }

        /// <summary>
        /// A new AdvertisingServiceImpl is built on each call and shares this instance's db client.
        /// </summary>
        public List<CmsAdContentDto> GetAdvertisingByKey(int languageId, string key) =>
            new AdvertisingServiceImpl(db).GetAdvertisingByKey(languageId, key);

        public List<Announcement> GetAnnouncement()
        {
            return db.Queryable<Announcement>().ToList();
        }
        public async Task<List<JobTypeDto>> GetJobTypes()
        {
            // The inner join keeps only job types used by at least one recruitment row, and
            // Distinct collapses the repeats when several postings share a type.
            return await db.Queryable<Recruitment>().InnerJoin<JobType>((r, jt) => r.JobTypeId == jt.Id)
                        .Distinct()
                        .Select((r, jt) => new JobTypeDto { Id = jt.Id, Desc = jt.Desc })
                        .ToListAsync();
        }
        public async Task<List<RegionDto>> GetRecruitmentRegions()
        {
            var regions = await db.Queryable<Recruitment>().InnerJoin<RegionEntity>((r, reg) => r.RegionId == reg.Id).Distinct()
                .Select((r, reg) => new
                {
                    reg.Id,
                    reg.ProvinceDesc,
                    reg.CityDesc,
                    reg.Desc
                }).ToListAsync();
            // Distinct drops equal parts before joining, so province "Beijing", city "Beijing" and
            // region "Chaoyang" give "Beijing/Chaoyang".
            return regions.Select(x => new RegionDto
            {
                Id = x.Id,
                Desc = string.Join("/", new string[] { x.ProvinceDesc, x.CityDesc, x.Desc }.Distinct().ToArray())
            }).ToList();
        }
        public async Task<(int, List<RecruitmentDto>)> GetRecruitmentList(RecruitmentVo data)
        {
            // RefAsync lets ToPageListAsync write the total match count back after the awaited
            // query, and that count is returned as the first tuple item.
            RefAsync<int> total = 0;
            // Left joins keep postings whose job type or region row is missing, and the joined
            // descriptions then come back empty.
            var results = await db.Queryable<Recruitment>()
                .LeftJoin<JobType>((r, jt) => r.JobTypeId == jt.Id)
                .LeftJoin<RegionEntity>((r, jt, reg) => r.RegionId == reg.Id)
                .WhereIF(data.JobTypeId > 0, r => r.JobTypeId == data.JobTypeId)
                .WhereIF(data.RegionId > 0, r => r.RegionId == data.RegionId).Distinct()
                .Select((r, jt, reg) => new
                {
                    r.Id,
                    r.Title,
                    r.JobTypeId,
                    JobTypeDesc = jt.Desc,
                    r.RegionId,
                    reg.ProvinceDesc,
                    reg.CityDesc,
                    reg.Desc,
                    r.Address,
                    r.Description,
                    r.Tag
                }).ToPageListAsync(data.PageNo, data.PageSize, total);

            return (total, results.Select(x => new RecruitmentDto
            {
                Id = x.Id,
                Title = x.Title,
                JobTypeId = x.JobTypeId,
                JobTypeDesc = x.JobTypeDesc,
                RegionId = x.RegionId,
                RegionDesc = string.Join("/", new string[] { x.ProvinceDesc, x.CityDesc, x.Desc }.Distinct().ToArray()),
                Address = x.Address,
                Description = x.Description,
                Tags = x.Tag?.Replace('｜', '|').Split('|', StringSplitOptions.RemoveEmptyEntries) ?? Array.Empty<string>()
            }).ToList());


        }

    }
}
