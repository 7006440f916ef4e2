/*
 * Rewrites a pattern instance XML document into a newer layout, one element kind per method:
 * links, selection/view/tab parameters, attributes and variables, order attributes, filters and
 * image references. Most methods run helpers inherited from PatternImportHelper over an XPath and
 * a set of attribute names. Within each method, calls that select by the old element names come
 * before the RenameNodes calls that are passed the new names. Image conversion finds or creates an
 * Image object in the current model and writes that object's name back into the XML.
 */
using System;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Custom;
using System.Xml;
using System.Xml.XPath;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Templates.Base;
using GarmeLin.K2B.Entities.Helper;
using Artech.Common.Helpers.Runtime;
using Artech.Common.Diagnostics;
using Artech.Architecture.Common.Categories;
using Artech.Architecture.Common;
using Artech.Common.Framework;
using Artech.Genexus.Common;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Exceptions;
using Jalnora.SELDAZO.Common.ElementProviders;
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.UI.Framework.Helpers;
using GarmeLin.K2B.Entities.Helpers;
using System.IO;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.Common.Services;
using GarmeLin.K2B.WebPanel.Helper;
using GarmeLin.K2B.WebPanel.Services;
using GarmeLin.K2B.Entities.PatternImport;
using GarmeLin.K2B.Entities.Descriptors;


namespace GarmeLin.GarroTix
{
    internal class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Adds an attribute named after the mode to modesNode, with the value "&lt;default&gt;"
        /// when the mode is present and "False" when it is not. A mode+"Condition" attribute is
        /// added only for a non-empty condition. For example, mode "Insert", hasMode false and
        /// condition "" give just Insert="False".
        /// </summary>
        public void AddStandardMode(XmlNode modesNode, string mode, bool hasMode, string condition)
        {
            XmlAttribute standardMode;

            XmlAttribute standardModeCondition;

            // Standard node
            standardMode = modesNode.OwnerDocument.CreateAttribute(mode);

            if (hasMode)
            {
                // Standard attribute value
                standardMode.InnerText = "<default>";
            }
            else
            {
                // Standard attribute value
                standardMode.InnerText = "False";
            }

            // Append the standard node
            modesNode.Attributes.Append(standardMode);

            // Only the exact empty string skips the condition attribute.
            if (condition != String.Empty)
            {
                // Standard condition node
                standardModeCondition = modesNode.OwnerDocument.CreateAttribute(mode + "Condition");

                // Standard mode condition
                standardModeCondition.InnerText = condition;

                // Append the standard condition node
                modesNode.Attributes.Append(standardModeCondition);
            }
        }

