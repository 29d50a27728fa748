/*
 * Runs the library's calls in one sequence from the command line. It builds Settings from the
 * arguments, checks the language pair, validates the user key and prints the user's info. It then
 * prints the domain tree, the collections and the terms for the segment, and ends with the
 * authorization status. The exit code is 0 when every step ran, 1 for an unsupported pair or any
 * exception, and 2 for too few arguments.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Caldelor.Terminology.Example
{
    /// <summary>
    /// Each job of the library from a caller's side:
    /// Example.exe USERNAME PASSWORD USERKEY SOURCE TARGET "segment" [DOMAIN]
    /// </summary>
    public static class Program
    {
        public static async Task<int> Main(string[] args)
        {
            // Six arguments are required and a seventh, the domain id, is optional, so with
            // exactly six the domain stays null and the later searches are not narrowed by domain.
            if (args.Length < 6)
            {
                Console.Error.WriteLine("usage: Example.exe USERNAME PASSWORD USERKEY SOURCE TARGET \"segment\" [DOMAIN]");
                return 2;
            }
            string source = args[3], target = args[4], segment = args[5];
            var domain = args.Length > 6 ? args[6] : null;
            var settings = new Settings { Username = args[0], Password = args[1], Token = args[2] };
            ITerminologyService service = new TaasService(settings);
            try
            {
                var supported = service.IsLanguagesSupported(source, target);
                Console.WriteLine("Pair {0}-{1} supported: {2}", source, target, supported);
                if (!supported)
                    return 1;

                // The key checked is the one the service was built with, so a false result skips
                // GetUserInfoAsync and leaves info null.
                var valid = await service.ValidateTokenAsync(settings.Token);
                Console.WriteLine("User key valid: {0}", valid);
                var info = valid ? await service.GetUserInfoAsync() : null;
                if (info != null)
                {
                    Console.WriteLine("User: {0}, {1}", info.User.Name, info.User.Profession);
                    // Either Messages or its list may be null, and both fall back to an empty
                    // sequence instead of throwing.
                    foreach (var message in info.Messages?.Message ?? Enumerable.Empty<Message>())
                        Console.WriteLine("  [{0}] {1}", message.Label, message.Text);
                }

                Console.WriteLine("Domains:");
                // Top-level domains get two spaces of indent and their children four, so the
                // flattened list reads as a tree.
                foreach (var d in TaasService.FlattenTopLevelDomains(service.GetGroupedOrderedDomains()))
                    Console.WriteLine("{0}{1} ({2})", d is TopLevelDomain ? "  " : "    ", d.Name, d.Id);

                Console.WriteLine("Collections{0}:", domain == null ? "" : " in domain " + domain);
                foreach (var collection in await service.GetCollectionsAsync(source, target, domain))
                    Console.WriteLine("  {0}: {1}", service.GetCollectionType(collection)?.Name, collection.Name);

                Console.WriteLine("Terms{0}:", domain == null ? "" : " in domain " + domain);
                foreach (var item in await service.GetTermsAsync(segment, source, target, domain))
                    foreach (var entry in item.TermEntries)
                        Console.WriteLine("  \"{0}\": {1} -> {2}", item.Name, entry.NameInSourceLanguage, string.Join(", ", entry.NamesInTargetLanguage));

                var status = service.GetLastUserStatus();
                Console.WriteLine("Authorization: level {0}, status {1}", status.Level, status.Status);
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
        }
    }
}
