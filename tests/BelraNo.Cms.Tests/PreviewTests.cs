/*
 * Covers the preview routes, which render a part's cover or list page, or one article, straight
 * from templates in the shared host's resource root. Each test seeds its own part and articles
 * through the host, requests pages with its client and compares HTML-decoded text, so non-ASCII
 * titles match as written. Templates written through the host let a test override the part's
 * template with the templatePath query, and every refused request is expected back as a 500.
 */
using System.Net;
using System.Text.RegularExpressions;
using BelraNo.Cms.Data.Entity;

namespace BelraNo.Cms.Tests;

[Collection(nameof(CmsHost))]
public class PreviewTests(CmsHost host)
{
    private readonly HttpClient _client = host.CreateClient();

    private async Task<string> Get(string url)
    {
        var response = await _client.GetAsync(url);
        // The body is the failure message, so a server error shows its text in the test output.
        Assert.True(response.StatusCode == HttpStatusCode.OK, await response.Content.ReadAsStringAsync());
        return WebUtility.HtmlDecode(await response.Content.ReadAsStringAsync());
    }

    /// <summary>Fetches the stylesheet that a previewed page links.</summary>
    private async Task AssertStylesheetIsServed(string page)
    {
        // Takes the first href ending in style.css; the stylesheet served there must contain the
        // .pager rule.
        var href = Regex.Match(page, "href=\"([^\"]*style\\.css)\"").Groups[1].Value;
        Assert.Contains(".pager", await Get(href));
    }

    [Fact]
    public async Task PartPreviewRendersCoverListAndTheGivenTemplate()
    {
        var (part, _) = host.PartWithArticles(7);
        host.WriteTemplate("other/cover.cshtml", "@model BelraNo.Cms.ViewTemplate.Models.PageModel\nother:@Model.Title");

        var cover = await Get($"content/preview/part/{part.Id}");
        Assert.Contains($"<h1>{part.Title}</h1>", cover);
        Assert.Contains("<p>cover text</p>", cover);
        await AssertStylesheetIsServed(cover);

        // With seven articles, page 2 holds 06 and 07 but not 05, so the first page ends at 05.
        var list = await Get($"content/preview/part/{part.Id}?pageNo=2");
        Assert.Contains("文章 06", list);
        Assert.Contains("文章 07", list);
        Assert.DoesNotContain("文章 05", list);

        // The template named in the query replaces the part's own and renders only the prefix and
        // the title, so the whole body equals that string.
        Assert.Equal($"other:{part.Title}", await Get($"content/preview/part/{part.Id}/0?templatePath=other/cover"));
    }

    [Fact]
    public async Task PartPreviewRefusesClimbingOrRootedPathsMissingPartsLinksAndMenus()
    {
        var (part, _) = host.PartWithArticles(1);
        var link = host.Insert(new Part { Name = "link-" + part.Name, CmsPartTypeId = 1, ExternalLink = "/x", CoverTemplate = "cover" });
        var menu = host.Insert(new Part { Name = "menu-" + part.Name, CmsPartTypeId = 3, CoverTemplate = "cover" });
        // Climbing, rooted and drive-style template paths, an id with no part, a type 1 part with
        // an external link and a type 3 part each end in a server error.
        foreach (var url in new[]
                 {
                     $"content/preview/part/{part.Id}?templatePath=../default/cover", $"content/preview/part/{part.Id}?templatePath=/x",
                     $"content/preview/part/{part.Id}?templatePath=c:x", $"content/preview/part/{part.Id + 1000}",
                     $"content/preview/part/{link.Id}", $"content/preview/part/{menu.Id}"
                 })
            Assert.Equal(HttpStatusCode.InternalServerError, (await _client.GetAsync(url)).StatusCode);
    }

    [Fact]
    public async Task ContentPreviewRendersTheArticleWithItsOrTheGivenTemplate()
    {
        var (part, articles) = host.PartWithArticles(2);
        // The second article's title and body must appear in its rendered page.
        var page = await Get($"content/preview/content/{part.Id}/{articles[1].Id}");
        Assert.Contains("<h1>文章 02</h1>", page);
        Assert.Contains("<p>body 2</p>", page);
        Assert.Contains("2026-01-02", page);
        await AssertStylesheetIsServed(page);

        host.WriteTemplate("other/content.cshtml", "@model BelraNo.Cms.ViewTemplate.Models.ArticlePageModel\nother:@Model.Title");
        Assert.Equal("other:文章 01", await Get($"content/preview/content/{part.Id}/{articles[0].Id}/0?templatePath=other/content"));
    }
}
