/*
 * Rewrites an imported pattern instance XML document in place so its actions and component
 * sections take a new shape. Image paths found in action attributes become knowledge base Image
 * objects, found by name or created from a file, and the attribute is replaced by the image name.
 * ConvertActions and ConvertComponentSection each run a fixed chain of XPath-based helper
 * transforms, and each step relies on the shape left by the previous ones. Component sections
 * under each selection and tab are gathered into a new formSection before being wrapped by type,
 * so that grouping must come first.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Exceptions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		#region Xml Manipulation Functions
		/// <summary>
		/// Looks up the image by the bare file name, so "img/logo.png" yields "logo", and creates
		/// and saves it only when no image with that name exists yet.
		/// </summary>
		private Image CreateImage(KBModel model, string src)
		{
			string name = Path.GetFileNameWithoutExtension(Path.GetFileName(src));
			Image image = Image.Get(model, name);
			if (image == null)
			{
				string fileSource;
				// GetFileSource as shown always returns true, so the located or fallback path is
				// what gets loaded.
				if (GetFileSource(model, src, out fileSource))
				{
					image = ImageHelper.CreateFromFile(model, fileSource);
				}
				else
				{
					image = ImageHelper.CreateFromUrl(model, src);
				}
				image.Name = name;
				try
				{
					image.Save();
				}
				catch (EntityInvalidNameException)
				{
					KBObjectDescriptor objectDescriptor = KBObjectDescriptor.Get(image.Type);
					image.Name = KBObjectHelper.GetUniqueName(objectDescriptor.Name, image.Model, objectDescriptor);
					image.Save();
				}
			}
			return image;
		}

        /// <summary>
        /// Tries three locations in order: the model's target path, then IMAGE_PATH plus the base
        /// image folder, then the instance base path plus the base image folder. Only the first two
        /// are checked for existence; the last is returned unchecked.
        /// </summary>
        private bool GetFileSource(KBModel model, string src, out string fileSource)
		{
			string targetPath = model.TargetPath;
			if (!string.IsNullOrEmpty(targetPath))
			{
				string expectedPath = Path.GetFullPath(targetPath);
				// When this property is set, the lookup moves one folder above the target path.
				if (((PropertiesObject)model.WorkingEnvironment.KnowledgeBase.Properties).GetPropertyValue<bool>("ConvertingFrom90"))
				{
					expectedPath = Path.Combine(expectedPath, @"..\");
				}
				fileSource = Path.Combine(expectedPath, src);
				if (File.Exists(fileSource))
				{
					return true;
				}
			}

			string gxImagePath = ((PropertiesObject)model.Environment.Properties).GetPropertyValue<string>("IMAGE_PATH");
			if (gxImagePath != null)
			{
				gxImagePath = Path.Combine(gxImagePath, GetBaseImagePath());
				fileSource = Path.Combine(gxImagePath, src);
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
		/// Replaces each non-empty image attribute under the matched nodes with the name of the
		/// resolved Image object. Any exception, including one from a node that lacks the
		/// attribute, is swallowed, and that node keeps its old value.
		/// </summary>
		public void ConvertImagesToReference(XmlElement documentElement, string xpath, string attribute)
		{
			foreach (XmlNode node in documentElement.SelectNodes(xpath))
			{
				try
				{
					if (node.Attributes[attribute].Value != "")
						node.Attributes[attribute].Value = CreateImage(currentModel, node.Attributes[attribute].Value).Name;
				}
				catch(Exception)
				{ }
			}
		}

		/// <summary>
		/// Print and Excel actions, in either case, are removed first so they are never converted.
		/// Image paths become names before SetObjectReference handles the same attributes.
		/// Parameters are renamed, given a value attribute, and then wrapped in argument and
		/// arguments. Combo actions are wrapped in actionInCombo before the later steps that
		/// address actionInCombo paths.
		/// </summary>
		public void ConvertActions(XmlDocument instanceFile)
		{
			RemoveNodes(instanceFile.DocumentElement, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");
			SetObjectReference(instanceFile.DocumentElement, "//actions/action", "gxobject", Guid.Empty);
			ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "image");
			SetObjectReference(instanceFile.DocumentElement, "//actions/action", "image", ObjClass.Image);
			ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage");
			SetObjectReference(instanceFile.DocumentElement, "//actions/action", "disabledImage", ObjClass.Image);
            RenameAttribute(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name");
			CreateAttributeNodeFromAttribute(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name", "value");
			WrapNode(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "argument");
			WrapNode(instanceFile.DocumentElement, "//actions/action/parameters", "arguments");
			SetObjectReference(instanceFile.DocumentElement, "//actions/comboAction/action", "gxobject", Guid.Empty); 
			WrapNode(instanceFile.DocumentElement, "//actions/comboAction/action", "actionInCombo");
			CreateAttributeNodeFromAttribute(instanceFile.DocumentElement, "//actions/action", "Layout", "layout");
			CreateAttributeNodeFromAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo", "Layout", "layout");
            RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name");
			CreateAttributeNodeFromAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");
			WrapNode(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
			WrapNode(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters", "arguments");
			CreateAttributeNodeFromAttribute(instanceFile.DocumentElement, "//actions/comboAction", "Layout", "layout");
		}

		/// <summary>
		/// Appends one formSection to the parent of the first matched node. If nothing matches,
		/// nothing is added. Every matched node must have a type attribute, and WebComponent nodes
		/// must also have layout.
		/// </summary>
		public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
		{
			XmlNodeList nodesList = currentNode.SelectNodes(path);
			bool startSectionAdded = true;
			int numberOfBottomSections = 0;
			int numberOfTopSections = 0; ;
			List<XmlNode> middleSections = new List<XmlNode>();
			XmlNode originalWebComponent = null;
			foreach (XmlNode element in nodesList)
			{
				if (startSectionAdded)
				{
					originalWebComponent = element.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", element.OwnerDocument.NamespaceURI);
					startSectionAdded = false;
					element.ParentNode.AppendChild(originalWebComponent);
				}
				if (element.Attributes["type"].Value == "WebComponent")
				{
					XmlAttribute newAttribute = element.OwnerDocument.CreateAttribute("name");
					element.Attributes.Append(newAttribute);
					// Numbering is kept per layout. Successive Top components are named
					// WebComponentTop, WebComponentTop1, WebComponentTop2. Any layout other than
					// Top counts as Bottom.
					if (element.Attributes["layout"].Value == "Top")
					{
						element.Attributes["name"].Value = "WebComponentTop" + (numberOfTopSections > 0 ? numberOfTopSections.ToString() : "");
						numberOfTopSections++;
					}
					else
					{
						element.Attributes["name"].Value = "WebComponentBottom" + (numberOfBottomSections > 0 ? numberOfBottomSections.ToString() : "");
						numberOfBottomSections++;
					}
				}
				middleSections.Add(element);
			}
			// The originals are removed and then re-appended under the new formSection in document
			// order.
			RemoveNodes(currentNode, path);
			foreach (XmlNode element in middleSections)
			{
				originalWebComponent.AppendChild(element);
			}
		}

		/// <summary>
		/// Changes only align values equal to "&lt;default&gt;". Bottom layouts get "Center" and
		/// every other layout gets "Rigth", as the string is written here. Such elements must carry
		/// a layout attribute.
		/// </summary>
		public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
		{
			foreach (XmlElement element in documentElement.SelectNodes(xpath))
			{
				if (element.Attributes["align"] == null)
				{
					continue;
				}
				if (element.Attributes["align"].Value != "<default>")
				{
					continue;
				}
				if (element.Attributes["layout"].Value == "Bottom")
				{
					element.Attributes["align"].Value = "Center";
					continue;
				}
				element.Attributes["align"].Value = "Rigth";
			}
		}

		public void ConvertComponentSection(XmlDocument instanceFile)
		{
            RenameAttribute(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name");
			CreateAttributeNodeFromAttribute(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name", "value");
			WrapNode(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "argument");
			WrapNode(instanceFile.DocumentElement, "//componentSection/parameters", "arguments");
			SetObjectReference(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", ObjClass.Domain);
			CreateAttributeNodeFromAttribute(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", "basedOn");
			SetObjectReference(instanceFile.DocumentElement, "//componentSection", "gxobject", Guid.Empty);
            ConvertComponentSectionAlignProperty(instanceFile.DocumentElement, "//componentSection");
			// Grouping runs separately for each selection and tab, so each of them gets its own
			// formSection.
			foreach (XmlElement element in instanceFile.SelectNodes("//selection"))
			{
				CreateAttributeInFormAndWebComponentInFormFromPath(element, "componentSection");
			}
			foreach (XmlElement element in instanceFile.SelectNodes("//tab"))
			{
				CreateAttributeInFormAndWebComponentInFormFromPath(element, "componentSection");
			}
			// These XPaths match only componentSection elements already moved under a formSection,
			// which is why they follow the grouping loops.
			WrapNode(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");
			WrapNode(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
		}
		#endregion
	}
}
