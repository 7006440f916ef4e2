/*
 * Converts an XML pattern instance file to a newer layout by rewriting action and
 * component-section nodes in place. Image paths found on actions become Image objects in the
 * knowledge base, and the attribute value is replaced by that object's name. Component sections
 * under each selection and tab are gathered into a new formSection element and then renamed by
 * their type. Within each conversion method the order of steps matters: values are converted while
 * nodes and attributes still have their old names, and renames come last so earlier XPath queries
 * still match.
 */
using System;
using System.Linq;
using Artech.Packages.Patterns.Custom;
using System.Xml;
using System.IO;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Genexus.Common;
using Artech.Common.Framework;
using Artech.Common.Collections;
using Artech.Common.Helpers.Errors;
using Artech.Common.Helpers.Patterns;
using GarmeLin.K2B.Common.Entities.EntityList;
using GarmeLin.K2B.Common;
using GarmeLin.K2B.Common.Entities;
using Artech.Packages.Patterns;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common.Collections.Observables;
using LanviRa.Utils.UI.Controls.TreeViewInternal;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Template.Base;
using Artech.Template.Base.Configuration;
using Artech.Udm.Framework.Navigation;
using Artech.Udm.Framework;
using Artech.Common.Helpers.Documentation;
using LanviRa.Resources;
using System.Reflection;
using Artech.GXplorer.Common;
using Artech.Genexus.Common.Parts;
using Artech.Common.Helpers.Exceptions;

