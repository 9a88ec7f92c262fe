// Stand-in for the SqlSugar ORM: turns the lambdas of a query into MySQL, every value a parameter.
using System.Linq.Expressions;
using System.Reflection;

namespace SqlSugar;

/// <summary>Functions that only stand in lambdas and are turned into SQL.</summary>
public static class SqlFunc
{
    public static bool IsNullOrEmpty(object? thisValue) => throw new NotSupportedException("Can only be used in expressions");
}

/// <summary>A method that a query lambda may call, turned into the SQL that <see cref="MethodValue"/> returns.</summary>
public class SqlFuncExternal
{
    public string UniqueMethodName { get; set; } = string.Empty;
    public Func<MethodCallExpressionModel, DbType, ExpressionContext, string> MethodValue { get; set; } = null!;
}

public class MethodCallExpressionModel
{
    public List<MethodCallExpressionModelArgs> Args { get; set; } = new();
}

/// <summary>MemberName: the SQL of the argument (a quoted column or a parameter name); MemberValue: its value where it holds no column.</summary>
public class MethodCallExpressionModelArgs
{
    public object? MemberName { get; set; }
    public object? MemberValue { get; set; }
}

/// <summary>The state of one statement being written: its tables, aliases and parameters.</summary>
public class ExpressionContext
{
    internal readonly List<KeyValuePair<string, object>> Parameters = new();
    internal readonly List<Type> Tables = new();
    internal IReadOnlyList<SqlFuncExternal> Functions = Array.Empty<SqlFuncExternal>();
    private Dictionary<ParameterExpression, int> _lambdaTables = new();
    private bool _resultAliases;

    internal static string Alias(int index) => $"`t{index}`";

    internal string AddParameter(object? value)
    {
        var name = "@p" + Parameters.Count;
        Parameters.Add(new(name, EntityInfo.ToDb(value)));
        return name;
    }

    /// <summary>Translates a lambda whose n-th parameter is the n-th table, or, with resultAliases, the selected row.</summary>
    internal string Translate(LambdaExpression lambda, bool resultAliases = false)
    {
        Use(lambda, resultAliases);
        return Sql(lambda.Body);
    }

    /// <summary>Maps the lambda's parameters to the tables for the translations that follow.</summary>
    internal void Use(LambdaExpression lambda, bool resultAliases = false)
    {
        _lambdaTables = lambda.Parameters.Select((p, i) => (p, i)).ToDictionary(x => x.p, x => x.i);
        _resultAliases = resultAliases;
    }

    internal string Column(int table, string member) =>
        $"{Alias(table)}.`{EntityInfo.Of(Tables[table]).Find(member)?.Name ?? member}`";

    internal string Sql(Expression e)
    {
        switch (e)
        {
            case UnaryExpression { NodeType: ExpressionType.Convert or ExpressionType.ConvertChecked or ExpressionType.Quote } u:
                return Sql(u.Operand);
            case UnaryExpression { NodeType: ExpressionType.Not } u:
                return $"NOT ({Sql(u.Operand)})";
            case BinaryExpression b:
                return Binary(b);
            case MemberExpression { Expression: ParameterExpression p } m when _lambdaTables.ContainsKey(p):
                return _resultAliases ? $"`{m.Member.Name}`" : Column(_lambdaTables[p], m.Member.Name);
            case MemberExpression { Member.Name: "Value", Expression: { } inner } when IsNullable(inner.Type) && UsesParameter(inner):
                return Sql(inner);
            case MemberExpression { Member.Name: "HasValue", Expression: { } inner } when UsesParameter(inner):
                return $"({Sql(inner)} IS NOT NULL)";
            case MethodCallExpression call when call.Method.DeclaringType == typeof(SqlFunc) && call.Method.Name == nameof(SqlFunc.IsNullOrEmpty):
                var x = Sql(call.Arguments[0]);
                return $"({x} IS NULL OR {x} = '')";
            case MethodCallExpression call when Functions.FirstOrDefault(f => f.UniqueMethodName == call.Method.Name) is { } func:
                var model = new MethodCallExpressionModel();
                foreach (var arg in call.Arguments)
                {
                    var used = UsesParameter(arg);
                    var value = used ? null : Evaluate(arg);
                    model.Args.Add(new MethodCallExpressionModelArgs
                    {
                        MemberName = used ? Sql(arg) : AddParameter(value),
                        MemberValue = value
                    });
                }
                // MethodValue always receives DbType.MySql here, whatever ConnectionConfig.DbType
                // holds, while SqlSugar passes the database type the client is configured with.
                return func.MethodValue(model, DbType.MySql, this);
            case ParameterExpression:
                throw new NotSupportedException($"Cannot translate {e}");
        }
        // A node that still uses a lambda parameter and matched no case above, such as a Contains
        // or StartsWith call on a column, throws here, while SqlSugar translates such string
        // calls, Contains for instance into LIKE.
        if (UsesParameter(e)) throw new NotSupportedException($"Cannot translate {e}");
        var v = Evaluate(e);
        return v is null ? "NULL" : AddParameter(v);
    }

    private string Binary(BinaryExpression b)
    {
        if (b.NodeType is ExpressionType.Equal or ExpressionType.NotEqual)
        {
            var (column, other) = IsNull(b.Right) ? (b.Left, b.Right) : (b.Right, b.Left);
            if (IsNull(other)) return $"({Sql(column)} IS {(b.NodeType == ExpressionType.Equal ? "" : "NOT ")}NULL)";
        }
        // An operator not listed here, arithmetic such as + or * for instance, throws, while
        // SqlSugar translates arithmetic in query lambdas as well.
        var op = b.NodeType switch
        {
            ExpressionType.AndAlso => "AND",
            ExpressionType.OrElse => "OR",
            ExpressionType.Equal => "=",
            ExpressionType.NotEqual => "<>",
            ExpressionType.GreaterThan => ">",
            ExpressionType.GreaterThanOrEqual => ">=",
            ExpressionType.LessThan => "<",
            ExpressionType.LessThanOrEqual => "<=",
            _ => throw new NotSupportedException($"Cannot translate {b}")
        };
        return $"({Sql(b.Left)} {op} {Sql(b.Right)})";
    }

    private bool IsNull(Expression e) => !UsesParameter(e) && Evaluate(e) is null;

    private static bool IsNullable(Type t) => Nullable.GetUnderlyingType(t) is not null;

    internal static bool UsesParameter(Expression e)
    {
        var finder = new ParameterFinder();
        finder.Visit(e);
        return finder.Found;
    }

    /// <summary>Evaluates an expression that holds no lambda parameter (a captured value).</summary>
    internal static object? Evaluate(Expression e) => e switch
    {
        ConstantExpression c => c.Value,
        MemberExpression { Member: FieldInfo f } m => f.GetValue(m.Expression is null ? null : Evaluate(m.Expression)),
        MemberExpression { Member: PropertyInfo p } m when m.Expression is null || Evaluate(m.Expression) is not null =>
            p.GetValue(m.Expression is null ? null : Evaluate(m.Expression)),
        _ => Expression.Lambda(e).Compile().DynamicInvoke()
    };

    private sealed class ParameterFinder : ExpressionVisitor
    {
        public bool Found;
        protected override Expression VisitParameter(ParameterExpression node)
        {
            Found = true;
            return node;
        }
    }
}
