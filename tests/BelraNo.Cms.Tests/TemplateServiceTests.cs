/*
 * Seeds one fixture of parts, articles, atlas images, tags, adverts and announcements, then checks
 * what the template-facing services return for it in languages 0 and 1. The seed is shared by
 * every test: the first constructor inserts it under a lock, and each later instance returns early
 * once _adKey is set. Several rows leave their language-1 fields empty or null, or carry a draft
 * flag. The tests then expect a fallback to the language-0 value, or expect the row to be left
 * out. The last test runs the same services from a Razor template through the preview endpoint.
 */
using System.Net;
using BelraNo.Cms.Data.Entity;
using BelraNo.Cms.Enums;
using BelraNo.Cms.Services;
using BelraNo.Dataview;

namespace BelraNo.Cms.Tests;

/// <summary>
/// The calls that the site's templates make, on two levels of parts of types 1 to 3, articles with
/// drafts and flags, atlas images, tags, adverts and announcements in languages 0 and 1.
/// </summary>
[Collection(nameof(CmsHost))]
public class TemplateServiceTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so static fields and this lock keep the seeding
    /// to one run.
    /// </summary>
    private static readonly object Lock = new();
    private static Part _about = null!, _news = null!, _link = null!, _hidden = null!;
    private static Article _top = null!, _hot = null!, _new = null!, _old = null!, _draft = null!;
    /// <summary>
    /// An empty key means nothing is seeded yet. It gets its value inside the lock, so later
    /// constructors return at the check below.
    /// </summary>
    private static string _adKey = "";
    private readonly CmsHost _host;

    public TemplateServiceTests(CmsHost host)
    {
        _host = host;
        lock (Lock)
        {
            if (_adKey != "") return;
            // Eight hex characters of a GUID make the names unique among parts that other tests
            // put in the same database.
            var id = Guid.NewGuid().ToString("N")[..8];
            _about = host.Insert(new Part { Name = "about" + id, Title = "关于", Title1 = "About", CmsPartTypeId = 3, SortNo = -2 });
            // Title1 is empty, so language 1 must fall back to "新闻". Language 0 expects CoverUrl
            // and language 1 expects ListUrl1.
            _news = host.Insert(new Part
            {
                Name = "news" + id, Title = "新闻", Title1 = "", CmsPartTypeId = 2, SortNo = -1, SeoKeywords = "新闻", SeoKeywords1 = "news",
                CoverUrl = "/site/news/index.html", ListUrl = "/site/news/list.html", ListUrl1 = "/site/news-en/list.html"
            });
            _link = host.Insert(new Part
            {
                Name = "link" + id, Title = "外链", ParentId = _about.Id, CmsPartTypeId = 1, ExternalLink = "https://example.invalid/zh",
                ExternalLink1 = "https://example.invalid/en"
            });
            // IsShowMenu 0 keeps this part out of the menus, though it still appears in part lists
            // and in navigation.
            _hidden = host.Insert(new Part
            {
                Name = "hidden" + id, Title = "分类", Title1 = "Category", ParentId = _about.Id, CmsPartTypeId = 2, IsShowMenu = 0,
                ListUrl = "/site/hidden/list.html"
            });
            _top = host.Insert(new Article { CmsPartId = _news.Id, Title = "置顶", Title1 = "Top", Content = "内容", IsTop = 1, SortNo = 1 });
            _hot = host.Insert(new Article { CmsPartId = _news.Id, Title = "热门", IsHotRecommend = 1, IsPartRecommend = 1, SortNo = 2 });
            _new = host.Insert(new Article
            {
                CmsPartId = _news.Id, CmsCategoryPartId = _hidden.Id, Title = "最新", IsNew = 1, ReleaseDate = new DateTime(2026, 12, 1), SortNo = 3
            });
            _old = host.Insert(new Article { CmsPartId = _news.Id, Title = "较早", IsNew = 1, ReleaseDate = new DateTime(2026, 1, 1), SortNo = 4 });
            // The draft has every flag and the lowest SortNo, so any list that let drafts in would
            // show it first.
            _draft = host.Insert(new Article
            {
                CmsPartId = _news.Id, Title = "草稿", IsDraft = 1, IsTop = 1, IsNew = 1, IsHotRecommend = 1, IsPartRecommend = 1, SortNo = 0
            });
            // These are inserted in reverse order, and SortNo must put "a" first. Only "a" has
            // Title1 and Path1, so in language 1 "b" falls back.
            host.Insert(new ArticleAtlas { CmsArticleId = _top.Id, Key = "b", Title = "图二", Path = "/2.png", SortNo = 2 });
            host.Insert(new ArticleAtlas { CmsArticleId = _top.Id, Key = "a", Title = "图一", Title1 = "Image 1", Path = "/1.png", Path1 = "/1en.png", SortNo = 1 });
            // The second tag's empty Tag1 checks the language-1 fallback for tags.
            foreach (var (tag, tag1) in new[] { ("标签甲", "Tag A"), ("标签乙", "") })
                host.Insert(new ArticleTag { CmsArticleId = _top.Id, CmsTagsId = host.Insert(new TagDefine { Tag = tag, Tag1 = tag1, Icon = "", Icon1 = "" }).Id });

            _adKey = "banner" + id;
            var ad = host.Insert(new AdDefine { Key = _adKey, Desc = "首页横幅" });
            host.Insert(new AdDefine { Key = "other" + id, Desc = "其他" });
            // These are inserted out of SortNo order, with Title1 empty, set and null, so both
            // fallback cases are covered. SortNo 3 is the only video.
            foreach (var (title, title1, sort) in new[] { ("广告二", "", 2L), ("广告一", "Ad 1", 1L), ("广告三", null, 3L) })
                host.Insert(new AdContent { AdDefineId = ad.Id, Title = title, Title1 = title1, Path = $"/ad{sort}.png", SortNo = sort, Type = sort == 3 ? AdTypeEnum.VIDEO : AdTypeEnum.IMAGE });
            // This row's AdDefineId is not the banner's id, so it must not show under _adKey.
            host.Insert(new AdContent { AdDefineId = ad.Id + 1, Title = "别处的广告", Path = "/x.png" });

            host.Insert(new Announcement { Title = "有效公告", Content = "内容" });
            var invalid = host.Insert(new Announcement { Title = "无效公告", Content = "内容" });
            // Valid is cleared directly in the database after insert, and GetAnnouncement must
            // then leave this row out.
            host.Db.Updateable<Announcement>().Where(a => a.Id == invalid.Id).SetColumns(a => a.Valid == YesOrNoEnum.NO).ExecuteCommand();
        }
    }

    private ICmsPartService Parts => _host.Service<ICmsPartService>();
    private ICmsArticleService Articles => _host.Service<ICmsArticleService>();

    [Fact]
    public void PartListsGiveUrlsByTypeAndLanguageAndFallBackWhereEmpty()
    {
        var zh = Parts.GetPartList(0).ToDictionary(p => p.Id);
        // The expected URL depends on type. About (type 3) has none. News (type 2) gives CoverUrl
        // in language 0. The link (type 1) gives ExternalLink. Hidden, with only ListUrl, gives
        // that.
        Assert.Equal(["", "/site/news/index.html", "https://example.invalid/zh", "/site/hidden/list.html"],
            new[] { _about, _news, _link, _hidden }.Select(p => zh[p.Id].Url));
        var en = Parts.GetPartList(1).ToDictionary(p => p.Id);
        Assert.Equal(("About", "新闻", "news", "/site/news-en/list.html"), (en[_about.Id].Title, en[_news.Id].Title, en[_news.Id].SeoKeywords, en[_news.Id].Url));
        Assert.Equal("https://example.invalid/en", en[_link.Id].Url);

        Assert.Equal([_link.Id, _hidden.Id], Parts.GetPartListByParentId(0, _about.Id).Select(p => p.Id));
        // Intersect drops type-2 parts that other tests insert, leaving only this fixture's order.
        Assert.Equal([_news.Id, _hidden.Id], Parts.GetPartListByTypeId(0, 2).Select(p => p.Id).Intersect([_about.Id, _news.Id, _link.Id, _hidden.Id]));
        Assert.Equal("Category", Parts.GetPartInfoById(1, _hidden.Id).Title);
        // An id 1000 past an existing one is expected to match no part and give null.
        Assert.Null(Parts.GetPartInfoById(0, _hidden.Id + 1000));
    }

    [Fact]
    public void MenuIsATreeOfTheShownPartsAndNavigateIsTheChainOfParents()
    {
        // Both overloads must give the same tree. The link is nested under about and absent from
        // the top level, and hidden is missing because its menu flag is off.
        foreach (var menu in new[] { Parts.GetPartMenu(1), Parts.GetPartMenu(1, 0) })
        {
            var about = menu.Single(m => m.Id == _about.Id);
            Assert.Equal("About", about.Title);
            Assert.Equal([(_link.Id, "https://example.invalid/en")], about.Child.Select(c => (c.Id, c.Url)));
            Assert.DoesNotContain(menu, m => m.Id == _link.Id);
        }
        Assert.Equal([_link.Id], Parts.GetPartMenu(0, _about.Id).Select(m => m.Id));

        // GetPartNavigate leaves the part itself out by default, so hidden's chain is just its
        // parent. With excludeSelf false, the chain ends with the part.
        Assert.Equal([_about.Id], Parts.GetPartNavigate(0, _hidden.Id).Select(p => p.Id));
        Assert.Equal(["About", "Category"], Parts.GetPartNavigate(1, _hidden.Id, excludeSelf: false).Select(p => p.Title));
    }

    [Fact]
    public void PagerButtonsShowEveryPageOrTheEndsAndTheCurrentOnesWithGaps()
    {
        // The arguments are the page count and the current page. Three pages show every page.
        Assert.Equal(["1", "2", "3"], Parts.GeneratePagerButtons(3, 2));
        // On page 1 of 10, pages 1 to 5 show, then a gap, then the last page.
        Assert.Equal(["1", "2", "3", "4", "5", "...", "10"], Parts.GeneratePagerButtons(10, 1));
        // In the middle, page 1, a gap, the pages 4 to 7 around page 6, a gap and the last page
        // show.
        Assert.Equal(["1", "...", "4", "5", "6", "7", "...", "10"], Parts.GeneratePagerButtons(10, 6));
        // On the last page, page 1, a gap and pages 6 to 10 show.
        Assert.Equal(["1", "...", "6", "7", "8", "9", "10"], Parts.GeneratePagerButtons(10, 10));
    }

    [Fact]
    public void ArticleListsLeaveDraftsOutAndCountEveryMatch()
    {
        // The total counts the four non-drafts. The first page of three follows SortNo: top, hot,
        // new.
        var page = Articles.GetArticleList(0, _news.Id, pageSize: 3);
        Assert.Equal(4, page.TotalRecCount);
        Assert.Equal(["置顶", "热门", "最新"], page.List.Select(a => a.Title));
        Assert.Equal(["较早"], Articles.GetArticleList(0, _news.Id, pageSize: 3, pageNo: 2).List.Select(a => a.Title));
#pragma warning disable CS0618
        // The method is marked obsolete, so CS0618 is silenced around it. Language 1 uses Title1
        // where it is set and otherwise Title.
        Assert.Equal(["Top", "热门"], Articles.GetArticleListByParentId(1, _news.Id, pageSize: 2).List.Select(a => a.Title));
#pragma warning restore CS0618
        // hasNewSort puts IsNew articles first, with the later ReleaseDate first. Adding
        // hasTopSort puts IsTop ahead of both.
        Assert.Equal(["最新", "较早"], Articles.GetArticleList(0, _news.Id, 2, 1, hasNewSort: true).List.Select(a => a.Title));
        Assert.Equal(["置顶", "最新"], Articles.GetArticleList(0, _news.Id, 2, 1, hasTopSort: true, hasNewSort: true).List.Select(a => a.Title));

        Assert.Equal(["置顶"], Articles.GetTopArticleList(0, _news.Id).List.Select(a => a.Title));
        Assert.Equal(["热门"], Articles.GetHotArticleList(0, _news.Id).List.Select(a => a.Title));
        Assert.Equal(["热门"], Articles.GetPartRecommendArticleList(0, _news.Id).List.Select(a => a.Title));
        var news = Articles.GetNewArticleList(1, _news.Id);
        // Two articles are flagged new and not drafts. The later one comes first and carries its
        // category part's language-1 title.
        Assert.Equal((2, "最新", "Category"), (news.TotalRecCount, news.List[0].Title, news.List[0].CategoryPartTitle));
        // isCategoryPart matches the id against CmsCategoryPartId, where only "最新" points at
        // hidden.
        Assert.Equal(["最新"], Articles.GetNewArticleList(0, _hidden.Id, isCategoryPart: true).List.Select(a => a.Title));
        // A null part id with page size 100 spans all parts, and the draft must still be absent.
        Assert.DoesNotContain(Articles.GetTopArticleList(0, null, 100).List, a => a.Title == "草稿");
    }

    [Fact]
    public void ArticleInfoHasItsAtlasAndTagsInTheLanguage()
    {
        var zh = Articles.GetArticleInfoById(0, _top.Id);
        Assert.Equal(("置顶", "内容"), (zh.Title, zh.Content));
        // Atlas entries come back in SortNo order and tags in insertion order.
        Assert.Equal([("a", "图一", "/1.png"), ("b", "图二", "/2.png")], zh.Atlas!.Select(a => (a.Key, a.Title, a.Path)));
        Assert.Equal(["标签甲", "标签乙"], zh.Tags!.Select(t => t.Tag));

        var en = Articles.GetArticleInfoById(1, _top.Id);
        Assert.Equal(("Top", "内容"), (en.Title, en.Content));
        // In language 1 only the first image has its own title and path. The second falls back to
        // the language-0 values.
        Assert.Equal([("Image 1", "/1en.png"), ("图二", "/2.png")], en.Atlas!.Select(a => (a.Title, a.Path)));
        Assert.Equal(["Tag A", "标签乙"], en.Tags!.Select(t => t.Tag));
        Assert.Null(Articles.GetArticleInfoById(0, _draft.Id + 1000));
    }

    [Fact]
    public void AdvertsByKeyAreTheSameFromBothServices()
    {
        var ads = _host.Service<IAdvertisingService>().GetAdvertisingByKey(1, _adKey);
        // In language 1, adverts come in SortNo order. Titles with empty or null Title1 fall back
        // to Title, and each keeps its own Type.
        Assert.Equal([("Ad 1", "/ad1.png", AdTypeEnum.IMAGE), ("广告二", "/ad2.png", AdTypeEnum.IMAGE), ("广告三", "/ad3.png", AdTypeEnum.VIDEO)],
            ads.Select(a => (a.Title, a.Path, a.Type)));
        // ISiteContentService must return the same titles, and an unknown key gives an empty list.
        Assert.Equal(ads.Select(a => a.Title), _host.Service<ISiteContentService>().GetAdvertisingByKey(1, _adKey).Select(a => a.Title));
        Assert.Empty(_host.Service<ISiteContentService>().GetAdvertisingByKey(0, "no-such-key"));
    }

    [Fact]
    public void AnnouncementsAreTheValidOnes()
    {
        Assert.Equal(["有效公告"], _host.Service<ISiteContentService>().GetAnnouncement().Select(a => a.Title));
    }

    [Fact]
    public async Task ATemplateCallsTheServices()
    {
        // The preview request below names this file without its .cshtml extension. The template
        // resolves both services through MkApp and writes navigation titles in <b> and advert
        // titles in <i>.
        _host.WriteTemplate("calls/cover.cshtml", """
            @model BelraNo.Cms.ViewTemplate.Models.PageModel
            @{ var parts = BelraNo.MkApp.GetRequiredService<BelraNo.Cms.Services.ICmsPartService>(); }
            @foreach (var p in parts.GetPartNavigate(Model.LangId, Model.PartId, false)) {<b>@p.Title</b>}
            @foreach (var a in BelraNo.MkApp.GetRequiredService<BelraNo.Cms.Services.IAdvertisingService>().GetAdvertisingByKey(Model.LangId, "KEY")) {<i>@a.Title</i>}
            """.Replace("KEY", _adKey));
        // Razor may write non-ASCII text as character references, and decoding lets the Chinese
        // titles match as plain text.
        var page = WebUtility.HtmlDecode(await _host.CreateClient().GetStringAsync($"content/preview/part/{_hidden.Id}/1?templatePath=calls/cover"));
        // Hidden's chain in language 1, with itself included, is "About" then "Category".
        Assert.Contains("<b>About</b><b>Category</b>", page);
        Assert.Contains("<i>Ad 1</i><i>广告二</i><i>广告三</i>", page);
    }
}
