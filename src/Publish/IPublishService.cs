using System.Threading.Tasks;
using BelraNo.Cms.Publish.Bo;

namespace BelraNo.Cms.Publish;

/// <summary>
/// 栏目模版发布接口
/// </summary>
public interface IPublishService
{
    /// <summary>
    /// 发布静态资源
    /// </summary>
    Task PublishAssets();

    /// <summary>
    /// 渲染指定栏目封面
    /// </summary>
    /// <param name="data">发布对象</param>
    /// <param name="languageId">语言Id</param>
    /// <param name="options">配置信息</param>
    /// <param name="basePath">当前应用部署虚拟目录</param>
    /// <returns>渲染结果</returns>
    ValueTask<string> RenderPartCover(PublishPartBo data, int languageId, CmsSettingsOptions options, string basePath = null);

    /// <summary>
    /// 渲染指定栏目列表
    /// </summary>
    /// <param name="data">发布对象</param>
    /// <param name="languageId">语言Id</param>
    /// <param name="pageNo">发布文章所在页码</param>
    /// <param name="options">配置信息</param>
    /// <param name="basePath">当前应用部署虚拟目录</param>
    /// <returns>渲染结果</returns>
    ValueTask<string> RenderPartList(PublishPartBo data, int languageId, int pageNo, CmsSettingsOptions options, string basePath = null);

    /// <summary>
    /// 渲染指定文章页面
    /// </summary>
    /// <param name="data">发布对象</param>
    /// <param name="languageId">语言Id</param>
    /// <param name="contentId">文章对象</param>
    /// <param name="options">配置信息</param>
    /// <param name="basePath">当前应用部署虚拟目录</param>
    /// <returns>渲染结果</returns>
    ValueTask<string> RenderContent(PublishPartBo data, int languageId, long contentId, CmsSettingsOptions options, string basePath = null);

    /// <summary>
    /// 发布栏目
    /// </summary>
    /// <param name="partId">栏目ID</param>
    /// <param name="templateType">模板类型</param>
    /// <param name="options">配置信息</param>
    /// <param name="isCompulsion">是否强制重新发布</param>
    Task PublishPart(long? partId, PartTemplateTypeEnum? templateType, CmsSettingsOptions options, bool isCompulsion = false);

    /// <summary>
    /// 发布文章
    /// </summary>
    /// <param name="partId">栏目Id</param>
    /// <param name="contentId">文章Id</param>
    /// <param name="options">配置信息</param>
    /// <param name="isCompulsion">是否是手动强制发布，如果是则强制发布存在的文章，否则作为主动更改变动则需要判断是否发布文章，如果发布时间为空或者时间小于更改时间则进行发布</param>
    Task PublishContent(long? partId, long? contentId, CmsSettingsOptions options, bool isCompulsion = false);

    /// <summary>
    /// 发布其中一篇动态文章
    /// </summary>
    /// <param name="partId">栏目</param>
    /// <param name="contentId">文章</param>
    /// <param name="options">配置信息</param>
    Task PublishDynamicContent(long partId, long contentId, CmsSettingsOptions options);
}
