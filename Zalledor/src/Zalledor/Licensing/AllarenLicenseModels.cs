using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Zalledor.Licensing
{
    /// <summary>
    /// A licence as its XML carries it; the vendor's signature is a Signature element of the root.
    /// </summary>
    [XmlRoot("AllarenLicense")]
    public class AllarenLicense
    {
        public AllarenLicenseData Data { get; set; }
    }

    public class AllarenLicenseData
    {
        public string ProductId { get; set; }
        public string ProductName { get; set; }
        public string LicenseNumber { get; set; }
        public string LicenseKey { get; set; }
        public AllarenLicenseKind Kind { get; set; }
        public LicenseType VersionType { get; set; }
        public string ClientName { get; set; }
        public string ClientNip { get; set; }
        public int ClientRecordHash { get; set; }
        public string RegisteredTo { get; set; }
        public DateTime Created { get; set; }
        public DateTime ValidUntil { get; set; }
        public DateTime UpdateUntil { get; set; }
        public DateTime SubscriptionUntil { get; set; }
        public List<AllarenLicenseDataElementModel> Elements { get; set; } = new List<AllarenLicenseDataElementModel>();
        /// <summary>
        /// Products this licence stands for as well.
        /// </summary>
        public List<AllarenLicenseProductModel> AlternativeProducts { get; set; } = new List<AllarenLicenseProductModel>();
    }

    /// <summary>
    /// A licensed feature or counted seat; Enable: ordered, Active: in force.
    /// </summary>
    public class AllarenLicenseDataElementModel
    {
        public string ElementId { get; set; }
        public string Name { get; set; }
        public bool Enable { get; set; }
        public bool Active { get; set; }
        public int? Quantity { get; set; }
        public DateTime? ValidUntil { get; set; }
    }

    public class AllarenLicenseProductModel
    {
        public string ProductId { get; set; }
        public string ProductName { get; set; }
    }

    /// <summary>
    /// A licence with the signed XML it came from (null for an unregistered product).
    /// </summary>
    public class AllarenLicenseModel
    {
        public AllarenLicense License { get; set; }
        public string LicenseXmlSigned { get; set; }
    }

    /// <summary>
    /// One use (a user or workstation) of a counted element.
    /// </summary>
    public class AllarenLicenseQuantityUsedModel
    {
        public string ProductId { get; set; }
        public string ElementId { get; set; }
        public string ElementName { get; set; }
        public string UsesName { get; set; }
    }

    public enum AllarenLicenseStatus
    {
        Unregistered,
        Registered,
        Expired,
        /// <summary>
        /// The XML does not carry the vendor's valid signature.
        /// </summary>
        Invalid
    }

    public enum AllarenLicenseKind
    {
        Paid,
        Subscription,
        Demo
    }
}
