/*
 * Rewrites an imported pattern instance XML document into a newer layout, working in place on the
 * XmlDocument and its elements. ConvertActions and ConvertComponentSection are the entry points,
 * and each runs a fixed sequence of helper calls where later XPath expressions use element and
 * attribute names produced by earlier steps. Image attributes are resolved through CreateImage,
 * which reuses or creates Image objects in the current model, and GetFileSource, which searches
 * for the image file on disk. Component sections under each selection and tab are regrouped into a
 * new formSection and then renamed by their type attribute.
 */
using System;
using System.IO;
using System.Xml;

using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		private Image CreateImage(KBModel model, string src)
		{
			Image image;
			string fileSource;
			// The lookup name comes from the file name without its extension, so "img/logo.png" is
			// passed to GetNextName as "logo".
			string imageName = NameGenerator.GetNextName(Path.GetFileNameWithoutExtension(src));
			image = Image.Get(model, imageName);
			// An image already stored under this name is returned as is, and no file lookup
			// happens.
			if (image == null)
			{
				if (GetFileSource(model, src, out fileSource))
				{
					image = ImageHelper.CreateFromFile(model, fileSource);
				}
				else
				{
					// When no file is found on disk, the image is built from the raw src value
					// instead.
					image = ImageHelper.CreateExternal(model, src);
				}
				image.Name = imageName;
				try
				{
					image.Save();
				}
				catch (Jalnora.Udm.Framework.Exceptions.EntityInvalidNameException)
				{
					KBObjectDescriptor conflictingObjectInfo = KBObjectDescriptor.Get(image.Type);
					// A second failing Save is not caught and reaches the caller.
					image.Name = NameGenerator.GetValidName(conflictingObjectInfo.Name, image.Name, conflictingObjectInfo);
					image.Save();
				}
			}
			return image;
		}

		/// <summary>
		/// Tries three candidate paths in turn and returns true on the first file that exists. The
		/// out value is assigned on every path, so when nothing is found it holds the last
		/// candidate tried.
		/// </summary>
		private bool GetFileSource(KBModel model, string src, out string fileSource)
		{
			string uiGenCatSource = null;
			string imagePath = null;
			string targetDirectory = model.Environment.TargetDirectory;

			if (!String.IsNullOrEmpty(targetDirectory))
			{
				uiGenCatSource = Path.GetFullPath(targetDirectory);

				if (((PropertiesObject)model.KB.DesignModel.Properties).GetPropertyValue<bool>("ConvertingFrom90"))
				{
					// Path.Combine does not normalize, so a target directory "web" with src
					// "a.gif" yields "web\..\a.gif", which resolves one level above the target
					// directory.
					uiGenCatSource = Path.Combine(uiGenCatSource, @"..\");
				}

				fileSource = Path.Combine(uiGenCatSource, src);
				if (File.Exists(fileSource))
				{
					return true;
				}
			}

			// The second candidate is used only when the IMAGE_PATH property of the KB has a
			// non-null value.
			imagePath = ((PropertiesObject)model.KB.Properties).GetPropertyValue<string>("IMAGE_PATH");
			if (imagePath != null)
			{
				imagePath = Path.Combine(imagePath, GetBaseImagePath());
				fileSource = Path.Combine(imagePath, src);
				if (File.Exists(fileSource))
				{
					return true;
				}
			}

			// This last candidate is reported as found only when the file exists.
			fileSource = Path.Combine(instanceBasePath, GetBaseImagePath());
			fileSource = Path.Combine(fileSource, src);
			return File.Exists(fileSource);
		}

		public void ConvertImagesToReference(XmlElement documentElement, string xpath, string attribute)
		{
			foreach (XmlNode node in documentElement.SelectNodes(xpath))
			{
				try
				{
					// A node without the attribute throws here and is skipped by the catch below,
					// as is a failure inside CreateImage, so that node keeps its original value.
					// Empty values are left untouched.
					if (((XmlAttribute)node.Attributes[attribute]).Value != "")
						((XmlAttribute)node.Attributes[attribute]).Value = CreateImage((KBModel)this.currentModel, (string)((XmlAttribute)node.Attributes[attribute]).Value).Name;
				}
				catch (Exception)
				{

				}
			}
		}

		public void ConvertActions(XmlDocument instanceFile)
		{
			//---------------------------Actions---------------------------
			RemoveNodes(instanceFile.DocumentElement, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");

			ConvertToReferences(instanceFile.DocumentElement, "//actions/action", "gxobject", System.Guid.Empty);
			// Runs before the ConvertToReferences call on the same attribute, so that call sees
			// the name of the created Image rather than the source path.
			ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "image");
			ConvertToReferences(instanceFile.DocumentElement, "//actions/action", "image", ObjClass.Image);
			ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage");
			ConvertToReferences(instanceFile.DocumentElement, "//actions/action", "disabledImage", ObjClass.Image);

			// Parameter names are converted while the attribute is still called name, before it is
			// renamed to value. The parameter elements are renamed before their parent parameters
			// elements, because the child XPath still goes through parameters.
			ConvertParameterNames(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name");
			RenameAttribute(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name", "value");
			RenameNodes(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "argument");
			RenameNodes(instanceFile.DocumentElement, "//actions/action/parameters", "arguments");

			ConvertToReferences(instanceFile.DocumentElement, "//actions/comboAction/action", "gxobject", System.Guid.Empty);
			RenameNodes(instanceFile.DocumentElement, "//actions/comboAction/action", "actionInCombo");
			RenameAttribute(instanceFile.DocumentElement, "//actions/action", "Layout", "layout");
			// This XPath and the ones that follow depend on the rename to actionInCombo just
			// above.
			RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo", "Layout", "layout");

			ConvertParameterNames(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name");
			RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");
			RenameNodes(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
			RenameNodes(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters", "arguments");

			RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction", "Layout", "layout");
		}
		/// <summary>
		/// Moves every node matching path under currentNode into a single new formSection element
		/// appended to the parent of the first match. When nothing matches, nothing is created.
		/// WebComponent entries are named by layout and numbered per layout, so three Top
		/// components become WebComponentTop, WebComponentTop1 and WebComponentTop2. Any layout
		/// other than Top counts as Bottom.
		/// </summary>
		public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
		{
			bool isFirst = true;
			int topCount = 0;
			int bottomCount = 0;
			XmlNode formNode = null;
			IBaseCollection<XmlNode> componentSections = new BaseCollection<XmlNode>();
			foreach (XmlNode element in currentNode.SelectNodes(path))
			{
				if (isFirst)
				{
					formNode = element.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", element.OwnerDocument.NamespaceURI);
					isFirst = false;
					element.ParentNode.AppendChild(formNode);
				}
				// Every matched node must have a type attribute, and WebComponent nodes also need
				// layout, or this throws.
				if (element.Attributes["type"].Value == "WebComponent")
				{
					XmlAttribute name = element.OwnerDocument.CreateAttribute("name");
					element.Attributes.Append(name);
					if (element.Attributes["layout"].Value == "Top")
					{
						element.Attributes["name"].Value = "WebComponentTop" + (topCount > 0 ? topCount.ToString() : "");
						topCount++;
					}
					else
					{
						element.Attributes["name"].Value = "WebComponentBottom" + (bottomCount > 0 ? bottomCount.ToString() : "");
						bottomCount++;
					}
				}
				componentSections.Add(element);
			}

			// The formSection is still empty at this point, so the relative path cannot match its
			// children. The removed nodes are then appended into it, keeping their order.
			RemoveNodes(currentNode, path);
			foreach (XmlNode item in componentSections)
			{
				formNode.AppendChild(item);

			}
		}

		public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
		{
			foreach (XmlElement panelNode in documentElement.SelectNodes(xpath))
			{
				// Only an align attribute equal to "<default>" is rewritten, and its new value
				// depends on layout, which must then be present.
				if (panelNode.Attributes["align"] == null)
					continue;
				if (panelNode.Attributes["align"].Value != "<default>")
					continue;
				if (panelNode.Attributes["layout"].Value == "Bottom")
					panelNode.Attributes["align"].Value = "Center";
				else
					panelNode.Attributes["align"].Value = "Rigth";
			}
		}
		public void ConvertComponentSection(XmlDocument instanceFile)
		{
			// ---------------------------Web component--------------------------- -> Web component section
			ConvertParameterNames(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name");
			RenameAttribute(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name", "value");
			RenameNodes(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "argument");
			RenameNodes(instanceFile.DocumentElement, "//componentSection/parameters", "arguments");

			//Make the transformation of the domain reference in Sections
			ConvertToReferences(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", ObjClass.Domain);
			// The domain reference is converted while the attribute still has its old name, before
			// it is renamed to basedOn.
			RenameAttribute(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", "basedOn");

			ConvertToReferences(instanceFile.DocumentElement, "//componentSection", "gxobject", System.Guid.Empty);
			ConvertComponentSectionAlignProperty(instanceFile.DocumentElement, "//componentSection");

			foreach (XmlElement componentSection in instanceFile.SelectNodes("//selection"))
			{
				CreateAttributeInFormAndWebComponentInFormFromPath(componentSection, "componentSection");
			}
			foreach (XmlElement componentSection in instanceFile.SelectNodes("//tab"))
			{
				CreateAttributeInFormAndWebComponentInFormFromPath(componentSection, "componentSection");
			}

			// Both renames must run after the grouping loops above, because their XPaths match
			// only component sections already moved into a formSection.
			RenameNodes(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");

			RenameNodes(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
		}
	}
}
