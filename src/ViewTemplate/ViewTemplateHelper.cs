using System.Collections.Concurrent;
using RazorLight;

namespace BelraNo.Cms.ViewTemplate;

/// <summary>
/// 模板渲染：模板位于 TemplateDir/SkinName 下，由 RazorLight 编译渲染
/// </summary>
public static class ViewTemplateHelper
{
    /// <summary>
    /// One engine per skin folder, so compiled templates are reused.
    /// </summary>
    private static readonly ConcurrentDictionary<string, RazorLightEngine> Engines = new();

    /// <summary>
    /// 渲染模板，返回HTML
    /// </summary>
    /// <param name="viewPath">相对于皮肤目录的模板路径，无扩展名时补上 .cshtml</param>
    /// <param name="model">模板模型</param>
    /// <param name="options">配置信息</param>
    public static Task<string> Render<T>(string viewPath, T model, CmsSettingsOptions options)
    {
        var root = Path.Combine(MkApp.GetResourcePath(options.TemplateDir), options.SkinName);
        var engine = Engines.GetOrAdd(root, path => new RazorLightEngineBuilder()
            .UseFileSystemProject(path)
            .UseMemoryCachingProvider()
            .Build());
        if (!Path.HasExtension(viewPath)) viewPath += ContentMan.Constants.TemplateExtensionName;
        return engine.CompileRenderAsync(viewPath, model);
    }

    /// <summary>
    /// 复制皮肤的资源文件（模板文件除外）
    /// </summary>
    /// <param name="src">皮肤目录</param>
    /// <param name="dist">发布目录</param>
    public static void CopyAssets(string src, string dist)
    {
        foreach (var file in Directory.EnumerateFiles(src, "*", SearchOption.AllDirectories))
        {
            if (file.EndsWith(ContentMan.Constants.TemplateExtensionName, StringComparison.OrdinalIgnoreCase)) continue;
            var target = Path.Combine(dist, Path.GetRelativePath(src, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target)!);
            File.Copy(file, target, true);
        }
    }
}
