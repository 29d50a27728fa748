/*
 * Declares the calls a terminology client offers: domain and language lists, collection and term
 * searches for a language pair with optional domain, collection and collection-type filters, and a
 * lookup of a collection's type. It also covers user info, user-key checks and the authorization
 * status of the last answer. The list calls are synchronous, while the searches and user calls
 * return tasks, and each search has an overload that takes a CancellationToken.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Caldelor.Terminology
{
    public interface ITerminologyService
    {
        IEnumerable<Domain> GetDomains();
        IEnumerable<TopLevelDomain> GetGroupedOrderedDomains();
        Task<IEnumerable<TermItem>> GetTermsAsync(string sourceSegment, string sourceLanguageCode, string targetLanguageCode, string domainId = null, string collectionId = null, int? collectionTypeId = null);
        Task<IEnumerable<TermItem>> GetTermsAsync(string sourceSegment, string sourceLanguageCode, string targetLanguageCode, CancellationToken cancelToken, string domainId = null, string collectionId = null, int? collectionTypeId = null);
        IEnumerable<Language> GetLanguages();
        Task<IEnumerable<Collection>> GetCollectionsAsync(string sourceLanguageCode, string targetLanguageCode, string domainId = null);
        Task<IEnumerable<Collection>> GetCollectionsAsync(string sourceLanguageCode, string targetLanguageCode, CancellationToken cancelToken, string domainId = null);
        bool IsLanguagesSupported(string sourceLanguageCode, string targetLanguageCode);
        IEnumerable<CollectionType> GetCollectionTypes();
        CollectionType GetCollectionType(Collection collection);
        Task<Info> GetUserInfoAsync();
        Task<bool> ValidateTokenAsync(string token);
        UserStatus GetLastUserStatus();
    }
}
