/*
 * Maps articles to mk_cms_articles. Most text fields come in pairs, a default-language column and
 * a "_1" column for language 1, and only Title is required. Flags are stored as tinyint ints
 * meaning 0 no and 1 yes; IsShowList starts at 1 and the others at 0. An article can point to a
 * part, a category part and a related article through nullable ids. It also has a gallery, joined
 * one-to-many on ArticleAtlas.CmsArticleId, and tags, joined many-to-many through ArticleTag's
 * CmsArticleId and CmsTagsId. Both collections are marked for cascading save and delete, and
 * SortNo starts at 0.
 */
using BelraNo.Dataview;

namespace BelraNo.Cms.Data.Entity;

/// <summary>
/// 文章表
/// </summary>
[SugarTable(TableName = "mk_cms_articles")]
public class Article : BaseEntity,IDataSortFilter
{
    /// <summary>
    ///  文章所属栏目id
    /// </summary>
    [SugarColumn(ColumnName = "cms_part_id", ColumnDataType = "bigint", IsNullable = true, ColumnDescription = "文章所属栏目id")]
    public long? CmsPartId { get; set; }

    /// <summary>
    /// 分类栏目id
    /// </summary>
    [SugarColumn(ColumnName = "cms_category_part_id", ColumnDataType = "bigint", IsNullable = true, ColumnDescription = "分类栏目id")]
    public long? CmsCategoryPartId { get; set; }

    /// <summary>
    /// 关联的文章id
    /// </summary>
    [SugarColumn(ColumnName = "cms_article_id", ColumnDataType = "bigint", IsNullable = true, ColumnDescription = "关联的文章id")]
    public long? CmsArticleId { get; set; }


    /// <summary>
    ///  文章封面
    /// </summary>
    [SugarColumn(ColumnName = "cover", ColumnDataType = "varchar", Length = 150, IsNullable = true, ColumnDescription = "封面图")]
    public string? Cover { get; set; }

    /// <summary>
    /// 文章banner
    /// </summary>
    [SugarColumn(ColumnName = "banner", ColumnDataType = "varchar", Length = 150, IsNullable = true, ColumnDescription = "文字banner")]
    public string? Banner { get; set; }


    /// <summary>
    /// 标题 语言1
    /// </summary>
    [SugarColumn(ColumnName = "title_1", ColumnDataType = "varchar", Length = 150, IsNullable = true, ColumnDescription = "标题 语言1")]
    public string? Title1 { get; set; }

    /// <summary>
    /// 标题(默认语言)
    /// </summary>
    [SugarColumn(ColumnName = "title", ColumnDataType = "varchar", Length = 150, ColumnDescription = "标题 默认语言")]
    public string Title { get; set; } = string.Empty;

    /// <summary>
    ///  子标题 默认语言
    /// </summary>
    [SugarColumn(ColumnName = "sub_title", ColumnDataType = "varchar", Length = 150, IsNullable = true, ColumnDescription = "子标题 默认语言")]
    public string? SubTitle { get; set; }

    /// <summary>
    /// 副标题 语言1
    /// </summary>
    [SugarColumn(ColumnName = "sub_title_1", ColumnDataType = "varchar", Length = 150, IsNullable = true, ColumnDescription = "子标题 语言1")]
    public string? SubTitle1 { get; set; }

    /// <summary>
    /// 文章内容（默认语言）
    /// </summary>
    [SugarColumn(ColumnName = "content", ColumnDataType = "text", IsNullable = true, ColumnDescription = "文章内容 默认语言")]
    public string? Content { get; set; }


    /// <summary>
    /// 文章内容 语言1
    /// </summary>
    [SugarColumn(ColumnName = "content_1", ColumnDataType = "text", IsNullable = true, ColumnDescription = "文章内容 语言1")]
    public string? Content1 { get; set; }

    /// <summary>
    ///  文章描述
    /// </summary>
    [SugarColumn(ColumnName = "desc", ColumnDataType = "varchar", Length = 1000, IsNullable = true, ColumnDescription = "文章描述")]
    public string? Desc { get; set; }

    /// <summary>
    /// 文章描述 语言1
    /// </summary>
    [SugarColumn(ColumnName = "desc_1", ColumnDataType = "varchar", Length = 1000, IsNullable = true, ColumnDescription = "文章描述 语言1")]
    public string? Desc1 { get; set; }

    /// <summary>
    /// 是否是新的 0:否，1:是
    /// </summary>
    [SugarColumn(ColumnName = "is_new", ColumnDataType = "tinyint", Length = 1, ColumnDescription = "是否是新的 0:否，1:是", DefaultValue = "0")]
    public int IsNew { get; set; } = 0;

    /// <summary>
    /// 是否置顶 0:否，1:是
    /// </summary>
    [SugarColumn(ColumnName = "is_top", ColumnDataType = "tinyint", Length = 1, ColumnDescription = "是否置顶 0:否，1:是", DefaultValue = "0")]
    public int IsTop { get; set; } = 0;

    /// <summary>
    /// 是否热点推荐 0:否，1:是
    /// </summary>
    [SugarColumn(ColumnName = "is_hot_recommend", ColumnDataType = "tinyint", Length = 1, ColumnDescription = "是否热点推荐 0:否，1:是", DefaultValue = "0")]
    public int IsHotRecommend { get; set; } = 0;

