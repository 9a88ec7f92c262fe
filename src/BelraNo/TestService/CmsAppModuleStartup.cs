/*
 * Registers the CmsApp module's services for dependency injection: CMS settings options, one
 * shared publish service, transient content services and a startup filter. Configure leaves the
 * request pipeline unchanged.
 */
using BelraNo.AppStatistics.AppCms.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using BelraNo.Cms;
using BelraNo.Cms.ContentMan.Publish;
using BelraNo.Cms.Publish;
using BelraNo.Cms.Services;

namespace BelraNo.TestService;

[AppModuleName("CmsApp")]
public class CmsAppModuleStartup:IAppModuleStartup
{
    public void ConfigureServices(IServiceCollection services)
    {
        CmsSqlFunc.RegisterCmsSqlFunc();
        services.AddConfigurableOptions<CmsSettingsOptions>();
        // As a singleton, one publish service instance serves the whole application, while the
        // services below are created anew on each resolution.
        services.AddSingleton<IPublishService,PublishServiceImpl>();

        services.AddTransient<IAdvertisingService,AdvertisingServiceImpl>();
        services.AddTransient<ICmsPartService,PartServiceImpl>();
        services.AddTransient<ICmsArticleService,ArticleServiceImpl>();
        services.AddTransient<IContentPublishService, ArticleContentPublishService>();

        // Registering an IStartupFilter lets pipeline setup run when the app is built, even though
        // Configure is empty.
        services.AddTransient<IStartupFilter, CmsStartupFilter>();
    }

    public void Configure(IApplicationBuilder app, IWebHostEnvironment env)
    {
        
    }
}
