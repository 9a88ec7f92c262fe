// Stand-in for the SqlSugar ORM: the client, its transactions, table maintenance and query filters,
// over MySqlConnector against MySQL or MariaDB.
using System.Linq.Expressions;
using System.Reflection;
using MySqlConnector;

namespace SqlSugar;

public class ConnectionConfig
{
    /// <summary>
    /// Every connection in this stub is a MySqlConnection whatever this holds, unlike SqlSugar,
    /// which picks its database provider from DbType.
    /// </summary>
    public DbType DbType { get; set; }
    public string ConnectionString { get; set; } = string.Empty;
    /// <summary>
    /// RunAsync ignores this: outside a transaction each command opens and disposes its own
    /// connection, as SqlSugar does when it is true, while SqlSugar keeps the connection open when
    /// it is false.
    /// </summary>
    public bool IsAutoCloseConnection { get; set; }
    public ConfigureExternalServices ConfigureExternalServices { get; set; } = new();
}

public class ConfigureExternalServices
{
    public List<SqlFuncExternal> SqlFuncServices { get; set; } = new();
}

/// <summary>A value that an async query fills in (the total of a page query).</summary>
public class RefAsync<T>
{
    public T Value { get; set; } = default!;
    public static implicit operator RefAsync<T>(T value) => new() { Value = value };
    public static implicit operator T(RefAsync<T> value) => value.Value;
}

public interface ISqlSugarClient
{
    ISugarQueryable<T> Queryable<T>();
    IInsertable<T> Insertable<T>(T entity) where T : class, new();
    IInsertable<T> Insertable<T>(List<T> entities) where T : class, new();
    IUpdateable<T> Updateable<T>(T entity) where T : class, new();
    IUpdateable<T> Updateable<T>() where T : class, new();
    IAdo Ado { get; }
    IDbMaintenance DbMaintenance { get; }
    ICodeFirst CodeFirst { get; }
    QueryFilterProvider QueryFilter { get; }
}

public interface IAdo
{
    void BeginTran();
    void CommitTran();
    void RollbackTran();
    Task BeginTranAsync();
    Task CommitTranAsync();
    Task RollbackTranAsync();
}

public interface IDbMaintenance
{
    bool IsAnyTable(string tableName, bool isCache = true);
}

public interface ICodeFirst
{
    void InitTables(params Type[] entityTypes);
}

/// <summary>Conditions added to every query whose first table implements the filter's type.</summary>
public class QueryFilterProvider
{
    internal readonly List<(Type Type, LambdaExpression Filter)> Filters = new();

    public QueryFilterProvider AddTableFilter<T>(Expression<Func<T, bool>> filter)
    {
        Filters.Add((typeof(T), filter));
        return this;
    }
}

/// <summary>A repository over one entity; its calls run on <see cref="Context"/>.</summary>
public class SimpleClient<T> where T : class, new()
{
    /// <summary>
    /// SqlSugar's SimpleClient also offers repository methods such as GetById, GetList, Insert,
    /// Update and Delete; this stub gives only the Context property.
    /// </summary>
    public ISqlSugarClient Context { get; set; } = null!;
}

/// <summary>One client: a connection a command, or one connection while a transaction is open.</summary>
public class SqlSugarClient : ISqlSugarClient, IAdo, IDbMaintenance, ICodeFirst
{
    private MySqlConnection? _connection;
    private MySqlTransaction? _transaction;

    public SqlSugarClient(ConnectionConfig config) => CurrentConnectionConfig = config;

    public ConnectionConfig CurrentConnectionConfig { get; }
    public QueryFilterProvider QueryFilter { get; } = new();
    public IAdo Ado => this;
    public IDbMaintenance DbMaintenance => this;
    public ICodeFirst CodeFirst => this;

    public ISugarQueryable<T> Queryable<T>() => new SugarQueryable<T>(new QueryState(this, typeof(T)));
    public IInsertable<T> Insertable<T>(T entity) where T : class, new() => new SugarInsertable<T>(this, [entity]);
    public IInsertable<T> Insertable<T>(List<T> entities) where T : class, new() => new SugarInsertable<T>(this, entities);
    public IUpdateable<T> Updateable<T>(T entity) where T : class, new() => new SugarUpdateable<T>(this, entity);
    public IUpdateable<T> Updateable<T>() where T : class, new() => new SugarUpdateable<T>(this, null);

    internal ExpressionContext NewContext() => new() { Functions = CurrentConnectionConfig.ConfigureExternalServices.SqlFuncServices };

    /// <summary>Runs one command on the open transaction's connection, else on a connection of its own.</summary>
    internal async Task<TResult> RunAsync<TResult>(string sql, ExpressionContext? context, Func<MySqlCommand, Task<TResult>> work)
    {
        var connection = _connection ?? new MySqlConnection(CurrentConnectionConfig.ConnectionString);
        try
        {
            if (_connection is null) await connection.OpenAsync();
            await using var command = new MySqlCommand(sql, connection, _transaction);
            foreach (var (name, value) in context?.Parameters ?? [])
                command.Parameters.AddWithValue(name, value);
            return await work(command);
        }
        finally
        {
            if (_connection is null) await connection.DisposeAsync();
        }
    }

