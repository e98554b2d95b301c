// Stand-in for the maker's license API (Neo.ApplicationFramework.License.Api), which cannot be had here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace Neo.ApplicationFramework.License.Api
{
    /// <summary>
    /// A license system on a folder of key files: each key is "&lt;id&gt;.key", an XML Key element
    /// (see LicenseKeyInformation); a removed key's backup lies in the folder "Deleted". A rehost
    /// license is the key's XML with the Fingerprint of the machine it is bound to.
    /// </summary>
    internal sealed class LicenseSystemHandler : ILicenseSystemHandler
    {
        private const string Extension = ".key";
        private const string FingerprintAttribute = "Fingerprint";
        private readonly string m_Folder;
        private readonly string m_DeletedFolder;
        private readonly Dictionary<long, LicenseKeyInformation> m_Keys = new Dictionary<long, LicenseKeyInformation>();

        internal LicenseSystemHandler(string folder)
        {
            m_Folder = folder;
            m_DeletedFolder = Path.Combine(folder, "Deleted");
        }

        public IList<ILicenseKeyInformation> GetLicenseKeys()
        {
            foreach (string file in KeyFiles(m_Folder).Concat(KeyFiles(m_DeletedFolder)))
            {
                if (long.TryParse(Path.GetFileNameWithoutExtension(file), out long id) && !m_Keys.ContainsKey(id))
                {
                    var xml = new XmlDocument();
                    xml.Load(file);
                    m_Keys[id] = new LicenseKeyInformation(id, xml.DocumentElement);
                }
            }

            foreach (LicenseKeyInformation key in m_Keys.Values)
            {
                UpdateState(key);
            }

            return m_Keys.Values.OrderBy(key => key.Id).ToList<ILicenseKeyInformation>();
        }

        /// <summary>
        /// The licence server behind activation always refuses: no code makes a key.
        /// </summary>
        public LicenseResult Activate(string licenseCode)
        {
            return LicenseResult.NoValidLicense;
        }

        public LicenseResult Remove(ILicenseKeyInformation key)
        {
            if (!File.Exists(KeyFile(key.Id)))
            {
                return LicenseResult.NoValidLicense;
            }

            Directory.CreateDirectory(m_DeletedFolder);
            File.Delete(BackupFile(key.Id));
            File.Move(KeyFile(key.Id), BackupFile(key.Id));
            UpdateState(key);
            return LicenseResult.OK;
        }

        public LicenseResult Restore(ILicenseKeyInformation key)
        {
            if (!File.Exists(BackupFile(key.Id)) || File.Exists(KeyFile(key.Id)))
            {
                return LicenseResult.NoValidLicense;
            }

            File.Move(BackupFile(key.Id), KeyFile(key.Id));
            UpdateState(key);
            return LicenseResult.OK;
        }

        public LicenseResult GetFingerprint(out string fingerprint)
        {
            fingerprint = $"{Environment.MachineName};{Environment.OSVersion};{Environment.ProcessorCount}";
            return LicenseResult.Success;
        }

        /// <summary>
        /// Writes the key bound to the fingerprint into the license and takes it off this machine.
        /// </summary>
        public LicenseResult DetachLicenseToRehostKeyId(string fingerprint, long keyId, out string license)
        {
            license = null;
            if (!File.Exists(KeyFile(keyId)))
            {
                return LicenseResult.NoValidLicense;
            }

            var xml = new XmlDocument();
            xml.Load(KeyFile(keyId));
            xml.DocumentElement.SetAttribute("Id", keyId.ToString());
            xml.DocumentElement.SetAttribute(FingerprintAttribute, fingerprint);
            license = xml.OuterXml;
            File.Delete(KeyFile(keyId));
            UpdateListedKey(keyId);
            return LicenseResult.Success;
        }

        /// <summary>
        /// Installs a license made for this machine's fingerprint only.
        /// </summary>
        public LicenseResult InstallRehostedLicense(string license)
        {
            var xml = new XmlDocument();
            try
            {
                xml.LoadXml(license);
            }
            catch (XmlException)
            {
                return LicenseResult.NoValidLicense;
            }

            XmlElement key = xml.DocumentElement;
            GetFingerprint(out string fingerprint);
            if (key.GetAttribute(FingerprintAttribute) != fingerprint)
            {
                return LicenseResult.FingerprintFailed;
            }

            if (!long.TryParse(key.GetAttribute("Id"), out long id))
            {
                return LicenseResult.NoValidLicense;
            }

            key.RemoveAttribute(FingerprintAttribute);
            Directory.CreateDirectory(m_Folder);
            xml.Save(KeyFile(id));
            UpdateListedKey(id);
            return LicenseResult.Success;
        }

        /// <summary>
        /// Brings a key already read up to date; a new one is read by the next GetLicenseKeys.
        /// </summary>
        private void UpdateListedKey(long id)
        {
            if (m_Keys.TryGetValue(id, out LicenseKeyInformation key))
            {
                UpdateState(key);
            }
        }

        private void UpdateState(ILicenseKeyInformation key)
        {
            string backup = File.Exists(BackupFile(key.Id)) ? BackupFile(key.Id) : null;
            ((LicenseKeyInformation)key).SetState(!File.Exists(KeyFile(key.Id)), backup);
        }

        private static IEnumerable<string> KeyFiles(string folder)
        {
            return Directory.Exists(folder) ? Directory.GetFiles(folder, "*" + Extension) : new string[0];
        }

        private string KeyFile(long id) => Path.Combine(m_Folder, id + Extension);

        private string BackupFile(long id) => Path.Combine(m_DeletedFolder, id + Extension);
    }
}
