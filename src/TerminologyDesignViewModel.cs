/*
 * Sets up a fixed design-time state for a terminology view. It has a term list of six entries and
 * one active domain. It also has visibility flags, some set directly and some derived from others.
 * Each derived flag is written as the negation of one set just before it, so every such pair stays
 * opposite and the order of the constructor lines matters.
 */
using System;
using System.Collections.Generic;

namespace Caldelor.Terminology
{
    public  class TerminologyDesignViewModel
    {

        #region TermList
        /// <summary>
        /// There are six entries grouped by SourceMatch, three "CPU" and three "RAM". One entry has
        /// two target names. The last has an unusually long source name and shares its target name
        /// with the entry before it.
        /// </summary>
        private List<TermEntry> _terms =  new List<TermEntry>()
            {
                new TermEntry()
                {
                    NameInSourceLanguage = "Processor",
                    NamesInTargetLanguage = new List<string>(){"Procesors"},
                    SourceMatch = "CPU"
                },
                new TermEntry()
                {
                    NameInSourceLanguage = "Computer",
                    NamesInTargetLanguage = new List<string>(){"Skaitļotājs", "Rēķinātājs"},
                    SourceMatch = "CPU"
                },
                new TermEntry()
                {
                    NameInSourceLanguage = "Computation machine",
                    NamesInTargetLanguage = new List<string>(){"Ciparotājs"},
                    SourceMatch = "CPU"
                },
                new TermEntry()
                {
                    NameInSourceLanguage = "Memory",
                    NamesInTargetLanguage = new List<string>(){"Atmiņa"},
                     SourceMatch = "RAM"
                },
                new TermEntry()
                {
                    NameInSourceLanguage = "Random access memory",
                    NamesInTargetLanguage = new List<string>(){"Operatīvā atmiņa"},
                     SourceMatch = "RAM"
                },
                new TermEntry()
                {
                    NameInSourceLanguage = "VerylongRAMnameeeeeeeeeeeeeeeeeerealy",
                    NamesInTargetLanguage = new List<string>(){"Operatīvā atmiņa"},
                     SourceMatch = "RAM"
                }
            };
        /// <summary>
        /// The setter replaces the whole list. Entries are not copied.
        /// </summary>
        public List<TermEntry> Terms { get { return _terms; } set { _terms = value; } }
        #endregion

        public Domain ActiveDomain { get; set; }
        public bool IsNotProjectLanguagesSupported { get; set; }
        public bool IsProjectLanguagesSupported { get; set; }
        public bool IsTermListVisible { get; set; }
        public bool IsProjectLanguageNotificationVisible { get; set; }
        public bool IsLargeMessagesVisible { get; set; }

        public bool IsLoginButtonVisible { get; set; }
        public bool IsDomainButtonVisible { get; set; }

        public TerminologyDesignViewModel()
        {
            // Only Name is set, so Id and Parent stay null.
            ActiveDomain = new Domain()
            {
                Name = "IT"
            };
            IsNotProjectLanguagesSupported = false;
            // This is derived from the line above: false there gives true here, so exactly one of
            // the pair is true.
            IsProjectLanguagesSupported = !IsNotProjectLanguagesSupported;
            // With these values the term list shows, while the project-language notice and the
            // large messages stay hidden.
            IsTermListVisible = true;
            IsProjectLanguageNotificationVisible = false;
            IsLargeMessagesVisible = false;
            IsDomainButtonVisible = true;
            // This must run after IsDomainButtonVisible is set. If it ran first, it would read the
            // default false and make the login button visible alongside the domain button. With
            // true above, the login button is hidden.
            IsLoginButtonVisible = !IsDomainButtonVisible;
        }   
    }
}
