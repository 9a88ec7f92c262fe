// Stand-in for the SqlSugar ORM: reads an entity's table and columns from its attributes.
using System.Collections.Concurrent;
using System.Globalization;
using System.Reflection;

namespace SqlSugar;

internal sealed record ColumnInfo(PropertyInfo Property, string Name, SugarColumn? Attribute)
{
    public bool IsPrimaryKey => Attribute?.IsPrimaryKey == true;
    public bool IsIdentity => Attribute?.IsIdentity == true;
}

internal sealed class EntityInfo
{
    private static readonly ConcurrentDictionary<Type, EntityInfo> Cache = new();

    public required string TableName { get; init; }
    public required List<ColumnInfo> Columns { get; init; }

    public static EntityInfo Of(Type type) => Cache.GetOrAdd(type, t => new EntityInfo
    {
        TableName = t.GetCustomAttribute<SugarTable>(true)?.TableName is { Length: > 0 } name ? name : t.Name,
        Columns = Properties(t).Values
            .Where(p => p.CanRead && p.CanWrite && IsScalar(p.PropertyType)
                        && p.GetCustomAttribute<Navigate>() is null
                        && p.GetCustomAttribute<SugarColumn>(true)?.IsIgnore != true)
            .Select(p => p.GetCustomAttribute<SugarColumn>(true) is var a && a?.ColumnName is { Length: > 0 } c
                ? new ColumnInfo(p, c, a)
                : new ColumnInfo(p, p.Name, a))
            .ToList()
    });

    public ColumnInfo? Find(string propertyName) =>
        Columns.FirstOrDefault(c => c.Property.Name == propertyName)
        ?? Columns.FirstOrDefault(c => string.Equals(c.Name, propertyName, StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// Only the first primary key column is used, unlike SqlSugar, which matches on every column of
    /// a composite key.
    /// </summary>
    public ColumnInfo Key => Columns.FirstOrDefault(c => c.IsPrimaryKey)
                             ?? throw new InvalidOperationException($"{TableName} has no primary key");

    /// <summary>Public instance properties by name; where a property hides another, the most derived one.</summary>
    public static Dictionary<string, PropertyInfo> Properties(Type type)
    {
        var result = new Dictionary<string, PropertyInfo>();
        foreach (var p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
        {
            if (p.GetIndexParameters().Length > 0) continue;
            if (!result.TryGetValue(p.Name, out var seen) || p.DeclaringType!.IsSubclassOf(seen.DeclaringType!))
                result[p.Name] = p;
        }
        return result;
    }

    private static bool IsScalar(Type t)
    {
        t = Nullable.GetUnderlyingType(t) ?? t;
        return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime)
               || t == typeof(DateTimeOffset) || t == typeof(Guid) || t == typeof(byte[]) || t == typeof(TimeSpan);
    }

    /// <summary>Turns a value read from the database into a value of the property's type.</summary>
    public static object? ToClr(object? value, Type target)
    {
        if (value is null || value is DBNull) return null;
        var t = Nullable.GetUnderlyingType(target) ?? target;
        if (t.IsInstanceOfType(value)) return value;
        if (t.IsEnum) return Enum.ToObject(t, Convert.ToInt64(value, CultureInfo.InvariantCulture));
        if (t == typeof(Guid)) return Guid.Parse(value.ToString()!);
        return Convert.ChangeType(value, t, CultureInfo.InvariantCulture);
    }

    /// <summary>Turns a value into one that is sent as a parameter.</summary>
    public static object ToDb(object? value) => value switch
    {
        null => DBNull.Value,
        Enum e => Convert.ToInt64(e, CultureInfo.InvariantCulture),
        _ => value
    };
}
