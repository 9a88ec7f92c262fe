/*
 * Puts the CMS site's static files ahead of the rest of the ASP.NET Core pipeline. Settings give
 * the publish directory and skin, whose folder is created if absent and then served with default
 * documents and cache headers, while template files are served under the preview prefix without
 * those headers. The middleware goes on the main pipeline or on a branch for the route prefix, and
 * appNext runs afterwards, so these handlers see requests before the application's own.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.FileProviders;
using Microsoft.Net.Http.Headers;

namespace BelraNo.Cms;
public class CmsStartupFilter : IStartupFilter
{
    public Action<IApplicationBuilder> Configure(Action<IApplicationBuilder> appNext)
    {
        return app =>
        {
            var options = MkApp.GetOptions<CmsSettingsOptions>();
            var previewPhysicalPath = MkApp.GetResourcePath(options.PublishDirName);

            previewPhysicalPath = Path.Combine(previewPhysicalPath, options.SkinName);


            // PhysicalFileProvider throws when its root directory does not exist, so the folder is
            // created first.
            if (!Directory.Exists(previewPhysicalPath)) Directory.CreateDirectory(previewPhysicalPath);
            var fileProvider = new PhysicalFileProvider(previewPhysicalPath);

            // A prefix of "/" serves the site in the main pipeline, where a request for no file goes
            // on to the application; any other prefix gets a branch that only matches requests under it.
            Action<IApplicationBuilder> site = subapp =>
            {
                subapp.UsePathBase(options.RoutePrefix);

                // This only rewrites a folder request to its default document; it must come before
                // the static file handler below, which serves that document.
                subapp.UseDefaultFiles(new DefaultFilesOptions()
                {
                    FileProvider = fileProvider
                });

                subapp.UseStaticFiles(new StaticFileOptions()
                {
                    RequestPath = options.PreviewStaticPrefix,
                    FileProvider =
                        new PhysicalFileProvider(
                            MkApp.GetResourcePath(MkApp.GetResourcePath(options.TemplateDir))),
                    OnPrepareResponse = context =>
                    {
                    }
                });

                subapp.UseStaticFiles(new StaticFileOptions()
                {
                    FileProvider = fileProvider,
                    OnPrepareResponse = context =>
                    {
                        // A StaticResourceMaxCacheDuration of 30 gives max-age=1800.
                        context.Context.Response.GetTypedHeaders().CacheControl =
                            new CacheControlHeaderValue()
                            {
                                Public = options.UseStaticResourcePublicCache,
                                MaxAge = TimeSpan.FromMinutes(options.StaticResourceMaxCacheDuration),
                            };
                        context.Context.Response.Headers[HeaderNames.Vary] =
                            new[] { "Accept-Encoding" };
                    },
                });
            };
            if (options.RoutePrefix == "/") site(app); else app.Map(options.RoutePrefix, site);

            appNext(app);
        };
    }
}
