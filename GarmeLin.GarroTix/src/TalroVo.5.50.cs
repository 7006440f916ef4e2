using System;
using System.IO;
using System.Xml;
using Artech.Common.Diagnostics;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.UIFramework.Nodes;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns;
using Artech.Genexus.Common.Objects;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Finds or creates the Image object for a picture path and returns it saved. A lookup by
		/// bare file name comes first, so "icons/add.gif" returns an existing image named "add.gif"
		/// without touching the disk. Otherwise the file is located by GetFileSource and imported,
		/// and the image is named after the bare file name. If saving rejects that name with an
		/// invalid-name exception, the model supplies an available name based on the image's
		/// descriptor, and the save is repeated once.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private Image CreateImage(KBModel model, string src)
		{
			string fullImageName = string.Empty;
			Image image = null;
			string fileSource = null;

			// Only the last path segment is used for naming, so different folders holding the same
			// file name resolve to one image.
			fullImageName = Path.GetFileName(src);
			image = (Image)model.Objects.GetByName(typeof(Image), null, fullImageName);

			if (image != null)
				return image;

			if (GetFileSource(model, src, out fileSource))
			{
				image = ImportPicture(fileSource);
			}
			else
			{
				image = (Image)model.Objects.GetByName(typeof(Image), null, src);
			}

			SetPictureImage(image, fullImageName);

			try
			{
				SaveObject(image);
			}
			catch (Jalnora.Udm.Framework.Exceptions.EntityInvalidNameException)
			{
				// The descriptor's qualified name and description seed GetAvailableName, which
				// yields a name of the image's type that the model accepts for the second save.
				KBObjectDescriptor newName = image.Description;
				SetPictureImage(image, model.Objects.GetAvailableName(newName.QualifiedName, image.Type, newName.Description));
				SaveObject(image);
			}

			return image;
		}

		/// <summary>
		/// Resolves src to a file path, trying candidate folders in order and stopping at the first
		/// one where the file exists. The first folder is the model file's directory, or its parent
		/// when the design model's boolean "ConvertingFrom90" property is set. The second is the
		/// model's IMAGE_PATH joined with GetBaseImagePath(). The last is instanceBasePath joined
		/// with GetBaseImagePath(). fileSource is assigned on every path before returning.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool GetFileSource(KBModel model, string src, out string fileSource) 
		{ 
			string currentDir = string.Empty, fileImagePath = string.Empty; 
			string modelFilePath = KBService.GetModelFilePath(model.Handle);

			if (!string.IsNullOrEmpty(modelFilePath))
			{
				currentDir = Path.GetDirectoryName(modelFilePath);

				// Appending "..\" moves the search one folder above the model file's directory
				// before src is added.
				if (model.KB.DesignModel.Properties.GetPropertyValue<bool>("ConvertingFrom90"))
					currentDir = Path.Combine(currentDir, @"..\");

				fileSource = Path.Combine(currentDir, src);
				if (File.Exists(fileSource))
				{
					return true;
				}
			}

			fileImagePath = model.Properties.GetPropertyValue<String>("IMAGE_PATH");

			// A missing IMAGE_PATH property skips this candidate rather than combining a null
			// path.
			if (fileImagePath != null)
			{
				fileImagePath = Path.Combine(fileImagePath, GetBaseImagePath());
				fileSource = Path.Combine(fileImagePath, src);
				if (File.Exists(fileSource))
				{
					return true;
				}
			}

			// This final candidate is returned without a File.Exists check, so the path may name a
			// file that is not there.
			fileSource = Path.Combine(this.instanceBasePath, GetBaseImagePath());
			fileSource = Path.Combine(fileSource, src);

			return true;
		}

		/// <summary>
		/// Rewrites the named attribute on each matching node from a picture path to the image's
		/// fully qualified name. Nodes whose value is empty keep it. A missing attribute throws
		/// when its Value is read, and so does any failure in CreateImage. The catch stops each
		/// such error at that node, which keeps its value while the loop goes on to the rest.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertImagesToReference(XmlElement documentElement, String xpath, String attribute)
		{
			foreach (XmlNode node in documentElement.SelectNodes(xpath))
			{
				try
				{
					if ((node.Attributes[attribute].Value != string.Empty))
					{
						node.Attributes[attribute].Value = CreateImage(currentModel, node.Attributes[attribute].Value).FullyQualifiedName.ToString();
					}
				}
				catch (Exception) { }
			}
		}

		/// <summary>
		/// Order matters here. Print and Excel actions are removed first so none of the later steps
		/// convert them. Image paths become references before their property type is set to Image.
		/// Parameter nodes are renamed before their "parameters" parent, because each XPath names
		/// the parent by its old name. Combo actions become "actionInCombo" before the steps that
		/// select them by that name.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertActions(XmlDocument instanceFile)
		{
			RemoveNodes(instanceFile.DocumentElement, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");

			SetPropertyValue(instanceFile.DocumentElement, "//actions/action", "gxobject", System.Guid.Empty);

			ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "image");
			SetPropertyValue(instanceFile.DocumentElement, "//actions/action", "image", Jalnora.Genexus.Common.ObjClass.Image);
			ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage");
			SetPropertyValue(instanceFile.DocumentElement, "//actions/action", "disabledImage", Jalnora.Genexus.Common.ObjClass.Image);

			ConvertAttributeToReference(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name");
			SetAttributeName(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name", "value");
			RenameNode(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "argument");
			RenameNode(instanceFile.DocumentElement, "//actions/action/parameters", "arguments");

			SetPropertyValue(instanceFile.DocumentElement, "//actions/comboAction/action", "gxobject", System.Guid.Empty);
			RenameNode(instanceFile.DocumentElement, "//actions/comboAction/action", "actionInCombo");
			SetAttributeName(instanceFile.DocumentElement, "//actions/action", "Layout", "layout");
			SetAttributeName(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo", "Layout", "layout");
			ConvertAttributeToReference(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name");
			SetAttributeName(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");
			RenameNode(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
			RenameNode(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters", "arguments");
			SetAttributeName(instanceFile.DocumentElement, "//actions/comboAction", "Layout", "layout");
		}

		/// <summary>
		/// Moves every node matching the relative path into one new "formSection" element, which is
		/// appended to the first match's parent. WebComponent nodes get a name from a separate
		/// counter for each layout. With Top, Bottom and Top, the names are WebComponentTop,
		/// WebComponentBottom and WebComponentTop1. Any layout other than "Top" counts as bottom.
		/// When nothing matches, no section is created and the tree is left unchanged.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
		{
			bool firstWebComponent = true;
			int countSectionTop = 0;
			int countSectionBottom = 0;
			XmlNode sectionNode = null;

			Jalnora.Common.Collections.IBaseCollection<XmlNode> nodesToAdd = new Jalnora.Common.Collections.BaseCollection<XmlNode>();
			foreach (XmlNode node in currentNode.SelectNodes(path))
			{
				if (firstWebComponent)
				{
					sectionNode = node.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", node.OwnerDocument.NamespaceURI);
					firstWebComponent = false;
					node.ParentNode.AppendChild(sectionNode);
				}

				if (node.Attributes["type"].Value == "WebComponent")
				{
					// XmlAttributeCollection.Append replaces an existing "name" attribute, so any
					// earlier name is overwritten.
					XmlAttribute attributeName = node.OwnerDocument.CreateAttribute("name");
					node.Attributes.Append(attributeName);

					if (node.Attributes["layout"].Value == "Top")
					{
						node.Attributes["name"].Value = "WebComponentTop" + (countSectionTop > 0 ? countSectionTop.ToString() : "");
						countSectionTop++;
					}
					else
					{
						node.Attributes["name"].Value = "WebComponentBottom" + (countSectionBottom > 0 ? countSectionBottom.ToString() : "");
						countSectionBottom++;
					}
				}

				nodesToAdd.Add(node);
			}

			// The list keeps references to the matched nodes, so after they are removed from their
			// old place they can be attached under the section.
			RemoveNodes(currentNode, path);

			foreach (XmlNode node in nodesToAdd)
				sectionNode.AppendChild(node);
		}

		/// <summary>
		/// Only align values of "&lt;default&gt;" change: a Bottom layout gets "Center" and any
		/// other layout gets "Right". Nodes without align are skipped, but a node with align and no
		/// layout throws.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertComponentSectionAlignProperty(XmlElement documentElement, String xpath)
		{
			foreach (XmlElement node in documentElement.SelectNodes(xpath))
			{
				if (node.Attributes["align"] == null)
					continue;

				if (node.Attributes["align"].Value == "<default>")
				{
					if (node.Attributes["layout"].Value == "Bottom")
						node.Attributes["align"].Value = "Center";
					else
						node.Attributes["align"].Value = "Right";
				}
			}
		}

		/// <summary>
		/// Parameters, domains and align are converted while the nodes still carry their original
		/// names. Then the componentSection children of each selection and tab element are grouped
		/// into a formSection. The final renames select by formSection parent and type, so
		/// component sections outside a formSection keep their element name.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertComponentSection(XmlDocument instanceFile)
		{
			ConvertAttributeToReference(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name");
			SetAttributeName(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name", "value");
			RenameNode(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "argument");
			RenameNode(instanceFile.DocumentElement, "//componentSection/parameters", "arguments");
			// The domain value is turned into a Domain reference before the attribute is renamed
			// to basedOn, because SetPropertyValue selects the attribute by its old name.
			SetPropertyValue(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", Jalnora.Genexus.Common.ObjClass.Domain);
			SetAttributeName(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", "basedOn");
			SetPropertyValue(instanceFile.DocumentElement, "//componentSection", "gxobject", System.Guid.Empty);
			
			ConvertComponentSectionAlignProperty(instanceFile.DocumentElement, "//componentSection");
			
			foreach (XmlElement componentSectionNodes in instanceFile.DocumentElement.SelectNodes("//selection"))
				CreateAttributeInFormAndWebComponentInFormFromPath(componentSectionNodes, "componentSection");

			foreach (XmlElement tabNodes in instanceFile.DocumentElement.SelectNodes("//tab"))
				CreateAttributeInFormAndWebComponentInFormFromPath(tabNodes, "componentSection");

			RenameNode(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");
			RenameNode(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
		}
	}
}
