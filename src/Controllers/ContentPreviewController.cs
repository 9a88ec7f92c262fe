/*
 * Serves HTML previews of a section's cover or list page and of one content item within a section.
 * Each action loads the section joined with its type, rejects unknown ids, optionally swaps in a
 * caller-supplied template after IsRelativeTemplatePath accepts it, and passes the result to the
 * publish service. The CMS settings are read on every request to build the preview asset prefix
 * from the route prefix, preview static prefix and skin name. DbClient resolves the SqlSugar
 * client from the container on each access rather than through the constructor.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using SqlSugar;
using System.IO;
using System.Linq;
using System.Text;
using BelraNo.Cms.Data.Entity;
using BelraNo.Cms.Publish;
using BelraNo.Cms.Publish.Bo;
namespace BelraNo.Cms.Controllers;

/// <summary>
/// 内容预览
/// </summary>
[Route("content/preview")]
[ApiDescriptionSettings(Order = 998)]
public class ContentPreviewController : ControllerBase
{
    /// <summary>
    /// 渲染发布服务
    /// </summary>
    private IPublishService PublishService { get; set; }

    /// <summary>
    /// 数据库操作连接对象
    /// </summary>
    private ISqlSugarClient DbClient => MkApp.GetRequiredService<ISqlSugarClient>();

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="publish">发布服务</param>
    public ContentPreviewController(IPublishService publish)
    {
        PublishService = publish;
    }

    /// <summary>
    /// 预览栏目
    /// </summary>
    /// <param name="partId">栏目Id</param>
    /// <param name="pageNo">列表页码</param>
    /// <param name="templatePath">指定模板路径，以及名称</param>
    /// <param name="langId">语言Id</param>
    /// <returns></returns>
    [HttpGet("part/{partId:long}/{langId:int?}")]
    [NonUnify]
    public async ValueTask<IResult> ViewPart(long partId, int? langId, [FromQuery] int? pageNo, [FromQuery] string? templatePath)
    {
        // Omitting the language route segment falls back to language 0, so part/5 renders the same
        // as part/5/0.
        langId ??= 0;

        // 1、获取栏目信息
        var data = await DbClient.Queryable<Part>().OrderByDescending(data => data.SortNo)
            .LeftJoin<PartType>((p, t) => p.CmsPartTypeId == t.Id).OrderBy((p, t) => p.Id, OrderByType.Desc)
            .Where((p, t) => p.CmsPartTypeId != 1 && p.CmsPartTypeId != 3)
            .Where((p, t) => p.Id == partId)
            .Select((p, t) => new PublishPartBo { PartTypeDesc = t.Desc, ContentPublishService = t.ContentPublishService }, true)
            .FirstAsync();

        // FirstAsync yields null when no row matches; because the query filters out type ids 1 and
        // 3, such sections also end here.
        if (data == null) throw new Exception("栏目信息有误！");


        // 检验栏目类型
        switch (data.CmsPartTypeId)
        {
            case 1:
                // 外链
                throw new Exception("外链栏目无法预览！");
            case 3:
                // 菜单栏目
                throw new Exception("菜单栏目无法预览！");
        }

        var sets = MkApp.GetOptions<CmsSettingsOptions>();

        // The override replaces both the cover and the list template, so whichever page is
        // rendered below uses it.
        if (templatePath != null)
        {
            // For example, "../secret.html" and "C:/x.html" are refused before any template is
            // set.
            if (!IsRelativeTemplatePath(templatePath)) throw new Exception("模板路径有误！");
            data.CoverTemplate = templatePath;
            data.ListTemplate = templatePath;
        }

        // 生成栏目
        var html = string.Empty;
        // A missing pageNo renders the cover page; any supplied value, including 0, is passed
        // unchanged to list rendering.
        if (pageNo == null)
        {
            // 渲染首页
            html = await PublishService.RenderPartCover(
                data, langId.Value,
                sets, (sets.RoutePrefix + sets.PreviewStaticPrefix + "/" + sets.SkinName + "/").ToWebAccessPath());
        }
        else
        {
            // 渲染列表
            html = await PublishService.RenderPartList(
                data, langId.Value, pageNo.Value,
                sets, (sets.RoutePrefix + sets.PreviewStaticPrefix + "/" + sets.SkinName + "/").ToWebAccessPath()
            );
        }

        // The rendered markup is returned as a raw UTF-8 HTML response.
        return Results.Content(html, "text/html", Encoding.UTF8);
    }

    /// <summary>
    /// 预览内容
    /// </summary>
    /// <param name="partId">栏目Id</param>
    /// <param name="contentId">内容Id</param>
    /// <param name="langId">语言Id</param>
    /// <param name="templatePath">指定模板路径，以及名称</param>
    /// <returns></returns>
    [HttpGet("content/{partId:long}/{contentId:long}/{langId:int?}")]
    [NonUnify]
    public async ValueTask<IResult> ViewContent(long partId, long contentId, int? langId, [FromQuery] string? templatePath)
    {
        // Same default as the section preview: no language segment means language 0.
        langId ??= 0;

        // 1、获取栏目信息
        var data = await DbClient.Queryable<Part>().OrderByDescending(data => data.SortNo)
            .LeftJoin<PartType>((p, t) => p.CmsPartTypeId == t.Id).OrderBy((p, t) => p.Id, OrderByType.Desc)
            .Where((p, t) => p.CmsPartTypeId != 1 && p.CmsPartTypeId != 3)
            .Where((p, t) => p.Id == partId)
            .Select((p, t) => new PublishPartBo { PartTypeDesc = t.Desc, ContentPublishService = t.ContentPublishService }, true)
            .FirstAsync();


        // Also covers a valid section id whose type is filtered out by the query above.
        if (data == null) throw new Exception("栏目信息有误！");

        // 检验栏目类型
        switch (data.CmsPartTypeId)
        {
            case 1:
                // 外链
                throw new Exception("外链栏目无法预览内容！");
            case 3:
                // 菜单栏目
                throw new Exception("菜单栏目无法预览内容！");
        }

        var sets = MkApp.GetOptions<CmsSettingsOptions>();

        // Only the content template is overridden here; cover and list templates stay as stored.
        if (templatePath != null)
        {
            if (!IsRelativeTemplatePath(templatePath)) throw new Exception("模板路径有误！");
            data.ContentTemplate = templatePath;
        }

        // 生成内容
        var html = await PublishService.RenderContent(
            data, langId.Value, contentId,
            sets, (sets.RoutePrefix + sets.PreviewStaticPrefix + "/" + sets.SkinName + "/").ToWebAccessPath());

        return Results.Content(html, "text/html", Encoding.UTF8);
    }

    /// <summary>
    /// 模板路径须为相对路径，且不得跳出模板目录
    /// </summary>
    private static bool IsRelativeTemplatePath(string path)
    {
        // Rejects rooted paths such as "/a.html", and any colon, which covers drive letters like
        // "C:" and scheme prefixes.
        if (Path.IsPathRooted(path) || path.Contains(':')) return false;
        // Splitting on both separators catches "a\..\b" as well as "a/../b"; only a segment
        // exactly equal to ".." fails, so "..x/a.html" passes.
        return !path.Split('/', '\\').Any(s => s == "..");
    }
}
