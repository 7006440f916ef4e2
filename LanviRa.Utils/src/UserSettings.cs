using System;
using System.Xml;
using System.IO;
using Artech.Genexus.Common;

namespace LanviRa.Utils
{
    public class UserSettings : Settings
    {
        /// <summary>
        /// One file in the user's roaming application data folder, shared by every UserSettings
        /// element.
        /// </summary>
        static readonly string SettingsFileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "LanviRaSettings.xml");

        public UserSettings(string elementName)
            : base(elementName)
        {
        }

        public UserSettings(string elementName, string nameAttributeValue)
            : base(elementName, nameAttributeValue)
        {
        }

        /// <summary>
        /// If the file is missing or cannot be parsed, an empty document with the root
        /// LanviRaSettings is returned, so the next save replaces the unreadable file.
        /// </summary>
        public override XmlDocument LoadUserSettings()
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(SettingsFileName);
                return doc;
            }
            catch (Exception)
            {
                XmlDocument doc = new XmlDocument();
                doc.AppendChild(doc.CreateElement("LanviRaSettings"));
                return doc;
            }
        }

        public override void SaveUserSettings(XmlDocument settings)
        {
            // Write errors are not caught here and reach the caller.
            settings.Save(SettingsFileName);
        }
    }
}
