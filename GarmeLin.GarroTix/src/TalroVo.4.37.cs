/*
 * Converts an imported pattern instance XML document in place into the element and attribute
 * layout the current pattern expects, using path-based rename and retag helpers inherited from
 * PatternImportHelper. Filters and actions are each handled by one entry method that runs many
 * helper calls in a set order. In that order, child elements are renamed before the parents whose
 * old names their paths still use. Image file references in actions are turned into knowledge base
 * image objects through CreateImage and GetFileSource, which read the inherited currentModel and
 * instanceBasePath. A separate method groups layout items under a newly created formSection and
 * numbers their web components.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Forms;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Navigation;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.WebDevelopment;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Resources;
using Artech.Common.Helpers.Structure.XmlSerialization;
using GarmeLin.K2B.Common.Helpers;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Properties;
using Artech.Udm.Framework.Exceptions;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Exceptions;
using Artech.Architecture.Common.Environment;
using Artech.Genexus.Common;
using Artech.Common.Framework.Layout;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Genexus.Common.Objects;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Each public method takes a document or element and edits it in place, returning nothing.
    /// </summary>
    class TalroVo : PatternImportHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertFilters(XmlDocument instanceFile)
        {
            // Every filterAttribute must carry saveState, name and Enable attributes, because the
            // indexer returns null for a missing one and the following .Value access would throw.
            foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("//filterAttribute"))
            {
                XmlAttribute readOnlyNode = null;
                // The "<default>" placeholder is replaced with an explicit "True".
                if (node.Attributes["saveState"].Value == "<default>")
                {
                    node.Attributes["saveState"].Value = "True";
                }
                if (node.Attributes["saveState"].Value == "<defautl>")
                {
                    node.Attributes["saveState"].Value = "True";
                }
                node.Attributes["name"].Value = ConvertVariableName(node.Attributes["name"].Value);
                // Lowercasing makes "False" and "FALSE" match too, and such filters gain
                // readOnly="True".
                if (node.Attributes["Enable"].Value.ToLower() == "false")
                {
                    readOnlyNode = node.OwnerDocument.CreateAttribute("readOnly");
                    readOnlyNode.Value = "True";
                    node.Attributes.Append(readOnlyNode);
                }
                // Control info is converted per node inside the loop, before the document-wide
                // renames below change element names.
                ConvertFilterControlInfo(node);
            }
            // The domain property is renamed to basedOn first, so the ChangeTag call on basedOn
            // that follows finds it under its new name.
            this.ChangeProperty(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");
            ChangeTag(instanceFile.DocumentElement, "//filterAttribute", "basedOn", ObjClass.Domain);
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");
            // filterAttributes is renamed last because the path on the line above still uses the
            // old element name and would match nothing after the rename.
            RenameNodeList(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
        {
            // Only filter attributes that have a controlInfo child are changed.
            if (filterAttributeNode.SelectSingleNode("controlInfo") != null)
            {
                var controlInfo = (XmlElement)filterAttributeNode.SelectSingleNode("controlInfo");
                // itemValues becomes itemValue before ChangeTag, which looks the element up by its
                // new name.
                RenameNodeList(controlInfo, "itemValues", "itemValue");
                ChangeTag(controlInfo, "itemValue", ObjClass.Attribute);
                ChangeTag(controlInfo, "itemDescription", ObjClass.Attribute);
            }
        }

        /// <summary>
        /// Returns the model image named after the file, creating and saving one when none exists.
        /// For example, src "img/Save.gif" gives the name "Save".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        Image CreateImage(KBModel model, string src)
        {
            var name = Path.GetFileNameWithoutExtension(src).Trim();

            Image imgK2BToConvert = model.GetModelImage(name);

            if (imgK2BToConvert == null)
            {
                string fileSource;

                // When a file source is resolved, the image is inserted from that file; otherwise
                // it is created from src.
                if (GetFileSource(model, src, out fileSource))
                {
                    imgK2BToConvert = model.InsertUserImage(fileSource);
                }
                else
                {
                    imgK2BToConvert = model.CreateUserImage(src);
                }

                // The name is set from the file name so that a later GetModelImage lookup with the
                // same src finds this image instead of creating another.
                imgK2BToConvert.Name = name;

                try
                {
                    imgK2BToConvert.Save();
                }
                catch (EntityInvalidNameException)
                {
                    KBObjectDescriptor objDesc = KBObjectDescriptor.Get(imgK2BToConvert.Type);

                    imgK2BToConvert.Name = string.Concat(objDesc.Name, imgK2BToConvert.Name, objDesc);
                    imgK2BToConvert.Save();
                }
            }
            return imgK2BToConvert;
        }

        /// <summary>
        /// Tries three base directories in turn: the model image path, then the KB IMAGE_PATH
        /// property plus GetBaseImagePath, then instanceBasePath plus GetBaseImagePath. Bases are
        /// joined to src by plain concatenation, so each must already end with a separator.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool GetFileSource(KBModel model, string src, out string fileSource)
        {
            var imagePath = model.GetImagePath();

            if (!String.IsNullOrWhiteSpace(imagePath))
            {
                var basePath = Path.GetFullPath(imagePath);
                // For knowledge bases flagged as converting from 9.0, "..\\" is appended literally
                // to the base path.
                if (model.KB.DesignModel.Properties.GetPropertyValue<bool>("ConvertingFrom90"))
                {
                    basePath = basePath + "..\\";
                }
                fileSource = basePath + src;
                if (File.Exists(fileSource))
                {
                    return true;
                }
            }

            var propertyImagePath = model.KB.Properties.GetPropertyValue<string>("IMAGE_PATH");
            // Only null skips this candidate; an empty property value is still tried.
            if (propertyImagePath != null)
            {
                propertyImagePath = propertyImagePath + GetBaseImagePath();
                fileSource = propertyImagePath + src;
                if (File.Exists(fileSource))
                {
                    return true;
                }
            }

            // The final candidate is returned without checking that the file exists.
            fileSource = instanceBasePath + GetBaseImagePath();
            fileSource = fileSource + src;
            return true;
        }
        
        /// <summary>
        /// Replaces each matched node's non-empty image attribute with the name of the resolved
        /// image object. Any exception on a node, including a missing attribute or a failed save,
        /// leaves that node unchanged and moves on to the next.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertImagesToReference(XmlElement documentElement, string xpath, string attribute)
        {
            foreach (XmlNode node in documentElement.SelectNodes(xpath))
            {
                try
                {
                    if (node.Attributes[attribute].Value != "")
                    {
                        node.Attributes[attribute].Value = CreateImage(currentModel, node.Attributes[attribute].Value).Name;
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Print and Excel actions, in either capitalization, are deleted first so none of the
        /// later steps convert them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertActions(XmlDocument instanceFile)
        {
            DeleteNodeList(instanceFile.DocumentElement, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");
            ChangeTag(instanceFile.DocumentElement, "//actions/action", "gxobject", Guid.Empty);
            // Image paths are turned into image names before ChangeTag marks the same attribute as
            // an Image reference.
            ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "image");
            ChangeTag(instanceFile.DocumentElement, "//actions/action", "image", ObjClass.Image);
            ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage");
            ChangeTag(instanceFile.DocumentElement, "//actions/action", "disabledImage", ObjClass.Image);
            // Parameter names are converted while the attribute is still called name and the
            // element is still parameter. Then parameter becomes argument, and parameters becomes
            // arguments.
            ConvertVariableNames(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name");
            this.ChangeProperty(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name", "value");
            RenameNodeList(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "argument");
            RenameNodeList(instanceFile.DocumentElement, "//actions/action/parameters", "arguments");
            // Combo actions are tagged while still named action; every later combo step uses the
            // new actionInCombo name.
            ChangeTag(instanceFile.DocumentElement, "//actions/comboAction/action", "gxobject", Guid.Empty);
            RenameNodeList(instanceFile.DocumentElement, "//actions/comboAction/action", "actionInCombo");
            this.ChangeProperty(instanceFile.DocumentElement, "//actions/action", "Layout", "layout");
            this.ChangeProperty(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo", "Layout", "layout");
            ConvertVariableNames(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name");
            this.ChangeProperty(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");
            RenameNodeList(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
            RenameNodeList(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters", "arguments");
            this.ChangeProperty(instanceFile.DocumentElement, "//actions/comboAction", "Layout", "layout");
        }

        /// <summary>
        /// Moves every item matched by path under currentNode into one new formSection. That
        /// section is appended to the first match's parent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
        {
            bool first = true;
            int topFormSectionCount = 0, webComponentNumberingCount = 0;
            XmlNode newTopFormSection = null;
            Jalnora.Common.Collections.IBaseCollection<XmlNode> newLayoutItems = new Jalnora.Common.Collections.BaseCollection<XmlNode>();
            foreach (XmlNode layoutItem in currentNode.SelectNodes(path))
            {
                if (first)
                {
                    newTopFormSection = layoutItem.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", layoutItem.OwnerDocument.NamespaceURI);
                    first = false;
                    layoutItem.ParentNode.AppendChild(newTopFormSection);
                }
                if (layoutItem.Attributes["type"].Value == "WebComponent")
                {
                    // The name attribute is appended empty and filled just below.
                    XmlAttribute name = layoutItem.OwnerDocument.CreateAttribute("name");
                    layoutItem.Attributes.Append(name);
                    // Top and other web components are counted separately, and the first of each
                    // gets no number. For example, three Top items get WebComponentTop,
                    // WebComponentTop1 and WebComponentTop2.
                    if (layoutItem.Attributes["layout"].Value == "Top")
                    {
                        layoutItem.Attributes["name"].Value = "WebComponentTop" + (topFormSectionCount > 0 ? topFormSectionCount.ToString() : "");
                        topFormSectionCount++;
                    }
                    else
                    {
                        layoutItem.Attributes["name"].Value = "WebComponentBottom" + (webComponentNumberingCount > 0 ? webComponentNumberingCount.ToString() : "");
                        webComponentNumberingCount++;
                    }
                }
                // Items are collected first and moved only after the loop, so the matched set is
                // not edited while it is being iterated.
                newLayoutItems.Add(layoutItem);
            }
            DeleteNodeList(currentNode, path);
            // When nothing matched, no section was created and nothing is re-added. Otherwise the
            // items are appended in their original order.
            if (newTopFormSection != null)
            {
                foreach (XmlNode layoutItem in newLayoutItems)
                {
                     newTopFormSection.AppendChild(layoutItem);					
                }
            }
        }
	}
}
