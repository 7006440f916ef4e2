/*
 * Rewrites an imported pattern instance XML document in place, one area at a time (links,
 * parameters, attributes and variables, order, filters, images). Each Convert method selects
 * elements by XPath, then hands them to base class helpers that fix expressions, resolve based-on
 * references, rename elements or point references at dummy objects. Within a method the renames
 * run last or between steps, because later XPaths in the same method depend on which names are
 * still present. Image references are turned into knowledge base Image objects, reusing one of the
 * same name or creating and saving a new one.
 */
using System;
using System.IO;
using System.Xml;
using System.Runtime.CompilerServices;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Udm.Framework.Exceptions;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Shares the base class state used below: currentModel for object lookups,
    /// _dummyWebPanelObject as the replacement link target, and instanceBasePath as the last image
    /// search root.
    /// </summary>
    class TalroVo : PatternImportHelper
    {

        /// <summary>
        /// Appends an attribute named after the mode, valued "&lt;default&gt;" when the mode is
        /// present and "False" otherwise, plus an optional condition attribute; for example mode
        /// "Insert", hasMode true, condition "X" gives Insert="&lt;default&gt;" and
        /// InsertCondition="X".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddStandardMode(XmlNode modesNode, String mode, bool hasMode, String condition)
        {
            XmlAttribute attribute = null;
            XmlAttribute conditionAttr = null;

            attribute = modesNode.OwnerDocument.CreateAttribute(mode);
            if (hasMode)
            {
                attribute.Value = "<default>";
            }
            else
            {
                attribute.Value = "False";
            }
            modesNode.Attributes.Append(attribute);

            // An empty condition adds no condition attribute, leaving only the mode attribute.
            if (condition != String.Empty)
            {
                conditionAttr = modesNode.OwnerDocument.CreateAttribute(String.Concat(mode, "Condition"));
                conditionAttr.Value = condition;
                modesNode.Attributes.Append(conditionAttr);
            }
        }

        /// <summary>
        /// Both expression fixes select link/parameters/parameter, so they must run before the two
        /// renames; afterwards that path matches nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertLink(XmlDocument instanceFile)
        {
            FixXpathExpression(instanceFile.DocumentElement, "//link/parameters/parameter", "name");
            FixXpathExpression(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");
            RenameElement(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");
            RenameElement(instanceFile.DocumentElement, "//link/parameters", "arguments");
        }

        /// <summary>
        /// Checks every link after conversion and swaps targets that cannot be found in the model
        /// for the dummy web panel.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionConvertLink(XmlDocument instanceFile)
        {
            /* LINKS */
            foreach (XmlElement linkElmt in instanceFile.SelectNodes("//link"))
            {
                // The lookup name is the webpanel value passed through RemoveAtSign with "H" put
                // in front.
                if (currentModel.Objects.Get(ObjClass.WebPanel, new QualifiedName("H" + RemoveAtSign(linkElmt.Attributes["webpanel"].Value.ToString()))) == null)
                {
                    string warningMsg = "Link to web panel " + linkElmt.Attributes["webpanel"].Value.ToString() + " doesn´t exist in Knowledge Base. Fix object name in converted instance";

                    LogWarning(warningMsg);
                    // The instance error is recorded on the element three levels above the link,
                    // not on the link itself.
                    LogInstanceError(linkElmt.ParentNode.ParentNode.ParentNode, warningMsg);
                    // The link is repointed to the dummy object's name so the converted instance
                    // still refers to something that exists.
                    linkElmt.Attributes["webpanel"].Value = _dummyWebPanelObject.Name;
                }
                FixToDummyObject(linkElmt, "webpanel", ObjClass.WebPanel);
            }
        }

        /// <summary>
        /// Runs the same three steps for selection, view and tab parameters: domain is handled into
        /// basedOn, basedOn is then resolved as a Domain, and finally name is fixed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
        {
            FixXpathExpression(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");
            // Runs after the domain/basedOn call, so it works on whatever basedOn value that call
            // left.
            FixBasedOnExpression(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", ObjClass.Domain);
            FixXpathExpression(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");
            FixXpathExpression(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");
            FixBasedOnExpression(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", ObjClass.Domain);
            FixXpathExpression(instanceFile.DocumentElement, "//view/parameters/parameter", "name");
            FixXpathExpression(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
            FixBasedOnExpression(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", ObjClass.Domain);
            FixXpathExpression(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
        }

        /// <summary>
        /// Order matters here: the basedOn fixes reach every attribute element before the "&amp;"
        /// ones are renamed, and the name fixes later reach only the elements still called
        /// attribute.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertAttributesAndVariables(XmlDocument instanceFile)
        {
            FixXpathExpression(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");
            FixBasedOnExpression(instanceFile.DocumentElement, "//attribute", "basedOn", ObjClass.Domain);
            // Elements named attribute whose name begins with "&" become variable elements, for
            // example <attribute name="&Total" value="0"/> turns into <variable name="&Total"
            // value="0"/>.
            RenameElement(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");

            XmlAttribute attr;
            foreach (XmlNode nodeDefVal in instanceFile.DocumentElement.SelectNodes("//attributes/variable"))
            {
                // Strips one leading "&", so "&Total" becomes "Total".
                if (nodeDefVal.Attributes["name"].Value.StartsWith("&"))
                {
                    nodeDefVal.Attributes["name"].Value = nodeDefVal.Attributes["name"].Value.Substring(1);
                }

                // A missing or empty value adds no onLoadValue; otherwise the value is copied, so
                // value="0" also gets onLoadValue="0".
                if (nodeDefVal.Attributes["value"] != null && !String.IsNullOrEmpty(nodeDefVal.Attributes["value"].Value))
                {
                    attr = nodeDefVal.OwnerDocument.CreateAttribute("onLoadValue");
                    attr.Value = nodeDefVal.Attributes["value"].Value;
                    nodeDefVal.Attributes.Append(attr);
                }
            }

            // The renamed variables no longer match //attribute, so only real attributes get their
            // name turned into an Attribute reference.
            FixXpathExpression(instanceFile.DocumentElement, "//attribute", "name", "attribute");
            FixBasedOnExpression(instanceFile.DocumentElement, "//attribute", "attribute", ObjClass.Attribute);
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");

        }

        /// <summary>
        /// Converts order entries into attribute references, then renames orderAttribute to
        /// attribute only where it sits directly under order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertOrderAttributes(XmlDocument instanceFile)
        {
            FixXpathExpression(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");
            FixBasedOnExpression(instanceFile.DocumentElement, "//orderAttribute", "attribute", ObjClass.Attribute);
            RenameElement(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
        }

        /// <summary>
        /// The loop reads saveState, name and Enable from every filterAttribute, so each one is
        /// expected to carry all three.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertFilters(XmlDocument instanceFile)
        {
            XmlAttribute readOnlyAttr;
            foreach (XmlNode filterAttributeNode in instanceFile.DocumentElement.SelectNodes("//filterAttribute"))
            {
                if (filterAttributeNode.Attributes["saveState"].Value == "<default>")
                    filterAttributeNode.Attributes["saveState"].Value = "True";
                // Also matches this exact spelling, mapping it to "True" as well.
                if (filterAttributeNode.Attributes["saveState"].Value == "<defautl>")
                    filterAttributeNode.Attributes["saveState"].Value = "True";

                filterAttributeNode.Attributes["name"].Value = RemoveAtSign(filterAttributeNode.Attributes["name"].Value);

                // The comparison ignores case, so "False" or "FALSE" add readOnly="True"; any
                // other value adds nothing.
                if (filterAttributeNode.Attributes["Enable"].Value.ToLower() == "false")
                {
                    readOnlyAttr = filterAttributeNode.OwnerDocument.CreateAttribute("readOnly");
                    readOnlyAttr.Value = "True";
                    filterAttributeNode.Attributes.Append(readOnlyAttr);
                }

                ConvertFilterControlInfo(filterAttributeNode);
            }

            FixXpathExpression(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");
            FixBasedOnExpression(instanceFile.DocumentElement, "//filterAttribute", "basedOn", ObjClass.Domain);
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");
            // The container rename comes last because the variable basedOn fix above still selects
            // filter/filterAttributes.
            RenameElement(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");

        }
        /// <summary>
        /// Does nothing when the filter attribute has no controlInfo child element.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
        {
            XmlElement xmlElmntControlInfo;

            if (filterAttributeNode["controlInfo"] != null)
            {
                xmlElmntControlInfo = filterAttributeNode["controlInfo"];

                RenameChildElements(xmlElmntControlInfo, "itemValues", "itemValue");
                FixToDummyObject(xmlElmntControlInfo, "itemValue", ObjClass.Attribute);
                FixToDummyObject(xmlElmntControlInfo, "itemDescription", ObjClass.Attribute);
            }

        }

        /// <summary>
        /// Builds the name from the file name without extension, made valid by KBName.ValidName, so
        /// "img/logo.png" looks up an image built from "logo".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Image CreateImage(KBModel model, string src)
        {
            string imageName = KBName.ValidName(Path.GetFileNameWithoutExtension(src));
            string fileSrc;
            Image image = Image.Get(model, imageName);

            if (image == null)
            {
                // Uses a file on disk when GetFileSource finds one; otherwise loads the image from
                // the database by its source string.
                if (this.GetFileSource(model, src, out fileSrc))
                    image = new Image(model, fileSrc);
                else
                    image = Image.GetImageFromDB(model, src);

                // The name is set after either way of building the image, so both paths save under
                // the same name.
                image.Name = imageName;
                try
                {
                    image.Save();
                }
                catch (EntityInvalidNameException)
                {
                    // On an invalid name, a new name is picked through the object descriptor's
                    // storage path and the save is retried once; a second failure is not caught
                    // here.
                    KBObjectDescriptor objDesc = KBObjectDescriptor.Get(image.Type);
                    image.Name = GetNewObjectName(objDesc.StoragePath, image.Name, objDesc);
                    image.Save();
                }
            }

            return image;
        }

        /// <summary>
        /// Tries three roots in order and returns true at the first one where the file exists; each
        /// path is built by plain string concatenation, so every prefix has to end with a
        /// separator.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool GetFileSource(KBModel model, string src, out string fileSource)
        {
            string modelPath = model.TargetPath;
            string imagePath = "";
            string basePath = "";

            if (!String.IsNullOrEmpty(modelPath))
            {
                basePath = Path.GetFullPath(modelPath);
                // For models marked as converting from 90, the search starts one directory above
                // the target path.
                if (((PropertiesObject)model.PreferredEnvironment).GetPropertyValue<bool>("ConvertingFrom90"))
                    basePath = basePath + "..\\";

                fileSource = basePath + src;
                if (File.Exists(fileSource))
                    return true;
            }

            // The IMAGE_PATH property comes from the design model; when it is null this root is
            // skipped.
            imagePath = ((PropertiesObject)model.KB.DesignModel).GetPropertyValue<string>("IMAGE_PATH");
            if (imagePath != null)
            {
                imagePath = imagePath + GetBaseImagePath();
                fileSource = imagePath + src;
                if (File.Exists(fileSource))
                    return true;
            }

            // Last fallback gives a path under instanceBasePath and reports whether the file exists
            // there; when it does not, CreateImage takes the else branch and looks in the
            // database.
            fileSource = instanceBasePath + GetBaseImagePath() + src;
            return File.Exists(fileSource);
        }
        /// <summary>
        /// Replaces each non-empty image reference with the name of the matching Image object; any
        /// exception leaves that node's value as it was and the loop goes on to the next node.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertImagesToReference(XmlElement documentElement, String xpath, String attribute)
        {
            foreach (XmlNode imageNode in documentElement.SelectNodes(xpath))
            {
                try
                {
                    if (imageNode.Attributes[attribute].Value != "")
                        imageNode.Attributes[attribute].Value = CreateImage((KBModel)currentModel, imageNode.Attributes[attribute].Value).Name; //process reference images
                }
                catch (Exception) { }
            }
        }

  


    }
}
