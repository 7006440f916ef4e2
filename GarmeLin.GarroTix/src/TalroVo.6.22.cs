/*
 * Converts pattern instance XML during import. Actions and component sections are restructured,
 * their object, attribute and domain names become references, and image file names become KB Image
 * objects identified by GUID. ConvertActions and ConvertComponentSection each run a fixed series
 * of xpath passes, using helpers from PatternImportHelper and the currentModel field. Image paths
 * reach CreateImage through ConvertImagesToReference, and GetFileSource resolves them against the
 * KB folders or the IMAGE_PATH property. Many passes select nodes by names that earlier passes
 * produce, so the order of the calls matters.
 */
using System;
using System.IO;
using System.Xml;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
	
	internal partial class TalroVo : PatternImportHelper
	{
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private Jalnora.Genexus.Common.Objects.Image CreateImage(KBModel model, string src)
		{
			// The image name is the file name without folder or extension, so "img\logo.gif" gives
			// "logo". An existing Image with that name is returned at once, so a file referenced
			// many times yields one object.
			string name = Path.GetFileNameWithoutExtension(Path.GetFileName(src));
			Jalnora.Genexus.Common.Objects.Image image = Jalnora.Genexus.Common.Objects.Image.Get(model, new QualifiedName(name));
			if (image != null)
			{
				return image;
			}
			string source;
			// The relative file name is resolved against the KB folders before the Image is
			// created from it.
			if (GetFileSource(model, src, out source))
			{
				image = Jalnora.Genexus.Common.Objects.Image.Create(model, source);
			}
			else
			{
				image = Jalnora.Genexus.Common.Objects.Image.Create(model, src);
			}
			image.Name = name;
			// If the KB rejects the name, it is retried once with its type prefix removed through
			// the Image descriptor. A second rejection propagates to the caller.
			try
			{
				image.Save();
			}
			catch (Jalnora.Udm.Framework.Exceptions.EntityInvalidNameException)
			{
				KBObjectDescriptor descriptor = KBObjectDescriptor.Get(image.Type);
				image.Name = KBObjectDescriptor.GetNameWithoutPrefixFromKey(descriptor.Name, image.Name, descriptor);
				image.Save();
			}
			return image;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool GetFileSource(KBModel model, string src, out string fileSource)
		{
			// The first candidate is the folder that holds the KB location, plus src. When the
			// design model is flagged ConvertingFrom90, it is one level up: a location of
			// C:\KBs\Sales\x gives C:\KBs\Sales\..\ before src is added. A rooted src makes
			// Path.Combine return src unchanged.
			string instanceBasePath = model.KB.Location;
			if (!string.IsNullOrEmpty(instanceBasePath))
			{
				string text = Path.GetDirectoryName(instanceBasePath);
				if (((PropertiesObject)model.KB.DesignModel.Properties).GetPropertyValue<bool>("ConvertingFrom90"))
				{
					text = Path.Combine(text, "..\\");
				}
				fileSource = Path.Combine(text, src);
				if (File.Exists(fileSource))
				{
					return true;
				}
			}
			// The second candidate is the IMAGE_PATH property, plus the base image folder, plus
			// src. It is tried only when the property is set.
			string str = ((PropertiesObject)model.KB.Properties).GetPropertyValue<string>("IMAGE_PATH");
			if (str != null)
			{
				str = Path.Combine(str, GetBaseImagePath());
				fileSource = Path.Combine(str, src);
				if (File.Exists(fileSource))
				{
					return true;
				}
			}
			// The fallback comes from the KB location and returns true without checking that the
			// file exists.
			fileSource = Path.Combine(instanceBasePath, GetBaseImagePath());
			fileSource = Path.Combine(fileSource, src);
			return true;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertImagesToReference(XmlElement documentElement, string xpath, string attribute)
		{
			// Each matching node's attribute is replaced in place by the GUID of the Image created
			// or found for its file name. Empty values stay as they are. Any exception, including
			// a node without the attribute, leaves that node unchanged, and the loop moves on.
			foreach (XmlNode xmlNode in documentElement.SelectNodes(xpath))
			{
				try
				{
					if (xmlNode.Attributes[attribute].Value != "")
					{
						xmlNode.Attributes[attribute].Value = CreateImage((KBModel)currentModel, xmlNode.Attributes[attribute].Value).Guid.ToString();
					}
				}
				catch (Exception)
				{
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertActions(XmlDocument instanceFile)
		{
			// Print and Excel actions are removed first, so no later pass converts them.
			RemoveNodes(instanceFile.DocumentElement, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");
			ConvertObjectToReference(instanceFile.DocumentElement, "//actions/action", "gxobject", Guid.Empty);
			// Image file names become GUIDs before the ConvertObjectToReference pass with
			// ObjClass.Image runs over the same attribute.
			ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "image");
			ConvertObjectToReference(instanceFile.DocumentElement, "//actions/action", "image", ObjClass.Image);
			ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage");
			ConvertObjectToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage", ObjClass.Image);
			// A parameter's name is converted while it is still called name, and only then renamed
			// to value. The parameter node is renamed before parameters, because its xpath still
			// needs the old parent name.
			ConvertAttributeToReference(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name");
			RenameAttribute(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name", "value");
			RenameNode(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "argument");
			RenameNode(instanceFile.DocumentElement, "//actions/action/parameters", "arguments");
			// Combo entries are renamed to actionInCombo here, so the passes below select
			// actionInCombo rather than action.
			ConvertObjectToReference(instanceFile.DocumentElement, "//actions/comboAction/action", "gxobject", Guid.Empty);
			RenameNode(instanceFile.DocumentElement, "//actions/comboAction/action", "actionInCombo");
			RenameAttribute(instanceFile.DocumentElement, "//actions/action", "Layout", "layout");
			RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo", "Layout", "layout");
			ConvertAttributeToReference(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name");
			RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");
			RenameNode(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
			RenameNode(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters", "arguments");
			RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction", "Layout", "layout");
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
		{
			// Moves every node matching path under currentNode into one new formSection, which is
			// appended to the first match's parent. Top web components are named WebComponentTop,
			// WebComponentTop1, WebComponentTop2 and so on; any other layout is named the same way
			// with Bottom. The counters restart on each call. With no match, nothing is created or
			// moved.
			bool isFirst = true;
			int webComponentTop = 0;
			int webComponentBottom = 0;
			XmlNode xmlTop = null;
			IBaseCollection<XmlNode> lstNodes = new BaseCollection<XmlNode>();
			foreach (XmlNode xmlNode in currentNode.SelectNodes(path))
			{
				if (isFirst)
				{
					xmlTop = xmlNode.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", xmlNode.OwnerDocument.NamespaceURI);
					isFirst = false;
					xmlNode.ParentNode.AppendChild(xmlTop);
				}
				if (xmlNode.Attributes["type"].Value == "WebComponent")
				{
					XmlAttribute xmlAttribute = xmlNode.OwnerDocument.CreateAttribute("name");
					xmlNode.Attributes.Append(xmlAttribute);
					if (xmlNode.Attributes["layout"].Value == "Top")
					{
						xmlNode.Attributes["name"].Value = "WebComponentTop" + ((webComponentTop > 0) ? webComponentTop.ToString() : "");
						webComponentTop++;
					}
					else
					{
						xmlNode.Attributes["name"].Value = "WebComponentBottom" + ((webComponentBottom > 0) ? webComponentBottom.ToString() : "");
						webComponentBottom++;
					}
				}
				lstNodes.Add(xmlNode);
			}
			// The matches are collected during the walk and moved into formSection only after
			// RemoveNodes.
			RemoveNodes(currentNode, path);
			foreach (XmlNode xmlNode in lstNodes)
			{
				xmlTop.AppendChild(xmlNode);
			}
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
		{
			// Only an align of <default> is rewritten: a Bottom layout gets Center, and any other
			// layout gets the value below. Elements without align keep their own.
			foreach (XmlElement xmlElement in documentElement.SelectNodes(xpath))
			{
				if (xmlElement.Attributes["align"] != null && xmlElement.Attributes["align"].Value == "<default>")
				{
					if (xmlElement.Attributes["layout"].Value == "Bottom")
					{
						xmlElement.Attributes["align"].Value = "Center";
					}
					else
					{
						xmlElement.Attributes["align"].Value = "Rigth";
					}
				}
			}
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertComponentSection(XmlDocument instanceFile)
		{
			// Parameters follow the same order as in actions: convert the name, rename it to
			// value, then rename each child before its parent.
			ConvertAttributeToReference(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name");
			RenameAttribute(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name", "value");
			RenameNode(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "argument");
			RenameNode(instanceFile.DocumentElement, "//componentSection/parameters", "arguments");
			// The domain is converted to a reference before it is renamed basedOn, because the
			// conversion selects the domain attribute.
			ConvertObjectToReference(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", ObjClass.Domain);
			RenameAttribute(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", "basedOn");
			ConvertObjectToReference(instanceFile.DocumentElement, "//componentSection", "gxobject", Guid.Empty);
			ConvertComponentSectionAlignProperty(instanceFile.DocumentElement, "//componentSection");
			// Component sections are grouped under one formSection per selection and per tab. The
			// final renames select only children of formSection, so sections outside these
			// containers, or of other types, keep the componentSection name.
			foreach (XmlElement xmlElement in instanceFile.SelectNodes("//selection"))
			{
				CreateAttributeInFormAndWebComponentInFormFromPath(xmlElement, "componentSection");
			}
			foreach (XmlElement xmlElement in instanceFile.SelectNodes("//tab"))
			{
				CreateAttributeInFormAndWebComponentInFormFromPath(xmlElement, "componentSection");
			}
			RenameNode(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");
			RenameNode(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
		}
	}
	
}
