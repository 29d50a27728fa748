/*
 * A term entry found for a matched text, with its source name, its target names and the source
 * text it matched.
 */
using System.Collections.Generic;

namespace Caldelor.Terminology
{
    public class TermEntry
    {
        public string NameInSourceLanguage { get; set; }
        public IEnumerable<string> NamesInTargetLanguage { get; set; }
        public string SourceMatch { get; set; }
    }
}
