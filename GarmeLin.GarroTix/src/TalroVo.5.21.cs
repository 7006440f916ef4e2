/*
 * Converts pattern instance XML during import. Action and component-section nodes are renamed and
 * restructured, attribute values become GUID references, and image path attributes are replaced by
 * qualified names of Image objects found or created in the KB model. ConvertActions and
 * ConvertComponentSection each run a fixed sequence of helper calls. Image conversion goes through
 * ConvertImagesToReference, CreateImage and GetFileSource, which probes up to three folders for
 * the file, using the base helper's currentModel, instanceBasePath and Pattern.Scope. Call order
 * matters because later XPath expressions match names that earlier calls produce.
 */
using System;
using Artech.Packages.Patterns.Custom;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Properties;
using Artech.Genexus.Common;
using System.IO;
using Artech.Udm.Framework.Exceptions;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Parts;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Architecture.Common.Collections;
using Artech.Genexus.Common.Objects;
using System.Windows.Forms;

namespace GarmeLin.GarroTix
{
    internal class TalroVo : PatternImportHelper
    {
        #region Model and component conversion

        #region Converting path properties to Image KB Object

        /// <summary>
        /// Names the image after the source file without its extension, passed through
        /// FormatImageName; "images/btnOk.gif" yields FormatImageName("btnOk"). A fresh Image is
        /// built only when GetOrCreateImage returns null, from a located file or else from the
        /// cache.
        /// </summary>
        private Image CreateImage(KBModel model, string src)
        {
            string imageName;
            string fileSource;
            Image img;

            imageName = FormatImageName(Path.GetFileNameWithoutExtension(src));

            img = (Image)GetOrCreateImage(model, imageName);
            if (img == null)
            {
                if (GetFileSource(model, src, out fileSource))
                    img = (Image)CreateImageFromFile(model, fileSource);
                else
                    img = (Image)AddImageFromCache(model, src);

                // The part is named before the first save so that an invalid name surfaces as
                // EntityInvalidNameException from Save.
                AddPart(img, imageName);
                try
                {
                    img.Save();
                }
                catch (EntityInvalidNameException)
                {
                    // Try set another name
                    KBObjectDescriptor descriptor = (KBObjectDescriptor)model.GetNewObjectDescriptor(ObjClass.Image);
                    // Retries once with a generated name in the pattern scope; a second failure
                    // propagates to the caller, and ConvertImagesToReference swallows it.
                    AddPart(img, descriptor.GetGeneratedName(model, img, this.Pattern.Scope));
                    img.Save();
                }
            }

            return img;
        }

