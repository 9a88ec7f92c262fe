/*
 * Publishes a part's articles as static HTML files, and moves drafts into published rows.
 * Rendering fills an ArticlePageModel from an article and passes it, with the part's
 * ContentTemplate, to ViewTemplateHelper. Publishing one article does several steps: it computes
 * the page path, stores that path in the language-specific Url column and opens a PublishGate
 * unit. Inside the unit it renders the page, updates the row and writes the file within one
 * database transaction, and the outcome is counted in PublishReport. The bulk overload reads the
 * pending articles under one gate permit, releases it, and then starts one gated unit per article.
 * DynamicPublishContent copies a draft onto its published row and renders nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using BelraNo.Cms.ContentMan.Publish.Supports;
using BelraNo.Cms.Data.Entity;
using BelraNo.Cms.Publish;
using BelraNo.Cms.Publish.Bo;
using BelraNo.Cms.ViewTemplate;
using BelraNo.Cms.ViewTemplate.Models;
using BelraNo.FriendlyException;
using SqlSugar;

namespace BelraNo.Cms.ContentMan.Publish;

/// <summary>
/// DbClient is evaluated on each access. The transactional methods keep it in a local db, so begin,
/// the commands, commit and rollback all go through the same reference.
/// </summary>
public class ArticleContentPublishService : IContentPublishService
{
    /// <summary>
    /// 获取数据库
    /// </summary>
    protected static ISqlSugarClient DbClient => MkApp.GetRequiredService<SqlSugarClient>();

    /// <summary>
    /// 获取总记录数
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public async Task<int> GetTotalRecCount(PublishPartBo data)
    {
        // Counts only this part's articles with IsDraft 0, so drafts never add to the total.
        return await DbClient.Queryable<Article>()
            .Where(a => a.CmsPartId == data.Id && a.IsDraft == 0)
            .CountAsync();
    }

    /// <summary>
    /// 渲染模版文件成HTML,返回页面内容
    /// </summary>
    /// <param name="data"></param>
    /// <param name="languageId"></param>
    /// <param name="content"></param>
    /// <param name="options">配置信息</param>
    /// <param name="basePath">当前应用部署虚拟目录</param>
    /// <returns>渲染后的页面内容</returns>
    public async ValueTask<string> RenderContent(PublishPartBo data, int languageId, IContentBo content, CmsSettingsOptions options, string basePath = null)
    {
        // 发布文件
        if (data.ContentTemplate != null)
        {
            // 当模板文件存在
            var viewPath = data.ContentTemplate;
            // 模板实例
            var renderParam = new ArticlePageModel
            {
                BasePath = basePath ?? "",
                
                ArticleId = content.Id,
                PartId = data.Id,
                
                Title = content.Title,
                Keywords = content.SeoKeywords ?? "",
                Desc = content.SeoDesc ?? "",
                Content = content.Content ?? "",

                ReleaseDate = content.ReleaseDate ?? DateTime.MinValue,
                PagePath = content.Url ?? "",
                //默认语言为cn
                Lang = "cn",
                LangId = languageId
            };
            // 渲染视图并返回结果
            return await ViewTemplateHelper.Render(viewPath, renderParam, options);
        }

        // Returns null when the part has no content template. The publishing overload treats a
        // null or empty render as a failure.
        return null;
    }

    /// <summary>
    /// 渲染模版文件成HTML,返回页面内容
    /// </summary>
    /// <param name="data"></param>
    /// <param name="languageId"></param>
    /// <param name="contentId"></param>
    /// <param name="options">配置信息</param>
    /// <param name="basePath">当前应用部署虚拟目录</param>
    /// <returns>渲染后的页面内容</returns>
    public async ValueTask<string> RenderContent(PublishPartBo data, int languageId, long contentId, CmsSettingsOptions options, string basePath = null)
    {
        // 发布文件
        if (data.ContentTemplate != null)
        {
            // 获取当前文章
            var content = await DbClient.Queryable<Article>()
                .Where(a => a.CmsPartId == data.Id)
                .Where(a => a.Id == contentId)
                .Select<ArticleContentBo>()
                .OrderBy(a => a.Id, OrderByType.Desc)
                .FirstAsync();
            // There is no IsDraft filter here, so a draft in this part is rendered too. An id that
            // belongs to another part matches nothing and is rejected.
            if (content == null)
            {
                throw Oops.Bah("当前栏目下未找到该文章！");
            }

            // 当模板文件存在
            var viewPath = data.ContentTemplate;
            // 模板实例
            var renderParam = new ArticlePageModel
            {
                BasePath = basePath ?? "",
                
                ArticleId = content.Id,
                PartId = data.Id,
                
                Title = content.Title,
                Keywords = content.SeoKeywords ?? "",
                Desc = content.SeoDesc ?? "",
                Content = content.Content ?? "",

                ReleaseDate = content.ReleaseDate ?? DateTime.MinValue,
                PagePath = content.Url ?? "",
                //默认语言为cn
                Lang = "cn",
                LangId = languageId
            };
            // 渲染视图并返回结果

            return await ViewTemplateHelper.Render(viewPath, renderParam, options);
        }

        return null;
    }

    /// <summary>
    /// 发布指定文章
    /// </summary>
    /// <param name="data">父栏目</param>
    /// <param name="languageId"></param>
    /// <param name="contentBo">文章业务对象</param>
    /// <param name="options">配置信息</param>
    public async Task PublishContent(PublishPartBo data, int languageId, IContentBo contentBo, CmsSettingsOptions options)
    {
        // This check runs before the gate, so this plain Exception reaches the caller instead of
        // being recorded in PublishReport.
        if (string.IsNullOrEmpty(data.ContentTemplate))
        {
            throw new Exception("发布内容页面的时候未找到模版配置");
        }

        // For example, ContentRouter "news/{{pid}}/{{cid}}.html" has both placeholders replaced by
        // ToMD5Encrypt values and gains a leading "/". The file is written at that relative path,
        // while the Url column stores it prefixed with options.RoutePrefix and passed through
        // ToWebAccessPath.
        var accessPath = PublishHelper.CreateContentAccessPath(data.ContentRouter, data.Id, contentBo.Id, options,
            languageId);
        // 仅仅为了生成静态页面，做一个接口绝对地址
        var absAccessPath = (options.RoutePrefix + accessPath).ToWebAccessPath();

        // 处理URL地址写入属性
        var (instance, fieldName) =
            PublishHelper.SetLangColumnValue(
                new Article(),
                "Url",
                languageId,
                absAccessPath);

        // 设置发布时间为当前时间
        instance.PublishTime = DateTime.Now;
        // IsDraft is cleared so the row counts as published for GetTotalRecCount and the bulk
        // query. Only the columns named in UpdateColumns are written from this new Article; for
        // example, languageId 2 gives fieldName "Url2".
        instance.IsDraft = 0;

        // 资源门：触发发布前全量渲染并发会把进程内存顶爆（OOM），限制同一时刻进入该段的任务数
        await PublishGate.RunUnitAsync($"文章{contentBo.Id}", async () =>
            {
                // 模板实例
                var content = await RenderContent(data, languageId, contentBo, options);
                // A null or empty render throws inside the unit, so RunUnitAsync records it in
                // PublishReport and the row stays unchanged. The caller's await still completes
                // normally.
                if (string.IsNullOrEmpty(content))
                {
                    throw Oops.Bah("栏目内容生成失败");
                }

                // 更新文章URL路径以及发布时间
                var db = DbClient;
                try
                {
                    // The row update and the file write share one transaction. If writing the file
                    // fails, the Url and PublishTime change is rolled back, so the row is not
                    // marked published for a page that was never written.
                    await db.Ado.BeginTranAsync();
                    await db.Updateable(instance)
                        .UpdateColumns(fieldName, "PublishTime", "UpdatedAt", "IsDraft")
                        .Where(item => item.Id == contentBo.Id)
                        .ExecuteCommandAsync();
                    await PublishHelper.PublishStaticContent(accessPath, content, options);
                    await db.Ado.CommitTranAsync();
                    // Success is counted only after the commit. Failures are counted by
                    // RunUnitAsync after the rethrow below.
                    PublishReport.Ok();
                }
                catch
                {
                    await db.Ado.RollbackTranAsync();
                    // Rethrowing after the rollback lets RunUnitAsync record the failure under the
                    // label "文章{id}".
                    throw;
                }
            }
        );
    }

    /// <summary>
    /// 发布指定文章
    /// </summary>
    /// <param name="data">父栏目</param>
    /// <param name="languageId"></param>
    /// <param name="contentId">文章ID</param>
    /// <param name="options">配置信息</param>
    public async Task PublishContent(PublishPartBo data, int languageId, long contentId, CmsSettingsOptions options)
    {
        // The article is looked up by id within this part. If no article matches, nothing
        // happens.
        var articleBo = await DbClient.Queryable<Article>()
            .Where(a => a.Id == contentId && a.CmsPartId == data.Id)
            .Select<ArticleContentBo>()
            .FirstAsync();
        if (articleBo != null)
        {
            // The template is checked here as well, so a missing template raises Oops.Bah rather
            // than the plain Exception the called overload throws.
            if (string.IsNullOrEmpty(data.ContentTemplate))
            {
                throw Oops.Bah("发布内容页面的时候未找到模版配置");
            }

            await PublishContent(data, languageId, articleBo, options);
        }
    }

    /// <summary>
    /// 发布文章
    /// </summary>
    /// <param name="data">父栏目</param>
    /// <param name="languageId"></param>
    /// <param name="options">配置信息</param>
    /// <param name="isCompulsion">是否强制重新发布</param>
    public async Task PublishContent(PublishPartBo data, int languageId, CmsSettingsOptions options,
        bool isCompulsion = false)
    {
        // 查找所有文章列表
        var contents = new List<ArticleContentBo>();

        // 发布前读一遍数据
        await PublishGate.RunAsync(async () =>
        {
            // Drafts (IsDraft 1) are left to DynamicPublishContent.
            // Unless isCompulsion is set, only articles that were never published or were edited
            // afterwards are picked. For example, PublishTime 10:00 with UpdatedAt 10:05 is
            // republished. This read holds one gate permit and releases it before the per-article
            // units are started. Starting the units inside this callback would nest gate waits,
            // which would hang when the limit is 1.
            var listPageSql = DbClient.Queryable<Article>()
                .Where(a => a.CmsPartId == data.Id && a.IsDraft == 0)
                .WhereIF(!isCompulsion,
                    a => SqlFunc.IsNullOrEmpty(a.PublishTime) || a.UpdatedAt > a.PublishTime)
                .Select<ArticleContentBo>();
            // Newest ids come first, so per-article tasks are started in descending id order.
            // Their completion order is not fixed.
            contents = await listPageSql.OrderBy(a => a.Id, OrderByType.Desc).ToListAsync();
        });

        // 存在文章
        if (contents is { Count: > 0 })
        {
            // 判断当前类型配置的发布模板是否非空
            if (string.IsNullOrEmpty(data.ContentTemplate))
            {
                // The template is checked only when there is something to publish, so a part with
                // no pending articles and no template returns quietly. WhenAll below can fault
                // only on errors outside a gated unit, because each unit records its own failure.
                throw Oops.Bah("发布内容页面的时候未找到模版配置");
            }

            // 循环文章进行更新
            await Task.WhenAll(contents
                .Select(item => PublishContent(data, languageId, item, options))
                .ToList());
        }
    }

    /// <summary>
    /// 动态发布内容
    /// </summary>
    /// <param name="data">栏目业务对象</param>
    /// <param name="contentId">文章业务对象</param>
    /// <param name="options">配置信息</param>
    public Task DynamicPublishContent(PublishPartBo data, long contentId, CmsSettingsOptions options)
    {
        // This method runs synchronously and returns a completed Task, so its exceptions are
        // thrown at the call itself rather than through the Task.
        var db = DbClient;
        // 获取草稿对象
        var draftModel = db.Queryable<Article>()
            .Where(a => a.Id == contentId && a.CmsPartId == data.Id && a.IsDraft == 1)
            .First();
        // Only a row in this part with IsDraft 1 qualifies. It is read before the transaction
        // starts.
        if (draftModel == null)
        {
            throw Oops.Bah("草稿不见了！");
        }

        db.Ado.BeginTran();
        // A draft links to its published row through CmsArticleId. A missing link, or a link to a
        // row that no longer exists, takes the insert path.
        try
        {
            // 获取真实文章ID
            var articleId = draftModel.CmsArticleId;
            // 如果文章Url发布记录为空，或者发布记录不存在则进行发布动作
            if (!articleId.HasValue || !db.Queryable<Article>().Any(a => a.Id == articleId.Value))
            {
                // The draft is inserted as a new non-draft row. Its new identity is then stored in
                // the draft's CmsArticleId, so the next publish takes the update branch.
                draftModel.IsDraft = 0;
                
                // 非子模型进行文章发布
                var publishId =
                    db.Insertable(draftModel)
                        .ExecuteReturnBigIdentity(); // 新增并返回自增主键值
                if (publishId == 0)
                {
                    throw Oops.Bah("创建发布文章失败");
                }

                // 发布到真实文章
                if (db.Updateable<Article>()
                        .Where(a => a.Id == contentId)
                        .SetColumns(a => a.CmsArticleId == publishId)
                        .ExecuteCommand() != 1)
                {
                    // The update must touch exactly one draft row; any other count rolls back the
                    // insert.
                    throw Oops.Bah("修改草稿状态失败");
                }
            }
            else
            {
                draftModel.IsDraft = 0;
                // 如果存在真实文章则重新覆盖
                draftModel.Id = articleId.Value;
                // The published row is overwritten with every column of the draft. The Id is
                // switched to the published id and CmsArticleId is cleared on that row.
                draftModel.CmsArticleId = null;

                // 编辑
                if (db.Updateable(draftModel).ExecuteCommand() != 1)
                {
                    throw Oops.Bah("发布文章修改失败");
                }
            }

            // 提交事务
            db.Ado.CommitTran();
        }
        catch (AppFriendlyException appFriendlyException)
        {
            db.Ado.RollbackTran();
            // Friendly errors are rolled back and rethrown as a new Oops.Bah with the same
            // message. Any other exception is rethrown unchanged after the rollback.
            throw Oops.Bah(appFriendlyException.Message);
        }
        catch (Exception)
        {
            // 回滚
            db.Ado.RollbackTran();
            throw;
        }

        return Task.CompletedTask;
    }
}
