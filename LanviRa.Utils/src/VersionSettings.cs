/*
 * Keeps settings XML as a string property of the active knowledge base version rather than in a
 * file. Loading parses that string, and any failure, such as an unset or malformed value, yields a
 * document holding only an empty root element named after the property. Saving serializes the
 * document back into the property and then saves the version so the change is stored.
 */
using System;
using System.IO;
using System.Xml;
using Artech.Genexus.Common;
using LanviRa.Utils.PropertiesDefinition;

namespace LanviRa.Utils
{
    public class VersionSettings : Settings
    {
        #region ctors
        public VersionSettings(string elementName)
            : base(elementName)
        {
        }
        public VersionSettings(string elementName, string nameAttributeValue)
            : base(elementName, nameAttributeValue)
        {
        }
        #endregion

        public override XmlDocument LoadUserSettings()
        {
            var doc = new XmlDocument();
            try
            {
                doc.LoadXml(VersionSettingsProperty.Instance.GetValue(Context.ActiveVersion));
            }
            catch (Exception)
            {
                doc.AppendChild(doc.CreateElement(VersionSettingsProperty.Instance.Name));
            }
            return doc;
        }
        public override void SaveUserSettings(XmlDocument settings)
        {
            using (var stringWriter = new StringWriter())
            {
                settings.Save(stringWriter);
                VersionSettingsProperty.Instance.SetValue(Context.ActiveVersion, stringWriter.ToString());
            }
            // Setting the property alone only changes it in memory; saving the version afterwards
            // is what persists the new value.
            Context.ActiveVersion.Save();
        }
    }
}