        /// <summary>
        /// Probes in order: the result folder's parent directory, then IMAGE_PATH plus the base
        /// image path, then instanceBasePath plus the base image path. fileSource is assigned on
        /// every path, so the out value is always set.
        /// </summary>
        private bool GetFileSource(KBModel model, string src, out string fileSource)
        {
            string basePath;
            string resultFolder;
            string imagePath;

            resultFolder = (string)EditPatternImportHelper.GetResultFolderFromModel(model);

            if (!string.IsNullOrEmpty(resultFolder))
            {
                // GetDirectoryName strips the last segment of the result folder, so src is
                // resolved beside that folder rather than inside it.
                basePath = Path.GetDirectoryName(resultFolder);

                if (((PropertiesObject)model.KB.DesignModel.Properties).GetPropertyValue<bool>("ConvertingFrom90"))
                {
                    // When the ConvertingFrom90 design-model property is true, the search goes one
                    // more level up; the relative "..\" segment is left unnormalized and is
                    // resolved by File.Exists.
                    basePath = Path.Combine(basePath, @"..\");
                }

                fileSource = Path.Combine(basePath, src);

                if (File.Exists(fileSource))
                {
                    return true;
                }
            }

            // Reached when no result folder is set or the file is not there.
            imagePath = ((PropertiesObject)model.Environment.Properties).GetPropertyValue<string>("IMAGE_PATH");

            if (imagePath != null)
            {
                imagePath = Path.Combine(imagePath, GetBaseImagePath());
                fileSource = Path.Combine(imagePath, src);

                if (File.Exists(fileSource))
                {
                    return true;
                }
            }

            // Last fallback: returns false when the file is not there, so the caller uses the
            // cache branch instead.
            fileSource = Path.Combine(instanceBasePath, GetBaseImagePath());
            fileSource = Path.Combine(fileSource, src);

            return File.Exists(fileSource);
        }

        #endregion

        #region Convert Actions

        /// <summary>
        /// An empty attribute value is skipped. Any exception, including a missing attribute on the
        /// node or a failed image save, leaves that node's value unchanged and moves on to the next
        /// node.
        /// </summary>
        public void ConvertImagesToReference(XmlElement documentElement, string xpath, string attribute)
        {
            foreach (XmlNode xNode in documentElement.SelectNodes(xpath))
            {
                try
                {
                    if (xNode.Attributes[attribute].Value != "")
                    {
                        xNode.Attributes[attribute].Value = CreateImage((KBModel)this.currentModel, xNode.Attributes[attribute].Value).QualifiedName.ToString();
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        public void ConvertActions(XmlDocument instanceFile)
        {
            // Print and Excel actions, in either capitalization, are dropped before any other
            // conversion.
            RemoveNodesByXpath(instanceFile.DocumentElement, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");

            CreateGuidFromStringForAttributesInNode(instanceFile.DocumentElement, "//actions/action", "gxobject", Guid.Empty);

            // The image path becomes the Image's qualified name first; that name is the value the
            // Image GUID conversion below then receives.
            ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "image");

            CreateGuidFromStringForAttributesInNode(instanceFile.DocumentElement, "//actions/action", "image", ObjClass.Image);

            ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage");

            CreateGuidFromStringForAttributesInNode(instanceFile.DocumentElement, "//actions/action", "disabledImage", ObjClass.Image);

            // Parameter steps run in this order because each later XPath still relies on names the
            // earlier step has not yet changed: the name attribute, then the parameter node, then
            // the parameters container.
            ConvertTextToStaticExpressionDependingOnQuote(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name");
            ChangeAttributesName(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name", "value");
            ChangeNodesName(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "argument");
            ChangeNodesName(instanceFile.DocumentElement, "//actions/action/parameters", "arguments");

            // Combo entries are converted while they are still named action; the calls after the
            // rename use actionInCombo.
            CreateGuidFromStringForAttributesInNode(instanceFile.DocumentElement, "//actions/comboAction/action", "gxobject", Guid.Empty);
            ChangeNodesName(instanceFile.DocumentElement, "//actions/comboAction/action", "actionInCombo");

            ChangeAttributesName(instanceFile.DocumentElement, "//actions/action", "Layout", "layout");
            ChangeAttributesName(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo", "Layout", "layout");

            ConvertTextToStaticExpressionDependingOnQuote(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name");
            ChangeAttributesName(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");
            ChangeNodesName(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
            ChangeNodesName(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters", "arguments");

            ChangeAttributesName(instanceFile.DocumentElement, "//actions/comboAction", "Layout", "layout");
        }

        #endregion

        #region Convert form button with quick access action for a component action

        /// <summary>
        /// Moves every node matching path under one new formSection element, appended to the parent
        /// of the first match. With no matches, no section is created and nothing moves.
        /// </summary>
        public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
        {
            bool isCreateAttributeRequired = true;
            int topWebComponentCount = 0;
            int bottomWebComponentCount = 0;

            XmlNode actionsSectionNode = null;

            BaseCollection<XmlNode> list = new BaseCollection<XmlNode>();

            foreach (XmlNode xNode in currentNode.SelectNodes(path))
            {
                if (isCreateAttributeRequired)
                {
                    actionsSectionNode = xNode.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", xNode.OwnerDocument.NamespaceURI);
                    isCreateAttributeRequired = false;
                    xNode.ParentNode.AppendChild(actionsSectionNode);
                }

                // Requires a type attribute on each match, and WebComponents also need layout. Any
                // layout other than "Top" counts as bottom.
                if (xNode.Attributes["type"].Value == "WebComponent")
                {
                    XmlAttribute att = xNode.OwnerDocument.CreateAttribute("name");
                    xNode.Attributes.Append(att);

                    if (xNode.Attributes["layout"].Value == "Top")
                    {
                        // The counter suffix starts at the second one, so names run
                        // WebComponentTop, WebComponentTop1, WebComponentTop2.
                        xNode.Attributes["name"].Value = "WebComponentTop" + (topWebComponentCount > 0 ? topWebComponentCount.ToString() : "");
                        topWebComponentCount++;
                    }
                    else
                    {
                        xNode.Attributes["name"].Value = "WebComponentBottom" + (bottomWebComponentCount > 0 ? bottomWebComponentCount.ToString() : "");
                        bottomWebComponentCount++;
                    }
                }

                list.Add(xNode);
            }

            // The matches are detached first and then re-appended in document order, which moves
            // them into the new section.
            RemoveNodesByXpath(currentNode, path);

            foreach (XmlNode xNode in list)
            {
                actionsSectionNode.AppendChild(xNode);
            }
        }

        #endregion

        #region Convert Component Section
        /// <summary>
        /// Only the "&lt;default&gt;" align is rewritten: "Center" for a Bottom layout, "Rigth" for
        /// any other. Nodes without align are skipped, but a node with align must also have layout.
        /// </summary>
        public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
        {
            foreach (XmlElement node in documentElement.SelectNodes(xpath))
            {
                if (node.Attributes["align"] == null)
                    continue;

                if (node.Attributes["align"].Value == "<default>")
                {
                    if (node.Attributes["layout"].Value == "Bottom")
                    {
                        node.Attributes["align"].Value = "Center";
                    }
                    else
                    {
                        node.Attributes["align"].Value = "Rigth";
                    }
                }
            }
        }

        public void ConvertComponentSection(XmlDocument instanceFile)
        {
            ConvertTextToStaticExpressionDependingOnQuote(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name");

            ChangeAttributesName(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name", "value");

            ChangeNodesName(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "argument");
            ChangeNodesName(instanceFile.DocumentElement, "//componentSection/parameters", "arguments");

            // Domain values become Domain GUIDs and only then is the attribute renamed to basedOn.
            CreateGuidFromStringForAttributesInNode(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", ObjClass.Domain);

            ChangeAttributesName(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", "basedOn");

            CreateGuidFromStringForAttributesInNode(instanceFile.DocumentElement, "//componentSection", "gxobject", Guid.Empty);

            ConvertComponentSectionAlignProperty(instanceFile.DocumentElement, "//componentSection");

            // Each selection and each tab gets its own formSection holding its direct
            // componentSection children.
            foreach (XmlElement xNode in instanceFile.SelectNodes("//selection"))
            {
                CreateAttributeInFormAndWebComponentInFormFromPath(xNode, "componentSection");
            }

            foreach (XmlElement xNode in instanceFile.SelectNodes("//tab"))
            {
                CreateAttributeInFormAndWebComponentInFormFromPath(xNode, "componentSection");
            }

            // Runs after grouping, so only componentSections now inside a formSection are renamed
            // by type. Types other than the three listed keep the componentSection name.
            ChangeNodesName(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");

            ChangeNodesName(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
        }
        #endregion
        #endregion
    }
}