    /// <summary>
    /// 是否栏目推荐 0:否，1:是
    /// </summary>
    [SugarColumn(ColumnName = "is_part_recommend", ColumnDataType = "tinyint", Length = 1, ColumnDescription = "是否栏目推荐 0:否，1:是", DefaultValue = "0")]
    public int IsPartRecommend { get; set; } = 0;

    /// <summary>
    /// 是否是草稿 0:否，1:是
    /// </summary>
    [SugarColumn(ColumnName = "is_draft", ColumnDataType = "tinyint", Length = 1, ColumnDescription = "是否是草稿 0:否，1:是", DefaultValue = "0")]
    public int IsDraft { get; set; } = 0;

    /// <summary>
    /// 是否在列表显示 0:否，1:是
    /// </summary>
    [SugarColumn(ColumnName = "is_show_list", ColumnDataType = "tinyint", Length = 1, ColumnDescription = "是否在列表显示 0:否，1:是", DefaultValue = "1")]
    public int IsShowList { get; set; } = 1;


    /// <summary>
    /// 链接 默认语言
    /// </summary>
    [SugarColumn(ColumnName = "url", ColumnDataType = "varchar", Length = 255, IsNullable = true, ColumnDescription = "链接 默认语言")]
    public string? Url { get; set; }

    /// <summary>
    /// 链接 语言1
    /// </summary>
    [SugarColumn(ColumnName = "url_1", ColumnDataType = "varchar", Length = 255, IsNullable = true, ColumnDescription = "链接 语言1")]
    public string? Url1 { get; set; }

    /// <summary>
    /// seo关键词 默认语言
    /// </summary>
    [SugarColumn(ColumnName = "seo_keywords", ColumnDataType = "varchar", Length = 250, IsNullable = true, ColumnDescription = "seo关键词 默认语言")]
    public string? SeoKeywords { get; set; }

    /// <summary>
    /// seo关键词 语言1
    /// </summary>
    [SugarColumn(ColumnName = "seo_keywords_1", ColumnDataType = "varchar", Length = 250, IsNullable = true, ColumnDescription = "seo关键词 语言1")]
    public string? SeoKeywords1 { get; set; }

    /// <summary>
    /// seo页面描述 默认语言
    /// </summary>
    [SugarColumn(ColumnName = "seo_desc", ColumnDataType = "varchar", Length = 550, IsNullable = true, ColumnDescription = "seo页面描述 默认语言")]
    public string? SeoDesc { get; set; }

    /// <summary>
    /// seo页面描述 语言1
    /// </summary>
    [SugarColumn(ColumnName = "seo_desc_1", ColumnDataType = "varchar", Length = 550, IsNullable = true, ColumnDescription = "seo页面描述 语言1")]
    public string? SeoDesc1 { get; set; }

    /// <summary>
    /// 发布日期
    /// </summary>
    [SugarColumn(ColumnName = "release_date", ColumnDataType = "datetime", IsNullable = true, ColumnDescription = "发布日期")]
    public DateTime? ReleaseDate { get; set; }

    /// <summary>
    /// 作者名称
    /// </summary>
    [SugarColumn(ColumnName = "author", ColumnDataType = "varchar", Length = 50, IsNullable = true, ColumnDescription = "作者")]
    public string? Author { get; set; }


    /// <summary>
    /// 地点名称
    /// </summary>
    [SugarColumn(ColumnName = "location_desc", ColumnDataType = "varchar", Length = 50, IsNullable = true, ColumnDescription = "地址描述")]
    public string? LocationDesc { get; set; }

    /// <summary>
    /// 地点名称 语言1
    /// </summary>
    [SugarColumn(ColumnName = "location_desc_1", ColumnDataType = "varchar", Length = 50, IsNullable = true, ColumnDescription = "地址描述 语言1")]
    public string? LocationDesc1 { get; set; }

    /// <summary>
    /// 下载路径 默认语言
    /// </summary>
    [SugarColumn(ColumnName = "download_path", ColumnDataType = "varchar", Length = 350, IsNullable = true, ColumnDescription = "下载文章链接 默认语言")]
    public string? DownloadPath { get; set; }

    /// <summary>
    /// 下载路径 语言1
    /// </summary>
    [SugarColumn(ColumnName = "download_path_1", ColumnDataType = "varchar", Length = 350, IsNullable = true, ColumnDescription = "下载文章链接 语言1")]
    public string? DownloadPath1 { get; set; }

    /// <summary>
    /// 排序序号
    /// </summary>
    [SugarColumn(ColumnName = "sort_no", ColumnDescription = "排序序号", DefaultValue = "0")]
    public long SortNo { get; set; } = 0;
    

    /// <summary>
    /// Content publish time, kept in its own nullable datetime column apart from ReleaseDate; with
    /// no default, a row inserted without it stays null.
    /// </summary>
    [SugarColumn(ColumnName = "publish_time", ColumnDataType = "datetime", IsNullable = true, ColumnDescription = "内容发布时间")]
    public DateTime? PublishTime { get; set; }
    
    
    /// <summary>
    /// 图集
    /// </summary>
    [Navigate(NavigateType.OneToMany,nameof(ArticleAtlas.CmsArticleId))]
    [CascadeSave]
    [CascadeDelete]
    public List<ArticleAtlas>? Atlas { get; set; } 
    
    /// <summary>
    /// 关联的标签定义
    /// </summary>
    [Navigate(typeof(ArticleTag),nameof(ArticleTag.CmsArticleId),nameof(ArticleTag.CmsTagsId) )]
    [CascadeSave]
    [CascadeDelete]
    public List<TagDefine>? Tags { get; set; }
}
