using System;

namespace BelraNo.Cms.Publish.Bo;

/// <summary>
/// 栏目内容业务接口
/// </summary>
public interface IContentBo
{
    /// <summary>
    /// ID
    /// </summary>
    public long Id { get; set; }
    
    /// <summary>
    /// 栏目ID
    /// </summary>
    public long? CmsPartId { get; set; }

    /// <summary>
    /// 文章内容
    /// </summary>
    public string Content { get; set; }

    /// <summary>
    /// 发布时间
    /// </summary>
    public DateTime? ReleaseDate { get; set; }

    /// <summary>
    /// 文章URL路径
    /// </summary>
    public string Url { get; set; }

    /// <summary>
    /// 文章标题
    /// </summary>
    public string Title { get; set; }

    /// <summary>
    /// 文章关键词
    /// </summary>
    public string SeoKeywords { get; set; }

    /// <summary>
    /// 文章描述
    /// </summary>
    public string SeoDesc { get; set; }
}
