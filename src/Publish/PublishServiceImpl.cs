/*
 * Publishes CMS sections as static pages: section cover pages, paged list pages, per-content
 * detail pages and skin assets. The query-based entry points load Part rows joined with their
 * PartType into PublishPartBo objects. The Render methods fill a page model and hand it to
 * ViewTemplateHelper. The Publish methods write the rendered text through
 * PublishHelper.PublishStaticContent and store the page url and publish time back on the Part row.
 * Content pages go to an IContentPublishService built by reflection from the type name held on the
 * part type, and page outcomes are reported through PublishReport inside PublishGate units.
 */
using BelraNo.Cms.ContentMan.Publish.Supports;
using BelraNo.Cms.Data.Entity;
using BelraNo.Cms.Publish.Bo;
using BelraNo.Cms.ViewTemplate;
using BelraNo.Cms.ViewTemplate.Models;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace BelraNo.Cms.Publish;

public class PublishServiceImpl : IPublishService
{
    /// <summary>
    /// Resolved again on every access, so methods that need begin, commit and rollback on one
    /// connection copy it into a local first.
    /// </summary>
    protected static ISqlSugarClient DbClient => MkApp.GetRequiredService<SqlSugarClient>();

    protected static Services.ICmsPartService PartService => MkApp.GetRequiredService<Services.ICmsPartService>();

    /// <summary>
    /// Searches every assembly in MkApp.Assemblies for the full type name and builds a new
    /// instance of the first match on each call, so the type needs a public parameterless
    /// constructor. Returns null when no assembly has the type, or when the first match does not
    /// implement IContentPublishService.
    /// </summary>
    static IContentPublishService? CreateContentPublishService(string? fullTypeName)
        => (from type in MkApp.Assemblies.Select(assembly => assembly.GetType(fullTypeName)).OfType<Type>()
            select Activator.CreateInstance(type) as IContentPublishService).FirstOrDefault();

    #region 发布栏目封面页
    /// <summary>
    /// Returns null when the section has no cover template. Otherwise each localized field takes
    /// the language column value when present and falls back to the section's own field, so a
    /// null-returning language lookup still yields the default text.
    /// </summary>
    public async ValueTask<string?> RenderPartCover(PublishPartBo data, int languageId, CmsSettingsOptions options, string? basePath = null)
    {
        if (data.CoverTemplate is not null)
        {
            // Each localized field uses the language column value when it is present and falls
            // back to the section's own field otherwise. Title is taken from the localized Title
            // column.
            PageModel model = new()
            {
                BasePath = basePath ?? "",
                PartId = data.Id,
                Title = PublishHelper.GetLangColumnValue(data, nameof(Part.Title), languageId)?.ToString() ?? data.Title,
                Keywords = PublishHelper.GetLangColumnValue(data, nameof(Part.SeoKeywords), languageId)?.ToString() ?? data.SeoKeywords,
                Desc = PublishHelper.GetLangColumnValue(data, nameof(Part.SeoDesc), languageId)?.ToString() ?? data.SeoDesc,
                Content = PublishHelper.GetLangColumnValue(data, nameof(Part.Content), languageId)?.ToString() ?? data.Content ?? "",
                Lang = "cn",
                PagePath = PublishHelper.GetLangColumnValue(data, nameof(Part.CoverUrl), languageId)?.ToString() ?? data.CoverUrl ?? "",
                LangId = languageId,
                IsHome = data.IsHome
            };
            return await ViewTemplateHelper.Render(data.CoverTemplate, model, options);
        }
        return null;
    }

