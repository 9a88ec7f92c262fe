// Stand-in for the maker's module host: the web program that starts the CMS module. It gives the
// module a SqlSugar client a resolve, starts the module, runs its migration, and signs requests in
// with the bearer token that the setting "Host:Token" names (a stand-in for the sign-in service).
using System.Security.Claims;
using System.Text.Encodings.Web;
using BelraNo;
using BelraNo.Cms;
using BelraNo.Dataview;
using BelraNo.Ms.Data.Entitys;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Options;
using SqlSugar;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddHttpContextAccessor();
builder.Services.AddTransient(services =>
{
    var db = new SqlSugarClient(new ConnectionConfig
    {
        DbType = DbType.MySql,
        ConnectionString = services.GetRequiredService<IConfiguration>().GetConnectionString("Default")!,
        IsAutoCloseConnection = true,
        ConfigureExternalServices = new ConfigureExternalServices { SqlFuncServices = MkSqlFunc.ExternalFuncs }
    });
    db.QueryFilter.AddTableFilter<IValidDataFilter>(it => it.Valid == YesOrNoEnum.YES);
    return db;
});
builder.Services.AddTransient<ISqlSugarClient>(services => services.GetRequiredService<SqlSugarClient>());

var module = new CmsAppModuleStartup();
module.ConfigureServices(builder.Services);
builder.Services.AddControllers().AddApplicationPart(typeof(CmsAppModuleStartup).Assembly);
builder.Services.AddAuthentication(TokenHandler.Name).AddScheme<AuthenticationSchemeOptions, TokenHandler>(TokenHandler.Name, null);
builder.Services.AddAuthorization();

var app = builder.Build();
MkApp.RootServices = app.Services;
MkApp.Configuration = app.Configuration;

var client = app.Services.GetRequiredService<SqlSugarClient>();
await new DatabaseMigrationService().Handle(client);
client.CodeFirst.InitTables(typeof(MsAccount), typeof(RegionEntity));

module.Configure(app, app.Environment);
app.UseAuthentication();
app.UseAuthorization();
app.MapControllers();
app.Run();

public partial class Program;

/// <summary>Signs in a request whose bearer token is the one the settings name.</summary>
internal sealed class TokenHandler(IOptionsMonitor<AuthenticationSchemeOptions> options, ILoggerFactory logger, UrlEncoder encoder, IConfiguration configuration)
    : AuthenticationHandler<AuthenticationSchemeOptions>(options, logger, encoder)
{
    public const string Name = "Token";

    protected override Task<AuthenticateResult> HandleAuthenticateAsync()
    {
        var token = configuration["Host:Token"];
        if (string.IsNullOrEmpty(token) || Request.Headers.Authorization.ToString() != "Bearer " + token)
            return Task.FromResult(AuthenticateResult.NoResult());
        var identity = new ClaimsIdentity([new Claim(ClaimTypes.Name, "admin")], Name);
        return Task.FromResult(AuthenticateResult.Success(new AuthenticationTicket(new ClaimsPrincipal(identity), Name)));
    }
}
