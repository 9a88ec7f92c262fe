/*
 * Gives the advertising service a SqlSugar repository over AdContent rows.
 */
using BelraNo.Cms.Data.Entity;
using BelraNo.Cms.Services;
using SqlSugar;

namespace BelraNo.AppStatistics.AppCms.Services;

public partial class AdvertisingServiceImpl:SimpleClient<AdContent>,IAdvertisingService
{
    public AdvertisingServiceImpl(ISqlSugarClient db)
    {
        // Inherited SimpleClient queries run against this injected client once Context is set.
        base.Context = db;
    }
}
