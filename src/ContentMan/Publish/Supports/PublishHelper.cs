/*
 * Builds publish paths from route templates, writes rendered pages to disk, and reads or writes
 * language-specific properties by reflection. Route placeholders and page numbers are replaced by
 * the ToMD5Encrypt values of strings such as "part5" or "content42". Language columns are found by
 * name: the column name followed by the language id, or the bare name for id 0.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using BelraNo;
using BelraNo.DataEncryption.Extensions;

namespace BelraNo.Cms.ContentMan.Publish.Supports;

public class PublishHelper
{
    /// <summary>
    /// 创建栏目发布路径
    /// </summary>
    /// <param name="route"></param>
    /// <param name="partId"></param>
    /// <param name="options">配置信息</param>
    /// <param name="langId">多语言id</param>
    /// <param name="pageNo">列表页</param>
    /// <returns></returns>
    internal static string CreatePartAccessPath(
        string route,
        long partId,
        CmsSettingsOptions options,
        int? langId = null,
        int? pageNo = null)
    {
        var accessPath = route
            .ReplaceAll(Constants.PartIdArgName, $"part{partId}".ToMD5Encrypt(false, false));

        if (!accessPath.StartsWith("/"))
        {
            accessPath = "/" + accessPath;
        }

        if (pageNo != null)
        {
            // Page numbers are hashed with the same "part" prefix used for part ids. With route
            // "/news/{{pid}}.html", part 5 and page 3, ".html" becomes H("part3")+"/index.html",
            // giving "/news/H(part5)H(part3)/index.html". For "/news/{{pid}}", the result is
            // "/news/H(part5)/H(part3)/index.html".
            accessPath = accessPath.EndsWith(".html")
                ? accessPath.Replace(".html",
                    $"part{pageNo}".ToMD5Encrypt(false, false) + "/index.html")
                : Path.Combine(accessPath, $"part{pageNo}".ToMD5Encrypt(false, false) + "/index.html");
        }

        return accessPath;
    }

    /// <summary>
    /// 创建内容发布路径
    /// </summary>
    /// <param name="route"></param>
    /// <param name="partId"></param>
    /// <param name="contentId"></param>
    /// <param name="options">配置信息</param>
    /// <param name="langId">多语言id</param>
    /// <returns></returns>
    internal static string CreateContentAccessPath(string route, long partId, long contentId,
        CmsSettingsOptions options, int? langId = null)
    {
        // Works the same as the part path, with an added content placeholder. For example,
        // "{{pid}}/{{cid}}.html" with part 5 and content 42 becomes "/H(part5)/H(content42).html".
        var accessPath = route
            .ReplaceAll(Constants.PartIdArgName, $"part{partId}".ToMD5Encrypt(false, false))
            .ReplaceAll(Constants.ContentIdArgName, $"content{contentId}".ToMD5Encrypt(false, false));

        if (!accessPath.StartsWith("/"))
        {
            accessPath = "/" + accessPath;
        }

        return accessPath;
    }

    /// <summary>
    /// 发布静态文件
    /// </summary>
    /// <param name="accessPath"></param>
    /// <param name="content"></param>
    /// <param name="options">配置信息</param>
    internal static async Task PublishStaticContent(string accessPath, string content, CmsSettingsOptions options)
    {
        // 获取生成文件目录
        var filePath =
            Path.Combine(MkApp.GetResourcePath(options.PublishDirName), options.SkinName) +
            (!accessPath.StartsWith("/") ? "/" + accessPath : accessPath); // 根目录
        // 页面完整路径
        if (!filePath.EndsWith(".html"))
        {
            // Paths not ending in .html are treated as directories. For example, "/news/abc" is
            // written to "<PublishDirName resource path>/<SkinName>/news/abc/index.html".
            filePath = Path.Combine(filePath, "index.html");
        }

        // 输出HTML目录
        var accessDir = Path.GetDirectoryName(filePath);
        if (!Directory.Exists(accessDir))
        {
            // Missing directories are created as needed. The temp file is placed in this same
            // directory, so the Move below replaces the page within one directory.
            Directory.CreateDirectory(accessDir);
        }

        // 防半截：先写临时文件再原子替换，异常不会留下已截断的可访问页面
        var tmpPath = Path.Combine(accessDir,
            Path.GetRandomFileName() + ".tmp");
        // 创建文件写入流
        await File.WriteAllTextAsync(tmpPath, content, Encoding.UTF8);
        // 生成发布文件HTML（原子覆盖）
        File.Move(tmpPath, filePath, overwrite: true);
    }

    /// <summary>
    /// 设置指定对象指定属性内容包括语言环境
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="instance">对象实例</param>
    /// <param name="colName">属性名</param>
    /// <param name="langId">语言id</param>
    /// <param name="value">值</param>
    /// <returns></returns>
    internal static (T, string) SetLangColumnValue<T>(T instance, string colName, int langId, object value)
    {
        // 取得属性名称
        var columnName = $"{colName}{(langId == 0 ? "" : langId)}";
        //设置值
        var prop = typeof(T).GetProperty(columnName);
        // A missing property is skipped without error, but its name is still returned. For
        // example, "Url" with langId 3 returns "Url3" whether or not the type has that property.
        prop?.SetValue(instance, value);
        return (instance, columnName);
    }

    /// <summary>
    /// 获取可能为多语言属性值
    /// </summary>
    /// <param name="instance"></param>
    /// <param name="colName"></param>
    /// <param name="langId"></param>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    internal static object GetLangColumnValue<T>(T instance, string colName, int langId)
    {
        // 取得属性名称
        var columnName = $"{colName}{(langId == 0 ? "" : langId)}";
        //取得值
        var prop = typeof(T).GetProperty(columnName);
        // Returns null when the type has no property with that name.
        return prop?.GetValue(instance);
    }

    /// <summary>
    /// 用多语言列的值覆盖对象的同名字符串属性，多语言值为空时保留默认语言的值
    /// </summary>
    /// <param name="dto">默认语言的对象</param>
    /// <param name="instance">实体</param>
    /// <param name="langId">语言id，0为默认语言</param>
    internal static TDto SetLangValues<TDto, T>(TDto dto, T instance, int langId)
    {
        // Language 0 leaves dto untouched.
        if (langId == 0) return dto;
        foreach (var prop in typeof(TDto).GetProperties().Where(p => p.PropertyType == typeof(string) && p.CanWrite))
        {
            // Only a non-empty string overrides the value. If Title2 is null, empty or not a
            // string, Title keeps the default-language text.
            if (GetLangColumnValue(instance, prop.Name, langId) is string { Length: > 0 } value)
            {
                prop.SetValue(dto, value);
            }
        }
        return dto;
    }
}
