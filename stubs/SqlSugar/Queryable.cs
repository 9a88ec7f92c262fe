// Stand-in for the SqlSugar ORM: query chains over one to three tables, run as MySQL SELECTs.
using System.Collections;
using System.Data.Common;
using System.Linq.Expressions;
using System.Reflection;

namespace SqlSugar;

public interface ISugarQueryable<T>
{
    ISugarQueryable<T> Where(Expression<Func<T, bool>> expression);
    ISugarQueryable<T> WhereIF(bool isWhere, Expression<Func<T, bool>> expression);
    ISugarQueryable<T> OrderBy(Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T> OrderByDescending(Expression<Func<T, object>> expression);
    ISugarQueryable<T> Distinct();
    ISugarQueryable<T, T2> LeftJoin<T2>(Expression<Func<T, T2, bool>> joinExpression);
    ISugarQueryable<T, T2> InnerJoin<T2>(Expression<Func<T, T2, bool>> joinExpression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, TResult>> expression, bool isAutoFill = false);
    ISugarQueryable<TResult> Select<TResult>();
    T First();
    Task<T> FirstAsync();
    List<T> ToList();
    Task<List<T>> ToListAsync();
    int Count();
    Task<int> CountAsync();
    bool Any(Expression<Func<T, bool>> expression);
    List<T> ToPageList(int pageNumber, int pageSize, ref int totalNumber);
    Task<List<T>> ToPageListAsync(int pageNumber, int pageSize, RefAsync<int> totalNumber);
    List<T> ToTree(Expression<Func<T, IEnumerable<object>>> childListExpression, Expression<Func<T, object>> parentIdExpression, object rootValue);
}

public interface ISugarQueryable<T, T2> : ISugarQueryable<T>
{
    new ISugarQueryable<T, T2> Where(Expression<Func<T, bool>> expression);
    ISugarQueryable<T, T2> Where(Expression<Func<T, T2, bool>> expression);
    new ISugarQueryable<T, T2> WhereIF(bool isWhere, Expression<Func<T, bool>> expression);
    ISugarQueryable<T, T2> WhereIF(bool isWhere, Expression<Func<T, T2, bool>> expression);
    ISugarQueryable<T, T2> OrderBy(Expression<Func<T, T2, object>> expression, OrderByType type = OrderByType.Asc);
    new ISugarQueryable<T, T2> Distinct();
    ISugarQueryable<T, T2, T3> LeftJoin<T3>(Expression<Func<T, T2, T3, bool>> joinExpression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, TResult>> expression, bool isAutoFill = false);
}

public interface ISugarQueryable<T, T2, T3> : ISugarQueryable<T>
{
    new ISugarQueryable<T, T2, T3> Where(Expression<Func<T, bool>> expression);
    ISugarQueryable<T, T2, T3> Where(Expression<Func<T, T2, T3, bool>> expression);
    new ISugarQueryable<T, T2, T3> WhereIF(bool isWhere, Expression<Func<T, bool>> expression);
    ISugarQueryable<T, T2, T3> WhereIF(bool isWhere, Expression<Func<T, T2, T3, bool>> expression);
    new ISugarQueryable<T, T2, T3> Distinct();
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, TResult>> expression, bool isAutoFill = false);
}

/// <summary>What a query chain has collected; the chain's objects share it.</summary>
internal sealed class QueryState(SqlSugarClient db, Type first)
{
    public readonly SqlSugarClient Db = db;
    public readonly List<(Type Type, string Join, LambdaExpression? On)> Tables = [(first, "", null)];
    public readonly List<LambdaExpression> Wheres = [];
    public readonly List<(LambdaExpression Expression, bool Desc, bool OnResult)> Orders = [];
    public bool Distinct;
    public LambdaExpression? Select;
    public bool AutoFill;
    public bool Selected;

