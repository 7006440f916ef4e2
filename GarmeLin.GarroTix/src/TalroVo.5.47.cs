/*
 * Rewrites a pattern instance XML document into a newer element and attribute layout.
 * ConvertActions and ConvertComponentSection each run a fixed sequence of XPath edits that remove
 * nodes, rename nodes and attributes, and turn parameters into arguments. Later steps select nodes
 * by names that earlier steps produce, so the order of the steps matters. Image attributes are
 * replaced by the names of KB image objects: an image is found by name, or created from a file
 * located by GetFileSource and saved into the model. Component sections under selection and tab
 * elements are gathered into a new formSection and then renamed by type.
 */
using System;
using System.Linq;
using System.IO;
using System.Xml;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using GarmeLin.SELDAZO.Common;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.Common.Designer.General;
using Jalnora.Genexus.Common.Properties;
using GarmeLin.SELDAZO.Common.Helpers;

using Jalnora.GXplorer.Common.Actions.Objects;
using Jalnora.GXplorer.Common.Actions;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Uses currentModel and instanceBasePath. ConvertImagesToReference casts currentModel to
    /// KBModel, so currentModel must hold one before actions are converted.
    /// </summary>
    class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Returns the image named after the file part of src without its extension, so
        /// "img\\logo.png" gives "logo". An existing image with that name is reused, so repeated
        /// references to one file share one object. Otherwise a new image is built, named and
        /// saved. If the save rejects the name, ReplaceObjectName derives another one from the type
        /// descriptor and the save is retried once, so callers must read image.Name rather than
        /// assume it equals imageName.
        /// </summary>
        private Image CreateImage(KBModel model, string src)
        {
            string imageName = Path.GetFileNameWithoutExtension(Path.GetFileName(src));
            Image image = GetImageByName(model, imageName);

            if (image == null)
            {
                string fileSource;
                if (GetFileSource(model, src, out fileSource))
                {
                    image = CreateImageFromFile(model, fileSource);
                }
                else
                {
                    image = CreateImageFromSource(model, src);
                }

                image.Name = imageName;
                try
                {
                    image.Save();
                }
                catch (Udm.Framework.Exceptions.EntityInvalidNameException)
                {
                    KBObjectDescriptor imageKBOD = KBObjectDescriptor.Get(image.Type);
                    image.Name = ReplaceObjectName(imageKBOD.Name, image.Name, imageKBOD);
                    image.Save();
                }
            }

            return image;
        }

        /// <summary>
        /// Tries three locations for src in turn. The first is the model path's directory, one
        /// level up when the design model has ConvertingFrom90 set. The second is the IMAGE_PATH
        /// environment property joined with GetBaseImagePath. The third is instanceBasePath joined
        /// with GetBaseImagePath. The first two return true only when the file exists; the third is
        /// returned as true without that check.
        /// </summary>
        private bool GetFileSource(KBModel model, string src, out string fileSource)
        {
            const string WorkingDir = "..\\";
            string modelPath;
            string modelDirectory;
            string basePath;

            modelPath = GetModelPath(model);
            // A null or empty model path skips the first location.
            if (!string.IsNullOrEmpty(modelPath))
            {
                modelDirectory = Path.GetDirectoryName(modelPath);
                if (model.KB.DesignModel.Properties.GetPropertyValue<bool>("ConvertingFrom90"))
                {
                    modelDirectory = Path.Combine(modelDirectory, WorkingDir);
                }
                fileSource = Path.Combine(modelDirectory, src);
                if (File.Exists(fileSource))
                {
                    return true;
                }
            }

            basePath = model.Environment.Properties.GetPropertyValue<string>("IMAGE_PATH");
            // A missing IMAGE_PATH property skips the second location.
            if (basePath != null)
            {
                basePath = Path.Combine(basePath, GetBaseImagePath());
                fileSource = Path.Combine(basePath, src);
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
        /// For each node matched by xpath, replaces a non-empty attribute value with the name of
        /// the image from CreateImage, so a file path becomes an object name; empty values are left
        /// as they are.
        /// </summary>
        public void ConvertImagesToReference(XmlElement documentElement, string xpath, string attribute)
        {
            foreach (XmlNode node in documentElement.SelectNodes(xpath))
            {
                // Any exception, including the null reference from a node that lacks the
                // attribute, skips only that node and the loop goes on to the next one.
                try
                {
                    if (node.Attributes[attribute].Value != "")
                    {
                        node.Attributes[attribute].Value = CreateImage((KBModel)currentModel, node.Attributes[attribute].Value).Name;
                    }
                }
                catch (Exception ex)
                {
                	//Ignore the exception
                }
            }
        }

        public void ConvertActions(XmlDocument instanceFile)
        {
            // Print and Excel actions are dropped in their lower-case and capitalized spellings
            // only; other casings stay.
            RemoveNodes(instanceFile.DocumentElement, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");

            RenameAttributeName(instanceFile.DocumentElement, "//actions/action", "gxobject", Guid.Empty);

            // Image paths are turned into image names before the attribute is passed to
            // RenameAttributeName with ObjClass.Image.
            ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "image");
            RenameAttributeName(instanceFile.DocumentElement, "//actions/action", "image", ObjClass.Image);
            ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage");
            RenameAttributeName(instanceFile.DocumentElement, "//actions/action", "disabledImage",ObjClass.Image);

            // Each parameter is converted while its element and parent are still named parameter
            // and parameters; renaming the parent first would leave these paths matching nothing.
            ConvertParameterName(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name");
            ReplaceAttributeName(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name", "value");
            RenameNode(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "argument");

            //Parameters -> Arguments
            RenameNode(instanceFile.DocumentElement, "//actions/action/parameters", "arguments");

            // Runs while combo children are still named action; after the rename below, this path
            // no longer matches them.
            RenameAttributeName(instanceFile.DocumentElement, "//actions/comboAction/action", "gxobject", Guid.Empty);

            //Renaming Action to ActionInCombo if parent is comboAction
            RenameNode(instanceFile.DocumentElement, "//actions/comboAction/action", "actionInCombo");

            //Action Layout
            ReplaceAttributeName(instanceFile.DocumentElement, "//actions/action", "Layout", "layout");
            //ActionInCombo Layout
            ReplaceAttributeName(instanceFile.DocumentElement, "//actions/comboAction/ActionInCombo", "Layout", "layout");

            // These paths depend on the actionInCombo rename above having already run.
            ConvertParameterName(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name");
            ReplaceAttributeName(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");
            RenameNode(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
            RenameNode(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters", "arguments");

            //ComboAction Layout
            ReplaceAttributeName(instanceFile.DocumentElement, "//actions/comboAction", "Layout", "layout");
        }
       
        /// <summary>
        /// Moves every node matched by path under currentNode into one new formSection, which is
        /// appended to the parent of the first match; with no match, no formSection is created.
        /// Each WebComponent gets a name numbered per layout: three Top components become
        /// WebComponentTop, WebComponentTop1 and WebComponentTop2, and any layout other than Top is
        /// counted as Bottom.
        /// </summary>
        public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
        {
            bool firstValue = true;
            int webComponentTopValue = 0;
            int webComponentBottomValue = 0;
            XmlNode formSectionNode = null;
            // Matches are collected here so they are moved only after the loop and RemoveNodes
            // have finished.
            IBaseCollection<XmlNode> others = new BaseCollection<XmlNode>();
            
            foreach (XmlNode childFormSectionOrWebComponent in currentNode.SelectNodes(path))
            {
                if (firstValue)
                {
                    formSectionNode = childFormSectionOrWebComponent.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", childFormSectionOrWebComponent.OwnerDocument.NamespaceURI);
                    firstValue = false;
                    childFormSectionOrWebComponent.ParentNode.AppendChild(formSectionNode);
                }

                // Every match must carry a type attribute, and a WebComponent also a layout
                // attribute, or this line throws.
                if (childFormSectionOrWebComponent.Attributes["type"].Value == "WebComponent")
                {
                    XmlAttribute newNameAtribute = childFormSectionOrWebComponent.OwnerDocument.CreateAttribute("name");
                    childFormSectionOrWebComponent.Attributes.Append(newNameAtribute);
                    if (childFormSectionOrWebComponent.Attributes["layout"].Value == "Top")
                    {
                        childFormSectionOrWebComponent.Attributes["name"].Value = "WebComponentTop" + (webComponentTopValue > 0 ? webComponentTopValue.ToString() : "");
                        webComponentTopValue++;
                    }
                    else
                    {
                        childFormSectionOrWebComponent.Attributes["name"].Value = "WebComponentBottom" + (webComponentBottomValue > 0 ? webComponentBottomValue.ToString() : "");
                        webComponentBottomValue++;
                    }
                }

                others.Add(childFormSectionOrWebComponent);
            }

            RemoveNodes(currentNode, path);
			
			// Each collected node is placed into formSection in the order it was matched.
			foreach (XmlNode childFormSectionOrWebComponent in others)
            {
                formSectionNode.AppendChild(childFormSectionOrWebComponent);
            }
        }
        
        /// <summary>
        /// For each element matched by xpath with align set to &lt;default&gt;, sets Center when
        /// layout is Bottom and Right otherwise. Elements without align, and other align values,
        /// are left unchanged.
        /// </summary>
        public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
        {
            foreach (XmlElement node in documentElement.SelectNodes(xpath))
            {
				if (node.Attributes["align"]==null)
				{
					continue;
				}
            	else 
				{
                    if (node.Attributes["align"].Value=="<default>")
                    {
                    	if(node.Attributes["layout"].Value=="Bottom")
                    	{
	                    	node.Attributes["align"].Value = "Center";
                    	}
                    	else
                    	{
	                    	node.Attributes["align"].Value = "Right";
                    	}
                    }
					
				}	
            }
        }
                
		
        /// <summary>
        /// Converts parameters to arguments and the attribute domain to a basedOn reference, then
        /// resolves align defaults. Finally it wraps the sections of each selection and tab in a
        /// formSection and renames them by type.
        /// </summary>
        public void ConvertComponentSection(XmlDocument instanceFile)
        { 
            ConvertParameterName(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name");
            ReplaceAttributeName(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name", "value");
            RenameNode(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "argument");
            RenameNode(instanceFile.DocumentElement, "//componentSection/parameters", "arguments");

			RenameAttributeName(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", ObjClass.Domain);
			ReplaceAttributeName(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", "basedOn");
            RenameAttributeName(instanceFile.DocumentElement, "//componentSection", "gxobject", Guid.Empty);

            // Runs before the renames at the end, while every section is still named
            // componentSection.
            ConvertComponentSectionAlignProperty(instanceFile.DocumentElement, "//componentSection");

            // Only sections under selection or tab elements are wrapped; others keep the
            // componentSection name, because the renames below match only inside formSection.
            foreach (XmlElement node in instanceFile.SelectNodes("//selection"))
            {
                CreateAttributeInFormAndWebComponentInFormFromPath(node, "componentSection");
            }
            foreach (XmlElement node in instanceFile.SelectNodes("//tab"))
            {
                CreateAttributeInFormAndWebComponentInFormFromPath(node, "componentSection");
            }
            
            // WebComponent becomes webComponent, Attributes and FreeStyleGrid become
            // attributesSection, and any other type stays componentSection.
            RenameNode(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");
            RenameNode(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
        }
    }
}
