/*
 * Part extended with a publish service string, a type description defaulting to empty, and two
 * totals defaulting to zero.
 */
using BelraNo.Cms.Data.Entity;

namespace BelraNo.Cms.Publish.Bo;

public class PublishPartBo : Part
{

    public string ContentPublishService { get; set; }//发布内容id

    public string PartTypeDesc { get; set; } = string.Empty;//栏目类型描述

    public int TotalRecCount { get; set; } = 0;//生成记录总行数

    public int TotalPageCount { get; set; } = 0;//生成列表页面总数
}
