// Stand-in for the maker's framework: the data-view base types and markers, the migration base and
// the management system's entities. The maker's data-view engine that reads the markers is not rebuilt.
using System.Reflection;
using SqlSugar;

namespace BelraNo.Dataview
{
    /// <summary>The columns every table has.</summary>
    public abstract class BaseEntity
    {
        [SugarColumn(ColumnName = "id", IsPrimaryKey = true, IsIdentity = true)]
        public long Id { get; set; }

        [SugarColumn(ColumnName = "updated_at", IsNullable = true)]
        public DateTime? UpdatedAt { get; set; } = DateTime.Now;

        [SugarColumn(ColumnName = "modifier", IsNullable = true)]
        public long? Modifier { get; set; }
    }

    public enum YesOrNoEnum
    {
        NO = 0,
        YES = 1
    }

    /// <summary>A table whose rows are sorted by their sort number.</summary>
    public interface IDataSortFilter;

    /// <summary>A table that the host filters to its valid rows.</summary>
    public interface IValidDataFilter
    {
        YesOrNoEnum Valid { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class DataviewAttribute : Attribute
    {
        public string Title { get; set; } = string.Empty;
        public string Alias { get; set; } = string.Empty;
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class LeftJoinAttribute : Attribute
    {
        public string Expr { get; set; } = string.Empty;
        public string Alias { get; set; } = string.Empty;
        public Type? Type { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class LeftJoinAttribute<T> : LeftJoinAttribute;

    [AttributeUsage(AttributeTargets.Property)]
    public class JoinColumnAttribute : Attribute
    {
        public string Name { get; set; } = string.Empty;
        public string Alias { get; set; } = string.Empty;
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public class CascadeSaveAttribute : Attribute
    {
        public string? Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public class CascadeDeleteAttribute : Attribute
    {
        public string? Name { get; set; }
    }
}

namespace BelraNo.Database.Migration
{
    /// <summary>A module's migration: creates the tables of the entities in its assembly that carry their own SugarTable.</summary>
    public abstract class AbsDatabaseMigrationService
    {
        public virtual Task Handle(ISqlSugarClient db)
        {
            db.CodeFirst.InitTables(GetType().Assembly.GetTypes()
                .Where(t => t.IsClass && !t.IsAbstract && t.GetCustomAttribute<SugarTable>(false) is not null)
                .ToArray());
            return Task.CompletedTask;
        }
    }
}

namespace BelraNo.Ms.Data.Entitys
{
    using BelraNo.Dataview;

    /// <summary>The management system's account.</summary>
    [SugarTable("mk_ms_accounts")]
    public class MsAccount : BaseEntity
    {
        [SugarColumn(ColumnName = "account", Length = 50)]
        public string Account { get; set; } = string.Empty;
    }

    /// <summary>The management system's region.</summary>
    [SugarTable("mk_ms_regions")]
    public class RegionEntity : BaseEntity
    {
        [SugarColumn(ColumnName = "province_desc", Length = 50)]
        public string ProvinceDesc { get; set; } = string.Empty;

        [SugarColumn(ColumnName = "city_desc", Length = 50)]
        public string CityDesc { get; set; } = string.Empty;

        [SugarColumn(ColumnName = "district_desc", Length = 50)]
        public string DistrictDesc { get; set; } = string.Empty;

        [SugarColumn(ColumnName = "desc", Length = 50)]
        public string Desc { get; set; } = string.Empty;
    }
}