    internal Task<int> ExecuteAsync(string sql, ExpressionContext? context) => RunAsync(sql, context, c => c.ExecuteNonQueryAsync());

    public async Task BeginTranAsync()
    {
        if (_transaction is not null) return;
        _connection = new MySqlConnection(CurrentConnectionConfig.ConnectionString);
        await _connection.OpenAsync();
        _transaction = await _connection.BeginTransactionAsync();
    }

    public async Task CommitTranAsync()
    {
        if (_transaction is not null) await _transaction.CommitAsync();
        await EndTranAsync();
    }

    public async Task RollbackTranAsync()
    {
        if (_transaction is not null) await _transaction.RollbackAsync();
        await EndTranAsync();
    }

    private async Task EndTranAsync()
    {
        if (_transaction is not null) await _transaction.DisposeAsync();
        if (_connection is not null) await _connection.DisposeAsync();
        _transaction = null;
        _connection = null;
    }

    public void BeginTran() => BeginTranAsync().GetAwaiter().GetResult();
    public void CommitTran() => CommitTranAsync().GetAwaiter().GetResult();
    public void RollbackTran() => RollbackTranAsync().GetAwaiter().GetResult();

    /// <summary>
    /// isCache is ignored and information_schema is queried on every call, whereas SqlSugar with
    /// isCache true may answer from its cached list of tables.
    /// </summary>
    public bool IsAnyTable(string tableName, bool isCache = true)
    {
        var context = NewContext();
        var sql = "SELECT COUNT(1) FROM information_schema.tables WHERE table_schema = DATABASE() AND table_name = "
                  + context.AddParameter(tableName);
        return RunAsync(sql, context, async c => Convert.ToInt64(await c.ExecuteScalarAsync()) > 0).GetAwaiter().GetResult();
    }

    /// <summary>Creates each entity's table from its attributes, where it does not exist yet.</summary>
    public void InitTables(params Type[] entityTypes)
    {
        foreach (var type in entityTypes)
        {
            var info = EntityInfo.Of(type);
            var lines = info.Columns.Select(ColumnDefinition).ToList();
            if (info.Columns.FirstOrDefault(c => c.IsPrimaryKey) is { } key) lines.Add($"PRIMARY KEY (`{key.Name}`)");
            lines.AddRange(type.GetCustomAttributes<SugarIndex>(true).Select(index =>
                $"{(index.IsUnique ? "UNIQUE " : "")}KEY `{index.IndexName.Replace("{table}", info.TableName)}` " +
                $"(`{info.Find(index.FieldName)?.Name ?? index.FieldName}` {index.SortType.ToString().ToUpperInvariant()})"));
            // CREATE TABLE IF NOT EXISTS leaves a table that already exists unchanged, whereas
            // SqlSugar's InitTables also adds to it the columns it lacks.
            var sql = $"CREATE TABLE IF NOT EXISTS `{info.TableName}` (\n  {string.Join(",\n  ", lines)}\n) DEFAULT CHARSET=utf8mb4";
            ExecuteAsync(sql, null).GetAwaiter().GetResult();
        }
    }

    private static string ColumnDefinition(ColumnInfo column)
    {
        var a = column.Attribute ?? new SugarColumn();
        var clr = Nullable.GetUnderlyingType(column.Property.PropertyType) ?? column.Property.PropertyType;
        var type = a.ColumnDataType?.ToLowerInvariant() ?? (clr.IsEnum ? "int" : Type.GetTypeCode(clr) switch
        {
            TypeCode.Int64 => "bigint",
            TypeCode.Int32 => "int",
            TypeCode.Int16 => "smallint",
            TypeCode.Byte or TypeCode.SByte or TypeCode.Boolean => "tinyint",
            TypeCode.Decimal => "decimal(18,4)",
            TypeCode.Double => "double",
            TypeCode.Single => "float",
            TypeCode.DateTime => "datetime",
            _ => clr == typeof(byte[]) ? "longblob" : "varchar"
        });
        if (type is "varchar" or "char" or "nvarchar") type += $"({(a.Length > 0 ? a.Length : 255)})";
        else if (type is "int" or "bigint" or "tinyint" or "smallint" && a.Length > 0) type += $"({a.Length})";
        var sql = $"`{column.Name}` {type} {(a.IsNullable && !column.IsPrimaryKey ? "NULL" : "NOT NULL")}";
        if (column.IsIdentity) sql += " AUTO_INCREMENT";
        if (a.DefaultValue is not null) sql += $" DEFAULT {Quote(a.DefaultValue)}";
        if (a.ColumnDescription is not null) sql += $" COMMENT {Quote(a.ColumnDescription)}";
        return sql;
    }

    private static string Quote(string text) => "'" + text.Replace("\\", "\\\\").Replace("'", "''") + "'";
}
