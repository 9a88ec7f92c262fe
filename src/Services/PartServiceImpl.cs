/*
 * Every part query goes through QueryParts, which orders by SortNo then Id and computes Url in
 * SQL. Localize then overwrites the language fields from the Part rows, recursing into menu
 * children. The menu is built into a tree by ToTree after the IsShowMenu filter. Navigation walks
 * ParentId links over the in-memory part list, and the pager buttons are computed without touching
 * the database.
 */
using System.Linq.Expressions;
using BelraNo.Cms.ContentMan.Publish.Supports;
using BelraNo.Cms.Data.Dtos;
using BelraNo.Cms.Data.Entity;
using SqlSugar;

namespace BelraNo.Cms.Services;

/// <summary>
/// 栏目服务：栏目地址由 CmsSqlFunc.CmsPartUrl 在查询中按语言取得，其余多语言字段为空时取默认语言
/// </summary>
public class PartServiceImpl : SimpleClient<Part>, ICmsPartService
{
    public PartServiceImpl(ISqlSugarClient db)
    {
        Context = db;
    }

    public List<CmsPartDto> GetPartList(int languageId) => Localize(languageId, QueryParts<CmsPartDto>(languageId, null).ToList());

    public List<CmsPartDto> GetPartListByParentId(int languageId, long id) =>
        Localize(languageId, QueryParts<CmsPartDto>(languageId, p => p.ParentId == id).ToList());

    public List<CmsPartDto> GetPartListByTypeId(int languageId, long id) =>
        Localize(languageId, QueryParts<CmsPartDto>(languageId, p => p.CmsPartTypeId == id).ToList());

    public CmsPartDto GetPartInfoById(int languageId, long id)
    {
        var part = QueryParts<CmsPartDto>(languageId, p => p.Id == id).First();
        // First gives null when no part has this id, and that null is returned before Localize is
        // reached.
        return part == null ? null : Localize(languageId, [part])[0];
    }

    /// <summary>
    /// 显示在菜单中的栏目，按父栏目组成树
    /// </summary>
    public List<CmsPartMenuDto> GetPartMenu(int languageId, object rootValue = null) =>
        Localize(languageId, QueryParts<CmsPartMenuDto>(languageId, p => p.IsShowMenu == 1)
            .ToTree(m => m.Child, m => m.ParentId, rootValue));

    public List<CmsPartMenuDto> GetPartMenu(int languageId) => GetPartMenu(languageId, null);

    /// <summary>
    /// 从根栏目到该栏目的链，excludeSelf 时不含该栏目
    /// </summary>
    public List<CmsPartDto> GetPartNavigate(int languageId, long partId, bool excludeSelf = true)
    {
        var parts = GetPartList(languageId).ToDictionary(p => p.Id);
        var chain = new List<CmsPartDto>();
        // The loop climbs from the part through ParentId and inserts each part at the front so the
        // root ends up first. It stops at a null parent, an unknown id, or a part already in the
        // chain, which prevents looping on cyclic parents. For example, part 5 with parent 3,
        // which has no parent, gives [3, 5].
        for (long? id = partId; id is long current && parts.TryGetValue(current, out var part) && !chain.Contains(part); id = part.ParentId)
        {
            chain.Insert(0, part);
        }
        // The last entry is removed only when it is the requested part. An unknown partId yields
        // an empty chain.
        if (excludeSelf && chain.Count > 0 && chain[^1].Id == partId) chain.RemoveAt(chain.Count - 1);
        return chain;
    }

    /// <summary>
    /// 首页、末页和当前页附近的页码，其间的空缺为 "..."
    /// </summary>
    public string[] GeneratePagerButtons(int totalPages, int currentPage, int maxButtons = 6)
    {
        // When every page fits, all page numbers are listed. Zero or negative totalPages gives an
        // empty array.
        if (totalPages <= maxButtons) return Enumerable.Range(1, Math.Max(totalPages, 0)).Select(n => n.ToString()).ToArray();
        var window = Math.Max(maxButtons - 2, 1);
        // The window of middle pages is centred on currentPage and clamped between page 2 and
        // totalPages−1. For example, with totalPages 20, currentPage 10 and maxButtons 6, window
        // is 4, end is 11 and start is 8, giving 1 … 8 9 10 11 … 20. With currentPage 19, end is
        // 19 and start is 16, so there is no trailing gap.
        var end = Math.Min(totalPages - 1, Math.Max(2, currentPage - window / 2) + window - 1);
        var start = Math.Max(2, end - window + 1);
        var buttons = new List<string> { "1" };
        if (start > 2) buttons.Add("...");
        buttons.AddRange(Enumerable.Range(start, end - start + 1).Select(n => n.ToString()));
        if (end < totalPages - 1) buttons.Add("...");
        buttons.Add(totalPages.ToString());
        return buttons.ToArray();
    }

    /// <summary>
    /// 按排序号查询栏目，地址按语言取得
    /// </summary>
    private ISugarQueryable<T> QueryParts<T>(int languageId, Expression<Func<Part, bool>> where) where T : CmsPartDto, new() =>
        Context.Queryable<Part>().WhereIF(where != null, where).OrderBy(p => p.SortNo).OrderBy(p => p.Id)
            .Select(p => new T
            {
                // The true argument lets SqlSugar fill the other properties from same-named
                // columns. Only Url is computed, from the part type and its links for the given
                // language.
                Url = CmsSqlFunc.CmsPartUrl(p.CmsPartTypeId, p.CoverUrl, p.ListUrl, p.ExternalLink, languageId)
            }, true);

    /// <summary>
    /// 多语言字段取该语言的列，为空时保留默认语言的值（含菜单的子栏目）
    /// </summary>
    private List<T> Localize<T>(int languageId, List<T> list, Dictionary<long, Part> parts = null) where T : CmsPartDto
    {
        // Language 0 is returned as queried, since the base columns already hold the default
        // language.
        if (languageId == 0) return list;
        // The part table is loaded once and passed down so the recursion into menu children reuses
        // it.
        parts ??= Context.Queryable<Part>().ToList().ToDictionary(p => p.Id);
        foreach (var dto in list)
        {
            PublishHelper.SetLangValues(dto, parts[dto.Id], languageId);
            if (dto is CmsPartMenuDto menu) Localize(languageId, menu.Child, parts);
        }
        return list;
    }
}
