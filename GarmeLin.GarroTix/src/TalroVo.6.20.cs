/*
 * Rewrites the action and component-section elements of a pattern instance XML document during
 * import, changing attribute values and regrouping nodes. ConvertActions and
 * ConvertComponentSection each run a fixed sequence of inherited helper calls over XPath
 * selections, mixed with this class's own steps. Image attribute values become GUID reference
 * strings of Image objects, found in or added to the current model by CreateImage, which gets the
 * file location from GetFileSource. Component sections under each selection and tab are moved into
 * a new formSection element, and web components among them get names numbered per layout.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using GarmeLin.K2B.Common;
using Artech.Udm.Framework.Exceptions;
using System;
using System.Xml;

namespace GarmeLin.GarroTix
{
    class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Returns the model's Image whose name is the normalized form of src, or adds one. A new
        /// image is added from the resolved file path, named, and saved. If the save rejects the
        /// name, a unique name is built from the descriptor and the save is retried once.
        /// </summary>
        private Image CreateImage(KBModel model, string src)
        {
            string gxImageName = model.BuiltIns.NormalizeName(src);
            Image img = model.Objects.Get(gxImageName) as Image;

            if (img == null)
            {
                string fileSource;
                // GetFileSource's last fallback returns true, so a resolved path is used here even
                // when no file was found.
                if (GetFileSource(model, src, out fileSource))
                {
                    img = (Image)model.Objects.Add(fileSource);
                }
                else
                {
                    img = (Image)model.Objects.Add(src);
                }
                img.Name = gxImageName;
                try
                {
                    img.Save();
                }
                catch(EntityInvalidNameException)
                {
                    // A second failure on this retry is not caught and propagates to the caller.
                    KBObjectDescriptor imgDescriptor = img.Descriptor;
                    img.Name = img.Model.UniqueName(imgDescriptor.Name, imgDescriptor);
                    img.Save();
                }
            }
            return img;
        }

        /// <summary>
        /// Tries three locations in turn and returns the first where the file exists, otherwise the
        /// third location unchecked. With instance directory "C:\KB\Inst" and src "a.gif", the
        /// first candidate is "C:\KB\a.gif".
        /// </summary>
        private bool GetFileSource(KBModel model, string src, out string fileSource) 
        {
            string gxKBInstanceDir = model.Environment.InstanceDirectory;

            if (!string.IsNullOrEmpty(gxKBInstanceDir))
            {
                string gxKBDir = System.IO.Path.GetDirectoryName(gxKBInstanceDir);
                // For a KB marked ConvertingFrom90, the search moves one directory further up,
                // giving "C:\KB\..\a.gif".
                if (((PropertiesObject)model.DesignModel.Settings).GetPropertyValue<bool>("ConvertingFrom90"))
                {
                    gxKBDir = System.IO.Path.Combine(gxKBDir, "..\\");
                }
                fileSource = System.IO.Path.Combine(gxKBDir, src);
                if (System.IO.File.Exists(fileSource))
                    return true;
            }

            // The second candidate is the target model's IMAGE_PATH property combined with the
            // base image path, then src. It is skipped when the property is null.
            string imagePath = ((PropertiesObject)model.Environment.TargetModel).GetPropertyValue<string>("IMAGE_PATH");
            if (imagePath != null)
            {
                imagePath = System.IO.Path.Combine(imagePath, GetBaseImagePath());
                fileSource = System.IO.Path.Combine(imagePath, src);
                if (System.IO.File.Exists(fileSource))
                    return true;
            }

            // The final candidate uses instanceBasePath and is returned without an existence
            // check.
            fileSource = System.IO.Path.Combine(instanceBasePath, GetBaseImagePath());
            fileSource = System.IO.Path.Combine(fileSource, src);
            return true;
        }

        /// <summary>
        /// Replaces each matched node's image attribute with the GUID reference string of the Image
        /// that CreateImage returns. Empty values are left as they are.
        /// </summary>
        public void ConvertImagesToReference(XmlElement documentElement, string xpath, string attribute)
        {
            foreach (XmlNode actionNode in documentElement.SelectNodes(xpath))
            {
                try
                {
                    if (actionNode.Attributes[attribute].Value != string.Empty)
                        actionNode.Attributes[attribute].Value = CreateImage((KBModel)currentModel, (string)actionNode.Attributes[attribute].Value).GuidReference(false, true).ToString();
                }
                catch (Exception)
                {
                }

            }
        }

        public void ConvertActions(XmlDocument instanceFile)
        {
            // Print and Excel actions, in either capitalization, are handed to ExternalMerge
            // before any other conversion runs.
            ExternalMerge(instanceFile.DocumentElement, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");

            CreateReferenceFromAttribute(instanceFile.DocumentElement, "//actions/action", "gxobject", Guid.Empty);

            // Image conversion runs before the reference step on the same attribute, so that step
            // sees the GUID string rather than the file name; the same order holds for
            // disabledImage.
            ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "image");

            CreateReferenceFromAttribute(instanceFile.DocumentElement, "//actions/action", "image", ObjClass.Image);

            ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage");

            CreateReferenceFromAttribute(instanceFile.DocumentElement, "//actions/action", "disabledImage", ObjClass.Image);

            ConvertAttributeValue(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name");

            ConvertAttributeValue(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name", "value");

            ConvertAttribute(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "argument");

            ConvertAttribute(instanceFile.DocumentElement, "//actions/action/parameters", "arguments");

            CreateReferenceFromAttribute(instanceFile.DocumentElement, "//actions/comboAction/action", "gxobject", Guid.Empty);

            ConvertAttribute(instanceFile.DocumentElement, "//actions/comboAction/action", "actionInCombo");

            ConvertAttributeValue(instanceFile.DocumentElement, "//actions/action", "Layout", "layout");
            ConvertAttributeValue(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo", "Layout", "layout");

            ConvertAttributeValue(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name");

            ConvertAttributeValue(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");

            ConvertAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");

            ConvertAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters", "arguments");

            ConvertAttributeValue(instanceFile.DocumentElement, "//actions/comboAction", "Layout", "layout");
        }

        /// <summary>
        /// Moves every node matching path into one new formSection. The formSection is created only
        /// when something matches and is appended to the parent of the first match. WebComponent
        /// nodes are named by layout: three Top nodes become WebComponentTop, WebComponentTop1 and
        /// WebComponentTop2. Any layout other than "Top" is counted as bottom.
        /// </summary>
        public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
        {
            bool processBeforeName = true;
            int top = 0, bottom = 0;
            XmlNode formSection = null;
            IBaseCollection<XmlNode> nodesToRemove = new BaseCollection<XmlNode>();
            foreach (XmlNode webComponent in currentNode.SelectNodes(path))
            {
                if (processBeforeName)
                {
                    formSection = webComponent.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", webComponent.OwnerDocument.NamespaceURI);
                    processBeforeName = false;
                    webComponent.ParentNode.AppendChild(formSection);
                }
                if (webComponent.Attributes["type"].Value == "WebComponent")
                {
                    XmlAttribute nameAttribute = webComponent.OwnerDocument.CreateAttribute("name");
                    webComponent.Attributes.Append(nameAttribute);
                    if (webComponent.Attributes["layout"].Value == "Top")
                    {
                        webComponent.Attributes["name"].Value = "WebComponentTop" + (top > 0 ? top.ToString() : "");
                        top++;
                    }
                    else
                    {
                        webComponent.Attributes["name"].Value = "WebComponentBottom" + (bottom > 0 ? bottom.ToString() : "");
                        bottom++;
                    }
                }
                // Nodes are only collected here and moved after the loop and ExternalMerge, so the
                // selection is not changed while it is enumerated and the merge sees the nodes in
                // their old place.
                nodesToRemove.Add(webComponent);
            }
            ExternalMerge(currentNode, path);
            foreach (XmlNode node in nodesToRemove)
            {
                formSection.AppendChild(node);
            }


        }

        /// <summary>
        /// Only an align value of "&lt;default&gt;" is rewritten: a Bottom layout gets "Center",
        /// and every other layout gets the value on the else branch. Elements without align are
        /// skipped.
        /// </summary>
        public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
        {
            foreach (XmlElement img in documentElement.SelectNodes(xpath))
            {
                if (img.Attributes["align"] == null) continue;
                if (img.Attributes["align"].Value != "<default>") { continue; }
                if (img.Attributes["layout"].Value == "Bottom")
                {
                    img.Attributes["align"].Value = "Center";
                }
                else
                {
                    img.Attributes["align"].Value = "Rigth";
                }
            }
        }

        /// <summary>
        /// Parameter, domain and gxobject conversions run first, then align defaults, then
        /// regrouping into formSection elements.
        /// </summary>
        public void ConvertComponentSection(XmlDocument instanceFile)
        {
            ConvertAttributeValue(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name");
            ConvertAttributeValue(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name", "value");
            ConvertAttribute(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "argument");
            ConvertAttribute(instanceFile.DocumentElement, "//componentSection/parameters", "arguments");

            CreateReferenceFromAttribute(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", ObjClass.Domain);

            ConvertAttributeValue(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", "basedOn");

            CreateReferenceFromAttribute(instanceFile.DocumentElement, "//componentSection", "gxobject", Guid.Empty);

            ConvertComponentSectionAlignProperty(instanceFile.DocumentElement, "//componentSection");

            // Each selection and each tab gets its own formSection holding its direct
            // componentSection children.
            foreach (XmlElement selection in instanceFile.SelectNodes("//selection"))
            {
                CreateAttributeInFormAndWebComponentInFormFromPath(selection, "componentSection");
            }

            foreach (XmlElement tabs in instanceFile.SelectNodes("//tab"))
            {
                CreateAttributeInFormAndWebComponentInFormFromPath(tabs, "componentSection");
            }

            // These XPaths match only componentSection nodes already under a formSection, so they
            // depend on the regrouping loops above having run first.
            ConvertAttribute(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");
            ConvertAttribute(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");

        }
    }
}
