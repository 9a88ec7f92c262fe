// Stand-in for the maker's framework: the application's global access point (services, options,
// resource folder, loaded assemblies), its SQL function registry and string helpers.
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using SqlSugar;

namespace BelraNo;

public static class MkApp
{
    /// <summary>The host's root service provider, set by the host once it is built.</summary>
    public static IServiceProvider RootServices { get; set; } = null!;

    /// <summary>The host's configuration, set by the host.</summary>
    public static IConfiguration? Configuration { get; set; }

    /// <summary>The loaded assemblies.</summary>
    public static IEnumerable<Assembly> Assemblies => AppDomain.CurrentDomain.GetAssemblies();

    /// <summary>The current request's services inside a request, else the root provider.</summary>
    public static T GetRequiredService<T>() where T : notnull =>
        (RootServices.GetService<IHttpContextAccessor>()?.HttpContext?.RequestServices ?? RootServices).GetRequiredService<T>();

    public static T GetOptions<T>() where T : class => GetRequiredService<IOptions<T>>().Value;

    /// <summary>The folder that the setting "ResourceRoot" names, else the app's base directory.</summary>
    public static string GetResourceRoot() =>
        Path.GetFullPath(Configuration?["ResourceRoot"] is { Length: > 0 } root ? root : AppContext.BaseDirectory);

    public static string GetResourcePath(string path) => Path.Combine(GetResourceRoot(), path);
}

/// <summary>The SQL functions that every SqlSugar client the host creates is given.</summary>
public static class MkSqlFunc
{
    public static List<SqlFuncExternal> ExternalFuncs { get; } = new();

    public static void RegistereExternalFunc(SqlFuncExternal func)
    {
        lock (ExternalFuncs)
        {
            ExternalFuncs.RemoveAll(f => f.UniqueMethodName == func.UniqueMethodName);
            ExternalFuncs.Add(func);
        }
    }
}

public static class StringExtensions
{
    /// <summary>Replaces every match of the regular expression <paramref name="pattern"/>.</summary>
    public static string ReplaceAll(this string text, string pattern, string replacement) =>
        Regex.Replace(text, pattern, replacement.Replace("$", "$$"));

    /// <summary>Turns backslashes into "/" and collapses repeated slashes.</summary>
    public static string ToWebAccessPath(this string path) => Regex.Replace(path.Replace('\\', '/'), "/{2,}", "/");
}