    /// <summary>
    /// Throws before any work when the cover template is null or empty. Otherwise it renders the
    /// cover, writes the static file and records the cover url, all as one gated unit.
    /// </summary>
    protected async Task PublishPartCover(PublishPartBo data, int languageId, CmsSettingsOptions options)
    {
        if (string.IsNullOrEmpty(data.CoverTemplate))
        {
            throw new Exception($"发布栏目【id:{data.Id}】封面的时候未找到模版配置");
        }

        // accessPath is the route-relative path used for the file write. absAccessPath adds
        // options.RoutePrefix and is normalized by ToWebAccessPath, and it is the form stored in
        // the database.
        string accessPath = PublishHelper.CreatePartAccessPath(data.CoverRouter, data.Id, options, languageId);
        string absAccessPath = (options.RoutePrefix + accessPath).ToWebAccessPath();

        (var instance, string fieldName) = PublishHelper.SetLangColumnValue(new Part(), nameof(Part.CoverUrl), languageId, absAccessPath);
        // Stamping PublishTime makes the non-forced query in PublishPart skip this section until
        // UpdatedAt moves past it again.
        instance.PublishTime = DateTime.Now;

        await PublishGate.RunUnitAsync($"栏目{data.Id}封面", async () =>
        {
            // Rendering happens before the transaction opens, so an empty or failed render throws
            // without touching the database.
            var content = await RenderPartCover(data, languageId, options);
            if (string.IsNullOrEmpty(content))
            {
                throw FriendlyException.Oops.Bah("封面内容生成失败");
            }

            // Kept in a local so BeginTran, Commit and Rollback all run on the same client object
            // rather than a freshly resolved one.
            var db = DbClient;
            try
            {
                // 开启事务。注意：仅事务内的写入会被回滚；静态文件写入为文件系统效果
                await db.Ado.BeginTranAsync();

                await db.Updateable(instance)
                    .UpdateColumns([fieldName, nameof(Part.PublishTime), nameof(Part.UpdatedAt)])
                    .Where(item => item.Id == data.Id)
                    .ExecuteCommandAsync();

                // Written inside the try, so a failed file write rolls back the url update and the
                // row does not point at a page that was never written.
                await PublishHelper.PublishStaticContent(accessPath, content, options);

                await db.Ado.CommitTranAsync();
                PublishReport.Ok();
            }
            catch
            {
                await db.Ado.RollbackTranAsync();
                // Rethrown after rollback, so the failure leaves the gated unit as an exception.
                throw;
            }
        });
    }
    #endregion

    #region 发布栏目列表页
    /// <summary>
    /// Builds the pager for one page number from data.TotalPageCount, which must already be set,
    /// and returns null when there is no list template.
    /// </summary>
    public async ValueTask<string?> RenderPartList(PublishPartBo data, int languageId, int pageNo, CmsSettingsOptions options, string? basePath = null)
    {
        if (data.ListTemplate is not null)
        {
            // Asks for up to 6 page buttons. Each entry is either "..." or a page number in text.
            var buttons = PartService.GeneratePagerButtons(data.TotalPageCount, pageNo, 6);

            ListPager pager = new()
            {
                PrevUrl = pageNo > 1 ? PublishHelper.CreatePartAccessPath(data.ListRouter, data.Id, options, languageId, pageNo - 1) : "",
                NextUrl = pageNo < data.TotalPageCount ? PublishHelper.CreatePartAccessPath(data.ListRouter, data.Id, options, languageId, pageNo + 1) : "",
                NumList = [.. buttons.Select(item =>
                {
                    // The "..." gap maps to 0, which gives it an empty Url and never marks it
                    // current. Any other entry must parse as an integer, or int.Parse throws.
                    var pageNum = item == "..." ? 0 : int.Parse(item);
                    return new ListPagerNum 
                    { 
                        NO = item, 
                        Url = pageNum == 0 ? "" : PublishHelper.CreatePartAccessPath(data.ListRouter, data.Id, options, languageId, pageNum),
                        IsCurrent = pageNo == pageNum 
                    };
                })]
            };

            ListPageModel model = new()
            {
                BasePath = basePath ?? "",
                PartId = data.Id,
                Title = PublishHelper.GetLangColumnValue(data, nameof(Part.Title), languageId)?.ToString() ?? data.Title,
                Keywords = PublishHelper.GetLangColumnValue(data, nameof(Part.SeoKeywords), languageId)?.ToString() ?? data.SeoKeywords,
                Desc = PublishHelper.GetLangColumnValue(data, nameof(Part.SeoDesc), languageId)?.ToString() ?? data.SeoDesc,
                Content = PublishHelper.GetLangColumnValue(data, nameof(Part.Content), languageId)?.ToString() ?? data.Content ?? "",
                Lang = "cn",
                PagePath = PublishHelper.GetLangColumnValue(data, nameof(Part.ListUrl), languageId)?.ToString() ?? data.ListUrl ?? "",
                LangId = languageId,
                PageSize = data.PageSize,
                PageNo = pageNo,
                IsHome = data.IsHome,
                Pager = pager
            };
            return await ViewTemplateHelper.Render(data.ListTemplate, model, options);
        }
        return null;
    }

