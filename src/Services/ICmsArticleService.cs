using BelraNo.Cms.Data.Dtos;

namespace BelraNo.Cms.Services;

/// <summary>
/// 文章服务
/// </summary>
public interface ICmsArticleService
{
    /// <summary>
    /// 获取文章列表 - 根据父栏目ID
    /// </summary>
    /// <param name="languageId">语言ID</param>
    /// <param name="id">父栏目ID</param>
    /// <param name="pageSize">分页大小</param>
    /// <param name="pageNo">当前页码</param>
    /// <param name="hasTopSort"></param>
    /// <param name="hasNewSort"></param>
    /// <returns></returns>
    [System.Obsolete("放弃使用的方法")]
    public CmsArticleListDto GetArticleListByParentId(int languageId, long id, int pageSize = 10,
        int pageNo = 1, bool hasTopSort = false, bool hasNewSort = false);

    /// <summary>
    /// 获取文章列表 - 根据栏目ID
    /// </summary>
    /// <param name="languageId">语言ID</param>
    /// <param name="id">栏目ID</param>
    /// <param name="pageSize">分页大小</param>
    /// <param name="pageNo">当前页码</param>
    /// <param name="hasTopSort"></param>
    /// <param name="hasNewSort"></param>
    /// <returns></returns>
    public CmsArticleListDto GetArticleList(int languageId, long id, int pageSize = 10, int pageNo = 1, bool hasTopSort = false, bool hasNewSort = false);

    /// <summary>
    /// 获取推荐文章列表
    /// </summary>
    /// <param name="languageId">语言ID</param>
    /// <param name="id">父栏目ID</param>
    /// <param name="pageSize">分页大小</param>
    /// <param name="pageNo">当前页码</param>
    /// <returns></returns>
    public CmsArticleListDto GetTopArticleList(int languageId, long? id, int pageSize = 10,
        int pageNo = 1);

    /// <summary>
    /// 推荐栏目文章
    /// </summary>
    /// <param name="languageId">语言ID</param>
    /// <param name="id">栏目Id</param>
    /// <param name="pageSize">分页大小</param>
    /// <param name="pageNo">当前页码</param>
    public CmsArticleListDto GetPartRecommendArticleList(int languageId, long? id, int pageSize = 10, int pageNo = 1);

    /// <summary>
    /// 获取热门文章列表 
    /// </summary>
    /// <param name="languageId">语言ID</param>
    /// <param name="id">栏目Id</param>
    /// <param name="pageSize">分页大小</param>
    /// <param name="pageNo">当前页码</param>
    public CmsArticleListDto GetHotArticleList(int languageId, long? id, int pageSize = 10, int pageNo = 1);

    /// <summary>
    /// 获取文章信息
    /// </summary>
    /// <param name="languageId">语言ID</param>
    /// <param name="id">ID</param>
    /// <returns></returns>
    public CmsArticleDto GetArticleInfoById(int languageId, long id);

    /// <summary>
    /// 获取最新文章列表
    /// </summary>
    /// <param name="languageId">语言ID</param>
    /// <param name="id">父栏目ID</param>
    /// <param name="pageSize">分页大小</param>
    /// <param name="pageNo">当前页码</param>
    /// <param name="isCategoryPart">是否目录栏目</param>
    /// <returns>返回最新的文章列表数据</returns>
    public CmsArticleListDto GetNewArticleList(int languageId, long? id, int pageSize = 10, int pageNo = 1, bool isCategoryPart = false);
}
