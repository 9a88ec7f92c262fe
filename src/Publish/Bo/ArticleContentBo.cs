/*
 * Article exposed as IContentBo; it adds no members of its own.
 */
using BelraNo.Cms.Data.Entity;

namespace BelraNo.Cms.Publish.Bo;

public class ArticleContentBo : Article, IContentBo;