    /// <summary>
    /// Checks the content service name and list template, and builds the service before entering
    /// the gated unit, so setup failures throw immediately.
    /// </summary>
    protected async Task PublishPartList(PublishPartBo data, int languageId, CmsSettingsOptions options)
    {
        if (string.IsNullOrEmpty(data.ContentPublishService))
        {
            throw new Exception($"发布栏目【id:{data.Id}】列表的时候，未找到关联的内容发布服务！");
        }
        if (string.IsNullOrEmpty(data.ListTemplate))
        {
            throw new Exception($"发布栏目【id:{data.Id}】列表的时候未找到模版配置");
        }

        IContentPublishService? contentPublishService = CreateContentPublishService(data.ContentPublishService);
        if (contentPublishService is null)
        {
            throw new Exception($"发布栏目【id:{data.Id}】列表的时候，创建内容发布服务失败！");
        }

        await PublishGate.RunUnitAsync($"栏目{data.Id}列表", async () =>
        {
            // 统计计算分页信息
            data.TotalRecCount = await contentPublishService.GetTotalRecCount(data);
            // Rounds up and keeps at least one page. For example, 25 records at PageSize 10 gives
            // ceil(2.5) = 3 pages, and 0 records gives max(0, 1) = 1, so an empty list still
            // publishes page 1.
            data.TotalPageCount = (int)Math.Max(Math.Ceiling(data.TotalRecCount / (float)data.PageSize), 1);

            var db = DbClient;
            int pageNo = 1;
            while (pageNo <= data.TotalPageCount)
            {
                // Each page has its own try. A failing page is reported with its number and the
                // loop still goes on to the next page.
                try
                {
                    var content = await RenderPartList(data, languageId, pageNo, options);
                    if (string.IsNullOrEmpty(content))
                    {
                        // 内容为空，跳过本页发布
                        PublishReport.Skip();
                    }
                    else 
                    {
                        string accessPath = PublishHelper.CreatePartAccessPath(data.ListRouter, data.Id, options, languageId, pageNo);
                        // Only page 1's address is recorded as the section's list url, together
                        // with a fresh PublishTime.
                        if (pageNo == 1)
                        {
                            string absAccessPath = (options.RoutePrefix + accessPath).ToWebAccessPath();
                            (var instance, string fieldName) = PublishHelper.SetLangColumnValue(new Part(), nameof(Part.ListUrl), languageId, absAccessPath);
                            instance.PublishTime = DateTime.Now;

                            await db.Updateable(instance)
                                .UpdateColumns([fieldName, nameof(Part.PublishTime), nameof(Part.UpdatedAt)])
                                .Where(item => item.Id == data.Id)
                                .ExecuteCommandAsync();
                        }

                        await PublishHelper.PublishStaticContent(accessPath, content, options);
                        PublishReport.Ok();
                    }
                }
                catch (Exception e)
                {
                    PublishReport.Fail($"栏目{data.Id}列表第{pageNo}页", e);
                }
                pageNo++;
            }
        });
    }
    #endregion

