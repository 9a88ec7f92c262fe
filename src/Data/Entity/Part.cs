/*
 * Column (part) table of the CMS site tree. Each row links optionally to a parent part, a part
 * type and a cover article by id. It holds templates, router patterns, links, SEO text and content
 * in a default language, with a second-language twin in matching _1 columns. Property initializers
 * mirror several database defaults, so a Part created in code already has PageSize 10, IsHome 0,
 * IsShowMenu 1 and SortNo 0 before any insert.
 */
using System.ComponentModel.DataAnnotations;
using SqlSugar;

namespace BelraNo.Cms.Data.Entity;

/// <summary>
///     栏目
/// </summary>
[SugarTable("mk_cms_parts")]
[SugarIndex("unique_{table}_Name", nameof(Name), OrderByType.Asc, true)]
public class Part : BaseEntity, IDataSortFilter
{
    /// <summary>
    /// Null marks a part with no parent; PartDv joins this to another Part as pcp to read
    /// ParentTitle.
    /// </summary>
    [SugarColumn(ColumnName = "parent_id", ColumnDataType = "bigint", IsNullable = true, ColumnDescription = "父栏目id")]
    public long? ParentId { get; set; }

    /// <summary>
    ///     栏目类型
    /// </summary>
    [SugarColumn(ColumnName = "cms_part_type_id", ColumnDataType = "bigint", ColumnDescription = "栏目类型")]
    public long? CmsPartTypeId { get; set; }

    /// <summary>
    /// Optional id of an Article; PartDv joins it as cca.
    /// </summary>
    [SugarColumn(ColumnName = "cms_cover_article_id", ColumnDataType = "bigint", IsNullable = true,
        ColumnDescription = "封面文章id")]
    public long? CmsCoverArticleId { get; set; }

    /// <summary>
    /// The unique index on Name means inserting a second part with the same name fails at the
    /// database.
    /// </summary>
    [SugarColumn(ColumnName = "name", ColumnDataType = "varchar", Length = 150, ColumnDescription = "栏目名称")]
    public string? Name { get; set; } = string.Empty;

    /// <summary>
    /// Default-language title; it is non-nullable and starts empty, unlike Title1 for language 1,
    /// which may be null.
    /// </summary>
    [SugarColumn(ColumnName = "title", ColumnDataType = "varchar", Length = 150, ColumnDescription = "栏目标题 默认语言")]
    public string Title { get; set; } = string.Empty;

    [SugarColumn(ColumnName = "title_1", ColumnDataType = "varchar", Length = 150, IsNullable = true,
        ColumnDescription = "栏目标题 语言1")]
    public string? Title1 { get; set; }


    /// <summary>
    ///     封面模板
    /// </summary>
    [SugarColumn(ColumnName = "cover_template", ColumnDataType = "varchar", Length = 255, IsNullable = true,
        ColumnDescription = "封面模板")]
    public string? CoverTemplate { get; set; }

    /// <summary>
    ///     列表模板
    /// </summary>
    [SugarColumn(ColumnName = "list_template", ColumnDataType = "varchar", Length = 255, IsNullable = true,
        ColumnDescription = "列表模板")]
    public string? ListTemplate { get; set; }

    /// <summary>
    ///     内容模板
    /// </summary>
    [SugarColumn(ColumnName = "content_template", ColumnDataType = "varchar", Length = 255, IsNullable = true,
        ColumnDescription = "内容模板")]
    public string? ContentTemplate { get; set; }

    /// <summary>
    /// Router defaults are patterns with {{pid}} tokens, not finished paths; for example, a new
    /// part's cover router is {{pid}}/index.html.
    /// </summary>
    [SugarColumn(ColumnName = "cover_router", ColumnDataType = "varchar", Length = 255, IsNullable = true,
        ColumnDescription = "封面路由")]
    public string? CoverRouter { get; set; } = "{{pid}}/index.html";

    [SugarColumn(ColumnName = "list_router", ColumnDataType = "varchar", Length = 255, IsNullable = true,
        ColumnDescription = "列表路由")]
    public string? ListRouter { get; set; } = "{{pid}}/list.html";

    /// <summary>
    /// Only the content router default also carries a {{cid}} token, giving {{pid}}/{{cid}}.html.
    /// </summary>
    [SugarColumn(ColumnName = "content_router", ColumnDataType = "varchar", Length = 255, IsNullable = true,
        ColumnDescription = "内容路由")]
    public string? ContentRouter { get; set; } = "{{pid}}/{{cid}}.html";

