/*
 * Converts an XML instance document for import by rewriting action and component-section nodes in
 * place through fixed sequences of inherited conversion helpers. Image paths in action attributes
 * are replaced with the names of image objects in the model: CreateImage reuses an existing image
 * or creates one, loading it from a file that GetFileSource looks for in up to three directories
 * in turn. ConvertActions and ConvertComponentSection are the entry points.
 * ConvertComponentSection also moves the componentSection children of each selection and tab under
 * a new formSection element before converting them by type.
 */
using System;
using System.Xml;
using System.IO;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.Common;
using Artech.Common.Collections;
using Artech.Common.Properties;

namespace GarmeLin.GarroTix
{
    class TalroVo : PatternImportHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        Jalnora.Genexus.Common.Objects.Image CreateImage(KBModel model, string srcWithMacro)
        {
            // Strips the directories and then the extension, e.g. "img/icons/add.png" gives "add".
            // Every reference to the same file name therefore resolves to one image object, and an
            // existing one is returned without touching the file system.
            string imageName = Path.GetFileNameWithoutExtension(Path.GetFileName(srcWithMacro));
            Jalnora.Genexus.Common.Objects.Image imageObj = Jalnora.Genexus.Common.Objects.Image.Get(model, imageName);
            if (imageObj != null)
                return imageObj;

            string imageSource;
            // When a file is found, the object is built from its resolved full path; otherwise
            // Image.Create receives the raw attribute text.
            if (GetFileSource(model, srcWithMacro, out imageSource))
                imageObj = model.Objects.New<Jalnora.Genexus.Common.Objects.Image>(imageSource);
            else
                imageObj = Jalnora.Genexus.Common.Objects.Image.Create(model, srcWithMacro);

            // Setting the file-derived name lets a later Get with the same name find this object.
            imageObj.Name = imageName;
            try
            {
                imageObj.Save();
            }
            catch (Jalnora.Udm.Framework.Exceptions.EntityInvalidNameException)
            {
                // The save is retried once with the descriptor's type name as a prefix. A second
                // rejection is not caught here and propagates to the caller.
                KBObjectDescriptor kbdescriptor = KBObjectDescriptor.Get(imageObj.Type);

                imageObj.Name = kbdescriptor.Name + imageObj.Name;

                imageObj.Save();
            }

