
namespace BelraNo.Cms.Data.Entity;



/// <summary>
/// 文章图集
/// </summary>
[SugarTable("mk_cms_article_atlas")]
public class ArticleAtlas : BaseEntity,IDataSortFilter
{
    /// <summary>
    ///  文章id
    /// </summary>
    [SugarColumn(ColumnName = "cms_article_id")]
    public long? CmsArticleId { get; set; }

    /// <summary>
    ///  主键
    /// </summary>
    [SugarColumn(ColumnName = "key", Length = 50)]
    public string Key { get; set; } = string.Empty;

    /// <summary>
    /// 名称
    /// </summary>
    [SugarColumn(ColumnName = "title", Length = 150)]
    public string Title { get; set; } = string.Empty;

    /// <summary>
    /// 标题(语言1)
    /// </summary>
    [SugarColumn(ColumnName = "title_1", Length = 150, IsNullable = true)]
    public string? Title1 { get; set; }

    /// <summary>
    /// 图片路径
    /// </summary>
    [SugarColumn(ColumnName = "path", Length = 250)]
    public string Path { get; set; } = string.Empty;


    /// <summary>
    /// 图片路径(语言1)
    /// </summary>
    [SugarColumn(ColumnName = "path_1", Length = 250, IsNullable = true)]
    public string? Path1 { get; set; }

    /// <summary>
    /// 排序序号
    /// </summary>
    [SugarColumn(ColumnName = "sort_no", ColumnDescription = "排序序号", DefaultValue = "0")]
    public long SortNo { get; set; } = 0;
}
