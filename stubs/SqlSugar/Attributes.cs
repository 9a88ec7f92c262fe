// Stand-in for the SqlSugar ORM: the mapping attributes and enums that the CMS module's entities use.
namespace SqlSugar;

public enum DbType { MySql }

public enum OrderByType { Asc, Desc }

public enum NavigateType { OneToOne, OneToMany, ManyToOne, ManyToMany }

/// <summary>Names the table of an entity.</summary>
[AttributeUsage(AttributeTargets.Class, Inherited = true)]
public class SugarTable : Attribute
{
    public SugarTable() { }
    public SugarTable(string tableName) => TableName = tableName;
    public string TableName { get; set; } = string.Empty;
}

/// <summary>Describes how a property maps to a column.</summary>
[AttributeUsage(AttributeTargets.Property, Inherited = true)]
public class SugarColumn : Attribute
{
    public string? ColumnName { get; set; }
    public string? ColumnDataType { get; set; }
    public int Length { get; set; }
    public bool IsNullable { get; set; }
    public string? ColumnDescription { get; set; }
    public string? DefaultValue { get; set; }
    public bool IsOnlyIgnoreInsert { get; set; }
    public bool IsTreeKey { get; set; }
    public bool IsIgnore { get; set; }
    public bool IsPrimaryKey { get; set; }
    public bool IsIdentity { get; set; }
}

/// <summary>An index created with the table; "{table}" in the name is replaced by the table name.</summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
public class SugarIndex : Attribute
{
    public SugarIndex(string indexName, string fieldName, OrderByType sortType, bool isUnique = false)
    {
        IndexName = indexName;
        FieldName = fieldName;
        SortType = sortType;
        IsUnique = isUnique;
    }
    public string IndexName { get; }
    public string FieldName { get; }
    public OrderByType SortType { get; }
    public bool IsUnique { get; }
}

/// <summary>Marks a navigation property: it is no column.</summary>
[AttributeUsage(AttributeTargets.Property)]
public class Navigate : Attribute
{
    public Navigate(NavigateType navigateType, string name) { NavigateType = navigateType; Name = name; }
    public Navigate(Type mappingType, string typeAId, string typeBId)
    {
        NavigateType = NavigateType.ManyToMany;
        MappingType = mappingType;
        Name = typeAId;
        Name2 = typeBId;
    }
    public NavigateType NavigateType { get; }
    public Type? MappingType { get; }
    public string Name { get; }
    public string? Name2 { get; }
}
