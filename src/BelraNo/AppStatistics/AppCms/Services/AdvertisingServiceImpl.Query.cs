using BelraNo.Cms.ContentMan.Publish.Supports;
using BelraNo.Cms.Data.Dtos;
using BelraNo.Cms.Data.Entity;
using Mapster;

namespace BelraNo.AppStatistics.AppCms.Services;

public partial class AdvertisingServiceImpl
{
    /// <summary>
    /// The adverts of the advert definition with this key, by sort number; language fields fall back
    /// to the default language where empty.
    /// </summary>
    public List<CmsAdContentDto> GetAdvertisingByKey(int languageId, string key) =>
        Context.Queryable<AdContent>().InnerJoin<AdDefine>((c, d) => c.AdDefineId == d.Id)
            .Where((c, d) => d.Key == key)
            .OrderBy(c => c.SortNo).OrderBy(c => c.Id)
            .Select<AdContent>().ToList()
            .Select(c => PublishHelper.SetLangValues(c.Adapt<CmsAdContentDto>(), c, languageId))
            .ToList();
}
