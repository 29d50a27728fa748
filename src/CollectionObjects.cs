/*
 * Holds the XML shapes for a list of collections, each with its languages and domain references,
 * and for a flat list of domains. XmlSerializer fills them by the element names in the attributes.
 * CollectionType and TopLevelDomain carry no XML mapping of their own. They group data for
 * display: a type used to filter collections, and a domain together with the domains listed
 * beneath it.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.ComponentModel;

namespace Caldelor.Terminology
{
    [XmlRoot(ElementName = "language")]
    public class CollectionLanguage
    {
        [XmlElement(ElementName = "id")]
        public string Id { get; set; }
        /// <summary>
        /// Count is kept as the raw element text and is never parsed into a number.
        /// </summary>
        [XmlElement(ElementName = "count")]
        public string Count { get; set; }
    }

    [XmlRoot(ElementName = "languages")]
    public class CollectionLanguages
    {
        /// <summary>
        /// Because the list carries XmlElement and not XmlArray, each repeated &lt;language&gt;
        /// element sits directly under &lt;languages&gt; with no extra wrapper element.
        /// </summary>
        [XmlElement(ElementName = "language")]
        public List<CollectionLanguage> Language { get; set; }
    }

    [XmlRoot(ElementName = "domain")]
    public class CollectionDomain
    {
        [XmlElement(ElementName = "id")]
        public string Id { get; set; }
    }

    [XmlRoot(ElementName = "domains")]
    public class CollectionDomains
    {
        [XmlElement(ElementName = "domain")]
        public List<CollectionDomain> Domain { get; set; }
    }

    [XmlRoot(ElementName = "collection")]
    public class Collection
    {
        [XmlElement(ElementName = "id")]
        public string Id { get; set; }
        [XmlElement(ElementName = "name")]
        public string Name { get; set; }
        [XmlElement(ElementName = "description")]
        public string Description { get; set; }
        [XmlElement(ElementName = "type")]
        public string Type { get; set; }
        [XmlElement(ElementName = "belonging")]
        public string Belonging { get; set; }
        [XmlElement(ElementName = "languages")]
        public CollectionLanguages Languages { get; set; }
        [XmlElement(ElementName = "domains")]
        public CollectionDomains Domains { get; set; }
    }

    [XmlRoot(ElementName = "collections")]
    public class Collections
    {
        [XmlElement(ElementName = "collection")]
        public List<Collection> Collection { get; set; }
    }

    public class CollectionType : IEquatable<CollectionType>
    {
        public int? Id { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Two types are equal only when both Id and Name match. Two null Ids count as equal, so {
        /// null, "A" } equals { null, "A" }.
        /// </summary>
        public bool Equals(CollectionType other)
        {
            if (other == null) return false;
            return (this.Id == other.Id && this.Name == other.Name);
        }
    }

    /// <summary>
    /// Parent holds the parent domain's id and is absent for a top-level domain.
    /// </summary>
    [XmlRoot(ElementName = "domain")]
    public class Domain
    {
        [XmlElement(ElementName = "id")]
        public string Id { get; set; }
        [XmlElement(ElementName = "name")]
        public string Name { get; set; }
        [XmlElement(ElementName = "parent")]
        public string Parent { get; set; }
    }

    [XmlRoot(ElementName = "domains")]
    public class Domains
    {
        [XmlElement(ElementName = "domain")]
        public List<Domain> Domain { get; set; }
    }

    /// <summary>
    /// Inherits the Id, Name and Parent mapping from Domain. It adds Children, which has no XML
    /// attribute and holds the domains shown under this one.
    /// </summary>
    public class TopLevelDomain : Domain
    {
        public IEnumerable<Domain> Children { get; set; }
    }
}
