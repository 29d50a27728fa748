using System.Collections.Generic;

namespace Caldelor.Terminology
{
    /// <summary>
    /// One distinct text matched in the source segment, with the term entries found for it.
    /// </summary>
    public class TermItem
    {
        public string Name { get; set; }
        public IEnumerable<TermEntry> TermEntries { get; set; }
    }
}
