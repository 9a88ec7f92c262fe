/*
 * Declares a lookup of advertising content DTOs by language id and key.
 */
using System.Collections.Generic;
using BelraNo.Cms.Data.Dtos;

namespace BelraNo.Cms.Services;

public interface IAdvertisingService
{
    List<CmsAdContentDto> GetAdvertisingByKey(int languageId, string key);
}
