/*
 * Starts the application under test against its own MySQL database and a throw-away resource
 * folder, so tests can call its HTTP routes and services directly. The constructor copies the
 * built cms folder into the temp root and then reads Services, which builds the host at once.
 * Building runs ConfigureWebHost: the connection string gets the _test suffix, the database is
 * dropped and re-created unless kept, and the temp root and route prefix are laid over the
 * configuration. Dispose removes the temp root. MkApp keeps its values in statics shared across
 * the process, so a test that starts a second host calls Activate on this one afterwards.
 */
using BelraNo;
using BelraNo.Dataview;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using MySqlConnector;
using SqlSugar;

namespace BelraNo.Cms.Tests;

/// <summary>
/// The host on a test database (the host's database name + "_test", made anew unless keepDatabase)
/// and a resource root of its own holding a copy of the default skin.
/// </summary>
public class CmsHost : WebApplicationFactory<Program>
{
    /// <summary>
    /// A fresh, uniquely named folder under the system temp path for each instance; Dispose deletes
    /// it with everything in it.
    /// </summary>
    public string ResourceRoot { get; } = Directory.CreateTempSubdirectory("cms-test-").FullName;
    private readonly bool _keepDatabase;
    private readonly string? _routePrefix;

    public CmsHost() : this(false) { }

    internal CmsHost(bool keepDatabase, string? routePrefix = null)
    {
        _keepDatabase = keepDatabase;
        _routePrefix = routePrefix;
        // Paths are taken relative to the output folder, so the cms prefix is kept: a file at
        // cms/x/style.css lands at ResourceRoot/cms/x/style.css.
        foreach (var file in Directory.EnumerateFiles(Path.Combine(AppContext.BaseDirectory, "cms"), "*", SearchOption.AllDirectories))
        {
            var target = Path.Combine(ResourceRoot, Path.GetRelativePath(AppContext.BaseDirectory, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target)!);
            File.Copy(file, target);
        }
        // Reading Services builds the server now, so the database reset and the configuration
        // overrides happen during construction rather than on the first request.
        _ = Services;
    }

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        builder.ConfigureAppConfiguration((_, config) =>
        {
            // Build reads the configuration gathered so far; a database named cms becomes
            // cms_test.
            var connection = new MySqlConnectionStringBuilder(config.Build().GetConnectionString("Default"));
            connection.Database += "_test";
            if (!_keepDatabase) ResetDatabase(connection);
            // Added last, these keys win over the earlier sources; with no prefix given, the
            // prefix already configured is written back unchanged.
            config.AddInMemoryCollection(new Dictionary<string, string?>
            {
                ["ConnectionStrings:Default"] = connection.ConnectionString,
                ["ResourceRoot"] = ResourceRoot,
                ["CmsSettings:RoutePrefix"] = _routePrefix ?? config.Build()["CmsSettings:RoutePrefix"]
            });
        });
    }

    private static void ResetDatabase(MySqlConnectionStringBuilder connection)
    {
        // The connection names no database, since the target may not exist yet.
        var server = new MySqlConnectionStringBuilder(connection.ConnectionString) { Database = "" };
        using var db = new MySqlConnection(server.ConnectionString);
        db.Open();
        // The name is quoted in backticks as an identifier, and the new database defaults to
        // utf8mb4.
        using var command = new MySqlCommand($"DROP DATABASE IF EXISTS `{connection.Database}`; CREATE DATABASE `{connection.Database}` DEFAULT CHARACTER SET utf8mb4", db);
        command.ExecuteNonQuery();
    }

    public SqlSugarClient Db => Services.GetRequiredService<SqlSugarClient>();

    public T Service<T>() where T : notnull => Services.GetRequiredService<T>();

    /// <summary>
    /// Read through MkApp's statics, so it reflects whichever host was activated last.
    /// </summary>
    public CmsSettingsOptions Options => MkApp.GetOptions<CmsSettingsOptions>();

    /// <summary>Inserts a row and returns it with its new id.</summary>
    public T Insert<T>(T row) where T : BaseEntity, new()
    {
        // The new identity is written back into the same row object that is returned.
        row.Id = Db.Insertable(row).ExecuteReturnBigIdentity();
        return row;
    }

    /// <summary>Makes this host the app of MkApp again, after another host started.</summary>
    public void Activate()
    {
        MkApp.RootServices = Services;
        MkApp.Configuration = Service<IConfiguration>();
    }

    public string Token => Service<IConfiguration>()["Host:Token"]!;

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        // The temp root is removed only on a real dispose, after the base class has shut the
        // server down.
        if (disposing && Directory.Exists(ResourceRoot)) Directory.Delete(ResourceRoot, true);
    }
}

/// <summary>
/// xUnit makes one CmsHost for all test classes in this collection and runs those classes one after
/// another, so they share its database and resource root.
/// </summary>
[CollectionDefinition(nameof(CmsHost))]
public class CmsHostCollection : ICollectionFixture<CmsHost>;
