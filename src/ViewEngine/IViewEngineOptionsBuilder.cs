using System;
using System.Reflection;
using Microsoft.CodeAnalysis;

namespace BelraNo.Cms.ViewEngine;

/// <summary>
/// 预编译配置构造器接口
/// </summary>
public interface IViewEngineOptionsBuilder
{
    /// <summary>
    /// 选项配置
    /// </summary>
    ViewEngineOptions Options { get; set; }

    /// <summary>
    /// 通过程序集名称添加程序集引用
    /// </summary>
    /// <param name="assemblyName"></param>
    void AddAssemblyReferenceByName(string assemblyName);

    /// <summary>
    /// 引用程序集
    /// </summary>
    /// <param name="assembly"></param>
    void AddAssemblyReference(Assembly assembly);

    /// <summary>
    /// 添加类型属于的程序集
    /// </summary>
    /// <param name="type"></param>
    void AddAssemblyReference(Type type);

    /// <summary>
    /// 引用地址对象
    /// </summary>
    /// <param name="reference"></param>
    void AddMetadataReference(MetadataReference reference);
    
    /// <summary>
    /// 引入命名空间
    /// </summary>
    /// <param name="namespaceName"></param>
    void AddUsing(string namespaceName);
    
    /// <summary>
    /// 指定继承于
    /// </summary>
    /// <param name="type"></param>
    void Inherits(Type type);
}
