/*
 * Converts pattern instance XML from an older layout during import by rewriting action and
 * component-section nodes in place. ConvertActions and ConvertComponentSection are the entry
 * points. Each runs a fixed sequence of base-class helpers (RemoveNodes, ConvertToReference,
 * ConvertToAttributeReference, RenameAttribute, RenameElement) on the same document, so each XPath
 * must match the element and attribute names left by the steps before it. Image paths found in
 * attributes are replaced by names of Image objects, which uses the inherited currentModel and may
 * add and save Images in that model.
 */
using System;
using System.IO;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Common.Collections;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Exceptions;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Collections;
using System.Linq;
using Artech.TransactionModel.BL;
using Artech.Architecture.Language.Objects.BL;
using Artech.Architecture.Language.BL;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Architecture.UI.Framework.ExportImport;
using Jalnora.SELDAZO.Common.Constants;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Import helper holding the conversion steps. Its only state is what it inherits, such as
    /// currentModel.
    /// </summary>
    class TalroVo : Jalnora.Packages.Patterns.Custom.PatternImportHelper
    {
        /// <summary>
        /// Returns the Image named after src's file name without extension, converted by
        /// GxImageUtil.GxpathToPropertyPath. An existing Image with that name is reused as is.
        /// Otherwise a new Image is added from the path GetFileSource resolves, renamed and saved.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Image CreateImage(KBModel model, string src)
        {
            // For example, src "img\\logo.png" gives "logo" before the conversion.
            string iconName = GxImageUtil.GxpathToPropertyPath(Path.GetFileNameWithoutExtension(src));
            Image image = Image.Get(model, iconName);
            if (image != null)
            {
                return image;
            }

            string fileSource;
            if (GetFileSource(model, src, out fileSource))
            {
                image = (Image)model.Objects.Add(KBObject.STR_Image, fileSource, -1);
            }
            else
            {
                image = (Image)model.Objects.Add(KBObject.STR_Image, src, -1);
            }
            image.Name = iconName;
            try
            {
                image.Save();
            }
            catch (EntityInvalidNameException)
            {
                // Reached when the name is rejected as invalid. The image is renamed from its type
                // descriptor's name using the case convention and saved again. A second failure
                // propagates to the caller.
                KBObjectDescriptor descriptor = KBObjectDescriptor.Get(image.Type);
                image.Name = LegacyNamingSupport.ToCaseConvention(descriptor.Name, image.Model, descriptor);
                image.Save();
            }
            return image;
        }

        /// <summary>
        /// Builds a path for src from three candidates in order: the folder of the environment's
        /// XML import/export file, then the IMAGE_PATH property joined with GetBaseImagePath, then
        /// the model's default folder joined with GetBaseImagePath. The first two are returned only
        /// when the file exists there. The last is returned unchecked, so every path through the
        /// method returns true.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool GetFileSource(KBModel model, string src, out string fileSource)
        {
            fileSource = null;
            string instanceBasePath = new Folder(model).GetPathFromDefaultModel();
            string xmlImportExportFile = model.ParentModel.Environment.XmlImportExportFile;

            if (!string.IsNullOrEmpty(xmlImportExportFile))
            {
                string xmlImportExportBasePath = Path.GetDirectoryName(xmlImportExportFile);
                // When ConvertingFrom90 is set, the search starts one folder higher. An import
                // file at C:\kb\exp\x.xml and src "a.png" give C:\kb\exp\..\a.png, that is
                // C:\kb\a.png.
                if (((PropertiesObject)model.ParentModel.Properties.Get(Genexus.Metadata.Module.STR_ModuleName)).GetPropertyValue<bool>("ConvertingFrom90"))
                {
                    xmlImportExportBasePath = Path.Combine(xmlImportExportBasePath, "..\\");
                }
                fileSource = Path.Combine(xmlImportExportBasePath, src);
                if (File.Exists(fileSource))
                {
                    return true;
                }
            }

            // A null IMAGE_PATH skips this candidate and falls through to the model folder.
            string imagePath = ((PropertiesObject)model.ParentModel.Properties.Get(Genexus.Metadata.Module.STR_ModuleName)).GetPropertyValue<string>("IMAGE_PATH"); //Search for user defined image path.
            if (imagePath != null)
            {
                imagePath = Path.Combine(imagePath, GetBaseImagePath());
                fileSource = Path.Combine(imagePath, src);
                if (File.Exists(fileSource))
                {
                    return true;
                }
            }

            fileSource = Path.Combine(instanceBasePath, GetBaseImagePath());
            fileSource = Path.Combine(fileSource, src);
            return true;
        }

        /// <summary>
        /// For each node matched by xpath whose attribute is non-empty, replaces the path value
        /// with the name of the Image CreateImage finds or creates.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertImagesToReference(XmlElement documentElement, string xpath, string attribute)
        {
            foreach (XmlNode node in documentElement.SelectNodes(xpath))
            {
                try
                {
                    // A missing attribute throws here and lands in the catch below, as does any
                    // failure in CreateImage. Either way the node keeps its old value and the loop
                    // continues.
                    if (node.Attributes[attribute].Value != "")
                    {
                        node.Attributes[attribute].Value = CreateImage(currentModel, node.Attributes[attribute].Value).Name;
                    }
                }
                catch (Exception)
                {
                    //Its posible that of failure of convert image, we can import the rest of the model.
                }
            }
        }

        /// <summary>
        /// Print and Excel actions, in either listed case, are deleted before any other step, so
        /// none of their images are turned into Image objects. Each image attribute is first
        /// replaced by an Image name and only then passed to ConvertToReference for the Image
        /// class. That order lets the reference conversion find the Images just created.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertActions(XmlDocument instanceFile)
        {
            RemoveNodes(instanceFile.DocumentElement, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");
            ConvertToReference(instanceFile.DocumentElement, "//actions/action", "gxobject", Guid.Empty);
            ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "image");
            ConvertToReference(instanceFile.DocumentElement, "//actions/action", "image", Genexus.Common.ObjClass.Image);
            ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage");
            ConvertToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage", Genexus.Common.ObjClass.Image);
            // Parameter names become attribute references before the name attribute is renamed to
            // value and the elements become argument/arguments. The reference conversion still
            // selects by the old names.
            ConvertToAttributeReference(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name");
            RenameAttribute(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name", "value");
            RenameElement(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "argument");
            RenameElement(instanceFile.DocumentElement, "//actions/action/parameters", "arguments");

            // Combo actions get their gxobject converted while still named "action". They are
            // renamed right after, and the remaining combo steps select "actionInCombo".
            ConvertToReference(instanceFile.DocumentElement, "//actions/comboAction/action", "gxobject", Guid.Empty);
            RenameElement(instanceFile.DocumentElement, "//actions/comboAction/action", "actionInCombo");
            RenameAttribute(instanceFile.DocumentElement, "//actions/action", "Layout", "layout");
            // This path uses "actionInCombo", as produced by the rename above.
            // XPath is case-sensitive.
            RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo", "Layout", "layout");
            ConvertToAttributeReference(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name");
            RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");
            RenameElement(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
            RenameElement(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters", "arguments");
            RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction", "Layout", "layout");
        }

        /// <summary>
        /// Gathers every node matched by path under currentNode into one new formSection element.
        /// That element is appended to the parent of the first match. The matches are collected
        /// before RemoveNodes changes the tree and are then appended to formSection in their
        /// original order. If nothing matches, no formSection is created and the final loop has
        /// nothing to move.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
        {
            bool createFormSection = true;
            int topWCCount = 0;
            int bottomWCCount = 0;
            XmlNode formSection = null;
            IBaseCollection<XmlNode> toBeMove = new BaseCollection<XmlNode>();
            foreach (XmlNode node in currentNode.SelectNodes(path))
            {
                if (createFormSection)
                {
                    formSection = node.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", node.OwnerDocument.NamespaceURI);
                    createFormSection = false;
                    node.ParentNode.AppendChild(formSection);
                }
                // Every match must carry a type attribute, and WebComponents also need a layout
                // attribute. A missing one throws here.
                if (node.Attributes["type"].Value == "WebComponent")
                {
                    XmlAttribute nameAttribute = node.OwnerDocument.CreateAttribute("name");
                    node.Attributes.Append(nameAttribute);
                    // Names are numbered per side: the first Top component is "WebComponentTop",
                    // the second "WebComponentTop1", and so on. Any layout other than "Top" is
                    // counted on the Bottom side the same way.
                    if (node.Attributes["layout"].Value == "Top")
                    {
                        node.Attributes["name"].Value = "WebComponentTop" + (topWCCount > 0 ? topWCCount.ToString() : "");
                        topWCCount++;
                    }
                    else
                    {
                        node.Attributes["name"].Value = "WebComponentBottom" + (bottomWCCount > 0 ? bottomWCCount.ToString() : "");
                        bottomWCCount++;
                    }
                }
                toBeMove.Add(node);
            }
            RemoveNodes(currentNode, path);

            foreach (XmlNode node in toBeMove)
            {
                formSection.AppendChild(node);
            }
        }

        /// <summary>
        /// Only nodes whose align is exactly "&lt;default&gt;" change. Layout "Bottom" yields
        /// "Center", and any other layout yields "Rigth". Nodes without align are skipped, but a
        /// default-aligned node without layout throws.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
        {
            foreach (XmlElement node in documentElement.SelectNodes(xpath))
            {
                if (node.Attributes["align"] == null)
                    continue;
                if (node.Attributes["align"].Value != "<default>")
                    continue;
                if (node.Attributes["layout"].Value != "Bottom")
                {
                    node.Attributes["align"].Value = "Rigth";
                    continue;
                }
                node.Attributes["align"].Value = "Center";
            }
        }

        /// <summary>
        /// Parameters and domain attributes are rewritten while still under componentSection,
        /// before any regrouping. Align defaults are resolved next, while each section still has
        /// its layout.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertComponentSection(XmlDocument instanceFile)
        {
            ConvertToAttributeReference(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name");
            RenameAttribute(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name", "value");
            RenameElement(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "argument");
            RenameElement(instanceFile.DocumentElement, "//componentSection/parameters", "arguments");
            ConvertToReference(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", Genexus.Common.ObjClass.Domain);
            RenameAttribute(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", "basedOn");

            ConvertToReference(instanceFile.DocumentElement, "//componentSection", "gxobject", Guid.Empty);

            ConvertComponentSectionAlignProperty(instanceFile.DocumentElement, "//componentSection");
            // Each selection and each tab gets its own formSection holding its direct
            // componentSection children. Sections elsewhere are left in place.
            foreach (XmlElement nodo in instanceFile.SelectNodes("//selection"))
            {
                CreateAttributeInFormAndWebComponentInFormFromPath(nodo, "componentSection");
            }

            foreach (XmlElement nodo in instanceFile.SelectNodes("//tab"))
            {
                CreateAttributeInFormAndWebComponentInFormFromPath(nodo, "componentSection");
            }

            // These renames match only sections already moved under formSection, so they must run
            // after the grouping loops. Sections of any other type keep the componentSection name.
            RenameElement(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");
            RenameElement(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
        }
    }
}
