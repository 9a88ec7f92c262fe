/*
 * CmsPartUrl is a marker that can only appear inside SqlSugar query expressions.
 * RegisterCmsSqlFunc tells MkSqlFunc how to turn such a call into SQL: a MySQL CASE that picks a
 * part's URL column by part type and language.
 */
using SqlSugar;
using System;
using System.Linq.Expressions;

namespace BelraNo.Cms
{
    /// <summary>
    /// 自定义数据库函数
    /// </summary>
    public static class CmsSqlFunc
    {
        internal static void RegisterCmsSqlFunc()
        {
            MkSqlFunc.RegistereExternalFunc(new SqlFuncExternal
            {
                UniqueMethodName = nameof(CmsSqlFunc.CmsPartUrl),
                MethodValue = (expInfo, dbType, expContext) =>
                {

                    // Only MySQL is translated, and any other database type throws.
                    if (dbType == DbType.MySql)
                    {
                        // The first four arguments are read as column names, and the fifth is read
                        // as the language value.
                        string type = expInfo.Args[0].MemberName.ToString();
                        string coverUrl = expInfo.Args[1].MemberName.ToString();
                        string listUrl = expInfo.Args[2].MemberName.ToString();
                        string externalLink = expInfo.Args[3].MemberName.ToString();
                        object languageIdValue = expInfo.Args[4].MemberValue;

                        // Language 0 keeps the base columns. Any other id removes the closing
                        // backtick of the quoted name and appends "_id", so `cover_url` with id 2
                        // becomes `cover_url_2`. The cast requires that the value is a boxed int.
                        bool isDefaultLanguage = (int)languageIdValue == 0;
                        string coverUrlColumn = isDefaultLanguage ? coverUrl : $"{coverUrl.Substring(0, coverUrl.Length - 1)}_{languageIdValue}`";
                        string listUrlColumn = isDefaultLanguage ? listUrl : $"{listUrl.Substring(0, listUrl.Length - 1)}_{languageIdValue}`";
                        string externalLinkColumn = isDefaultLanguage ? externalLink : $"{externalLink.Substring(0, externalLink.Length - 1)}_{languageIdValue}`";

                        // Type 1 yields the external link, type 2 yields the cover URL or the list
                        // URL when the cover URL is null, and any other type yields an empty
                        // string.
                        return $@"case {type} when 1 then {externalLinkColumn} when 2 then ifnull({coverUrlColumn},{listUrlColumn}) else '' end";
                    }
                    throw new Exception("未实现");

                }

            });

        }

        /// <summary>
        /// 取栏目页面地址(兼容多语言)
        /// </summary>
        /// <typeparam name="T1"></typeparam>
        /// <typeparam name="T2"></typeparam>
        /// <typeparam name="T3"></typeparam>
        /// <typeparam name="T4"></typeparam>
        /// <param name="partType"></param>
        /// <param name="coverUrl"></param>
        /// <param name="listUrl"></param>
        /// <param name="externalLink"></param>
        /// <param name="languageId">从1开始的语言ID</param>
        /// <returns></returns>
        public static string CmsPartUrl<T1, T2, T3, T4>(T1 partType, T2 coverUrl, T3 listUrl, T4 externalLink, int languageId)
        {
            // A direct call always throws, because the method exists only to be translated inside
            // expressions.
            throw new NotSupportedException("Can only be used in expressions");
        }
    }
}
