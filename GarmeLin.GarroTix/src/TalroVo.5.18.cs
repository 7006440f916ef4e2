/*
 * Rewrites a pattern instance XML document in place through separate conversion steps, each
 * selecting nodes by XPath and renaming, adding or revaluing attributes and elements through
 * helpers from the base class. Links, selection, view and tab parameters, attributes and
 * variables, order attributes and filters each have their own step, and ConvertFilters hands each
 * filter attribute to ConvertFilterControlInfo. PostConversionConvertLink checks link targets
 * against the current model and puts a dummy object in place of missing ones. The image helpers
 * turn an image path into a model image, reusing one with the same name or importing it from a
 * file or URL, and write its reference back into the XML.
 */
using System;
using System.Linq;
using System.Xml;
using System.Runtime.CompilerServices;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using System.IO;
using Artech.Udm.Framework.Exceptions;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Reads currentModel, instanceBasePath and _dummyWebPanelObject from the base class; none of
    /// them is set here.
    /// </summary>
    internal class TalroVo : Jalnora.Packages.Patterns.Custom.PatternImportHelper
    {
        /// <summary>
        /// Adds an attribute named by mode, valued "&lt;default&gt;" when hasMode is true and
        /// "False" otherwise; a non-empty condition adds a second attribute, so mode "Delete" with
        /// condition "x&gt;0" yields Delete and DeleteCondition. Attributes come from modesNode's
        /// owner document because Append rejects attributes created by another document.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddStandardMode(XmlNode modesNode, string mode, bool hasMode, string condition)
        {
            XmlAttribute isPreventable = modesNode.OwnerDocument.CreateAttribute(mode);
            if (hasMode)
                isPreventable.Value = "<default>";
            else
                isPreventable.Value = "False";
            modesNode.Attributes.Append(isPreventable);

            if (condition != string.Empty)
            {
                XmlAttribute conditionAttribute = modesNode.OwnerDocument.CreateAttribute(mode + "Condition");
                conditionAttribute.Value = condition;
                modesNode.Attributes.Append(conditionAttribute);
            }
        }

        /// <summary>
        /// Order matters: the parameter elements are found under //link/parameters, so they must
        /// become argument before parameters becomes arguments, and the name value is changed
        /// before name is renamed to value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertLink(XmlDocument instanceFile)
        {
            ChangeAttributeValue(instanceFile.DocumentElement, "//link/parameters/parameter", "name");
            ChangeAttributeName(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");
            ChangeElementName(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");
            ChangeElementName(instanceFile.DocumentElement, "//link/parameters", "arguments");
        }

        /// <summary>
        /// For each link, looks for a web panel named "H" plus the alias of its webpanel value; a
        /// link without a webpanel attribute throws. If none exists, it logs a warning and an
        /// instance error and puts the dummy object in place, and then every link, found or not,
        /// goes through ConvertIntoAttribute.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionConvertLink(XmlDocument instanceFile)
        {
            string message;
            foreach (XmlElement link in instanceFile.SelectNodes("//link"))
            {
                if (currentModel.GetObjectDescriptor(Jalnora.Genexus.Common.ObjClass.WebPanel, new QualifiedName("H" + this.GetAssociatedReferenceAlias(link.Attributes["webpanel"].Value))) == null)
                {
                    message = "Link to web panel " + link.Attributes["webpanel"].Value + " doesn´t exist in Knowledge Base. Fix object name in converted instance";
                    LogWarning(message);
                    // The error is attached three levels above the link element, so links are
                    // expected to sit at least that deep.
                    LogInstanceError(link.ParentNode.ParentNode.ParentNode, message);
                    link.Attributes["webpanel"].Value = _dummyWebPanelObject.ToString();
                }
                ConvertIntoAttribute(link, "webpanel", Jalnora.Genexus.Common.ObjClass.WebPanel);
            }
        }

        /// <summary>
        /// The same three steps run for selection, view and tab parameters; domain is renamed first
        /// so that EnsurePropertyExists finds basedOn and checks it against Domain objects.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
        {
            ChangeAttributeName(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");
            EnsurePropertyExists(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
            ChangeAttributeValue(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");

            ChangeAttributeName(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");
            EnsurePropertyExists(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
            ChangeAttributeValue(instanceFile.DocumentElement, "//view/parameters/parameter", "name");

            ChangeAttributeName(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
            EnsurePropertyExists(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
            ChangeAttributeValue(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
        }

        /// <summary>
        /// The steps run in order: after domain becomes basedOn, attribute elements whose name
        /// starts with "&amp;" become variable elements, and the loop below then only sees
        /// variables that sit under an attributes element.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertAttributesAndVariables(XmlDocument instanceFile)
        {
            ChangeAttributeName(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");
            EnsurePropertyExists(instanceFile.DocumentElement, "//attribute", "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
            ChangeElementName(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");

            foreach (XmlNode variableNode in instanceFile.DocumentElement.SelectNodes("//attributes/variable"))
            {
                // Strips one leading "&", so "&Count" becomes "Count"; a variable without a name
                // attribute throws here.
                if (variableNode.Attributes["name"].Value.StartsWith("&"))
                    variableNode.Attributes["name"].Value = variableNode.Attributes["name"].Value.Substring(1);
                if (variableNode.Attributes["value"] == null)
                    continue;
                if (string.IsNullOrEmpty(variableNode.Attributes["value"].Value))
                    continue;

                // Only a non-empty value is copied into onLoadValue, and the value attribute
                // itself stays.
                XmlAttribute newValueAttribute = variableNode.OwnerDocument.CreateAttribute("onLoadValue");
                newValueAttribute.Value = variableNode.Attributes["value"].Value;
                variableNode.Attributes.Append(newValueAttribute);
            }

            // This runs after the variable rename, so only elements still named attribute have
            // name moved to attribute, while variables keep name for FixVariableBasedOnProperty.
            ChangeAttributeName(instanceFile.DocumentElement, "//attribute", "name", "attribute");
            EnsurePropertyExists(instanceFile.DocumentElement, "//attribute", "attribute", Jalnora.Genexus.Common.ObjClass.Attribute);
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
        }

        /// <summary>
        /// All orderAttribute elements get name moved to attribute, but only those directly under
        /// order are renamed to attribute elements.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertOrderAttributes(XmlDocument instanceFile)
        {
            ChangeAttributeName(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");
            EnsurePropertyExists(instanceFile.DocumentElement, "//orderAttribute", "attribute", Jalnora.Genexus.Common.ObjClass.Attribute);
            ChangeElementName(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertFilters(XmlDocument instanceFile)
        {
            // Each filter attribute must carry saveState, name and Enable attributes, or the
            // lookups below throw.
            foreach (XmlNode filterAttributeNode in instanceFile.DocumentElement.SelectNodes("//filterAttribute"))
            {
                if (filterAttributeNode.Attributes["saveState"].Value == "<default>")
                    filterAttributeNode.Attributes["saveState"].Value = "True";
                if (filterAttributeNode.Attributes["saveState"].Value == "<defautl>")
                    filterAttributeNode.Attributes["saveState"].Value = "True";

                // The name is replaced by its alias before FixVariableBasedOnProperty runs below,
                // so that call sees the aliased names.
                filterAttributeNode.Attributes["name"].Value = GetAssociatedReferenceAlias(filterAttributeNode.Attributes["name"].Value);

                // Enable is compared case-insensitively, so "False" and "FALSE" also add
                // readOnly="True".
                if (filterAttributeNode.Attributes["Enable"].Value.ToLower() == "false")
                {
                    XmlAttribute isDefault = filterAttributeNode.OwnerDocument.CreateAttribute("readOnly");
                    isDefault.Value = "True";
                    filterAttributeNode.Attributes.Append(isDefault);
                }
                ConvertFilterControlInfo(filterAttributeNode);
            }

            ChangeAttributeName(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");
            EnsurePropertyExists(instanceFile.DocumentElement, "//filterAttribute", "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");
            // The container is renamed last because the XPath on the line above still needs the
            // filterAttributes name.
            ChangeElementName(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");
        }

        /// <summary>
        /// Returns at once when the filter attribute has no controlInfo child; only the first such
        /// child is handled, and itemValue and itemDescription are made attribute references after
        /// the itemValues step.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertFilterControlInfo (XmlNode filterAttributeNode) 
        {
            XmlElement controlInfoNode;
            if (filterAttributeNode.SelectSingleNode("controlInfo") == null)
                return;
            controlInfoNode = (XmlElement)filterAttributeNode.SelectSingleNode("controlInfo");
            CopyItemsValuesElement(controlInfoNode, "itemValues", "itemValue");
            ConvertIntoAttribute(controlInfoNode, "itemValue", Jalnora.Genexus.Common.ObjClass.Attribute);
            ConvertIntoAttribute(controlInfoNode, "itemDescription", Jalnora.Genexus.Common.ObjClass.Attribute);
        }

        #region Helper Methods

        /// <summary>
        /// Uses src without folder or extension as the image name, so "images/logo.png" looks up
        /// "logo", and returns an existing image as is without saving. Otherwise it imports from a
        /// file found by GetFileSource, or else from src as a URL.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        Image CreateImage(KBModel model, string src)
        {
            string imageName = Path.GetFileNameWithoutExtension(Path.GetFileName(src));
            Image image = Image.Get(model, imageName);
            if (image != null)
                return image;

            string fileSource;
            if (GetFileSource(model, src, out fileSource))
                image = (Image)model.AddImageFromFile(fileSource);
            else
                image = (Image)model.AddImageFromUrl(src);

            image.Name = imageName;
            try
            {
                image.Save();
            }
            catch (EntityInvalidNameException)
            {
                // When the name is rejected, the image is renamed to its type descriptor's name
                // plus its Id and saved again; a second failure is not caught.
                KBObjectDescriptor imageDescriptor = KBObjectDescriptor.Get(image.Type);
                image.Name = imageDescriptor.Name + image.Id;
                image.Save();
            }
            return image;
        }

        /// <summary>
        /// Looks for src first beside the model's knowledge base, then under IMAGE_PATH combined
        /// with GetBaseImagePath; each step returns true as soon as File.Exists confirms the
        /// combined path. If src is rooted, Path.Combine returns src itself.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool GetFileSource(KBModel model, string src, out string fileSource) 
        {
            string kbLocation = model.KB.Location;
            string propertyImgPath, imageBaseFolder;

            if (!string.IsNullOrEmpty(kbLocation))
            {
                // For a location "C:\kb\Model", the base folder is "C:\kb".
                imageBaseFolder = Path.GetDirectoryName(kbLocation);
                // With ConvertingFrom90 set, "..\" is appended so the search resolves one folder
                // higher.
                if (((PropertiesObject)model.KB.DesignModel.Properties).GetPropertyValue<bool>("ConvertingFrom90"))
                    imageBaseFolder = Path.Combine(imageBaseFolder, "..\\");
                fileSource = Path.Combine(imageBaseFolder, src);
                if (File.Exists(fileSource))
                    return true;
            }

            propertyImgPath = ((PropertiesObject)model.Environment.Properties).GetPropertyValue<string>("IMAGE_PATH");
            if (propertyImgPath != null)
            {
                propertyImgPath = Path.Combine(propertyImgPath, GetBaseImagePath());
                fileSource = Path.Combine(propertyImgPath, src);
                if (File.Exists(fileSource))
                    return true;
            }

            // Reached only when neither the knowledge base folder nor IMAGE_PATH holds the file,
            // so this path is returned as found only if it exists; otherwise CreateImage adds
            // the image from the URL.
            fileSource = Path.Combine(instanceBasePath, GetBaseImagePath());
            fileSource = Path.Combine(fileSource, src);
            return File.Exists(fileSource);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertImagesToReference(XmlElement documentElement, string xpath, string attribute)
        {
            // Each node is handled on its own: any exception, including a missing attribute, is
            // swallowed, that node keeps its old value, and the loop goes on to the next node.
            foreach (XmlNode node in documentElement.SelectNodes(xpath))
            {
                try
                {
                    if (node.Attributes[attribute].Value != "")
                    {
                        Jalnora.Genexus.Common.Objects.Image image = this.CreateImage((KBModel)currentModel, node.Attributes[attribute].Value);
                        // An empty value is left as is; a non-empty one becomes the image's string
                        // form.
                        node.Attributes[attribute].Value = image.ToString();
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        #endregion Helpers
    }
}
