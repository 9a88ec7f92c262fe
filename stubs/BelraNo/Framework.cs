// Stand-in for the maker's framework: module startup, configurable options, friendly exceptions,
// unified results and MD5 text.
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using BelraNo.ConfigurableOptions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;

namespace BelraNo
{
    /// <summary>A module that the host starts: it adds its services and its part of the pipeline.</summary>
    public interface IAppModuleStartup
    {
        void ConfigureServices(IServiceCollection services);
        void Configure(IApplicationBuilder app, IWebHostEnvironment env);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class AppModuleAttribute(string name, string code) : Attribute
    {
        public string Name { get; } = name;
        public string Code { get; } = code;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class AppModuleNameAttribute(string name) : Attribute
    {
        public string Name { get; } = name;
    }

    /// <summary>Marks an action whose result the host's result wrapper leaves alone.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class NonUnifyAttribute : Attribute;

    /// <summary>Where the host's API documents list a controller.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class ApiDescriptionSettingsAttribute : Attribute
    {
        public int Order { get; set; }
    }
}

namespace BelraNo.ConfigurableOptions
{
    /// <summary>Options bound from the configuration section that <see cref="OptionsSettingsAttribute"/> names.</summary>
    public interface IConfigurableOptions;

    [AttributeUsage(AttributeTargets.Class)]
    public class OptionsSettingsAttribute(string path) : Attribute
    {
        public string Path { get; } = path;
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    public static class ConfigurableOptionsServiceCollectionExtensions
    {
        public static IServiceCollection AddConfigurableOptions<T>(this IServiceCollection services)
            where T : class, IConfigurableOptions
        {
            services.AddOptions<T>().BindConfiguration(typeof(T).GetCustomAttribute<OptionsSettingsAttribute>()?.Path ?? typeof(T).Name);
            return services;
        }
    }
}

namespace BelraNo.FriendlyException
{
    /// <summary>An error whose message is meant for the user.</summary>
    public class AppFriendlyException(string message) : Exception(message);

    public static class Oops
    {
        public static AppFriendlyException Bah(string message) => new(message);
    }
}

namespace BelraNo.UnifyResult
{
    /// <summary>The host's unified result.</summary>
    public class RESTfulResult<T>
    {
        public int? Code { get; set; }
        public T? Data { get; set; }
        public int TotalRecCount { get; set; }
    }
}

namespace BelraNo.DataEncryption.Extensions
{
    public static class MD5EncryptionExtensions
    {
        /// <summary>The MD5 of the UTF-8 text as hex; is16 keeps the middle 16 characters.</summary>
        public static string ToMD5Encrypt(this string text, bool uppercase = false, bool is16 = false)
        {
            var hex = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text)));
            if (is16) hex = hex.Substring(8, 16);
            return uppercase ? hex : hex.ToLowerInvariant();
        }
    }
}