    /// <summary>Writes the SELECT and a reader that turns one row into a result.</summary>
    public (string Sql, ExpressionContext Context, Func<DbDataReader, object> Read) Build(Type result, bool ordered = true)
    {
        var context = Db.NewContext();
        context.Tables.AddRange(Tables.Select(t => t.Type));
        var from = $"`{EntityInfo.Of(Tables[0].Type).TableName}` {ExpressionContext.Alias(0)}";
        for (var i = 1; i < Tables.Count; i++)
            from += $" {Tables[i].Join} JOIN `{EntityInfo.Of(Tables[i].Type).TableName}` {ExpressionContext.Alias(i)} ON {context.Translate(Tables[i].On!)}";
        var wheres = Wheres.Select(w => context.Translate(w))
            .Concat(Db.QueryFilter.Filters.Where(f => f.Type.IsAssignableFrom(Tables[0].Type)).Select(f => context.Translate(f.Filter)))
            .ToList();

        var (items, ctor) = SelectItems(context, result);
        var sql = $"SELECT {(Distinct ? "DISTINCT " : "")}{string.Join(", ", items.Select(i => $"{i.Sql} AS `{i.Name}`"))} FROM {from}";
        if (wheres.Count > 0) sql += " WHERE " + string.Join(" AND ", wheres);
        if (ordered && Orders.Count > 0)
            sql += " ORDER BY " + string.Join(", ", Orders.Select(o => context.Translate(o.Expression, o.OnResult) + (o.Desc ? " DESC" : " ASC")));

        // A property that hides a base one of the same name sets both.
        var declared = new List<PropertyInfo>();
        for (var type = result; type is not null; type = type.BaseType)
            declared.AddRange(type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly));
        var properties = declared.Where(p => p.CanWrite).ToLookup(p => p.Name);
        Func<DbDataReader, object> read = ctor is not null
            ? r => ctor.Invoke(ctor.GetParameters().Select((p, i) => EntityInfo.ToClr(r.GetValue(i), p.ParameterType)).ToArray())
            : r =>
            {
                var row = Activator.CreateInstance(result)!;
                for (var i = 0; i < items.Count; i++)
                    foreach (var property in properties[items[i].Name])
                        property.SetValue(row, EntityInfo.ToClr(r.GetValue(i), property.PropertyType));
                return row;
            };
        return (sql, context, read);
    }

    private (List<(string Sql, string Name)> Items, ConstructorInfo? Ctor) SelectItems(ExpressionContext context, Type result)
    {
        var first = EntityInfo.Of(Tables[0].Type);
        var writable = EntityInfo.Properties(result).Values.Where(p => p.CanWrite).Select(p => p.Name).ToHashSet();
        List<(string Sql, string Name)> items = [];
        ConstructorInfo? ctor = null;
        switch (Select)
        {
            case { Body: MemberInitExpression init }:
                context.Use(Select);
                items.AddRange(init.Bindings.OfType<MemberAssignment>().Select(b => (context.Sql(b.Expression), b.Member.Name)));
                break;
            case { Body: NewExpression { Members: not null } create }:
                context.Use(Select);
                items.AddRange(create.Arguments.Select((a, i) => (context.Sql(a), create.Members[i].Name)));
                ctor = create.Constructor;
                break;
            case not null:
                throw new NotSupportedException($"Cannot select {Select}");
        }
        if (Select is null || AutoFill)
            items.AddRange(first.Columns
                .Where(c => writable.Contains(c.Property.Name) && items.All(i => i.Name != c.Property.Name))
                .Select(c => ($"{ExpressionContext.Alias(0)}.`{c.Name}`", c.Property.Name)));
        return (items, ctor);
    }

    public async Task<List<TResult>> ListAsync<TResult>(string? limit = null, Action<ExpressionContext>? limitParameters = null)
    {
        var (sql, context, read) = Build(typeof(TResult));
        limitParameters?.Invoke(context);
        return await Db.RunAsync(sql + limit, context, async command =>
        {
            var list = new List<TResult>();
            await using var reader = await command.ExecuteReaderAsync();
            while (await reader.ReadAsync()) list.Add((TResult)read(reader));
            return list;
        });
    }

    public async Task<int> CountAsync(Type result)
    {
        var (sql, context, _) = Build(result, ordered: false);
        return await Db.RunAsync($"SELECT COUNT(1) FROM ({sql}) `count_rows`", context,
            async c => Convert.ToInt32(await c.ExecuteScalarAsync()));
    }
}

