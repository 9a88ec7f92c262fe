using System.Threading.Tasks;
using BelraNo.Cms.Publish.Bo;

namespace BelraNo.Cms.Publish;

/// <summary>
/// 栏目内容发布接口，栏目类型的 ContentPublishService 指定其实现类
/// </summary>
public interface IContentPublishService
{
    /// <summary>
    /// 获取栏目内容总记录数
    /// </summary>
    Task<int> GetTotalRecCount(PublishPartBo data);

    /// <summary>
    /// 渲染指定内容页面
    /// </summary>
    ValueTask<string> RenderContent(PublishPartBo data, int languageId, long contentId, CmsSettingsOptions options, string basePath = null);

    /// <summary>
    /// 发布栏目的全部内容
    /// </summary>
    Task PublishContent(PublishPartBo data, int languageId, CmsSettingsOptions options, bool isCompulsion = false);

    /// <summary>
    /// 发布指定内容
    /// </summary>
    Task PublishContent(PublishPartBo data, int languageId, long contentId, CmsSettingsOptions options);

    /// <summary>
    /// 动态发布内容（草稿转为正式内容）
    /// </summary>
    Task DynamicPublishContent(PublishPartBo data, long contentId, CmsSettingsOptions options);
}
