// Stand-in for the maker's license API (Neo.ApplicationFramework.License.Api), which cannot be had here.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;

namespace Neo.ApplicationFramework.License.Api
{
    /// <summary>
    /// A key read from its file:
    /// &lt;Key Id="42" Type="Purchased"&gt;&lt;Product Id="1" Name="..." Detachable="true"&gt;
    /// &lt;Feature Id="7" Name="..."&gt;&lt;FeatureCapacity text="..."/&gt;&lt;/Feature&gt;&lt;/Product&gt;&lt;/Key&gt;.
    /// Every other property of a product or feature is the attribute of its name.
    /// </summary>
    internal sealed class LicenseKeyInformation : ILicenseKeyInformation
    {
        internal LicenseKeyInformation(long id, XmlElement key)
        {
            Id = id;
            Type = Enum.TryParse(key.GetAttribute("Type"), out LicenseType type) ? type : LicenseType.Purchased;
            Products = key.SelectNodes("Product").Cast<XmlElement>().Select(product => new LicenseProductInformation(product)).ToList();
        }

        public long Id { get; }
        public LicenseType Type { get; }
        public IEnumerable<ILicenseProductInformation> Products { get; }
        public bool Deleted { get; private set; }
        public string DeletedFileName { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        internal void SetState(bool deleted, string deletedFileName)
        {
            if (Deleted == deleted && DeletedFileName == deletedFileName)
            {
                return;
            }

            Deleted = deleted;
            DeletedFileName = deletedFileName;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DeletedFileName)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Deleted)));
        }
    }

    internal abstract class XmlInformation
    {
        protected XmlInformation(XmlElement element)
        {
            Element = element;
        }

        protected XmlElement Element { get; }

        public int Id => int.TryParse(Element.GetAttribute(nameof(Id)), out int id) ? id : 0;
        public string Name => Element.GetAttribute(nameof(Name));
        public bool Detachable => Flag(nameof(Detachable));

        protected bool Flag(string name) => string.Equals(Element.GetAttribute(name), "true", StringComparison.OrdinalIgnoreCase);
    }

    internal sealed class LicenseProductInformation : XmlInformation, ILicenseProductInformation
    {
        internal LicenseProductInformation(XmlElement product) : base(product)
        {
            Features = product.SelectNodes("Feature").Cast<XmlElement>().Select(feature => new LicenseFeatureInformation(feature)).ToList();
        }

        public IEnumerable<ILicenseFeatureInformation> Features { get; }
        public bool CloneProtected => Flag(nameof(CloneProtected));
        public string FingerprintChange => Element.GetAttribute(nameof(FingerprintChange));
    }

    internal sealed class LicenseFeatureInformation : XmlInformation, ILicenseFeatureInformation
    {
        internal LicenseFeatureInformation(XmlElement feature) : base(feature)
        {
        }

        public XmlNode FeatureCapacity => Element.SelectSingleNode(nameof(FeatureCapacity));
        public bool Disabled => Flag(nameof(Disabled));
        public bool Locked => Flag(nameof(Locked));
        public string LicenseType => Element.GetAttribute(nameof(LicenseType));
        public bool Usable => Flag(nameof(Usable));
        public bool VirtualMachineEnabled => Flag(nameof(VirtualMachineEnabled));
        public bool Expired => Flag(nameof(Expired));
        public string Concurrency => Element.GetAttribute(nameof(Concurrency));
        public string Export => Element.GetAttribute(nameof(Export));
        public string Count => Element.GetAttribute(nameof(Count));
    }
}