            return imageObj;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool GetFileSource(KBModel model, string srcWithMacro, out string fileSource)
        {
            // On a false return the out value is not null but the last candidate tried, the
            // base-path one.
            fileSource = null;
            // First candidate: the directory containing the instance's absolute path, if that
            // property is set.
            string instanceAbsolutePath = GetPropertyValue(model, INSTANCE_ABSOLUTE_PATH);
            if (!string.IsNullOrEmpty(instanceAbsolutePath))
            {
                string absPath = Path.GetDirectoryName(instanceAbsolutePath);
                // With the design-model flag set, the path goes up one level by appending "..\";
                // it is left unnormalized, and File.Exists resolves it.
                if (((PropertiesObject)model.KB.DesignModel.Properties).GetPropertyValue<bool>("ConvertingFrom90"))
                {
                    absPath = Path.Combine(absPath, "..\\");
                }
                fileSource = Path.Combine(absPath, srcWithMacro);

                if (File.Exists(fileSource))
                {
                    return true;
                }
            }

            // Second candidate: the KB's IMAGE_PATH combined with the base image folder. It is
            // skipped only when the property is null, not when it is empty.
            string imagePath = ((PropertiesObject)model.KB.Properties).GetPropertyValue<string>("IMAGE_PATH");
            if (imagePath != null)
            {
                imagePath = Path.Combine(imagePath, GetBaseImagePath());
                fileSource = Path.Combine(imagePath, srcWithMacro);
                if (File.Exists(fileSource))
                {
                    return true;
                }
            }

            //try base path
            fileSource = Path.Combine(instanceBasePath, GetBaseImagePath());
            fileSource = Path.Combine(fileSource, srcWithMacro);
            // The third candidate is always built, and its existence alone decides the result.
            return File.Exists(fileSource);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertImagesToReference(XmlElement documentElement, string xpath, string attribute)
        {
            foreach (XmlNode node in documentElement.SelectNodes(xpath))
            {
                try
                {
                    // A missing attribute throws here, and any failure inside CreateImage, such as
                    // a save error, is swallowed. In either case the attribute is left unchanged
                    // and the remaining nodes are still processed. Empty values are skipped.
                    if (node.Attributes[attribute].Value != string.Empty)
                    {
                        node.Attributes[attribute].Value = CreateImage((KBModel)currentModel, node.Attributes[attribute].Value).Name;
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertActions(XmlDocument instanceFile)
        {
            // Matches only these four spellings, so "PRINT" is not selected.
            ConvertNodePath(instanceFile.DocumentElement, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");
            ConvertUniqueReference(instanceFile.DocumentElement, "//actions/action", "gxobject", Guid.Empty);

            // Each image attribute is first rewritten from a file path to an image object name.
            // ConvertUniqueReference for the Image class then runs on that name, so the order of
            // each pair matters.
            ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "image");
            ConvertUniqueReference(instanceFile.DocumentElement, "//actions/action", "image", Genexus.Common.ObjClass.Image);
            ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage");
            ConvertUniqueReference(instanceFile.DocumentElement, "//actions/action", "disabledImage", Genexus.Common.ObjClass.Image);

            // The same four-step parameter sequence is repeated for actionInCombo parameters and
            // for componentSection parameters.
            ConvertActionParms(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name");
            ConvertAttribute(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name", "value");
            ConvertAttribute(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "argument");
            ConvertAttribute(instanceFile.DocumentElement, "//actions/action/parameters", "arguments");

            ConvertUniqueReference(instanceFile.DocumentElement, "//actions/comboAction/action", "gxobject", Guid.Empty);
            ConvertAttribute(instanceFile.DocumentElement, "//actions/comboAction/action", "actionInCombo");

            ConvertAttribute(instanceFile.DocumentElement, "//actions/action", "Layout", "layout");
            ConvertAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo", "Layout", "layout");

            ConvertActionParms(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name");
            ConvertAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");
            ConvertAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
            ConvertAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters", "arguments");

            ConvertAttribute(instanceFile.DocumentElement, "//actions/comboAction","Layout", "layout");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
        {
            // A single formSection is created lazily on the first match and appended to that
            // node's parent. With no matches none is created, and the move loop has nothing to do.
            bool first = true;
            int cWebComponentTop = 0, cWebComponentBottom = 0;
            XmlNode formSection = null;
            IBaseCollection<XmlNode> nodesToMove = new BaseCollection<XmlNode>();
            foreach (XmlNode navAttributeInstance in currentNode.SelectNodes(path))
            {
                if (first)
                {
                    formSection = navAttributeInstance.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", navAttributeInstance.OwnerDocument.NamespaceURI);
                    first = false;
                    navAttributeInstance.ParentNode.AppendChild(formSection);
                }
                // Every matched node needs a type attribute, and WebComponent nodes also need
                // layout; a missing one throws.
                if (navAttributeInstance.Attributes["type"].Value == "WebComponent")
                {
                    XmlAttribute attribute = navAttributeInstance.OwnerDocument.CreateAttribute("name");
                    navAttributeInstance.Attributes.Append(attribute);
                    if (navAttributeInstance.Attributes["layout"].Value == "Top")
                    {
                        // The counters for Top and for every other layout are kept separately, so
                        // successive Top components are named "WebComponentTop",
                        // "WebComponentTop1", "WebComponentTop2".
                        navAttributeInstance.Attributes["name"].Value = "WebComponentTop" + (cWebComponentTop > 0 ? cWebComponentTop.ToString() : "");
                        cWebComponentTop++;
                    }
                    else
                    {
                        navAttributeInstance.Attributes["name"].Value = "WebComponentBottom" + (cWebComponentBottom > 0 ? cWebComponentBottom.ToString() : "");
                        cWebComponentBottom++;
                    }
                }
                // Nodes are collected and moved only after ConvertNodePath runs. The path is
                // relative to currentNode, so that call still finds them in their original place.
                nodesToMove.Add(navAttributeInstance);
            }
            ConvertNodePath(currentNode, path);
            foreach (XmlNode toMove in nodesToMove)
            {
                // AppendChild detaches each node from its current parent before adding it to
                // formSection.
                formSection.AppendChild(toMove);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
        {
            foreach (XmlNode node in documentElement.SelectNodes(xpath))
            {
                // Only an align value exactly equal to "<default>" is rewritten; nodes without
                // align or with any other value are untouched.
                if (node.Attributes["align"] == null || !node.Attributes["align"].Value.Equals("<default>"))
                {
                    continue;
                }
                // When align is "<default>", layout must be present. Bottom maps to Center and
                // every other layout takes the second value.
                if (node.Attributes["layout"].Value.Equals("Bottom"))
                {
                    node.Attributes["align"].Value = "Center";
                    continue;
                }
                node.Attributes["align"].Value = "Rigth";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertComponentSection(XmlDocument instanceFile)
        {
            ConvertActionParms(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name");

            ConvertAttribute(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name", "value");
            ConvertAttribute(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "argument");
            ConvertAttribute(instanceFile.DocumentElement, "//componentSection/parameters", "arguments");

            // The domain attribute is converted as a Domain reference first and then passed to
            // ConvertAttribute together with basedOn.
            ConvertUniqueReference(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", Genexus.Common.ObjClass.Domain);
            ConvertAttribute(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", "basedOn");

            ConvertUniqueReference(instanceFile.DocumentElement, "//componentSection", "gxobject", Guid.Empty);

            ConvertComponentSectionAlignProperty(instanceFile.DocumentElement, "//componentSection");

            // The grouping must come before the two calls below, because their XPaths select
            // componentSection nodes only under formSection.
            foreach (XmlElement node in instanceFile.SelectNodes("//selection"))
            {
                CreateAttributeInFormAndWebComponentInFormFromPath(node, "componentSection");
            }
            foreach (XmlElement node in instanceFile.SelectNodes("//tab"))
            {
                CreateAttributeInFormAndWebComponentInFormFromPath(node, "componentSection");
            }

            // WebComponent sections and Attributes or FreeStyleGrid sections are converted
            // separately; componentSection nodes of any other type match neither query.
            ConvertAttribute(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");
            ConvertAttribute(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
        }

    }
}
