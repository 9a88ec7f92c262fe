/*
 * Holds the CMS settings and tags them with the "CmsSettings" section name through
 * OptionsSettings. Each property has a default, for example a route prefix of "/", templates under
 * "cms/templates", a published-files folder named "subsites", and a publish concurrency of 4. The
 * module startup reads TemplateDir from these options to root the resource service.
 */
using BelraNo.ConfigurableOptions;

namespace BelraNo.Cms
{
    [OptionsSettings("CmsSettings")]
    public class CmsSettingsOptions : IConfigurableOptions
    {
        /// <summary>
        /// 总路由的前缀（站点基础URL路径）
        /// </summary>
        public string RoutePrefix { get; set; } = "/";

        /// <summary>
        /// 预览栏目页静态化站点前缀.
        /// </summary>
        public string PreviewStaticPrefix { get; set; } = "/preview";

        /// <summary>
        /// 模板的存储目录
        /// </summary>
        public string TemplateDir { get; set; } = "cms/templates";


        //模板的子目录的名称，用于存放静态化的HTML文件和资源文件
        public string PublishDirName { get; set; } = "subsites";

        //默认模板皮肤的名称
        public string SkinName { get; set; } = "default";

        /// <summary>
        /// 启用静态资源的公共缓存.
        /// </summary>
        public bool UseStaticResourcePublicCache { get; set; } = true;

        /// <summary>
        /// 静态资源公用缓存的最大时长（分）.
        /// </summary>
        public int StaticResourceMaxCacheDuration { get; set; } = 10;

        /// <summary>
        /// 发布并发数
        /// </summary>
        public int PublishConcurrency { get; set; } = 4;

    }
}