    #region 发布栏目（封面、列表）
    /// <summary>
    /// With no templateType, the page kinds to publish depend on which templates the section has.
    /// With isCompulsion false, only sections never published or updated since their last publish
    /// are picked up.
    /// </summary>
    public async Task PublishPart(
        long? partId = null,
        PartTemplateTypeEnum? templateType = null,
        CmsSettingsOptions? options = null,
        bool isCompulsion = false)
    {
        options ??= MkApp.GetOptions<CmsSettingsOptions>();
        // Only language id 0 is published here.
        List<int> languageIdList = [0];

        var partList = await DbClient.Queryable<Part>()
            .OrderBy(data => data.SortNo)
            .LeftJoin<PartType>((p, t) => p.CmsPartTypeId == t.Id)
            .OrderBy((p, t) => p.Id)
            .Where((p, t) => p.CmsPartTypeId != 1 && p.CmsPartTypeId != 3)
            // 当不强制发布时，仅查询内容有更新过的
            .WhereIF(!isCompulsion, (p, t) => SqlFunc.IsNullOrEmpty(p.PublishTime) || p.UpdatedAt > p.PublishTime)
            .WhereIF(partId.HasValue, (p, t) => p.Id == partId)
            .Select((p, t) => new PublishPartBo
            {
                PartTypeDesc = t.Desc,
                ContentPublishService = t.ContentPublishService
            }, true)
            .ToListAsync();

        // All sections and languages run concurrently. If any task faults, for example a forced
        // COVER on a section without a cover template, the whole call throws after the other tasks
        // finish.
        await Task.WhenAll(partList.Select(partBo =>
            Task.WhenAll(languageIdList.Select(languageId => 
            {
                switch (templateType)
                {
                    case PartTemplateTypeEnum.COVER:
                        return PublishPartCover(partBo, languageId, options);
                    case PartTemplateTypeEnum.LIST:
                        return PublishPartList(partBo, languageId, options);
                    default:
                        // For example, a section with only a list template publishes just its
                        // list, and one with both runs cover and list together on the same
                        // PublishPartBo.
                        if (string.IsNullOrEmpty(partBo.CoverTemplate) && string.IsNullOrEmpty(partBo.ListTemplate))
                        {
                            return Task.CompletedTask;
                        }
                        else if (string.IsNullOrEmpty(partBo.CoverTemplate))
                        {
                            return PublishPartList(partBo, languageId, options);
                        }
                        else if (string.IsNullOrEmpty(partBo.ListTemplate))
                        {
                            return PublishPartCover(partBo, languageId, options);
                        }
                        else
                        {
                            return Task.WhenAll(
                                PublishPartCover(partBo, languageId, options),
                                PublishPartList(partBo, languageId, options));
                        }
                }
            }))));
    }
    #endregion

    #region 发布栏目内容详情页
    /// <summary>
    /// Delegates detail rendering to the section's content service, throwing when the type name is
    /// empty or cannot be turned into a service.
    /// </summary>
    public async ValueTask<string?> RenderContent(PublishPartBo data, int languageId, long contentId, CmsSettingsOptions options, string? basePath = null)
    {
        IContentPublishService? contentPublishService = string.IsNullOrEmpty(data.ContentPublishService) ? null
            : CreateContentPublishService(data.ContentPublishService);

        if (contentPublishService is null)
        {
            throw new Exception("创建内容发布服务失败！");
        }

        return await contentPublishService.RenderContent(data, languageId, contentId, options, basePath);
    }

    /// <summary>
    /// Publishes every content item of the section when contentId is null, passing isCompulsion,
    /// and otherwise publishes just that one item.
    /// </summary>
    public async Task PublishContent(PublishPartBo data, int languageId, CmsSettingsOptions options, long? contentId, bool isCompulsion = false)
    {
        IContentPublishService? contentPublishService = string.IsNullOrEmpty(data.ContentPublishService) ? null
            : CreateContentPublishService(data.ContentPublishService);

        if (contentPublishService is null)
        {
            throw new Exception($"发布栏目内容的时候，创建内容发布服务失败！");
        }

        if (contentId.HasValue == false)
        {
            await contentPublishService.PublishContent(data, languageId, options, isCompulsion);
        }
        else 
        {
            await contentPublishService.PublishContent(data, languageId, contentId.Value, options);
        }
    }

