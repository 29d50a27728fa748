/*
 * Wraps a remote terminology web service reached over HTTP with Basic authentication and XML
 * responses. Credentials come either from a Settings object or from constructor arguments, and
 * every request first checks that a username and password are present. The synchronous methods
 * fetch domains and languages, while the async ones extract terms from a text segment, list
 * collections and read user info. The async calls record the service's authorization response
 * headers into a shared last-status field, which GetLastUserStatus then returns. Supported
 * language IDs and the collection-type lookup table are built once, on first use, and then reused.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Collections.Generic;
using System.Net;
using System.Net.Cache;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Text;
using System.IO;

namespace Caldelor.Terminology {
	public class TaasService : ITerminologyService {
		private string _username;
		private string _password;
		/// <summary>
		/// Optional user key, sent as an extra header only when it is not empty.
		/// </summary>
		private string _token;

		/// <summary>
		/// When set, Settings overrides the constructor credentials; the properties below read it
		/// on every access, so later changes to it take effect.
		/// </summary>
		private Settings _settings;

		/// <summary>
		/// Lazily filled by IsLanguagesSupported, and stays null until a language list has been
		/// fetched.
		/// </summary>
		private List<string> _supportedLanguageIds;
		/// <summary>
		/// Overwritten by every async request that gets a response, including error responses, so
		/// it reflects the most recent call from any method.
		/// </summary>
		private UserStatus lastUserStatus;

		private Dictionary<Tuple<string, string>, CollectionType> collectionTypeMatrix;

		/// <summary>
		/// Request paths are appended with no separator, so the base URL must end with a slash.
		/// </summary>
		private string _baseUrl = Environment.GetEnvironmentVariable("TERMINOLOGY_SERVICE_URL") ?? "https://api.taas-project.eu/";

		public TaasService() { }

		public TaasService(string username, string password, string token = null) {
			this._username = username;
			this._password = password;
			this._token = token;
		}

		public TaasService(Settings settings) {
			this._settings = settings;
		}

		private string Username {
			get {
				if (_settings != null)
					return _settings.Username;

				return _username;
			}
		}
		private string Password
		{
			get
			{
				if (_settings != null)
					return _settings.Password;

                return _password;
			}
		}
		private string Token
		{
			get
			{
				if (_settings != null)
					return _settings.Token;

                return _token;
			}
		}

		/// <summary>
		/// Throws before any network work, so callers see InvalidOperationException rather than an
		/// HTTP 401 when credentials are blank.
		/// </summary>
		private void checkUserNameAndPassword() {
			var username = this.Username;
			var password = this.Password;

			if (String.IsNullOrEmpty(username) || String.IsNullOrEmpty(password))
				throw new InvalidOperationException("Username or password is empty");
		}

		private HttpWebRequest createRequest(string uri) {
			var username = this.Username;
			var password = this.Password;

			var request = (HttpWebRequest) HttpWebRequest.Create(uri);
			request.Method = "GET";
			// Basic credentials are "username:password" encoded with the platform default encoding
			// and then Base64. No user-key header is added here; callers add it themselves when
			// they need it.
			request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.Default.GetBytes(String.Format("{0}:{1}", username, password)));
			request.Accept = "application/xml";
			return request;
		}

		public IEnumerable<Domain> GetDomains() {
			checkUserNameAndPassword();
			var url = _baseUrl + "domains";
			var request = createRequest(url);
			HttpWebResponse response;
			try {
				response = request.GetResponse() as HttpWebResponse;
			} catch (WebException) {
				// A failed request yields null rather than an exception, unlike GetLanguages,
				// which rethrows.
				return null;
			}

			string data;
			using (var responseStream = response.GetResponseStream()) {
				var sr = new StreamReader(responseStream);
				data = sr.ReadToEnd();
			}
			var domainsObj = Utilities.DeserializeObject<Domains>(data);
			return domainsObj.Domain;
		}

		public IEnumerable<TopLevelDomain> GetGroupedOrderedDomains() {
			checkUserNameAndPassword();
			var url = _baseUrl + "domains";
			var request = createRequest(url);
			HttpWebResponse response;
			try {
				response = request.GetResponse() as HttpWebResponse;
			} catch (WebException) {
				return null;
			}

			string data;
			using (var responseStream = response.GetResponseStream()) {
				var sr = new StreamReader(responseStream);
				data = sr.ReadToEnd();
			}
			var domainsObj = Utilities.DeserializeObject<Domains>(data);
			// Domains without a parent are grouped under the key "root"; the "root" lookup below
			// throws KeyNotFoundException when there are no top-level domains, and a top-level
			// domain without children gets none.
			var domainsByParent = domainsObj.Domain.GroupBy(domain => domain.Parent ?? "root").ToDictionary(g => g.Key);
			// Deferred query: the children lookup runs during enumeration, in the caller.
			var domains = from topDomain in domainsByParent["root"].OrderBy(topDomain => topDomain.Name)
				select new TopLevelDomain {Id = topDomain.Id, Name = topDomain.Name, Children = (domainsByParent.GetValueOrDefault(topDomain.Id) ?? Enumerable.Empty<Domain>()).OrderBy(child => child.Name)};
			return domains;
		}

		/// <summary>
		/// Yields each top-level domain followed directly by its children. A null input produces an
		/// empty sequence.
		/// </summary>
		public static IEnumerable<Domain> FlattenTopLevelDomains(IEnumerable<TopLevelDomain> topLevelDomains) {
			if (topLevelDomains != null) {foreach (var d in topLevelDomains) {
				yield return d;
				foreach (var c in d.Children) {
					yield return c;
				}
			}}
		}

		public async Task<IEnumerable<TermItem>> GetTermsAsync(string sourceSegment, string sourceLanguageCode, string targetLanguageCode, string domainId = null, string collectionId = null, int? collectionTypeId = null) {
			return await GetTermsAsync(sourceSegment, sourceLanguageCode, targetLanguageCode, CancellationToken.None, domainId, collectionId, collectionTypeId);
		}

		public async Task<IEnumerable<TermItem>> GetTermsAsync(string sourceSegment, string sourceLanguageCode, string targetLanguageCode, CancellationToken cancelToken, string domainId = null, string collectionId = null, int? collectionTypeId = null) {
			// Snapshots the credentials before the first await, so one request uses a consistent
			// set even if Settings changes during the call.
			var local = new {
				username = Username,
				password = Password,
				token = Token
			};

			checkUserNameAndPassword();

			// The language codes and IDs are concatenated without URL escaping. Optional filters
			// are appended only when given.
			var termsUrl = _baseUrl + String.Format("extraction?sourceLang={0}&method=4&targetLang={1}", sourceLanguageCode, targetLanguageCode);
			if (!String.IsNullOrEmpty(domainId))
				termsUrl += "&domain=" + domainId;
			if (!String.IsNullOrEmpty(collectionId))
				termsUrl += "&collection=" + collectionId;
			if (collectionTypeId.HasValue)
				termsUrl += "&type=" + collectionTypeId;
			var request = (HttpWebRequest) HttpWebRequest.Create(termsUrl);
			request.Method = "POST";
			request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.Default.GetBytes(String.Format("{0}:{1}", local.username, local.password)));
			if (!String.IsNullOrEmpty(local.token))
				request.Headers["TaaS-User-Key"] = local.token;

            // The segment is posted as raw UTF-8 text, and ContentLength is the byte count, not
            // the character count.
            var requestBytes = Encoding.UTF8.GetBytes(sourceSegment);
			request.ContentType = "text/plain";
			request.ContentLength = requestBytes.Length;

			using (var requestStream = await request.GetRequestStreamAsync(cancelToken))
				requestStream.Write(requestBytes, 0, requestBytes.Length);
			HttpWebResponse response;
			try {
				response = await request.GetResponseAsync(cancelToken) as HttpWebResponse;
			} catch (WebException e) {
				// On HTTP errors the status headers are still captured from the error response
				// before the exception propagates. With no response, such as a DNS failure, the
				// status becomes null.
				response = e.Response as HttpWebResponse;
				lastUserStatus = ExtractUserStatus(response);
				throw;
			} catch (OperationCanceledException) {
				throw;
			} catch (Exception) {
				throw;
			}
			lastUserStatus = ExtractUserStatus(response);

			string text;
			string terms;
			using (var responseStream = response.GetResponseStream()) {
				var root = XElement.Load(responseStream);
				// The response has a "text" element holding the segment with inline TENAME markup,
				// and a "terms" element whose value is itself an XML document, parsed again below.
				text = root.XPathSelectElement("./text").Value;
				terms = root.XPathSelectElement("./terms").Value;
			}

			var termsRoot = XElement.Parse(terms);

			// Captures the ID attribute value and the inner text of each TENAME tag. For example,
			// <TENAME ID="t1, t2">cat</TENAME> yields group 1 "t1, t2" and group 2 "cat".
			var termRegex = new Regex("<TENAME .*?ID=\"(.*?)\".*?>(.*?)</TENAME>");
			MatchCollection matches = termRegex.Matches(text);
			// Occurrences with the same matched text are merged, and their comma-separated IDs are
			// trimmed and de-duplicated. Two "cat" tags with IDs "t1, t2" and "t2" give one item
			// with IDs t1 and t2.
			var result = from matchGroup in matches.Cast<Match>().GroupBy(match => match.Groups[2].Value)
				select new { // matching term strings
					matchGroup = matchGroup,
					sourceMatchName = matchGroup.Key
				} into each
				select new { // flatten term ids into list
					sourceMatch = each,
					termIds = (from match in each.matchGroup from idInText in match.Groups[1].Value.Split(',') select idInText.Trim()).Distinct()
				};
			// The returned sequence is lazy: term entries are filtered and grouped only when the
			// caller enumerates it, and each pass repeats the work.
			return from y in result select new TermItem
			{ Name = y.sourceMatch.sourceMatchName, // name of the source term matched against the term base
			  TermEntries = (from termEntry in termsRoot.XPathSelectElements("./text/body/termEntry") // find all terms based on term ids
					select new { termEntry = termEntry, id = termEntry.Attribute("id").Value }
				).Where(entry => y.termIds.Contains(entry.id)
				).Select(entry => new {
					termEntry = entry.termEntry,
					sourceName = (from langSet in entry.termEntry.XPathSelectElements("./langSet")
						where langSet.Attributes().Any(attr => attr.Name.LocalName == "lang" && attr.Value.ToLower() == sourceLanguageCode)
						select new {
							// The lang attribute is lower-cased before comparison but the code
							// argument is not, so only lower-case language codes can match. The
							// term is taken from ntig/termGrp/term, falling back to tig/term.
							langSet = langSet,
							term = langSet.XPathSelectElement("./ntig/termGrp/term") ?? langSet.XPathSelectElement("./tig/term")
						} into g
						where g.term != null
						select g.term.Value.Trim()
					).FirstOrDefault()
				}
				).Select(entry => new {
					term = entry,
					targetNames = from langSet in entry.termEntry.XPathSelectElements("./langSet")
						where langSet.Attributes().Any(attr => attr.Name.LocalName == "lang" && attr.Value.ToLower() == targetLanguageCode)
						select new {
							// Target names are collected from every matching langSet, so one entry
							// can contribute several translations.
							langSet = langSet,
							term = langSet.XPathSelectElement("./ntig/termGrp/term") ?? langSet.XPathSelectElement("./tig/term")
						} into g
						where g.term != null
						select g.term.Value.Trim()
				}
				).Where(x => x.term.sourceName != null && x.targetNames.Any()
				).Select(x => new {
					term = x,
					namesOnly = new {
						sourceName = x.term.sourceName,
						targetNames = x.targetNames
					}
				}
				).GroupBy(x => x.namesOnly.sourceName, x => x.namesOnly
				).Select(termGroup => new TermEntry {
					NameInSourceLanguage = termGroup.Key,
					NamesInTargetLanguage = termGroup.SelectMany(names => names.targetNames).Distinct(),
					SourceMatch = y.sourceMatch.sourceMatchName
				}) };
		}

		/// <summary>
		/// Unlike GetDomains, a WebException here reaches the caller.
		/// </summary>
		public IEnumerable<Language> GetLanguages() {
			checkUserNameAndPassword();
			var url = _baseUrl + "languages";
			var request = createRequest(url);
			HttpWebResponse response;
			try {
				response = request.GetResponse() as HttpWebResponse;
			} catch (WebException) {
				throw;
			}

			string data;
			using (var responseStream = response.GetResponseStream()) {
				var sr = new StreamReader(responseStream);
				data = sr.ReadToEnd();
			}
			var languagesObj = Utilities.DeserializeObject<Languages>(data);
			return languagesObj.Language;
		}

		public async Task<IEnumerable<Collection>> GetCollectionsAsync(string sourceLanguageCode, string targetLanguageCode, string domainId = null)
		{
			return await GetCollectionsAsync(sourceLanguageCode, targetLanguageCode, CancellationToken.None, domainId);
        }

        public async Task<IEnumerable<Collection>> GetCollectionsAsync(string sourceLanguageCode, string targetLanguageCode, CancellationToken cancelToken, string domainId = null)
        {
			var local = new
			{
				username = Username,
				password = Password,
				token = Token
			};

			checkUserNameAndPassword();

			// Both language codes go in repeated "lang" parameters, and the three "type" values
			// are the same Ids that GetCollectionTypes lists.
			var collectionsUrl = _baseUrl + String.Format("collections?lang={0}&lang={1}&type=1&type=2&type=3", sourceLanguageCode, targetLanguageCode);
			if (!String.IsNullOrEmpty(domainId))
				collectionsUrl += "&domain=" + domainId;

            var request = (HttpWebRequest) HttpWebRequest.Create(collectionsUrl);
			request.Method = "GET";
			request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.Default.GetBytes(String.Format("{0}:{1}", local.username, local.password)));
			request.Accept = "application/xml";
			// The user key header is added only when a token is configured. Collection requests
			// otherwise carry Basic credentials alone.
			if (!String.IsNullOrEmpty(local.token))
				request.Headers["TaaS-User-Key"] = local.token;
			HttpWebResponse response;
			try {
				response = await request.GetResponseAsync(cancelToken) as HttpWebResponse;
			} catch(WebException e) {
                response = e.Response as HttpWebResponse;
				lastUserStatus = ExtractUserStatus(response);
				throw;
			}
			lastUserStatus = ExtractUserStatus(response);

			string data;
			using (var responseStream = response.GetResponseStream())
			{
				var sr = new StreamReader(responseStream);
				data = sr.ReadToEnd();
			}

			var collectionsObj = Utilities.DeserializeObject<Collections>(data);
			return collectionsObj.Collection;
		}

		/// <summary>
		/// Only the term is escaped. A null domainId becomes an empty parameter, and the URL is
		/// passed straight to Process.Start.
		/// </summary>
		internal static void BrowserOpenTermInfo(string term, string sourceLanguageCode, string targetLanguageCode, string domainId = null) {
			string url = String.Format(
				"https://term.caldelor.com/search?term={0}&sourceLang={1}&targetLang={2}&domain={3}",
				Uri.EscapeDataString(term ?? String.Empty), sourceLanguageCode, targetLanguageCode, domainId);
			Process.Start(url);
		}

		public bool IsLanguagesSupported(string sourceLanguageCode, string targetLanguageCode) {
			// The ID list is cached only after a language list is obtained. A null result returns
			// false and leaves the cache empty, so the next call fetches again.
			if (_supportedLanguageIds == null) {
				var languages = GetLanguages();
				if (languages == null)
					return false;

				_supportedLanguageIds = languages.Select(lang => lang.Id).ToList();
			}

			// Both codes must appear among the cached Language Ids; comparison is exact and
			// case-sensitive.
			return _supportedLanguageIds.Contains(sourceLanguageCode) && _supportedLanguageIds.Contains(targetLanguageCode);
		}

		public IEnumerable<CollectionType> GetCollectionTypes() {
			// A new list is built on each call. CollectionTypeMatrix indexes into it by position,
			// so reordering these entries changes which type each mapping resolves to.
			return new List<CollectionType>(new CollectionType[] {
				new CollectionType() { Id = 2, Name = "Public collections" },
				new CollectionType() { Id = 3, Name = "My collections" },
				new CollectionType() { Id = 1, Name = "EuroTermBank" }
			});
		}

		/// <summary>
		/// With the list order above, types[0] is Id 2, types[1] is Id 3 and types[2] is Id 1. Keys
		/// pair a collection's Type with its Belonging.
		/// </summary>
		private Dictionary<Tuple<string, string>, CollectionType> CollectionTypeMatrix {
			get {
				if (collectionTypeMatrix == null) {
					var types = GetCollectionTypes().ToList();
					collectionTypeMatrix = new Dictionary<Tuple<string, string>, CollectionType> () {
						// Type, Belonging
						{ new Tuple<string, string>("private", "owned"),    types[1] },
						{ new Tuple<string, string>("private", "shared"),   types[1] },
						{ new Tuple<string, string>("public", "owned"),     types[1] },
						{ new Tuple<string, string>("public", "shared"),    types[1] },
                        { new Tuple<string, string>("public", "other"),     types[0] },
						{ new Tuple<string, string>("etb", "owned"),        types[2] },
						{ new Tuple<string, string>("etb", "shared"),       types[2] },
						{ new Tuple<string, string>("etb", "other"),        types[2] }
					};
				}
				return collectionTypeMatrix;
			}
		}

		public CollectionType GetCollectionType(Collection collection) {
			// Any Type/Belonging pair not in the table, such as ("private", "other"), returns
			// null.
			return CollectionTypeMatrix.GetValueOrDefault(new Tuple<string, string>(collection.Type, collection.Belonging));
		}
		
		public async Task<Info> GetUserInfoAsync() {
			return await GetUserInfoAsync(Token);
		}

		/// <summary>
		/// Credentials are checked before the token, so blank credentials throw even when there is
		/// no token. An empty token returns null without any request.
		/// </summary>
		private async Task<Info> GetUserInfoAsync(string token) {
			checkUserNameAndPassword();

			if (String.IsNullOrEmpty(token))
				return null;

			var url = _baseUrl + "info";
			var request = createRequest(url);
			if (!String.IsNullOrEmpty(token))
				request.Headers["TaaS-User-Key"] = token;
			HttpWebResponse response;
			try {
				response = await request.GetResponseAsync() as HttpWebResponse;
			} catch (WebException e) {
				response = e.Response as HttpWebResponse;
				lastUserStatus = ExtractUserStatus(response);
				throw;
			}
			lastUserStatus = ExtractUserStatus(response);

			string data;
			using (var responseStream = response.GetResponseStream())
			{
				var sr = new StreamReader(responseStream);
				data = sr.ReadToEnd();
			}
			return Utilities.DeserializeObject<Info>(data);
		}

		/// <summary>
		/// Only an HTTP 401 maps to false, and other failures rethrow. An empty token makes
		/// GetUserInfoAsync return null without a request, so this returns true.
		/// </summary>
		public async Task<bool> ValidateTokenAsync(string token) {
			try {
				await GetUserInfoAsync(token);
			} catch (WebException e) {
				var response = e.Response as HttpWebResponse;
				if (response != null && response.StatusCode == HttpStatusCode.Unauthorized)
					return false;
				throw;
			}
			return true;
		}

		public UserStatus GetLastUserStatus() {
			return lastUserStatus;
		}

		/// <summary>
		/// Missing headers leave the matching fields null; a status object is still returned
		/// whenever a response exists.
		/// </summary>
		private static UserStatus ExtractUserStatus(HttpWebResponse resp) {
			if (resp == null || resp.Headers == null)
				return null;
			string authLevel = resp.Headers["TaaS-Authorization-Level"];
			string authStatus = resp.Headers["TaaS-Authorization-Status"];
			string authError = resp.Headers["TaaS-Authorization-Error"];
			return new UserStatus() {
				Level = authLevel,
				Status = authStatus,
				Error = authError
			};
		}
	}
}
