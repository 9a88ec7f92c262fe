/*
 * Seeds the part-type table during migration. If the table named by PartType's SugarTable
 * attribute is missing, it is created and three fixed rows are inserted with ids 1 to 3, before
 * the base migration runs.
 */
using System.Reflection;
using BelraNo.Database.Migration;
using SqlSugar;
using PartType = BelraNo.Cms.Data.Entity.PartType;

namespace BelraNo.Cms;

[AppModuleName("CMS 内容管理系统")]
public class DatabaseMigrationService : AbsDatabaseMigrationService
{
    public override Task Handle(ISqlSugarClient db)
    {
        //文章类别初始化
        var sugarTable = typeof(PartType).GetCustomAttribute<SugarTable>();
        // Without the attribute there is no table name to check, so seeding is skipped.
        if (sugarTable is not null)
        {
            var isTable = db.DbMaintenance.IsAnyTable(sugarTable.TableName);
            if (!isTable)
            {
                db.CodeFirst.InitTables(typeof(PartType));
                // OffIdentity inserts the given ids instead of generated ones. A table that
                // already exists is never reseeded, even if it is empty.
                db.Insertable(new List<PartType>()
                {
                    new PartType()
                    {
                        Id = 1,
                        Desc = "外链菜单"
                    },
                    new PartType
                    {
                        Id = 2,
                        Desc = "图文",
                        ContentPublishService =
                            "BelraNo.Cms.ContentMan.Publish.ArticleContentPublishService"
                    },
                    new PartType()
                    {
                        Id = 3,
                        Desc = "菜单",
                    }
                }).OffIdentity().ExecuteCommand();
            }
        }

        // The part type table is created just before its seed on a first run; the base migration
        // then creates the tables that are still missing.
        return base.Handle(db);
    }
}