        public void ConvertLink(XmlDocument instanceFile)
        {
            // The same parameter XPath is passed once with one attribute name and once with a
            // pair, before the elements are renamed.
            FixLinkParameterChoices(instanceFile.DocumentElement, "//link/parameters/parameter", "name");

            FixLinkParameterChoices(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");

            // Parameters are renamed before their parent so that "//link/parameters/parameter"
            // still matches when it runs.
            RenameNodes(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");

            RenameNodes(instanceFile.DocumentElement, "//link/parameters", "arguments");
        }

        public void PostConversionConvertLink(XmlDocument instanceFile)
        {
            // Reads the "webpanel" attribute of every link, so a link without it throws a
            // NullReferenceException.
            foreach (XmlElement linkObject in instanceFile.SelectNodes("//link"))
            {
                // The lookup uses the name returned by GetSingleValue with an "H" prefix.
                if (KBObject.FromName(currentModel, ObjClass.WebPanel, new QualifiedName("H" + GetSingleValue(linkObject.Attributes["webpanel"].Value))) == null)
                {
                    string message = "Link to web panel " + linkObject.Attributes["webpanel"].Value + " doesn´t exist in Knowledge Base. Fix object name in converted instance";
                    LogWarning(message);
                    // The error is logged on the link's great-grandparent node.
                    LogInstanceError(linkObject.ParentNode.ParentNode.ParentNode, message);

                    // A missing web panel is replaced by the name of _dummyWebPanelObject, so the
                    // reference fix below resolves to an existing object and the instance still
                    // converts.
                    linkObject.Attributes["webpanel"].Value = _dummyWebPanelObject.Name;
                }

                FixBasedOnPropertyReference(linkObject, "webpanel", ObjClass.WebPanel);
            }
        }

        public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
        {
            // Selection, view and tab parameters each take the same three steps: domain choices
            // into basedOn, basedOn into a Domain reference, then the name choices.
            FixLinkParameterChoices(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");
            FixBasedOnPropertyReference(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", ObjClass.Domain);
            FixLinkParameterChoices(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");

            FixLinkParameterChoices(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");
            FixBasedOnPropertyReference(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", ObjClass.Domain);
            FixLinkParameterChoices(instanceFile.DocumentElement, "//view/parameters/parameter", "name");

            FixLinkParameterChoices(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
            FixBasedOnPropertyReference(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", ObjClass.Domain);
            FixLinkParameterChoices(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
        }

        public void ConvertAttributesAndVariables(XmlDocument instanceFile)
        {
            FixLinkParameterChoices(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");
            FixBasedOnPropertyReference(instanceFile.DocumentElement, "//attribute", "basedOn", ObjClass.Domain);

            // Attributes whose name starts with "&" become variable elements, so the loop below
            // can select them under "//attributes/variable".
            RenameNodes(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");

            foreach (XmlNode variable in instanceFile.DocumentElement.SelectNodes("//attributes/variable"))
            {
                // Strips the leading "&": "&Count" becomes "Count".
                if (variable.Attributes["name"].Value.StartsWith("&"))
                {
                    variable.Attributes["name"].Value = variable.Attributes["name"].Value.Substring(1);
                }

                XmlAttribute variableType;

                // A non-empty value is copied into a new onLoadValue attribute, and the value
                // attribute stays. For example, value "0" adds onLoadValue="0".
                if (variable.Attributes["value"] != null && !String.IsNullOrEmpty(variable.Attributes["value"].Value))
                {
                    variableType = variable.OwnerDocument.CreateAttribute("onLoadValue");
                    variableType.InnerText = variable.Attributes["value"].Value;
                    variable.Attributes.Append(variableType);
                }
            }

            // Runs after the renaming, so "//attribute" now selects only the attributes that were
            // not turned into variables.
            FixLinkParameterChoices(instanceFile.DocumentElement, "//attribute", "name", "attribute");

            FixBasedOnPropertyReference(instanceFile.DocumentElement, "//attribute", "attribute", ObjClass.Attribute);

            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
        }

        public void ConvertOrderAttributes(XmlDocument instanceFile)
        {
            FixLinkParameterChoices(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");

            FixBasedOnPropertyReference(instanceFile.DocumentElement, "//orderAttribute", "attribute", ObjClass.Attribute);

            // The reference fix runs on "//orderAttribute" before those elements are renamed to
            // "attribute".
            RenameNodes(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
        }

        public void ConvertFilters(XmlDocument instanceFile)
        {
            foreach (XmlNode filterAttributeNode in instanceFile.DocumentElement.SelectNodes("//filterAttribute"))
            {
                XmlAttribute readOnlyAtt;

                // Reads saveState, name and Enable with no null check, so every filterAttribute
                // must carry all three. Both "<default>" and the spelling "<defautl>" become
                // "True".
                if (filterAttributeNode.Attributes["saveState"].Value == "<default>" || filterAttributeNode.Attributes["saveState"].Value == "<defautl>")
                {
                    filterAttributeNode.Attributes["saveState"].Value = "True";
                }

                filterAttributeNode.Attributes["name"].Value = GetSingleValue(filterAttributeNode.Attributes["name"].Value);

                //Change Enable attribute by readOnly
                if (filterAttributeNode.Attributes["Enable"].Value.ToLower() == "false")
                {
                    readOnlyAtt = filterAttributeNode.OwnerDocument.CreateAttribute("readOnly");
                    readOnlyAtt.Value = "True";
                    filterAttributeNode.Attributes.Append(readOnlyAtt);
                }

                //Convert controlInfo
                ConvertFilterControlInfo(filterAttributeNode);
            }

            FixLinkParameterChoices(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");

            FixBasedOnPropertyReference(instanceFile.DocumentElement, "//filterAttribute", "basedOn", ObjClass.Domain);

            // This XPath still uses "filterAttributes", so it must run before the rename that
            // follows.
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");

            // Only the container is renamed to "attributes". The filterAttribute children keep
            // their name.
            RenameNodes(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");
        }

        public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
        {
            if (filterAttributeNode.SelectSingleNode("controlInfo") != null)
            {
                // Only the first controlInfo child is converted.
                XmlElement controlInfoNode = (XmlElement)filterAttributeNode.SelectSingleNode("controlInfo");
                // itemValues is renamed before the references are fixed, because the next call
                // looks for "itemValue".
                RenameAttribute(controlInfoNode, "itemValues", "itemValue");
                FixBasedOnPropertyReference(controlInfoNode, "itemValue", ObjClass.Attribute);
                FixBasedOnPropertyReference(controlInfoNode, "itemDescription", ObjClass.Attribute);
            }
        }

        /// <summary>
        /// Returns the model's object whose name is the file name of src without its extension, so
        /// "images/logo.gif" maps to "logo". If there is none, it adds an Image from a local file
        /// or, when no file is found, from src as a URL.
        /// </summary>
        private Image CreateImage(KBModel model, string src)
        {
            string imageName;

            Image img;

            string convertedFileSource;

            imageName = Path.GetFileNameWithoutExtension(Path.GetFileName(src));
            // Any existing object with that name is reused and no file is read.
            img = (Image)KBObject.FromName(model, imageName);

            if (img != null)
                return img;

            if (GetFileSource(model, src, out convertedFileSource))
                img = (Image)Image.AddNewFromFile(model, convertedFileSource);
            else
                img = (Image)Image.AddNewFromURL(model, src);

            img.Name = imageName;

            try
            {
                // The object is saved under the derived name first, and a different name is used
                // only when the save rejects it.
                img.Save();
            }
            catch (EntityInvalidNameException)
            {
                // The name is not valid, try a different one that they are
                // sure that are correct
                KBObjectDescriptor descriptor = KBObjectDescriptor.Get(img.Type);

                // After this retry the name can differ from the file name, which is why callers
                // take the returned object's Name.
                img.Name = KBObjectHelper.GetValidName(descriptor.Name, img.Name, descriptor);

                img.Save();
            }
            return img;
        }

        /// <summary>
        /// Searches three places in turn and stops at the first existing file: next to the instance
        /// folder, then under the IMAGE_PATH environment property, then under instanceBasePath.
        /// fileSource holds the last candidate even when false is returned.
        /// </summary>
        private bool GetFileSource(KBModel model, string src, out string fileSource)
        {
            string instanceFolder = model.GetInstanceBaseFolder();

            if (!String.IsNullOrEmpty(instanceFolder))
            {
                // The directory that contains the instance base folder is used, not the folder
                // itself.
                string convertedImageFolder = Path.GetDirectoryName(instanceFolder);

                if (((PropertiesObject)model.KB.DesignModel.Properties).GetPropertyValue<bool>("ConvertingFrom90"))
                {
                    // When the design model property ConvertingFrom90 is true, "..\\" is appended
                    // to the folder path.
                    convertedImageFolder = convertedImageFolder + "..\\";
                }

                fileSource = convertedImageFolder + src;

                if (File.Exists(fileSource))
                {
                    return true;
                }
            }

            // A null IMAGE_PATH skips this location.
            string basePath = ((PropertiesObject)model.Environment.Properties).GetPropertyValue<string>("IMAGE_PATH");

            if (basePath != null)
            {
                basePath = basePath + GetBaseImagePath();

                fileSource = basePath + src;

                //image found in file system
                if (File.Exists(fileSource))
                {
                    return true;
                }
            }

            // This last fallback builds a path under the instance base path and returns
            // whether the file exists there.
            fileSource = instanceBasePath + GetBaseImagePath();
            fileSource = fileSource + src;

            // A false result makes CreateImage fall back to adding the image from the URL.
            return File.Exists(fileSource);
        }

        /// <summary>
        /// Replaces each non-empty image path in the given attribute with the name of the matching
        /// Image object.
        /// </summary>
        public void ConvertImagesToReference(XmlElement documentElement, string xpath, string attribute)
        {
            foreach (XmlNode node in documentElement.SelectNodes(xpath))
            {
                // Any exception, including a missing attribute or a failed image creation, is
                // swallowed for that node alone. Its value is left as it was, and the loop moves
                // on to the next node.
                try
                {
                    if (node.Attributes[attribute].Value != "")
                        node.Attributes[attribute].Value = CreateImage((KBModel)this.currentModel, (string)node.Attributes[attribute].Value).Name;
                }
                catch (Exception)
                {
                    //The image referenced by pattern was not found
                }
            }
        }

    }
}
