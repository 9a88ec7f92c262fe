/*
 * Each public list method builds an Article query with its own filters and hands it to GetList,
 * which adds the draft and list-visibility filters, the sort order and paging. GetList then maps
 * every row through ToDto. A category part's title is looked up in a dictionary of parts, which is
 * loaded from the database only when at least one article on the page has a category part. The
 * detail lookup reuses the same mapping and adds atlas images and tags, but it does not apply the
 * draft or list-visibility filters.
 */
using Mapster;
using BelraNo.Cms.ContentMan.Publish.Supports;
using BelraNo.Cms.Data.Dtos;
using BelraNo.Cms.Data.Entity;
using SqlSugar;

namespace BelraNo.Cms.Services;

/// <summary>
/// 文章查询：列表只含非草稿且在列表显示的文章，多语言字段为空时取默认语言
/// </summary>
public sealed partial class ArticleServiceImpl
{
    public CmsArticleListDto GetArticleList(int languageId, long id, int pageSize = 10, int pageNo = 1,
        bool hasTopSort = false, bool hasNewSort = false)
    {
        var query = Context.Queryable<Article>().Where(a => a.CmsPartId == id);
        // Orders added here come ahead of the SortNo and Id order that GetList appends, so top and
        // new articles sort first and SortNo only breaks ties.
        if (hasTopSort) query = query.OrderBy(a => a.IsTop, OrderByType.Desc);
        if (hasNewSort) query = query.OrderBy(a => a.IsNew, OrderByType.Desc);
        return GetList(languageId, query, pageSize, pageNo);
    }

    /// <summary>
    /// With a null id, WhereIF drops the part condition, so top articles from every part are
    /// returned.
    /// </summary>
    public CmsArticleListDto GetTopArticleList(int languageId, long? id, int pageSize = 10, int pageNo = 1) =>
        GetList(languageId, Context.Queryable<Article>().Where(a => a.IsTop == 1).WhereIF(id.HasValue, a => a.CmsPartId == id),
            pageSize, pageNo);

    public CmsArticleListDto GetPartRecommendArticleList(int languageId, long? id, int pageSize = 10, int pageNo = 1) =>
        GetList(languageId, Context.Queryable<Article>().Where(a => a.IsPartRecommend == 1).WhereIF(id.HasValue, a => a.CmsPartId == id),
            pageSize, pageNo);

    public CmsArticleListDto GetHotArticleList(int languageId, long? id, int pageSize = 10, int pageNo = 1) =>
        GetList(languageId, Context.Queryable<Article>().Where(a => a.IsHotRecommend == 1).WhereIF(id.HasValue, a => a.CmsPartId == id),
            pageSize, pageNo);

    /// <summary>
    /// 最新文章按发布日期倒序；isCategoryPart 时 id 为分类栏目
    /// </summary>
    public CmsArticleListDto GetNewArticleList(int languageId, long? id, int pageSize = 10, int pageNo = 1,
        bool isCategoryPart = false) =>
        GetList(languageId, Context.Queryable<Article>().Where(a => a.IsNew == 1)
                .WhereIF(id.HasValue && !isCategoryPart, a => a.CmsPartId == id)
                .WhereIF(id.HasValue && isCategoryPart, a => a.CmsCategoryPartId == id)
                .OrderBy(a => a.ReleaseDate, OrderByType.Desc),
            pageSize, pageNo);

    /// <summary>
    /// 文章详情，含图集与标签；文章不存在时为 null
    /// </summary>
    public CmsArticleDto GetArticleInfoById(int languageId, long id)
    {
        var article = Context.Queryable<Article>().Where(a => a.Id == id).First();
        if (article == null) return null;
        // The single-element list means all parts are loaded only if this article has a category
        // part.
        var dto = ToDto(languageId, article, GetCategoryParts([article]));
        dto.Atlas = Context.Queryable<ArticleAtlas>().Where(a => a.CmsArticleId == id).OrderBy(a => a.SortNo).ToList()
            .Select(a => PublishHelper.SetLangValues(a.Adapt<CmsArticleAtlasDto>(), a, languageId)).ToList();
        dto.Tags = Context.Queryable<TagDefine>().InnerJoin<ArticleTag>((t, at) => at.CmsTagsId == t.Id)
            .Where((t, at) => at.CmsArticleId == id).OrderBy(t => t.Id).Select<TagDefine>().ToList()
            .Select(t => PublishHelper.SetLangValues(t.Adapt<CmsTagDto>(), t, languageId)).ToList();
        return dto;
    }

    /// <summary>
    /// 一页文章，TotalRecCount 为全部符合条件的文章数
    /// </summary>
    private CmsArticleListDto GetList(int languageId, ISugarQueryable<Article> query, int pageSize, int pageNo)
    {
        var total = 0;
        // ToPageList uses a 1-based pageNo and writes the count of all matching rows into total.
        // For example, with 23 matches, pageSize 10 and pageNo 3, it returns 3 articles and total
        // is 23.
        var articles = query.Where(a => a.IsDraft == 0 && a.IsShowList == 1)
            .OrderBy(a => a.SortNo).OrderBy(a => a.Id, OrderByType.Desc)
            .ToPageList(pageNo, pageSize, ref total);
        // One part lookup is shared by the whole page rather than queried once per article.
        var parts = GetCategoryParts(articles);
        return new CmsArticleListDto
        {
            TotalRecCount = total,
            List = articles.Select(a => ToDto(languageId, a, parts)).ToList()
        };
    }

    /// <summary>
    /// The entire Part table is read. The empty dictionary otherwise makes ToDto's TryGetValue miss
    /// without a query.
    /// </summary>
    private Dictionary<long, Part> GetCategoryParts(List<Article> articles) =>
        articles.Any(a => a.CmsCategoryPartId.HasValue)
            ? Context.Queryable<Part>().ToList().ToDictionary(p => p.Id)
            : new Dictionary<long, Part>();

    private static CmsArticleDto ToDto(int languageId, Article article, Dictionary<long, Part> parts)
    {
        var dto = PublishHelper.SetLangValues(article.Adapt<CmsArticleDto>(), article, languageId);
        // If the category part id is not in the dictionary, CategoryPartTitle keeps whatever Adapt
        // gave it.
        if (article.CmsCategoryPartId is long partId && parts.TryGetValue(partId, out var part))
        {
            // The part title is wrapped in a throwaway CmsPartDto so SetLangValues can swap in the
            // part's column for this language, and only the resulting Title is kept.
            dto.CategoryPartTitle = PublishHelper.SetLangValues(new CmsPartDto { Title = part.Title }, part, languageId).Title;
        }
        return dto;
    }
}
