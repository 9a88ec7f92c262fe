/*
 * Exposes read-only recruitment lookups under the business route: job types, recruitment regions
 * and a filtered recruitment list. Each action awaits the injected ISiteContentService and wraps
 * what it returns in a RESTfulResult with Code 200. The list action also passes back a count
 * alongside the data.
 */
using BelraNo.Cms.Data.Dtos;
using BelraNo.Cms.Data.Vos;
using BelraNo.Cms.Services;
using BelraNo.UnifyResult;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace BelraNo.Cms.Controllers
{
    [Route("business")]
    [ApiDescriptionSettings(Order = 998)]
    public class CmsBusinessController : ControllerBase
    {
        private readonly ISiteContentService siteContentService;

        public CmsBusinessController(ISiteContentService siteContentService) => this.siteContentService = siteContentService;

        [HttpGet("recruitment/jobtypes")]
        public async Task<RESTfulResult<List<JobTypeDto>>> GetJobTypes() => new RESTfulResult<List<JobTypeDto>>()
        {
            Code = StatusCodes.Status200OK,
            Data = await this.siteContentService.GetJobTypes(),
        };
        
        [HttpGet("recruitment/regions")]
        public async Task<RESTfulResult<List<RegionDto>>> GetRecruitmentRegions()
        {
            var result = await siteContentService.GetRecruitmentRegions();

            return new RESTfulResult<List<RegionDto>>()
            { 
                Code = StatusCodes.Status200OK,
                Data = result
            };
        }

        /// <summary>
        /// POST rather than GET because the RecruitmentVo filter is read from the JSON request
        /// body.
        /// </summary>
        [HttpPost("recruitment/list")]
        public async Task<RESTfulResult<List<RecruitmentDto>>> GetRecruitmentList(
            [FromBody]RecruitmentVo data)
        {
            // The service returns a (count, list) tuple. The count goes to TotalRecCount alongside
            // Data rather than being computed from the list here.
            var (count, result) = await siteContentService.GetRecruitmentList(data);

            return new RESTfulResult<List<RecruitmentDto>>()
            {
                Code = StatusCodes.Status200OK,
                TotalRecCount =  count,
                Data =result,
            };
        }
    }
}
