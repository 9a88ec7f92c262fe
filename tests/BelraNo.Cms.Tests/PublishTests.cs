/*
 * Drives IPublishService against the shared host: assets, article pages, part cover and list
 * pages, a host on the root route prefix, a list page that fails to render, and draft publishing.
 * Each test seeds its own part, calls the publisher with the host's options, then checks the rows,
 * read fresh through Row and PartRow, and the files under the resource root or their URLs served
 * by the application. Deleting published files before a second publish shows which pages that call
 * wrote, which is how the skip-unchanged and compulsion rules are checked.
 */
using System.Net;
using System.Text.RegularExpressions;
using BelraNo.Cms.ContentMan.Publish;
using BelraNo.Cms.ContentMan.Publish.Supports;
using BelraNo.Cms.Data.Entity;
using BelraNo.Cms.Publish;
using BelraNo.Cms.Publish.Bo;
using BelraNo.FriendlyException;

namespace BelraNo.Cms.Tests;

[Collection(nameof(CmsHost))]
public class PublishTests(CmsHost host)
{
    /// <summary>
    /// Resolved from the host's services on each access.
    /// </summary>
    private IPublishService Publisher => host.Service<IPublishService>();

    private Article Row(long id) => host.Db.Queryable<Article>().Where(a => a.Id == id).First();

    private Part PartRow(long id) => host.Db.Queryable<Part>().Where(p => p.Id == id).First();

    /// <summary>
    /// Moves UpdatedAt a minute ahead so it is later than the publish time just stored, which makes
    /// the article count as changed.
    /// </summary>
    private void Touch(Article article) => host.Db.Updateable<Article>().Where(a => a.Id == article.Id)
        .SetColumns(a => a.UpdatedAt == DateTime.Now.AddMinutes(1)).ExecuteCommand();

    [Fact]
    public async Task PublishAssetsCopiesTheSkinButNotItsTemplates()
    {
        await Publisher.PublishAssets();
        // Assets go to ResourceRoot/PublishDirName/SkinName; the skin's stylesheet must arrive
        // there and none of its cshtml templates.
        var site = Path.Combine(host.ResourceRoot, host.Options.PublishDirName, host.Options.SkinName);
        Assert.True(File.Exists(Path.Combine(site, "style.css")));
        Assert.Empty(Directory.GetFiles(site, "*.cshtml", SearchOption.AllDirectories));
    }

    [Fact]
    public async Task PublishContentWritesChangedArticlesOrAllOrOne()
    {
        var (part, articles) = host.PartWithArticles(3);
        var draft = host.Insert(new Article { CmsPartId = part.Id, Title = "草稿", IsDraft = 1 });
        await Publisher.PublishContent(part.Id, null, host.Options);
        // The draft is left alone: still a draft, with no URL.
        Assert.Equal((1, null), (Row(draft.Id).IsDraft, Row(draft.Id).Url));
        var rows = articles.Select(a => Row(a.Id)).ToList();
        Assert.All(rows, row =>
        {
            Assert.Equal(0, row.IsDraft);
            Assert.NotNull(row.PublishTime);
            // Stored URLs begin with the route prefix and a slash, and the page file at that URL
            // holds the article title.
            Assert.StartsWith(host.Options.RoutePrefix + "/", row.Url);
            Assert.Contains($"<h1>{row.Title}</h1>", WebUtility.HtmlDecode(File.ReadAllText(host.PublishedFile(row.Url!))));
        });

        // Unchanged articles are skipped; an article edited after its publish time is published again.
        rows.ForEach(row => File.Delete(host.PublishedFile(row.Url!)));
        // Only the touched article is rewritten; the other two are skipped as unchanged since
        // their last publish.
        Touch(rows[1]);
        await Publisher.PublishContent(part.Id, null, host.Options);
        Assert.Equal([false, true, false], rows.Select(row => File.Exists(host.PublishedFile(row.Url!))));

        // isCompulsion writes every article, changed or not.
        await Publisher.PublishContent(part.Id, null, host.Options, isCompulsion: true);
        Assert.All(rows, row => Assert.True(File.Exists(host.PublishedFile(row.Url!))));

        rows.ForEach(row => File.Delete(host.PublishedFile(row.Url!)));
        // Passing an article id publishes that article alone.
        await Publisher.PublishContent(part.Id, rows[2].Id, host.Options);
        Assert.Equal([false, false, true], rows.Select(row => File.Exists(host.PublishedFile(row.Url!))));

        // Another part neither publishes nor renders this part's article.
        var (other, _) = host.PartWithArticles(0);
        // Publishing another part with this article's id leaves its URL as it was, and rendering
        // it through the other part is refused.
        await Publisher.PublishContent(other.Id, rows[2].Id, host.Options);
        Assert.Equal(rows[2].Url, Row(rows[2].Id).Url);
        var otherBo = new PublishPartBo { Id = other.Id, ContentTemplate = "content", ContentPublishService = typeof(ArticleContentPublishService).FullName };
        await Assert.ThrowsAsync<AppFriendlyException>(() => Publisher.RenderContent(otherBo, 0, rows[2].Id, host.Options).AsTask());
    }