    /// <summary>
    /// Cover and list URLs come in default and _1 pairs and are all nullable, with no default.
    /// </summary>
    [SugarColumn(ColumnName = "cover_url", ColumnDataType = "varchar", Length = 255, IsNullable = true,
        ColumnDescription = "封面链接 默认语言")]
    public string? CoverUrl { get; set; }

    [SugarColumn(ColumnName = "cover_url_1", ColumnDataType = "varchar", Length = 255, IsNullable = true,
        ColumnDescription = "封面链接 语言1")]
    public string? CoverUrl1 { get; set; }

    [SugarColumn(ColumnName = "list_url", ColumnDataType = "varchar", Length = 255, IsNullable = true,
        ColumnDescription = "列表链接 默认语言")]
    public string? ListUrl { get; set; }

    [SugarColumn(ColumnName = "list_url_1", ColumnDataType = "varchar", Length = 255, IsNullable = true,
        ColumnDescription = "列表链接 语言1")]
    public string? ListUrl1 { get; set; }

    /// <summary>
    /// SEO fields are non-nullable varchar(550) in every language and start as empty strings, so an
    /// unset value is saved as empty rather than null.
    /// </summary>
    [SugarColumn(ColumnName = "seo_keywords", ColumnDataType = "varchar", Length = 550, ColumnDescription = "seo关键词 默认语言")]
    public string SeoKeywords { get; set; } = string.Empty;

    /// <summary>
    /// Second-language keywords are also non-nullable in C#, so they are stored as empty text when
    /// not filled.
    /// </summary>
    [SugarColumn(ColumnName = "seo_keywords_1", ColumnDataType = "varchar", Length = 550, ColumnDescription = "seo关键词 语言1")]
    public string SeoKeywords1 { get; set; } = string.Empty;

    [SugarColumn(ColumnName = "seo_desc", ColumnDataType = "varchar", Length = 550, ColumnDescription = "seo页面描述 默认语言")]
    public string SeoDesc { get; set; } = string.Empty;

    [SugarColumn(ColumnName = "seo_desc_1", ColumnDataType = "varchar", Length = 550, ColumnDescription = "seo页面描述 语言1")]
    public string SeoDesc1 { get; set; } = string.Empty;

    /// <summary>
    ///     栏目内容 默认语言
    /// </summary>
    [SugarColumn(ColumnName = "content", ColumnDataType = "text", IsNullable = true,
        ColumnDescription = "栏目内容 默认语言")]
    public string? Content { get; set; }

    /// <summary>
    /// Language-1 body text, a nullable text column like Content.
    /// </summary>
    [SugarColumn(ColumnName = "content_1", ColumnDataType = "text", IsNullable = true, ColumnDescription = "栏目内容 语言1")]
    public string? Content1 { get; set; }

    /// <summary>
    /// External links are optional per language and stored as nullable varchar(255).
    /// </summary>
    [SugarColumn(ColumnName = "external_link", ColumnDataType = "varchar", Length = 255, IsNullable = true,
        ColumnDescription = "外部链接 默认语言")]
    public string? ExternalLink { get; set; }

    [SugarColumn(ColumnName = "external_link_1", ColumnDataType = "varchar", Length = 255, IsNullable = true,
        ColumnDescription = "外部链接 语言1")]
    public string? ExternalLink1 { get; set; }

    /// <summary>
    /// Stored as int with a database default of 10, matching the initializer.
    /// </summary>
    [SugarColumn(ColumnName = "page_size", ColumnDataType = "int", Length = 5, ColumnDescription = "每页的文章数",
        DefaultValue = "10")]
    public int PageSize { get; set; } = 10;

    /// <summary>
    ///     是否是首页
    /// </summary>
    [SugarColumn(ColumnName = "is_home", ColumnDataType = "tinyint", Length = 1, ColumnDescription = "是否是首页",
        DefaultValue = "0")]
    public int IsHome { get; set; } = 0;

    /// <summary>
    ///     是否在菜单
    /// </summary>
    [SugarColumn(ColumnName = "is_show_menu", ColumnDataType = "tinyint", Length = 1, IsNullable = true,
        ColumnDescription = "是否在菜单", DefaultValue = "1")]
    public int? IsShowMenu { get; set; } = 1;

    /// <summary>
    ///     内容发布时间
    /// </summary>
    [SugarColumn(ColumnName = "publish_time", ColumnDataType = "datetime", IsNullable = true, ColumnDescription = "内容发布时间")]
    public DateTime? PublishTime { get; set; }

    /// <summary>
    ///     排序序号
    /// </summary>
    [SugarColumn(ColumnName = "sort_no", ColumnDescription = "排序序号", DefaultValue = "0")]
    public long SortNo { get; set; } = 0;
}
