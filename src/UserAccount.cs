/*
 * Holds the XML shapes for a user info reply, an <info> root with a <user> and a <messages> list,
 * and for a plain list of languages. XmlSerializer maps each property by its element name.
 * UserStatus is the exception: it has no mapping attributes and just groups three text values.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Caldelor.Terminology
{
    [XmlRoot(ElementName = "user")]
    public class User
    {
        /// <summary>
        /// Both dates stay as the raw element text and are never parsed.
        /// </summary>
        [XmlElement(ElementName = "dateAdded")]
        public string DateAdded { get; set; }
        [XmlElement(ElementName = "dateValidTill")]
        public string DateValidTill { get; set; }
        [XmlElement(ElementName = "name")]
        public string Name { get; set; }
        [XmlElement(ElementName = "profession")]
        public string Profession { get; set; }
    }

    [XmlRoot(ElementName = "message")]
    public class Message
    {
        [XmlElement(ElementName = "id")]
        public string Id { get; set; }
        [XmlElement(ElementName = "text")]
        public string Text { get; set; }
        [XmlElement(ElementName = "label")]
        public string Label { get; set; }
        [XmlElement(ElementName = "type")]
        public string Type { get; set; }
    }

    [XmlRoot(ElementName = "messages")]
    public class Messages
    {
        /// <summary>
        /// Each repeated &lt;message&gt; element sits directly under &lt;messages&gt; with no inner
        /// wrapper.
        /// </summary>
        [XmlElement(ElementName = "message")]
        public List<Message> Message { get; set; }
    }

    /// <summary>
    /// Unlike the classes around it, this one has no XML mapping attributes.
    /// </summary>
    public class UserStatus
    {
        public string Level { get; set; }
        public string Status { get; set; }
        public string Error { get; set; }
    }

    /// <summary>
    /// This shares the element name "language" with CollectionLanguage but reads &lt;name&gt;
    /// instead of &lt;count&gt;. Each shape only fits the reply it was written for.
    /// </summary>
    [XmlRoot(ElementName = "language")]
    public class Language
    {
        [XmlElement(ElementName = "id")]
        public string Id { get; set; }
        [XmlElement(ElementName = "name")]
        public string Name { get; set; }
    }

    [XmlRoot(ElementName = "languages")]
    public class Languages
    {
        [XmlElement(ElementName = "language")]
        public List<Language> Language { get; set; }
    }

    [XmlRoot(ElementName = "info")]
    public class Info
    {
        [XmlElement(ElementName = "user")]
        public User User { get; set; }
        [XmlElement(ElementName = "messages")]
        public Messages Messages { get; set; }
    }
}
