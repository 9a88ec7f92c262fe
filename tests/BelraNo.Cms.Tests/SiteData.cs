/*
 * Test helpers on CmsHost for the CMS tests. One inserts a freshly named part of type 2 with
 * numbered articles. One turns a stored page URL into its path under the publish folder. One
 * writes a template file into the skin's template folder.
 */
using BelraNo.Cms.Data.Entity;

namespace BelraNo.Cms.Tests;

/// <summary>A part of type 2 with the default skin's templates and its articles.</summary>
public static class SiteData
{
    public static (Part Part, List<Article> Articles) PartWithArticles(this CmsHost host, int articles, int pageSize = 5,
        string cover = "cover", string list = "list", string content = "content")
    {
        // A new GUID suffix keeps each call's part name distinct from every other part in the
        // shared database.
        var name = "part-" + Guid.NewGuid().ToString("N");
        var part = host.Insert(new Part
        {
            Name = name, Title = "栏目 " + name, CmsPartTypeId = 2, PageSize = pageSize,
            CoverTemplate = cover, ListTemplate = list, ContentTemplate = content, Content = "<p>cover text</p>"
        });
        // Article n gets day n of the month and SortNo n, so any count above 31 makes the DateTime
        // constructor throw.
        var rows = Enumerable.Range(1, articles).Select(n => host.Insert(new Article
        {
            CmsPartId = part.Id, Title = $"文章 {n:00}", Content = $"<p>body {n}</p>", ReleaseDate = new DateTime(2026, 1, n), SortNo = n
        })).ToList();
        return (part, rows);
    }

    /// <summary>The file that a stored URL (RoutePrefix + path) names under the publish folder.</summary>
    public static string PublishedFile(this CmsHost host, string url)
    {
        // Only the prefix's length is used, not its text. With RoutePrefix "/site/" and url
        // "/site/news/index.html", the trimmed prefix "/site" has length 5, which leaves
        // "news/index.html".
        var path = url.Substring(host.Options.RoutePrefix.TrimEnd('/').Length).TrimStart('/');
        return Path.Combine(host.ResourceRoot, host.Options.PublishDirName, host.Options.SkinName, path);
    }

    public static void WriteTemplate(this CmsHost host, string path, string text)
    {
        var file = Path.Combine(host.ResourceRoot, host.Options.TemplateDir, host.Options.SkinName, path);
        Directory.CreateDirectory(Path.GetDirectoryName(file)!);
        File.WriteAllText(file, text);
    }
}
