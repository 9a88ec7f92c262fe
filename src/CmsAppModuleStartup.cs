/*
 * Registers the CMS module's options, services and startup filter when the host calls
 * ConfigureServices, while Configure does nothing. The CmsPartUrl SQL translation is registered
 * statically before any service is added.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;

namespace BelraNo.Cms;

[AppModule("CMS 内容管理系统", "cms")]
public class CmsAppModuleStartup : IAppModuleStartup
{

    public void ConfigureServices(IServiceCollection services)
    {
        CmsSqlFunc.RegisterCmsSqlFunc();

        //注入配置选项根访问器
        services.AddConfigurableOptions<CmsSettingsOptions>();
        // The publish service is a singleton, so one instance is shared across all requests, while
        // the other services get a new instance on each resolve.
        services.AddSingleton<BelraNo.Cms.Publish.IPublishService, BelraNo.Cms.Publish.PublishServiceImpl>();
        services.AddTransient<BelraNo.Cms.Services.ISiteContentService, BelraNo.AppStatistics.AppCms.Services.SiteContentServiceImpl>();

        services.AddTransient<BelraNo.Cms.Services.ICmsPartService, BelraNo.Cms.Services.PartServiceImpl>();
        services.AddTransient<BelraNo.Cms.Services.ICmsArticleService, BelraNo.Cms.Services.ArticleServiceImpl>();
        services.AddTransient<BelraNo.Cms.Publish.IContentPublishService, BelraNo.Cms.ContentMan.Publish.ArticleContentPublishService>();
        services.AddTransient<BelraNo.Cms.Services.IAdvertisingService, BelraNo.AppStatistics.AppCms.Services.AdvertisingServiceImpl>();
        // The resource manager works on the template folder under the resource root.
        services.AddTransient<BelraNo.Cms.Services.IResourceService>(_ =>
            new BelraNo.Cms.Services.ResourceServiceImpl(MkApp.GetOptions<CmsSettingsOptions>().TemplateDir));
        // Registered as an IStartupFilter, CmsStartupFilter takes part in building the request
        // pipeline.
        services.AddTransient<IStartupFilter, CmsStartupFilter>();
    }
    public void Configure(IApplicationBuilder app, IWebHostEnvironment env) { }
}