namespace GarmeLin.GarroTix
{
    class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Returns the Image whose name is the file name of src without its extension, reusing an
        /// existing object of that name before importing the file. For example,
        /// "images/icons/add.gif" gives the name "add".
        /// </summary>
        private Image CreateImage(KBModel model, string src)
        {
            string imageName = Path.GetFileNameWithoutExtension(Path.GetFileName(src));
            Image image = (Image)Image.Get(model, imageName);

            // An existing image wins, so a second action pointing at the same file does not import
            // it twice.
            if (image != null)
                return image;

            if (!GetFileSource(model, src, out string fileSource))
            {
                image = (Image)model.Objects.Import(src);
            }

            else
            {
                image = (Image)model.Objects.Import(fileSource);
            }
            image.Name = imageName;
            // Saving can reject the name taken from the file; the catch retries once with a name
            // built from the image type's descriptor, and a second failure goes to the caller.
            try
            {
                image.Save();
            }
            catch (Jalnora.Udm.Framework.Exceptions.EntityInvalidNameException)
            {
                KBObjectDescriptor imageDescriptor = KBObjectDescriptor.Get(image.Type);
                image.Name = imageDescriptor.Name + image.Name + imageDescriptor;
                image.Save();
            }

            return image;
        }
        /// <summary>
        /// Looks for src in up to three places, in order: under the KB location, under the model's
        /// IMAGE_PATH property plus the base image folder, and finally under the instance base
        /// path.
        /// </summary>
        private bool GetFileSource(KBModel model, string src, out string fileSource)
        {
            string modelBasePath = model.KB.Location;
            if (!string.IsNullOrEmpty(modelBasePath))
            {
                string newImagesPath = Utility.NormalizePath(modelBasePath);
                // When the model's ConvertingFrom90 property is true, the search starts one folder
                // above the KB location.
                if (((Common.Properties.PropertiesObject)StructuresHelper.GetProperty(model, Services.ModelProperties)).GetPropertyValue<bool>("ConvertingFrom90"))
                {
                    newImagesPath = Path.Combine(newImagesPath, @"..\");
                }
                // Path.Combine returns src unchanged when src is already a rooted path, so
                // absolute sources are checked as given.
                fileSource = Path.Combine(newImagesPath, src);
                if (File.Exists(fileSource))
                {
                    return true;
                }
            }
            string strBasePath = ((Common.Properties.PropertiesObject)StructuresHelper.GetProperty(model, Services.ModelProperties)).GetPropertyValue<string>("IMAGE_PATH");
            if (strBasePath != null)
            {
                strBasePath = Path.Combine(strBasePath, GetBaseImagePath());
                fileSource = Path.Combine(strBasePath, src);
                if (File.Exists(fileSource))
                {
                    return true;
                }
            }
            // This last candidate is not checked with File.Exists, so a missing file shows up only
            // when the import fails.
            fileSource = Path.Combine(instanceBasePath, GetBaseImagePath());
            fileSource = Path.Combine(fileSource, src);
            return true;
        }
        /// <summary>
        /// Replaces each image path in the given attribute of the nodes matched by xpath with the
        /// name of the Image object created or found for it.
        /// </summary>
        public void ConvertImagesToReference(XmlElement documentElement, string xpath, string attribute)
        {
            foreach (XmlNode currentItem in documentElement.SelectNodes(xpath))
            {
                try
                {
                    // Empty values are left untouched. A node that lacks the attribute throws here
                    // and, like a failed import, is skipped by the catch below.
                    if (currentItem.Attributes[attribute].Value != "")
                    {
                        currentItem.Attributes[attribute].Value = CreateImage(currentModel, currentItem.Attributes[attribute].Value).Name;
                    }
                }
                catch (Exception)
                {
                    // Para no Pinchar si la imagen no existe.
                }
            }
        }
        public void ConvertActions(XmlDocument instanceFile)
        {
            // Print and Excel actions are dropped first, in both casings, so none of the later
            // steps convert them.
            RemoveNodes(instanceFile.DocumentElement, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");

            //Actions
            ConvertToReference(instanceFile.DocumentElement, "//actions/action", "gxobject", Guid.Empty);
            // The image path must be turned into an Image object name before the reference
            // conversion below handles the same attribute as an Image class reference.
            ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "image");
            ConvertToReference(instanceFile.DocumentElement, "//actions/action", "image", Jalnora.Genexus.Common.ObjClass.Image);
            ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage");
            ConvertToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage", Jalnora.Genexus.Common.ObjClass.Image);
            ConvertParametersInComponentSection(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name");
            ChangeAttributeName(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name", "value");
            // The parameter elements are renamed before their parent; renaming "parameters" first
            // would stop the "parameters/parameter" path from matching.
            ChangeNodeName(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "argument");
            ChangeNodeName(instanceFile.DocumentElement, "//actions/action/parameters", "arguments");

            //Comboactions
            ConvertToReference(instanceFile.DocumentElement, "//actions/comboAction/action", "gxobject", Guid.Empty);
            // After this rename, the later combo steps must use "actionInCombo" in their paths
            // rather than "action".
            ChangeNodeName(instanceFile.DocumentElement, "//actions/comboAction/action", "actionInCombo");
            ChangeAttributeName(instanceFile.DocumentElement, "//actions/action", "Layout", "layout");
            ChangeAttributeName(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo", "Layout", "layout");
            ConvertParametersInComponentSection(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name");
            ChangeAttributeName(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");
            ChangeNodeName(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
            ChangeNodeName(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters", "arguments");
            ChangeAttributeName(instanceFile.DocumentElement, "//actions/comboAction", "Layout", "layout");
        }

        /// <summary>
        /// Moves every child of currentNode that matches path into one new formSection element,
        /// which is appended to the parent of the first match. WebComponent entries are also given
        /// names numbered per layout: for layouts Top, Bottom and Top they become WebComponentTop,
        /// WebComponentBottom and WebComponentTop1. With no matches, no formSection is created.
        /// Each match needs a type attribute, and each WebComponent match needs a layout attribute.
        /// </summary>
        public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
        {
            bool firstFormSection = true;
            int topCount = 0, bottomCount = 0;
            XmlNode webComponentNode = null;
            IBaseCollection<XmlNode> toMove = new BaseCollection<XmlNode>();

            foreach (XmlNode currentInnerNode in currentNode.SelectNodes(path))
            {
                if (firstFormSection)
                {
                    webComponentNode = currentInnerNode.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", currentInnerNode.OwnerDocument.NamespaceURI);
                    firstFormSection = false;
                    currentInnerNode.ParentNode.AppendChild(webComponentNode);
                }

                if (currentInnerNode.Attributes["type"].Value == "WebComponent")
                {
                    XmlAttribute nameAttribute = currentInnerNode.OwnerDocument.CreateAttribute("name");
                    currentInnerNode.Attributes.Append(nameAttribute);

                    // Any layout other than "Top" is counted and named as Bottom.
                    if (currentInnerNode.Attributes["layout"].Value == "Top")
                    {
                        currentInnerNode.Attributes["name"].Value = "WebComponentTop" + ((topCount > 0) ? topCount.ToString() : "");
                        topCount++;
                    }
                    else
                    {
                        currentInnerNode.Attributes["name"].Value = "WebComponentBottom" + ((bottomCount > 0) ? bottomCount.ToString() : "");
                        bottomCount++;
                    }
                }

                toMove.Add(currentInnerNode);
            }
            // The matches are collected first and moved afterwards, so the node list being
            // enumerated is not changed during the loop.
            RemoveNodes(currentNode, path);
            foreach (XmlNode currentInnerNode in toMove)
            {
                webComponentNode.AppendChild(currentInnerNode);
            }
        }
        /// <summary>
        /// Replaces the "&lt;default&gt;" align value with an explicit one taken from the layout.
        /// Nodes without align, or with any other value, are left alone.
        /// </summary>
        public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
        {
            foreach (XmlElement currentNode in documentElement.SelectNodes(xpath))
            {
                if (currentNode.Attributes["align"] == null)
                    continue;

                if (currentNode.Attributes["align"].Value != "<default>")
                    continue;

                // A Bottom layout gets "Center"; every other layout value gets the value written
                // on the else branch.
                if (currentNode.Attributes["layout"].Value == "Bottom")
                    currentNode.Attributes["align"].Value = "Center";
                else
                    currentNode.Attributes["align"].Value = "Rigth";
            }
        }
        /// <summary>
        /// Converts componentSection nodes: parameters become arguments, attribute domains become
        /// basedOn references, and gxobject and align are updated. The sections are then regrouped
        /// under formSection and renamed by type.
        /// </summary>
        public void ConvertComponentSection(XmlDocument instanceFile)
        {
            ConvertParametersInComponentSection(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name");
            ChangeAttributeName(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name", "value");
            ChangeNodeName(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "argument");
            ChangeNodeName(instanceFile.DocumentElement, "//componentSection/parameters", "arguments");
            // The domain reference is converted while the attribute is still called "domain", and
            // only then renamed to "basedOn".
            ConvertToReference(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", Jalnora.Genexus.Common.ObjClass.Domain);
            ChangeAttributeName(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", "basedOn");
            ConvertToReference(instanceFile.DocumentElement, "//componentSection", "gxobject", Guid.Empty);
            ConvertComponentSectionAlignProperty(instanceFile.DocumentElement, "//componentSection");
            // Only component sections directly under a selection or tab are wrapped. The renames
            // below match only sections inside a formSection, so sections found elsewhere keep the
            // name componentSection.
            foreach (XmlElement selection in instanceFile.SelectNodes("//selection")) CreateAttributeInFormAndWebComponentInFormFromPath(selection, "componentSection");
            foreach (XmlElement tab in instanceFile.SelectNodes("//tab")) CreateAttributeInFormAndWebComponentInFormFromPath(tab, "componentSection");
            // Sections whose type is not WebComponent, Attributes or FreeStyleGrid stay
            // componentSection inside the new formSection.
            ChangeNodeName(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");
            ChangeNodeName(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
        }
    }
}