internal class SugarQueryable<T>(QueryState state) : ISugarQueryable<T>
{
    protected readonly QueryState State = state;

    protected SugarQueryable<T> Add(LambdaExpression expression, bool isWhere = true)
    {
        if (isWhere) State.Wheres.Add(expression);
        return this;
    }

    protected SugarQueryable<T> Order(LambdaExpression expression, OrderByType type)
    {
        State.Orders.Add((expression, type == OrderByType.Desc, State.Selected));
        return this;
    }

    protected QueryState Join(Type type, string join, LambdaExpression on)
    {
        State.Tables.Add((type, join, on));
        return State;
    }

    protected ISugarQueryable<TResult> Project<TResult>(LambdaExpression? expression, bool isAutoFill)
    {
        State.Select = expression;
        State.AutoFill = isAutoFill;
        State.Selected = true;
        return new SugarQueryable<TResult>(State);
    }

    public ISugarQueryable<T> Where(Expression<Func<T, bool>> expression) => Add(expression);
    public ISugarQueryable<T> WhereIF(bool isWhere, Expression<Func<T, bool>> expression) => Add(expression, isWhere);
    public ISugarQueryable<T> OrderBy(Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc) => Order(expression, type);
    public ISugarQueryable<T> OrderByDescending(Expression<Func<T, object>> expression) => Order(expression, OrderByType.Desc);

    public ISugarQueryable<T> Distinct()
    {
        State.Distinct = true;
        return this;
    }

    public ISugarQueryable<T, T2> LeftJoin<T2>(Expression<Func<T, T2, bool>> joinExpression) => new SugarQueryable<T, T2>(Join(typeof(T2), "LEFT", joinExpression));
    public ISugarQueryable<T, T2> InnerJoin<T2>(Expression<Func<T, T2, bool>> joinExpression) => new SugarQueryable<T, T2>(Join(typeof(T2), "INNER", joinExpression));
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, TResult>> expression, bool isAutoFill = false) => Project<TResult>(expression, isAutoFill);
    public ISugarQueryable<TResult> Select<TResult>() => Project<TResult>(null, false);

    public T First() => FirstAsync().GetAwaiter().GetResult();
    public async Task<T> FirstAsync() => (await PageAsync(1, 1)).FirstOrDefault()!;
    public List<T> ToList() => ToListAsync().GetAwaiter().GetResult();
    public Task<List<T>> ToListAsync() => State.ListAsync<T>();
    public int Count() => CountAsync().GetAwaiter().GetResult();
    public Task<int> CountAsync() => State.CountAsync(typeof(T));
    public bool Any(Expression<Func<T, bool>> expression) => Add(expression).Count() > 0;

    public List<T> ToPageList(int pageNumber, int pageSize, ref int totalNumber)
    {
        totalNumber = Count();
        return PageAsync(pageNumber, pageSize).GetAwaiter().GetResult();
    }

    public async Task<List<T>> ToPageListAsync(int pageNumber, int pageSize, RefAsync<int> totalNumber)
    {
        totalNumber.Value = await CountAsync();
        return await PageAsync(pageNumber, pageSize);
    }

    private Task<List<T>> PageAsync(int pageNumber, int pageSize)
    {
        return State.ListAsync<T>(" LIMIT @offset, @rows", context =>
        {
            context.Parameters.Add(new("@offset", Math.Max(pageNumber - 1, 0) * pageSize));
            context.Parameters.Add(new("@rows", pageSize));
        });
    }

    /// <summary>Links each row to its children by the parent id, from the rows whose parent is rootValue (null and 0 are the same root).</summary>
    public List<T> ToTree(Expression<Func<T, IEnumerable<object>>> childListExpression, Expression<Func<T, object>> parentIdExpression, object rootValue)
    {
        var properties = EntityInfo.Properties(typeof(T));
        // The tree key is an IsTreeKey property or else the property named Id. SqlSugar falls back
        // to the entity's primary key instead, whatever its name.
        var key = properties.Values.FirstOrDefault(p => p.GetCustomAttribute<SugarColumn>()?.IsTreeKey == true) ?? properties["Id"];
        var parent = properties[MemberName(parentIdExpression.Body)];
        var child = properties[MemberName(childListExpression.Body)];
        static string Key(object? value) => value is null || value.ToString() == "0" ? "" : value.ToString()!;
        var rows = ToList();
        var children = rows.ToLookup(row => Key(parent.GetValue(row)));
        foreach (var row in rows)
        {
            var list = (IList)Activator.CreateInstance(child.PropertyType)!;
            foreach (var item in children[Key(key.GetValue(row))]) list.Add(item);
            child.SetValue(row, list);
        }
        return children[Key(rootValue)].ToList();
    }

    private static string MemberName(Expression e) => e switch
    {
        UnaryExpression u => MemberName(u.Operand),
        MemberExpression m => m.Member.Name,
        _ => throw new NotSupportedException($"Cannot read a member from {e}")
    };
}

