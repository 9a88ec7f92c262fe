/*
 * Checks that starting the CMS creates its tables and seeds the part types without duplicates. A
 * second host over the same database is started and disposed. Then the shared host is activated
 * again, and every SugarTable-mapped type in the module's assembly, plus two named tables, must
 * exist.
 */
using BelraNo.Cms.Data.Entity;
using BelraNo.Ms.Data.Entitys;
using SqlSugar;

namespace BelraNo.Cms.Tests;

[Collection(nameof(CmsHost))]
public class StartTests(CmsHost host)
{
    [Fact]
    public void StartCreatesEveryTableAndSeedsPartTypesOnceAlsoWhenStartedTwice()
    {
        // keepDatabase makes this a second start over existing data, so exactly three part-type
        // rows prove that seeding did not repeat.
        using (var second = new CmsHost(keepDatabase: true))
        {
            var types = second.Db.Queryable<PartType>().OrderBy(t => t.Id).ToList();
            Assert.Equal([1L, 2L, 3L], types.Select(t => t.Id));
            Assert.Equal("BelraNo.Cms.ContentMan.Publish.ArticleContentPublishService", types[1].ContentPublishService);
        }
        host.Activate();

        var tables = typeof(CmsAppModuleStartup).Assembly.GetTypes()
            .Where(t => t.GetCustomAttributes(typeof(SugarTable), false).Length > 0)
            .Select(t => ((SugarTable)t.GetCustomAttributes(typeof(SugarTable), false)[0]).TableName)
            .Concat(["mk_ms_accounts", "mk_ms_regions"]).ToList();
        // Thirteen is the two named tables plus eleven SugarTable-attributed types.
        Assert.Equal(13, tables.Count);
        Assert.All(tables, table => Assert.True(host.Db.DbMaintenance.IsAnyTable(table), table));
    }
}
