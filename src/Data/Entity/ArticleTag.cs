
namespace BelraNo.Cms.Data.Entity;


/// <summary>
/// 文章和标签的关系表
/// </summary>
[SugarTable("mk_cms_article_tags")]
public class ArticleTag : BaseEntity
{
    /// <summary>
    /// 文章id
    /// </summary>
    [SugarColumn(ColumnName = "cms_article_id")]
    public long CmsArticleId { get; set; }

    /// <summary>
    /// 标签id
    /// </summary>
    [SugarColumn(ColumnName = "cms_tags_id")]
    public long CmsTagsId { get; set; }
}