internal sealed class SugarQueryable<T, T2>(QueryState state) : SugarQueryable<T>(state), ISugarQueryable<T, T2>
{
    ISugarQueryable<T, T2> ISugarQueryable<T, T2>.Where(Expression<Func<T, bool>> expression) => (ISugarQueryable<T, T2>)Add(expression);
    public ISugarQueryable<T, T2> Where(Expression<Func<T, T2, bool>> expression) => (ISugarQueryable<T, T2>)Add(expression);
    ISugarQueryable<T, T2> ISugarQueryable<T, T2>.WhereIF(bool isWhere, Expression<Func<T, bool>> expression) => (ISugarQueryable<T, T2>)Add(expression, isWhere);
    public ISugarQueryable<T, T2> WhereIF(bool isWhere, Expression<Func<T, T2, bool>> expression) => (ISugarQueryable<T, T2>)Add(expression, isWhere);
    public ISugarQueryable<T, T2> OrderBy(Expression<Func<T, T2, object>> expression, OrderByType type = OrderByType.Asc) => (ISugarQueryable<T, T2>)Order(expression, type);
    ISugarQueryable<T, T2> ISugarQueryable<T, T2>.Distinct() => (ISugarQueryable<T, T2>)Distinct();
    public ISugarQueryable<T, T2, T3> LeftJoin<T3>(Expression<Func<T, T2, T3, bool>> joinExpression) => new SugarQueryable<T, T2, T3>(Join(typeof(T3), "LEFT", joinExpression));
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, TResult>> expression, bool isAutoFill = false) => Project<TResult>(expression, isAutoFill);
}

internal sealed class SugarQueryable<T, T2, T3>(QueryState state) : SugarQueryable<T>(state), ISugarQueryable<T, T2, T3>
{
    ISugarQueryable<T, T2, T3> ISugarQueryable<T, T2, T3>.Where(Expression<Func<T, bool>> expression) => (ISugarQueryable<T, T2, T3>)Add(expression);
    public ISugarQueryable<T, T2, T3> Where(Expression<Func<T, T2, T3, bool>> expression) => (ISugarQueryable<T, T2, T3>)Add(expression);
    ISugarQueryable<T, T2, T3> ISugarQueryable<T, T2, T3>.WhereIF(bool isWhere, Expression<Func<T, bool>> expression) => (ISugarQueryable<T, T2, T3>)Add(expression, isWhere);
    public ISugarQueryable<T, T2, T3> WhereIF(bool isWhere, Expression<Func<T, T2, T3, bool>> expression) => (ISugarQueryable<T, T2, T3>)Add(expression, isWhere);
    ISugarQueryable<T, T2, T3> ISugarQueryable<T, T2, T3>.Distinct() => (ISugarQueryable<T, T2, T3>)Distinct();
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, TResult>> expression, bool isAutoFill = false) => Project<TResult>(expression, isAutoFill);
}
