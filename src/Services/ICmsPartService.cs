using System.Collections.Generic;
using BelraNo.Cms.Data.Dtos;

namespace BelraNo.Cms.Services;

/// <summary>
/// 栏目服务
/// </summary>
public interface ICmsPartService
{
    /// <summary>
    /// 获取栏目列表
    /// </summary>
    /// <param name="languageId">语言ID</param>
    public List<CmsPartDto> GetPartList(int languageId);

    /// <summary>
    /// 获取栏目列表 - 根据父栏目ID
    /// </summary>
    /// <param name="languageId">语言ID</param>
    /// <param name="id">父栏目ID</param>
    /// <returns>栏目列表</returns>
    public List<CmsPartDto> GetPartListByParentId(int languageId, long id);

    /// <summary>
    /// 获取栏目列表 - 根据栏目类型
    /// </summary>
    /// <param name="languageId">语言ID</param>
    /// <param name="id">栏目类型 1封面 2目录 3列表 4单页</param>
    /// <returns>栏目列表</returns>
    public List<CmsPartDto> GetPartListByTypeId(int languageId, long id);

    /// <summary>
    /// 获取一个栏目信息
    /// </summary>
    /// <param name="languageId">语言ID</param>
    /// <param name="id">栏目ID</param>
    /// <returns>栏目信息</returns>
    public CmsPartDto GetPartInfoById(int languageId, long id);

    /// <summary>
    /// 获取栏目菜单 - 以选项方式输出，根节点为0
    /// </summary>
    /// <param name="languageId">语言ID</param>
    /// <param name="rootValue">根节点值</param>
    /// <returns>栏目树形菜单</returns>
    public List<CmsPartMenuDto> GetPartMenu(int languageId, object rootValue = null);

    /// <summary>
    /// 获取栏目菜单 - 以选项方式输出，根节点为0
    /// </summary>
    /// <param name="languageId">语言ID</param>
    /// <returns>栏目树形菜单</returns>
    public List<CmsPartMenuDto> GetPartMenu(int languageId);

    /// <summary>
    /// 获取栏目导航
    /// </summary>
    /// <param name="languageId">语言ID</param>
    /// <param name="partId">栏目ID</param>
    /// <param name="excludeSelf">排除自身</param>
    public List<CmsPartDto> GetPartNavigate(int languageId, long partId, bool excludeSelf = true);

    /// <summary>
    /// 生成分页按钮
    /// </summary>
    /// <param name="totalPages">总页数</param>
    /// <param name="currentPage">当前页数</param>
    /// <param name="maxButtons">要显示的最大按钮数量</param>
    /// <returns>页码数组</returns>
    string[] GeneratePagerButtons(int totalPages, int currentPage, int maxButtons = 6);
}
