/*
 * Provides ad content data access by reusing SqlSugar's SimpleClient over the injected database
 * client.
 */
using BelraNo.Cms.Data.Entity;
using BelraNo.Cms.Services;
using SqlSugar;

namespace CALNELIA.AppCms.Services;

public class AdvertisingServiceImpl : SimpleClient<CmsAdContentEntity>, IAdvertisingService
{
    public AdvertisingServiceImpl(ISqlSugarClient db)
    {
        Context = db;
    }
}
