/*
 * Tests TaasService against the local server and its data.xml through the fixture's Service
 * helper. They cover domain grouping, language pairs, collection lists and types, term extraction
 * with filters and cancellation, and the user-key, user-info and status calls. Every class joins
 * the "service" collection, so xUnit runs them one after another on the same server. The expected
 * values come from the data file, so changing that file means changing these assertions.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using static Caldelor.Terminology.Tests.ServiceFixture;

namespace Caldelor.Terminology.Tests
{
    [Collection("service")]
    public class DomainTests
    {
        [Fact]
        public void GroupedDomainsListEachTopLevelDomainFollowedByItsChildrenByName()
        {
            var service = Service();
            var tree = TaasService.FlattenTopLevelDomains(service.GetGroupedOrderedDomains()).ToList();

            // Each top-level domain is followed by its children, and both levels are in name
            // order.
            Assert.Equal(new[] { "Information technology", "Hardware", "Software", "Law", "Contract law", "Criminal law", "Medicine" }, tree.Select(d => d.Name));
            Assert.Equal(new[] { true, false, false, true, false, false, true }, tree.Select(d => d is TopLevelDomain));
            // Comparing sorted ids checks that the tree holds exactly the domains GetDomains
            // gives, with none lost or added by grouping.
            Assert.Equal(service.GetDomains().Select(d => d.Id).OrderBy(id => id), tree.Select(d => d.Id).OrderBy(id => id));
        }

        [Fact]
        public void RefusedPasswordGivesNoDomains()
        {
            // A wrong password makes GetDomains give null, while GetLanguages in the language
            // tests throws WebException for the same case.
            Assert.Null(Service("wrong").GetDomains());
        }
    }

    [Collection("service")]
    public class LanguageTests
    {
        [Fact]
        public void PairIsSupportedOnlyWhenBothLanguagesAreServed()
        {
            var service = Service();

            Assert.True(service.IsLanguagesSupported("en", "lv"));
            // The pair fails because fr is not served, even though en is.
            Assert.False(service.IsLanguagesSupported("en", "fr"));
        }

        [Fact]
        public void RefusedPasswordMakesGetLanguagesThrow()
        {
            Assert.Throws<WebException>(() => Service("wrong").GetLanguages());
        }
    }

    [Collection("service")]
    public class CollectionTests
    {
        [Fact]
        public async Task CollectionsAreThoseTheUserMaySeeWithBothLanguagesNarrowedByDomain()
        {
            var service = Service();
            var collections = (await service.GetCollectionsAsync("en", "lv")).ToList();

            // Only collections the user may see and that hold terms in both requested languages
            // are expected, in data-file order.
            Assert.Equal(new[] { "c1", "c2", "c4", "c5" }, collections.Select(c => c.Id));
            var own = collections[0];
            Assert.Equal("Anna's IT terms", own.Name);
            // Each count is the number of entries with a term in that language, listed in order of
            // first appearance. That is why de shows up although only en and lv were asked for.
            Assert.Equal(new[] { "en:3", "lv:2", "de:1" }, own.Languages.Language.Select(l => l.Id + ":" + l.Count));
            Assert.Equal(new[] { "10", "11" }, own.Domains.Domain.Select(d => d.Id));

            Assert.Equal(new[] { "c2", "c5" }, (await service.GetCollectionsAsync("en", "lv", "21")).Select(c => c.Id));
        }

        [Fact]
        public async Task CollectionTypeFollowsTypeAndBelonging()
        {
            var service = Service();
            var types = (await service.GetCollectionsAsync("en", "lv")).Select(c => service.GetCollectionType(c).Name);

            // The names follow the collection order above: c1 and c2 belong to the user or are
            // shared, c4 is another owner's public collection, and c5 is a term-bank collection.
            Assert.Equal(new[] { "My collections", "My collections", "Public collections", "EuroTermBank" }, types);
            // A private collection that belongs to someone else has no type, so null is expected.
            Assert.Null(service.GetCollectionType(new Collection { Type = "private", Belonging = "other" }));
        }
    }

    [Collection("service")]
    public class TermTests
    {
        /// <summary>
        /// Hard Disk is written with capitals to check case-insensitive matching, and processor is
        /// expected to match nothing.
        /// </summary>
        private const string Segment = "The computer stores the contract and the memory on a Hard Disk, not the processor.";

        [Fact]
        public async Task TermsGiveEachMatchedTextWithSourceAndDistinctTargetNames()
        {
            var items = (await Service().GetTermsAsync(Segment, "en", "lv")).ToDictionary(i => i.Name);

            // Item names are the text as written in the segment, so Hard Disk keeps its capitals.
            // Ordinal order puts it first because 'H' (72) sorts before 'c' (99).
            Assert.Equal(new[] { "Hard Disk", "computer", "contract", "memory" }, items.Keys.OrderBy(k => k, StringComparer.Ordinal));
            var computer = Assert.Single(items["computer"].TermEntries);
            Assert.Equal("computer", computer.NameInSourceLanguage);
            Assert.Equal(new[] { "dators", "skaitļotājs" }, computer.NamesInTargetLanguage);
            Assert.Equal("computer", computer.SourceMatch);
            Assert.Equal(new[] { "cietais disks" }, Assert.Single(items["Hard Disk"].TermEntries).NamesInTargetLanguage);
            Assert.Equal(new[] { "līgums" }, Assert.Single(items["contract"].TermEntries).NamesInTargetLanguage);
            // A matched text can come with no entries, so memory is expected as an item with an
            // empty list.
            Assert.Empty(items["memory"].TermEntries);
        }

        [Fact]
        public async Task CollectionOrDomainLeavesOutOtherTerms()
        {
            var service = Service();

            Assert.Equal(new[] { "computer" }, (await service.GetTermsAsync(Segment, "en", "lv", collectionId: "c4")).Select(i => i.Name));
            // Under domain 21 the match is Disk alone rather than Hard Disk. The contract item
            // comes first because it appears earlier in the segment.
            Assert.Equal(new[] { "contract", "Disk" }, (await service.GetTermsAsync(Segment, "en", "lv", domainId: "21")).Select(i => i.Name));
        }

        [Fact]
        public async Task CancelledTokenEndsTheCall()
        {
            // Even a token cancelled before the call must end it with OperationCanceledException
            // or a subclass such as TaskCanceledException, both of which ThrowsAnyAsync accepts.
            await Assert.ThrowsAnyAsync<OperationCanceledException>(
                () => Service().GetTermsAsync(Segment, "en", "lv", new CancellationToken(true)));
        }
    }

    [Collection("service")]
    public class UserTests
    {
        [Fact]
        public async Task UserKeyIsValidOnlyWhenKnown()
        {
            var service = Service();

            Assert.True(await service.ValidateTokenAsync("key-anna"));
            // An unknown key gives false rather than throwing.
            Assert.False(await service.ValidateTokenAsync("key-nobody"));
        }

        [Fact]
        public async Task UserInfoGivesNameAndMessages()
        {
            var info = await Service().GetUserInfoAsync();

            Assert.Equal("Anna Ozola", info.User.Name);
            Assert.Equal("Your account is valid until 30 June 2027.", Assert.Single(info.Messages.Message).Text);
        }

        [Fact]
        public async Task LastUserStatusShowsTheLastAnswer()
        {
            var service = Service();
            await service.GetUserInfoAsync();
            var status = service.GetLastUserStatus();
            // With a known key, the level is user, the status is ok and there is no error.
            Assert.Equal(new[] { "user", "ok", null }, new[] { status.Level, status.Status, status.Error });

            var refused = Service(token: "key-nobody");
            // An unknown key makes the call throw WebException, yet the status from that refused
            // answer is still kept.
            await Assert.ThrowsAsync<WebException>(() => refused.GetCollectionsAsync("en", "lv"));
            status = refused.GetLastUserStatus();
            Assert.Equal(new[] { "refused", "Unknown user key" }, new[] { status.Status, status.Error });
        }

        [Fact]
        public async Task EmptyUsernameOrPasswordThrowsBeforeAnyRequest()
        {
            var noUser = Service(username: "");
            await Assert.ThrowsAsync<InvalidOperationException>(() => noUser.GetCollectionsAsync("en", "lv"));
            // A null status shows that no request was made, because the empty username was
            // rejected first.
            Assert.Null(noUser.GetLastUserStatus());
            Assert.Throws<InvalidOperationException>(() => Service(password: "").GetDomains());
        }
    }
}