    [Fact]
    public async Task PublishPartWritesCoverAndOneListPagePerPageSizeWithWorkingLinks()
    {
        // Twelve articles at five per page give three list pages holding 5, 5 and 2 articles.
        var (part, articles) = host.PartWithArticles(12, pageSize: 5);
        var client = host.CreateClient();
        await Publisher.PublishContent(part.Id, null, host.Options);
        // Articles are published first so they have stored URLs for the list pages to link to and
        // for the client to fetch.
        await Publisher.PublishPart(part.Id, null, host.Options);

        var row = PartRow(part.Id);
        Assert.NotNull(row.PublishTime);
        var cover = await client.GetAsync(row.CoverUrl);
        Assert.Equal(HttpStatusCode.OK, cover.StatusCode);
        Assert.Contains($"<h1>{part.Title}</h1>", WebUtility.HtmlDecode(await cover.Content.ReadAsStringAsync()));
        // The published cover is served with a ten-minute public cache and varies on
        // Accept-Encoding.
        Assert.Equal("public, max-age=600", cover.Headers.CacheControl!.ToString());
        Assert.Equal(["Accept-Encoding"], cover.Headers.Vary);
        // The cover URL without index.html must still answer, so the folder URL serves its index
        // page.
        Assert.Equal(HttpStatusCode.OK, (await client.GetAsync(row.CoverUrl![..^"index.html".Length])).StatusCode);

        // Page 1 to 3 by the next links, back by the previous and a number link; each lists its five (or two) articles.
        var pages = new List<string>();
        // Follows each page's next link until a page has none.
        for (var url = row.ListUrl; url != null;)
        {
            var page = WebUtility.HtmlDecode(await client.GetStringAsync(url));
            pages.Add(page);
            url = System.Text.RegularExpressions.Regex.Match(page, "class=\"next\" href=\"([^\"]+)\"") is { Success: true } next ? next.Groups[1].Value : null;
        }
        Assert.Equal(3, pages.Count);
        // The second page starts at article 06.
        Assert.Contains("文章 06", pages[1]);
        Assert.DoesNotContain("文章 05", pages[1]);
        Assert.Contains("文章 11", pages[2]);
        var first = System.Text.RegularExpressions.Regex.Match(pages[2], "class=\"num\" href=\"([^\"]+)\">1<").Groups[1].Value;
        Assert.Equal(pages[0], WebUtility.HtmlDecode(await client.GetStringAsync(first)));
        var previous = System.Text.RegularExpressions.Regex.Match(pages[2], "class=\"prev\" href=\"([^\"]+)\"").Groups[1].Value;
        Assert.Equal(pages[1], WebUtility.HtmlDecode(await client.GetStringAsync(previous)));
        var article = Row(articles[0].Id);
        Assert.Contains($"href=\"{article.Url}\"", pages[0]);
        Assert.Equal(HttpStatusCode.OK, (await client.GetAsync(article.Url)).StatusCode);
        // List page paths differ by the MD5 of part plus the page number, so swapping page 1's
        // hash for page 4's gives where a fourth page would be; with three pages it must not
        // exist.
        Assert.False(File.Exists(host.PublishedFile(row.ListUrl!).Replace(PublishHelperHash(1), PublishHelperHash(4))));

        // Only changed parts unless compelled, and only the cover or the list by the template type.
        File.Delete(host.PublishedFile(row.CoverUrl!));
        // The part is unchanged since its publish, so without compulsion the deleted cover is not
        // rewritten.
        await Publisher.PublishPart(part.Id, null, host.Options);
        Assert.False(File.Exists(host.PublishedFile(row.CoverUrl!)));
        File.Delete(host.PublishedFile(row.ListUrl!));
        // With compulsion and the COVER type only the cover is written; the deleted list page
        // stays missing.
        await Publisher.PublishPart(part.Id, PartTemplateTypeEnum.COVER, host.Options, isCompulsion: true);
        Assert.True(File.Exists(host.PublishedFile(row.CoverUrl!)));
        Assert.False(File.Exists(host.PublishedFile(row.ListUrl!)));
    }

    /// <summary>
    /// The hash expected in a list page's path: MD5 of part followed by the page number.
    /// </summary>
    private static string PublishHelperHash(int pageNo) => BelraNo.DataEncryption.Extensions.MD5EncryptionExtensions.ToMD5Encrypt($"part{pageNo}");

