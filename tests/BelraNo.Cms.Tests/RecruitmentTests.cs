/*
 * Covers the recruitment endpoints for job types, regions and the paged posting list. The
 * constructor seeds the data only once per process, under a static lock, because xUnit builds a
 * new instance for each test while the shared host keeps one database; the seeded ids stay in
 * static arrays for every test's assertions. The list is read through one JSON POST helper, and
 * the tests check which types and regions appear, the total against page sizes, tag splitting and
 * the id filters.
 */
using System.Net.Http.Json;
using BelraNo.Cms.Data.Dtos;
using BelraNo.Cms.Data.Entity;
using BelraNo.Ms.Data.Entitys;
using BelraNo.UnifyResult;

namespace BelraNo.Cms.Tests;

/// <summary>
/// The job-posting API: two job types and two regions in use and one of each unused, five
/// postings, one whose job type row is missing, tags written with both bars.
/// </summary>
[Collection(nameof(CmsHost))]
public class RecruitmentTests
{
    /// <summary>
    /// Guards the one-time seeding when test instances are built concurrently.
    /// </summary>
    private static readonly object Lock = new();
    private static long[] _jobTypes = [], _regions = [];
    private readonly HttpClient _client;

    public RecruitmentTests(CmsHost host)
    {
        _client = host.CreateClient();
        lock (Lock)
        {
            // Already seeded by an earlier instance; inserting again would double every count the
            // tests expect.
            if (_jobTypes.Length > 0) return;
            _jobTypes = new[] { "研发", "销售", "无人用" }.Select(d => host.Insert(new JobType { Desc = d }).Id).ToArray();
            _regions = new[] { ("广东省", "深圳市", "南山区"), ("北京市", "北京市", "朝阳区"), ("上海市", "上海市", "浦东新区") }
                .Select(r => host.Insert(new RegionEntity { ProvinceDesc = r.Item1, CityDesc = r.Item2, Desc = r.Item3, DistrictDesc = r.Item3 }).Id)
                .ToArray();
            // An id a hundred above the largest seeded job type, so no row has it.
            var missingJobType = _jobTypes.Max() + 100;
            // The third tag has both bars side by side and must still give two tags; the empty tag
            // must give none.
            foreach (var (title, jobType, region, tag) in new[]
                     {
                         ("工程师A", _jobTypes[0], _regions[0], "五险|双休"), ("工程师B", _jobTypes[0], _regions[1], "年终奖｜弹性"),
                         ("销售A", _jobTypes[1], _regions[0], "提成|｜出差"), ("销售B", _jobTypes[1], _regions[1], ""),
                         ("无类型", missingJobType, _regions[0], "a|b")
                     })
                host.Insert(new Recruitment { Title = title, JobTypeId = jobType, RegionId = region, Tag = tag, Address = "地址", Description = "描述" });
        }
    }

    /// <summary>
    /// Posts the anonymous object as JSON and reads back the wrapped list with its total.
    /// </summary>
    private async Task<RESTfulResult<List<RecruitmentDto>>> List(object vo) =>
        (await (await _client.PostAsJsonAsync("business/recruitment/list", vo)).Content.ReadFromJsonAsync<RESTfulResult<List<RecruitmentDto>>>())!;

    [Fact]
    public async Task JobTypesAreTheUsedOnesOnce()
    {
        var result = await _client.GetFromJsonAsync<RESTfulResult<List<JobTypeDto>>>("business/recruitment/jobtypes");
        Assert.Equal(200, result!.Code);
        // The unused type and the id with no row are both left out; ordering by id makes the
        // comparison independent of the returned order.
        Assert.Equal([(_jobTypes[0], "研发"), (_jobTypes[1], "销售")], result.Data!.OrderBy(t => t.Id).Select(t => (t.Id, t.Desc)));
    }

    [Fact]
    public async Task RegionsAreTheUsedOnesOnceWithRepeatedPartsDropped()
    {
        var result = await _client.GetFromJsonAsync<RESTfulResult<List<RegionDto>>>("business/recruitment/regions");
        // The third region has no posting and is left out; a region whose city repeats its
        // province is shown with the repeat dropped.
        Assert.Equal([(_regions[0], "广东省/深圳市/南山区"), (_regions[1], "北京市/朝阳区")], result!.Data!.OrderBy(r => r.Id).Select(r => (r.Id, r.Desc)));
    }

    [Fact]
    public async Task ListGivesAPageTheTotalAndTagsSplitOnEitherBar()
    {
        var first = await List(new { pageNo = 1, pageSize = 3 });
        var second = await List(new { pageNo = 2, pageSize = 3 });
        // The total counts all five postings on both pages, while each page holds at most three.
        Assert.Equal((5, 5), (first.TotalRecCount, second.TotalRecCount));
        Assert.Equal((3, 2), (first.Data!.Count, second.Data!.Count));
        var all = first.Data.Concat(second.Data).ToDictionary(r => r.Title);
        Assert.Equal(5, all.Count);
        Assert.Equal(["五险", "双休"], all["工程师A"].Tags);
        Assert.Equal(["年终奖", "弹性"], all["工程师B"].Tags);
        Assert.Equal(["提成", "出差"], all["销售A"].Tags);
        Assert.Empty(all["销售B"].Tags);
        // The posting with no job type row is still listed, with its region text and a null job
        // type text.
        Assert.Equal("广东省/深圳市/南山区", all["无类型"].RegionDesc);
        Assert.Null(all["无类型"].JobTypeDesc);
    }

    [Fact]
    public async Task ListFiltersOnlyByIdsAboveZero()
    {
        var both = await List(new { jobTypeId = _jobTypes[0], regionId = _regions[1] });
        Assert.Equal((1, "工程师B"), (both.TotalRecCount, both.Data!.Single().Title));
        var byType = await List(new { jobTypeId = _jobTypes[1], pageSize = 10 });
        Assert.Equal(["销售A", "销售B"], byType.Data!.Select(r => r.Title).Order());
        // Ids of zero or below are ignored, so all five postings come back.
        var none = await List(new { jobTypeId = -1, regionId = 0, pageSize = 10 });
        Assert.Equal((5, 5), (none.TotalRecCount, none.Data!.Count));
    }
}
