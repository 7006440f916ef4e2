/*
 * Rewrites a pattern instance XmlDocument in place: filter attributes, actions and form component
 * nodes are changed by editing attributes, renaming elements and moving nodes. Each public method
 * takes the document, or an element plus an XPath, and relies on helpers inherited from
 * PatternImportHelper and on the inherited currentModel and instanceBasePath members. Image
 * attributes on actions become Image objects in the model: CreateImage finds or creates the
 * object, and GetFileSource looks for the image file in three places in turn. Within each method
 * the order of calls matters, because later XPaths name elements that earlier renames produce, or
 * that later renames would stop matching.
 */
using System;
using System.Xml;
using Jalnora.Udm.Framework.Exceptions;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Modules;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common;
using System.Xml.Schema;
using System.IO;
using Jalnora.Common.Diagnostics;
using Jalnora.Genexus.Common.Resources.Messages;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common.Objects.Attributes;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Packages.Patterns.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Common.Properties.Forms;

namespace GarmeLin.GarroTix
{
    class TalroVo : PatternImportHelper
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
         public void ConvertFilters(XmlDocument instanceFile)
        {
            // Each filterAttribute must carry saveState, name and Enable attributes, because they
            // are read without a null check; a missing one throws NullReferenceException and stops
            // the whole conversion.
            foreach (XmlNode filterAttributeNode in instanceFile.DocumentElement.SelectNodes("//filterAttribute"))
            {
                if (filterAttributeNode.Attributes["saveState"].Value == "<default>")
                    filterAttributeNode.Attributes["saveState"].Value = "True";

                if (filterAttributeNode.Attributes["saveState"].Value == "<defautl>")
                    filterAttributeNode.Attributes["saveState"].Value = "True";

                filterAttributeNode.Attributes["name"].Value = ObjectNameFixUp(filterAttributeNode.Attributes["name"].Value);

                // The comparison ignores case, so "False" and "FALSE" also add readOnly="True";
                // any other value, including an empty one, adds nothing.
                if (filterAttributeNode.Attributes["Enable"].Value.ToLower() == "false")
                {
                    XmlAttribute readOnlyAttribute = filterAttributeNode.OwnerDocument.CreateAttribute("readOnly");
                    readOnlyAttribute.Value = "True";
                    filterAttributeNode.Attributes.Append(readOnlyAttribute);
                }

                ConvertFilterControlInfo(filterAttributeNode);
            }

            // This runs after the per-node loop so that it covers every filterAttribute at once;
            // the two calls that follow also work on basedOn.
            SetAttribute(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");

            ConvertReferenceInAttribute(instanceFile.DocumentElement, "//filterAttribute", "basedOn", ObjClass.Domain);
            FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");
            // The rename must come last, since the XPath on the line above still names
            // filterAttributes and would match nothing once the element is called attributes.
            RenameElements(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
        {
            // Only the first controlInfo child is used; when there is none, the method returns at
            // once and neither reference conversion runs.
            XmlElement controlInfoNode = (XmlElement)filterAttributeNode.SelectSingleNode("controlInfo");
            if (controlInfoNode != null)
            {
                ConvertAttributesPathsInNode(controlInfoNode, "itemValues", "itemValue");
            }
            else
            {
                return;
            }
            ConvertReferenceInAttribute(controlInfoNode, "itemValue", ObjClass.Attribute);

            ConvertReferenceInAttribute(controlInfoNode, "itemDescription", ObjClass.Attribute);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Image CreateImage(KBModel model, string src)
        {
            string objectName = null;
            Image image = null;
            string filesource;

            // The object name is the fixed-up file name without folder or extension, so
            // "icons/save.gif" looks up an object derived from "save".
            objectName = KBNameFixup.Execute(Path.GetFileNameWithoutExtension(src));
            image = (Image)Image.Get(model, objectName);

            // An existing image is returned as it is: it is not renamed, and no file is read for
            // it.
            if (image != null)
                return image;

            // When no file is found, CreateExternalImage gets the raw src rather than the probed
            // path, which is only meaningful when GetFileSource returns true.
            if (GetFileSource(model, src, out filesource))
                image = (Image)ImageHelper.CreateImageFromFile(model, filesource);
            else
                image = (Image)ImageHelper.CreateExternalImage(model, src);

            image.Name = objectName;

            try
            {
                image.Update();
            }
            catch (EntityInvalidNameException)
            {
                // On a name rejected by Update, a new identifier is built from the descriptor of
                // the image type and Update is tried once more; a second failure propagates to the
                // caller.
                KBObjectDescriptor descriptor = (KBObjectDescriptor)KBObjectDescriptor.Get(image.Type);
            
                image.Name = ObjectNameExt.GetObjectIdentifier(descriptor.Name, image.Name, descriptor);
                image.Update();
            }
            
            return image;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool GetFileSource(KBModel model, string src, out string fileSource)
        {
            string kbLocation;
            string baseImagePath;
            string fileSourceDir;

            kbLocation = model.KB.Location;

            // First candidate: the folder at KB.Location plus src, or its parent folder plus src
            // when the ConvertingFrom90 design property is true.
            if (!string.IsNullOrEmpty(kbLocation))
            {
                fileSourceDir = PathHelper.AddBackslash(kbLocation);

                if (((PropertiesObject)model.KB.DesignModel.Properties).GetPropertyValue<bool>("ConvertingFrom90"))
                    fileSourceDir += "..\\";

                fileSource = fileSourceDir + src;

                if (File.Exists(fileSource))
                    return true;
            }

            // Second candidate, tried only when the IMAGE_PATH environment property is set: that
            // path plus GetBaseImagePath() plus src.
            baseImagePath = ((PropertiesObject)model.Environment.Properties).GetPropertyValue<string>("IMAGE_PATH");
            if (baseImagePath != null)
            {
                baseImagePath = baseImagePath + GetBaseImagePath();

                fileSource = baseImagePath + src;

                if (File.Exists(fileSource))
                    return true;
            }

            // Last resort: the path under instanceBasePath is returned, and the result tells
            // whether that file exists.
            fileSource = instanceBasePath + GetBaseImagePath();
            fileSource = fileSource + src;

            return File.Exists(fileSource);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertImagesToReference(XmlElement documentElement, string xpath, string attribute)
        {
            foreach (XmlNode action in documentElement.SelectNodes(xpath))
            {
                try
                {
                    // A node without the attribute throws here, and the empty catch below turns
                    // that, like any failure in CreateImage or Update, into skipping the node with
                    // its value left unchanged.
                    if (action.Attributes[attribute].Value != string.Empty)
                    {
                        Image image = CreateImage((KBModel)currentModel, action.Attributes[attribute].Value);

                        // The file path in the attribute is replaced by the qualified name of the
                        // image, which the later ConvertReferenceInAttribute call for the same
                        // attribute then reads.
                        action.Attributes[attribute].Value = image.QualifiedName.ToString();
                    }
                }
#pragma warning disable CA1031 // Do not catch general exception types
                catch (Exception)
                {
                }
#pragma warning restore CA1031 // Do not catch general exception types
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertActions(XmlDocument instanceFile)
        {
            // Print and Excel actions, in either capitalisation, are removed first so that none of
            // the steps below touch them.
            RemoveNodes(instanceFile.DocumentElement, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");
            ConvertReferenceInAttribute(instanceFile.DocumentElement, "//actions/action", "gxobject", Guid.Empty);
            // Each image conversion runs before the reference conversion of the same attribute, so
            // the reference step sees the name CreateImage produced instead of a file path.
            ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "image");
            ConvertReferenceInAttribute(instanceFile.DocumentElement, "//actions/action", "image", ObjClass.Image);
            ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage");
            ConvertReferenceInAttribute(instanceFile.DocumentElement, "//actions/action", "disabledImage", ObjClass.Image);
            ConvertParameterAttribute(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name");
            SetAttribute(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name", "value");
            // The parameter elements are renamed before their parent, because the XPath for
            // parameter still needs the parameters step; reversing the two renames would leave
            // parameter unrenamed.
            RenameElements(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "argument");
            RenameElements(instanceFile.DocumentElement, "//actions/action/parameters", "arguments");
            ConvertReferenceInAttribute(instanceFile.DocumentElement, "//actions/comboAction/action", "gxobject", Guid.Empty);
            // Everything from here to the end addresses actionInCombo, so this rename has to
            // precede those calls.
            RenameElements(instanceFile.DocumentElement, "//actions/comboAction/action", "actionInCombo");
            SetAttribute(instanceFile.DocumentElement, "//actions/action", "Layout", "layout");
            SetAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo", "Layout", "layout");
            ConvertParameterAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name");
            SetAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");
            RenameElements(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
            RenameElements(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters", "arguments");
            SetAttribute(instanceFile.DocumentElement, "//actions/comboAction", "Layout", "layout");
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
        {
            // isFirstNode makes only the first match create the section; every later match, even
            // one under a different parent, is moved into that same section.
            bool isFirstNode = true;
            int topWebComponentCounter = 0;
            int bottomWebComponentCounter = 0;
            XmlNode lastFormSection = null;
            IBaseCollection<XmlNode> nodesToAdd = new BaseCollection<XmlNode>();

            foreach (XmlNode childNode in currentNode.SelectNodes(path))
            {
                if (isFirstNode)
                {
                    lastFormSection = childNode.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", childNode.OwnerDocument.NamespaceURI);
                    isFirstNode = false;
                    childNode.ParentNode.AppendChild(lastFormSection);
                }

                // Each node needs a type attribute, and a WebComponent node also needs layout, or
                // the lookup throws.
                if (childNode.Attributes["type"].Value == "WebComponent")
                {
                    XmlAttribute nameAttribute = childNode.OwnerDocument.CreateAttribute("name");
                    childNode.Attributes.Append(nameAttribute);

                    if (childNode.Attributes["layout"].Value == "Top")
                    {
                        // The first Top component gets "WebComponentTop", the second
                        // "WebComponentTop1", the third "WebComponentTop2"; the Bottom counter
                        // below works the same way for any layout other than Top.
                        childNode.Attributes["name"].Value = "WebComponentTop" + (topWebComponentCounter > 0 ? topWebComponentCounter.ToString() : "");
                        topWebComponentCounter++;
                    }
                    else
                    {
                        childNode.Attributes["name"].Value = "WebComponentBottom" + (bottomWebComponentCounter > 0 ? bottomWebComponentCounter.ToString() : "");
                        bottomWebComponentCounter++;
                    }
                }

                nodesToAdd.Add(childNode);
            }

            // Matching nodes are collected first and moved afterwards, so the SelectNodes result
            // is not changed while it is being walked.
            RemoveNodes(currentNode, path);

            // With no matches lastFormSection stays null, but nodesToAdd is empty too, so this
            // loop never touches it.
            foreach (XmlNode childNode in nodesToAdd)
            {
                lastFormSection.AppendChild(childNode);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
        {
            foreach (XmlElement node in documentElement.SelectNodes(xpath))
            {
                // Only align exactly "<default>" is rewritten; a missing align or any explicit
                // value is left as it is.
                if (node.Attributes["align"] == null || node.Attributes["align"].Value != "<default>")
                    continue;

                // A node with align "<default>" must have a layout attribute; Bottom gives Center,
                // and any other layout gets the value set on the last line of the loop.
                if (node.Attributes["layout"].Value == "Bottom")
                {
                    node.Attributes["align"].Value = "Center";
                    continue;
                }
                node.Attributes["align"].Value = "Rigth";
            }
        }
    }
}
