/*
 * Upgrades a pattern instance XML document in place by pruning and renaming action and
 * component-section nodes and turning their object, domain and image values into qualified
 * references. Image paths are resolved to files, matched by name to an existing model image or
 * imported, and replaced by that image's Id. Component sections under each selection and tab are
 * regrouped into a new formSection element and then renamed by their type. The work leans on
 * helpers from the base class and on its currentModel and instanceBasePath values.
 */
using Artech.Common.Collections;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Reflection;
using Artech.Packages.Patterns.Helpers;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Attributes;
using Artech.Udm.Framework.References;
using Artech.Udm.Framework.Wizard;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using Artech.Udm.Framework.Exceptions;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Image CreateImage(KBModel model, string src)
		{
			// Directory and extension are dropped, so for example "img/logo.gif" gives the name
			// "logo", and a model image with that name is reused instead of being imported again.
			string imageName = Path.GetFileNameWithoutExtension(Path.GetFileName(src));
			Image image = GetKBImage(model, imageName);
			if (image == null)
			{
				string fileSource;
				// The file path found here is used to import the image when the model has no image
				// of that name.
				if (this.GetFileSource(model, src, out fileSource))
				{
					image = CreateImageFromFile(model, fileSource);
				}
				else
				{
					image = CreateImageIfNotExists(model, src);
				}
				image.Name = imageName;
				try
				{
					// If the name is rejected, a valid name is derived from the descriptor and
					// checked once more, and a second rejection is not caught here.
					ValidateImageName(image);
				}
				catch (EntityInvalidNameException)
				{
					KBObjectDescriptor descriptor = KBObjectDescriptor.Get(image.Type);
					image.Name = GetValidName(descriptor.Name, image.Name, descriptor);
					ValidateImageName(image);
				}
			}
			return image;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool GetFileSource(KBModel model, string src, out string fileSource)
		{
			// The first candidate is relative to the knowledge base's directory: for a location
			// "C:\KB\m.gxw" and src "img\a.gif" it is "C:\KB\img\a.gif", or "C:\KB\..\img\a.gif"
			// when ConvertingFrom90 is set.
			string kbLocation = GetKnowledgeBaseLocation(model);
			if (!string.IsNullOrEmpty(kbLocation))
			{
				string directory = Path.GetDirectoryName(kbLocation);
				if (model.KB.DesignModel.Properties.GetPropertyValue<bool>("ConvertingFrom90"))
				{
					directory = Path.Combine(directory, "..\\");
				}
				fileSource = Path.Combine(directory, src);
				if (File.Exists(fileSource))
				{
					return true;
				}
			}
			// The second candidate lies under the knowledge base's IMAGE_PATH property joined with
			// the base image path, tried only when that property is set.
			string text = model.KB.Properties.GetPropertyValue<string>("IMAGE_PATH");
			if (text != null)
			{
				text = Path.Combine(text, this.GetBaseImagePath());
				fileSource = Path.Combine(text, src);
				if (File.Exists(fileSource))
				{
					return true;
				}
			}
			// The last candidate is built from instanceBasePath without an existence check, and
			// true is returned for it as well.
			fileSource = Path.Combine(this.instanceBasePath, this.GetBaseImagePath());
			fileSource = Path.Combine(fileSource, src);
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertImagesToReference(XmlElement documentElement, string xpath, string attribute)
		{
			foreach (XmlNode actionNode in documentElement.SelectNodes(xpath))
			{
				try
				{
					// An empty value is left as it is, and otherwise the path is replaced by the
					// Id of the image found or created. Any exception, including one from a
					// missing attribute, leaves that node unchanged and moves on to the next.
					if (actionNode.Attributes[attribute].Value != "")
					{
						actionNode.Attributes[attribute].Value = this.CreateImage(this.currentModel, actionNode.Attributes[attribute].Value).Id.ToString();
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
			// Print and Excel actions are dropped first, so none of the later steps touch them.
			this.RemoveNodes(instanceFile.DocumentElement, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");
			this.ConvertAttributeToQualifiedValue(instanceFile.DocumentElement, "//actions/action", "gxobject", Guid.Empty);
			// Image paths become Ids before the image attributes are qualified, so the qualifying
			// step works on Ids rather than on file paths.
			this.ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "image");
			this.ConvertAttributeToQualifiedValue(instanceFile.DocumentElement, "//actions/action", "image", ObjClass.Image);
			this.ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage");
			this.ConvertAttributeToQualifiedValue(instanceFile.DocumentElement, "//actions/action", "disabledImage", ObjClass.Image);
			// Parameter attributes are renamed before the parameter and parameters elements are,
			// because the renames that follow would no longer match these XPaths once the elements
			// carry their new names.
			this.RenameAttribute(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name");
			this.RenameAttribute(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name", "value");
			this.RenameElement(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "argument");
			this.RenameElement(instanceFile.DocumentElement, "//actions/action/parameters", "arguments");
			this.ConvertAttributeToQualifiedValue(instanceFile.DocumentElement, "//actions/comboAction/action", "gxobject", Guid.Empty);
			// gxobject is qualified on comboAction/action before the rename, and from here on the
			// combo paths use actionInCombo.
			this.RenameElement(instanceFile.DocumentElement, "//actions/comboAction/action", "actionInCombo");
			this.RenameAttribute(instanceFile.DocumentElement, "//actions/action", "Layout", "layout");
			this.RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo", "Layout", "layout");
			this.RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name");
			this.RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");
			this.RenameElement(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
			this.RenameElement(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters", "arguments");
			this.RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction", "Layout", "layout");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
		{
			// The flag ensures that only one formSection is created, under the parent of the first
			// match. When nothing matches, no formSection is created and nothing changes.
			bool flag = true;
			int num = 0;
			int num2 = 0;
			XmlNode xmlNode = null;
			IBaseCollection<XmlNode> baseCollection = new BaseCollection<XmlNode>();
			foreach (XmlNode xmlNode2 in currentNode.SelectNodes(path))
			{
				if (flag)
				{
					xmlNode = xmlNode2.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", xmlNode2.OwnerDocument.NamespaceURI);
					flag = false;
					xmlNode2.ParentNode.AppendChild(xmlNode);
				}
				// Every matched node needs a type attribute, and WebComponent nodes also need a
				// layout attribute, otherwise a NullReferenceException escapes.
				if (xmlNode2.Attributes["type"].Value == "WebComponent")
				{
					XmlAttribute namedItem = xmlNode2.OwnerDocument.CreateAttribute("name");
					xmlNode2.Attributes.Append(namedItem);
					if (xmlNode2.Attributes["layout"].Value == "Top")
					{
						// Top components are named in order as WebComponentTop, WebComponentTop1,
						// WebComponentTop2, and any layout other than Top counts towards the
						// Bottom series.
						xmlNode2.Attributes["name"].Value = "WebComponentTop" + ((num > 0) ? num.ToString() : "");
						num++;
					}
					else
					{
						xmlNode2.Attributes["name"].Value = "WebComponentBottom" + ((num2 > 0) ? num2.ToString() : "");
						num2++;
					}
				}
				baseCollection.Add(xmlNode2);
			}
			// The matches are collected before removal and then appended to the formSection in
			// their original order.
			this.RemoveNodes(currentNode, path);
			foreach (XmlNode xmlNode4 in baseCollection)
			{
				xmlNode.AppendChild(xmlNode4);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
		{
			foreach (XmlElement componentSectionNode in documentElement.SelectNodes(xpath))
			{
				// Only an explicit "<default>" align is changed, and in that case the node must
				// have a layout attribute. A Bottom layout gets Center, and every other layout
				// gets the other value.
				if (componentSectionNode.Attributes["align"] != null && componentSectionNode.Attributes["align"].Value == "<default>")
				{
					if (componentSectionNode.Attributes["layout"].Value == "Bottom")
					{
						componentSectionNode.Attributes["align"].Value = "Center";
					}
					else
					{
						componentSectionNode.Attributes["align"].Value = "Rigth";
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertComponentSection(XmlDocument instanceFile)
		{
			this.RenameAttribute(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name");
			this.RenameAttribute(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name", "value");
			this.RenameElement(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "argument");
			this.RenameElement(instanceFile.DocumentElement, "//componentSection/parameters", "arguments");
			// The domain is qualified while it still has its old name and is only then renamed to
			// basedOn.
			this.ConvertAttributeToQualifiedValue(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", ObjClass.Domain);
			this.RenameAttribute(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", "basedOn");
			this.ConvertAttributeToQualifiedValue(instanceFile.DocumentElement, "//componentSection", "gxobject", Guid.Empty);
			this.ConvertComponentSectionAlignProperty(instanceFile.DocumentElement, "//componentSection");
			// Grouping happens before the renames below, which only match componentSection nodes
			// under a formSection. Sections outside any selection or tab keep their name.
			foreach (XmlElement xmlElement in instanceFile.SelectNodes("//selection"))
			{
				this.CreateAttributeInFormAndWebComponentInFormFromPath(xmlElement, "componentSection");
			}
			foreach (XmlElement tabNode in instanceFile.SelectNodes("//tab"))
			{
				this.CreateAttributeInFormAndWebComponentInFormFromPath(tabNode, "componentSection");
			}
			this.RenameElement(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");
			this.RenameElement(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
		}
	}
}
