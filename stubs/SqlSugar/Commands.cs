// Stand-in for the SqlSugar ORM: inserts and updates, run as MySQL statements with parameters.
using System.Linq.Expressions;

namespace SqlSugar;

/// <summary>
/// Builds parameterised MySQL INSERT and UPDATE statements from entity metadata and runs them on
/// the client. Unlike SqlSugar, the insert interface offers only OffIdentity, ExecuteCommand and
/// ExecuteReturnBigIdentity. SetColumns accepts only == comparisons joined by &amp;&amp;, and
/// anything else throws NotSupportedException. An insert with no rows returns 0 from ExecuteCommand
/// without running a statement, but ExecuteReturnBigIdentity has no such check.
/// </summary>
public interface IInsertable<T>
{
    IInsertable<T> OffIdentity();
    int ExecuteCommand();
    long ExecuteReturnBigIdentity();
}

public interface IUpdateable<T>
{
    IUpdateable<T> UpdateColumns(params string[] columns);
    IUpdateable<T> Where(Expression<Func<T, bool>> expression);
    IUpdateable<T> SetColumns(Expression<Func<T, bool>> columns);
    int ExecuteCommand();
    Task<int> ExecuteCommandAsync();
}

/// <summary>Inserts rows; identity columns are left to the database unless OffIdentity, and IsOnlyIgnoreInsert columns to their default.</summary>
internal sealed class SugarInsertable<T>(SqlSugarClient db, List<T> rows) : IInsertable<T>
{
    private bool _offIdentity;

    public IInsertable<T> OffIdentity()
    {
        _offIdentity = true;
        return this;
    }

    private (string Sql, ExpressionContext Context) Build()
    {
        var info = EntityInfo.Of(typeof(T));
        var columns = info.Columns.Where(c => (_offIdentity || !c.IsIdentity) && c.Attribute?.IsOnlyIgnoreInsert != true).ToList();
        var context = db.NewContext();
        var values = rows.Select(row => "(" + string.Join(", ", columns.Select(c => context.AddParameter(c.Property.GetValue(row)))) + ")");
        return ($"INSERT INTO `{info.TableName}` ({string.Join(", ", columns.Select(c => $"`{c.Name}`"))}) VALUES {string.Join(", ", values)}", context);
    }

    public int ExecuteCommand()
    {
        if (rows.Count == 0) return 0;
        var (sql, context) = Build();
        return db.ExecuteAsync(sql, context).GetAwaiter().GetResult();
    }

    public long ExecuteReturnBigIdentity()
    {
        var (sql, context) = Build();
        return db.RunAsync(sql, context, async c =>
        {
            await c.ExecuteNonQueryAsync();
            return c.LastInsertedId;
        }).GetAwaiter().GetResult();
    }
}

/// <summary>
/// Updates rows: the named columns of the entity (all but the key when none are named), or the
/// columns that SetColumns assigns; by the Where conditions, else by the entity's key. Returns the
/// rows matched.
/// </summary>
internal sealed class SugarUpdateable<T>(SqlSugarClient db, T? entity) : IUpdateable<T>
{
    private readonly List<string> _columns = [];
    private readonly List<LambdaExpression> _wheres = [];
    private readonly List<LambdaExpression> _sets = [];

    public IUpdateable<T> UpdateColumns(params string[] columns)
    {
        _columns.AddRange(columns);
        return this;
    }

    public IUpdateable<T> Where(Expression<Func<T, bool>> expression)
    {
        _wheres.Add(expression);
        return this;
    }

    public IUpdateable<T> SetColumns(Expression<Func<T, bool>> columns)
    {
        _sets.Add(columns);
        return this;
    }

    public int ExecuteCommand() => ExecuteCommandAsync().GetAwaiter().GetResult();

    public Task<int> ExecuteCommandAsync()
    {
        var info = EntityInfo.Of(typeof(T));
        var context = db.NewContext();
        context.Tables.Add(typeof(T));
        var sets = new List<string>();
        foreach (var set in _sets)
        {
            context.Use(set);
            sets.AddRange(Assignments(set.Body).Select(a => $"{context.Sql(a.Left)} = {context.Sql(a.Right)}"));
        }
        if (entity is not null)
        {
            var columns = _columns.Count == 0
                ? info.Columns.Where(c => !c.IsPrimaryKey)
                : _columns.Select(name => info.Find(name) ?? throw new ArgumentException($"{typeof(T).Name} has no column {name}"));
            sets.AddRange(columns.Select(c => $"{ExpressionContext.Alias(0)}.`{c.Name}` = {context.AddParameter(c.Property.GetValue(entity))}"));
        }
        var wheres = _wheres.Select(w => context.Translate(w)).ToList();
        if (wheres.Count == 0)
        {
            if (entity is null) throw new InvalidOperationException("An update needs a Where or an entity with a key");
            wheres.Add($"{ExpressionContext.Alias(0)}.`{info.Key.Name}` = {context.AddParameter(info.Key.Property.GetValue(entity))}");
        }
        var sql = $"UPDATE `{info.TableName}` {ExpressionContext.Alias(0)} SET {string.Join(", ", sets)} WHERE {string.Join(" AND ", wheres)}";
        return db.ExecuteAsync(sql, context);
    }

    private static IEnumerable<BinaryExpression> Assignments(Expression e) => e switch
    {
        BinaryExpression { NodeType: ExpressionType.AndAlso } b => Assignments(b.Left).Concat(Assignments(b.Right)),
        BinaryExpression { NodeType: ExpressionType.Equal } b => [b],
        _ => throw new NotSupportedException($"Cannot set columns from {e}")
    };
}