    [Fact]
    public async Task WithTheRootPrefixStoredUrlsHaveOneLeadingSlashAndTheApplicationAnswers()
    {
        // keepDatabase stops this host from dropping the database the shared host uses; the using
        // block disposes it and its temp root.
        using (var rooted = new CmsHost(keepDatabase: true, routePrefix: "/"))
        {
            var (part, articles) = rooted.PartWithArticles(1);
            await rooted.Service<IPublishService>().PublishContent(part.Id, null, rooted.Options);
            await rooted.Service<IPublishService>().PublishPart(part.Id, null, rooted.Options);
            var row = rooted.Db.Queryable<Part>().Where(p => p.Id == part.Id).First();
            var article = rooted.Db.Queryable<Article>().Where(a => a.Id == articles[0].Id).First();
            // With the root prefix each stored URL has exactly one leading slash followed by 32
            // hex characters.
            Assert.All(new[] { row.CoverUrl, row.ListUrl, article.Url }, url => Assert.Matches("^/[0-9a-f]{32}/", url));

            var client = rooted.CreateClient();
            Assert.Contains(part.Title, WebUtility.HtmlDecode(await client.GetStringAsync(row.CoverUrl)));
            var cover = await client.GetStringAsync($"content/preview/part/{part.Id}");
            // Under the root prefix the preview's stylesheet link begins with /preview/ and is
            // served.
            Assert.Contains(".pager", await client.GetStringAsync(Regex.Match(cover, "href=\"(/preview/[^\"]*style\\.css)\"").Groups[1].Value));
        }
        // The second host replaced MkApp's statics, so the shared host is made current again for
        // later tests.
        host.Activate();
    }

    [Fact]
    public async Task AFailingListPageIsRecordedAndTheOtherPagesAreWritten()
    {
        host.WriteTemplate("fail/list.cshtml",
            "@model BelraNo.Cms.ViewTemplate.Models.ListPageModel\n@if (Model.PageNo == 2) { throw new Exception(\"boom\"); }\npage @Model.PageNo");
        var (part, _) = host.PartWithArticles(3, pageSize: 1, list: "fail/list");
        // The report is static and collects across calls, so it is cleared before this publish.
        PublishReport.Reset();
        // Three articles at one per page give three list pages; the template throws only on page
        // 2.
        await Publisher.PublishPart(part.Id, PartTemplateTypeEnum.LIST, host.Options, isCompulsion: true);

        dynamic report = PublishReport.Snapshot();
        // Pages 1 and 3 count as written; the single failure text names the part id and page 2 and
        // ends with the exception message.
        Assert.Equal(2, (int)report.ok);
        Assert.Equal([$"栏目{part.Id}列表第2页 => boom"], (string[])report.failed);
        var page1 = host.PublishedFile(PartRow(part.Id).ListUrl!);
        // Page 3 is still written after page 2 fails, and page 2 leaves no file.
        Assert.Equal("page 3", File.ReadAllText(page1.Replace(PublishHelperHash(1), PublishHelperHash(3))).Trim());
        Assert.False(File.Exists(page1.Replace(PublishHelperHash(1), PublishHelperHash(2))));
    }

    [Fact]
    public async Task ADraftBecomesANewArticleThenOverwritesIt()
    {
        var (part, articles) = host.PartWithArticles(1);
        var draft = host.Insert(new Article { CmsPartId = part.Id, Title = "草稿 1", IsDraft = 1 });

        // The first publish of a draft creates a new live article and records its id in the
        // draft's CmsArticleId.
        await Publisher.PublishDynamicContent(part.Id, draft.Id, host.Options);
        var liveId = Row(draft.Id).CmsArticleId!.Value;
        Assert.Equal(("草稿 1", 0), (Row(liveId).Title, Row(liveId).IsDraft));

        host.Db.Updateable<Article>().Where(a => a.Id == draft.Id).SetColumns(a => a.Title == "草稿 2").ExecuteCommand();
        // Publishing again overwrites that live row: it takes the new title, is not a draft and
        // points nowhere, while the draft stays a draft pointing at it.
        await Publisher.PublishDynamicContent(part.Id, draft.Id, host.Options);
        var live = Row(liveId);
        Assert.Equal(("草稿 2", 0, (long?)null), (live.Title, live.IsDraft, live.CmsArticleId));
        Assert.Equal((1, liveId), (Row(draft.Id).IsDraft, Row(draft.Id).CmsArticleId));
        // Three rows in the part, the seeded article, the draft and one live copy, so the second
        // publish added no row.
        Assert.Equal(3, host.Db.Queryable<Article>().Where(a => a.CmsPartId == part.Id).Count());

        // An article that is not a draft is refused.
        await Assert.ThrowsAsync<AppFriendlyException>(() => Publisher.PublishDynamicContent(part.Id, articles[0].Id, host.Options));
    }
}
