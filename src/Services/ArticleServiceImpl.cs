/*
 * Article data access built on SqlSugar's SimpleClient and bound to the injected client. The
 * obsolete paged method passes its arguments unchanged to GetArticleList.
 */
using Mapster;
using BelraNo.Cms.Data.Dtos;
using BelraNo.Cms.Data.Entity;
using SqlSugar;

namespace BelraNo.Cms.Services;

public sealed partial class ArticleServiceImpl : SimpleClient<Article>, ICmsArticleService
{
    public ArticleServiceImpl(SqlSugarClient db)
    {
        // SimpleClient runs its queries through Context, so it must be set here.
        Context = db;
    }
    
    
    [Obsolete("放弃使用的方法")]
    public CmsArticleListDto GetArticleListByParentId(int languageId, long id, int pageSize = 10, int pageNo = 1,
        bool hasTopSort = false, bool hasNewSort = false)
    {
        return GetArticleList(languageId, id, pageSize, pageNo, hasTopSort, hasNewSort);
    }
}