    /// <summary>
    /// Only sections whose part type names a content service and that have a content template are
    /// published, always with language id 0, all concurrently.
    /// </summary>
    public async Task PublishContent(long? partId, long? contentId,
        CmsSettingsOptions? options, bool isCompulsion = false)
    {
        options ??= MkApp.GetOptions<CmsSettingsOptions>();

        var partList = await DbClient.Queryable<Part>()
            .OrderBy(data => data.SortNo)
            .LeftJoin<PartType>((p, t) => p.CmsPartTypeId == t.Id)
            .OrderBy((p, t) => p.Id)
            .Where((p, t) => p.CmsPartTypeId != 1 && p.CmsPartTypeId != 3)
            .WhereIF(partId.HasValue, (p, t) => p.Id == partId)
            .Where((p, t) => !SqlFunc.IsNullOrEmpty(t.ContentPublishService))
            .Select((p, t) => new PublishPartBo
            {
                PartTypeDesc = t.Desc,
                ContentPublishService = t.ContentPublishService
            }, true)
            .ToListAsync();

        await Task.WhenAll(partList.Where(partBo => !string.IsNullOrEmpty(partBo.ContentTemplate))
            .Select(partBo => PublishContent(partBo, 0, options, contentId, isCompulsion)));
    }
    #endregion

    #region 发布栏目资源
    /// <summary>
    /// Copies the current skin's folder from the template directory into the publish directory
    /// synchronously and returns an already completed task.
    /// </summary>
    public Task PublishAssets()
    {
        var options = MkApp.GetOptions<CmsSettingsOptions>();
        var srcPath = Path.Combine(MkApp.GetResourcePath(options.TemplateDir), options.SkinName);
        var distPath = Path.Combine(MkApp.GetResourcePath(options.PublishDirName), options.SkinName);
        ViewTemplateHelper.CopyAssets(srcPath, distPath);
        return Task.CompletedTask;
    }
    #endregion

    #region 发布栏目动态内容页
    /// <summary>
    /// Looks up the given section only if its part type names a content service. When no row
    /// matches, nothing is published.
    /// </summary>
    public async Task PublishDynamicContent(
        long partId, long contentId, 
        CmsSettingsOptions? options)
    {
        options ??= MkApp.GetOptions<CmsSettingsOptions>();

        var partList = await DbClient.Queryable<Part>()
            .OrderBy(data => data.SortNo)
            .LeftJoin<PartType>((p, t) => p.CmsPartTypeId == t.Id)
            .OrderBy((p, t) => p.Id)
            .Where((p, t) => p.CmsPartTypeId != 1 && p.CmsPartTypeId != 3)
            .Where(p => p.Id == partId)
            .Where((p, t) => !SqlFunc.IsNullOrEmpty(t.ContentPublishService))
            .Select((p, t) => new PublishPartBo
            {
                PartTypeDesc = t.Desc,
                ContentPublishService = t.ContentPublishService
            }, true)
            .ToListAsync();

        await Task.WhenAll(partList.Select(async partBo =>
        {
            IContentPublishService? contentPublishService = string.IsNullOrEmpty(partBo.ContentPublishService) ? null
                : CreateContentPublishService(partBo.ContentPublishService);

            if (contentPublishService is null)
            {
                throw new Exception($"发布内容的时候，创建内容发布服务失败！");
            }

            // Dynamic publishing of one content item is left entirely to the section's content
            // service.
            await contentPublishService.DynamicPublishContent(partBo, contentId, options);
        }));
    }
    #endregion
}
