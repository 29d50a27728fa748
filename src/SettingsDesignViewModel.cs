/*
 * Builds fixed sample data for a settings view: domains, collections and collection types. It
 * exposes them through anonymous objects in FiltersController and LoggedinController, so the
 * bindings find each value by property name alone. Nothing here contacts a server, and the values
 * never change after construction.
 */
using System.Collections.Generic;
using System.Windows.Controls;

namespace Caldelor.Terminology
{
    public class SettingsDesignViewModel
    {
        /// <summary>
        /// This always returns true, and that value is copied into LoggedinController.LoggedIn
        /// below.
        /// </summary>
        public bool IsLoggedIn
        {
            get {
                return true;
            }
        }

        /// <summary>
        /// These are typed as object because they hold anonymous types. Those properties are
        /// read-only, so the bindings can read them but cannot write back.
        /// </summary>
        public object FiltersController { get; set; }
        public object LoggedinController { get; set; }
       
        public string UserName { get; set; }
      
        public bool IsCollectionsLoading { get; set; }

        public SettingsDesignViewModel()
        {
            

            // The same instance is used as ActiveDomain and as the last list entry. Because of
            // that, a selector that compares by reference finds the active item inside Domains.
            // sampleCollection and publicCollectionType are shared with their lists in the same
            // way.
            var sampleDomain = new Domain() { Id = "TaaS-1019", Name = "Forestry" };

            // Three entries give Parent as "test", which matches no Id in this list. Every other
            // entry has no Parent, so it reads as top-level.
            var sampleDomains = new List<Domain>() {
                new Domain(){ Id = "TaaS-1010", Name = "IT"},
                new Domain(){ Id = "TaaS-1012", Name = "Administration", Parent = "test" },
                new Domain(){ Id = "TaaS-1013", Name = "Politics", Parent = "test"},
                new Domain(){ Id = "TaaS-1014", Name = "European Union"},
                new Domain(){ Id = "TaaS-1015", Name = "International relations and defence"},
                new Domain(){ Id = "TaaS-1016", Name = "Transport", Parent = "test" },
                new Domain(){ Id = "TaaS-1017", Name = "Law"},
                new Domain(){ Id = "TaaS-1018", Name = "Economics"},
                sampleDomain
            };

            var sampleCollection = new Collection() { Id = "TaaS-1020", Name = "Really good collection" };

            var sampleCollections = new List<Collection>() {
                new Collection(){ Id = "TaaS-1010", Name = "IT"},
                new Collection(){ Id = "TaaS-1012", Name = "Administration" },
                new Collection(){ Id = "TaaS-1013", Name = "Politics"},
                sampleCollection,
                new Collection(){ Id = "TaaS-1014", Name = "European Union"},
                new Collection(){ Id = "TaaS-1015", Name = "International relations and defence"},
                new Collection(){ Id = "TaaS-1016", Name = "Transport" },
                new Collection(){ Id = "TaaS-1017", Name = "Law"},
                new Collection(){ Id = "TaaS-1018", Name = "Economics"}
            };

            // Id 2 is the type marked active, and it sits second of three in CollectionTypes.
            var publicCollectionType = new CollectionType() { Id = 2, Name = "Public" };

            var sampleCollectionTypes = new List<CollectionType> {
                new CollectionType(){ Id = 1, Name = "My collections" },
                publicCollectionType,
                new CollectionType(){ Id = 3, Name = "EuroTermBank" }
            };

            FiltersController = new

            {
                ActiveDomain = sampleDomain,
                Domains = sampleDomains,
                ActiveCollection = sampleCollection,
                Collections = sampleCollections,
                ActiveCollectionType = publicCollectionType,
                CollectionTypes = sampleCollectionTypes,
                IsCollectionsOnServer = true
            };

            // IsLoggedIn is read when the object is built, so LoggedIn keeps that value as a plain
            // property from then on.
            LoggedinController = new
            {
                LoggedIn = IsLoggedIn,
            };

            UserName = "00000000-0000-0000-0000-000000000000";
        }
    }
}
