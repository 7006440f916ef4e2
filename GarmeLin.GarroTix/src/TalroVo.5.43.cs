/*
 * Converts image, action and component-section markup in a pattern instance XML document, building
 * on the conversion helpers of the PatternImportHelper base class. ConvertActions and
 * ConvertComponentSection are the entry points, and each runs a fixed series of XPath-driven
 * rewrites over the instance file. For image attributes, ConvertImagesToReference passes each path
 * to CreateImage, which reuses or imports an Image object in the current model, and GetFileSource
 * picks the file to import from. Component sections are also regrouped under new formSection
 * elements, and WebComponent entries receive numbered names.
 */
using System;
using Artech.Architecture.Common.Objects;
using System.IO;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts.UserControl;
using Artech.Packages.Patterns.GXObjects;
using System.ComponentModel;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using System.Xml;
using Artech.Genexus.Common.Properties;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Helpers.Xml;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Objects.Properties;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Collections;
using Artech.Common.Collections;
using Artech.Udm.Framework.Exceptions;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Descriptors;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Returns an Image object in the model named after the last path segment of src. It reuses
		/// an existing object with that name and otherwise imports one. For "imgs\\logo.png" the
		/// name is "logo.png". With no backslash, LastIndexOf gives -1, so the substring starts at
		/// 0 and the whole string is used.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Image CreateImage(KBModel model, string src)
		{
			string objectName = src.Substring(src.LastIndexOf(@"\") + 1);
			Image imageDef = (Image)model.Objects.Get(objectName, ObjClass.Image);
			if (imageDef != null)
			{
				return imageDef;
			}
			string fileSource;
			// Because GetFileSource only ever returns true, the file-name import is the branch
			// that runs, and the other branch is not reached from here.
			if (GetFileSource(model, src, out fileSource))
				imageDef = (Image)GXUtils.ImportFromFileName(model, fileSource);
			else
				imageDef = (Image)GXUtils.Import(model, src);
			imageDef.Name = objectName;
			try
			{
				imageDef.Save();
			}
			catch (EntityInvalidNameException)
			{
				// If saving rejects the name, it is extended with the type name and the parent
				// type's ID, as in "logo.png_<TypeName>_<ID>", and saved once more. A second
				// failure is not caught here.
				KBObjectDescriptor objDesc = ((KBObject)imageDef).Descriptor;
				imageDef.Name = ((KBObject)imageDef).Name + "_" + objDesc.TypeDescriptor.TypeName + "_" + objDesc.TypeDescriptor.Parent.ID.ToString();
				imageDef.Save();
			}
			return imageDef;
		}

		/// <summary>
		/// Tries candidate folders in order and returns the first path where the file exists. The
		/// first is the folder of the RemoteModels property, one level up when ConvertingFrom90 is
		/// set. The second is IMAGE_PATH plus the base image path. The fallback, instanceBasePath
		/// plus the base image path, is returned without checking that the file exists. Each
		/// candidate is joined to src by plain string concatenation.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool GetFileSource(KBModel model, string src, out string fileSource)
		{
			string remoteModel = (string)model.Properties.GetPropertyValue("RemoteModels");
			string imagePath = null;
			string path = null;

			if (!String.IsNullOrEmpty(remoteModel))
			{
				path = Path.GetDirectoryName(remoteModel);
				if (((PropertiesObject)((MasterComponent)model.Environment).MasterBlackBox.PublishProperties).GetPropertyValue<bool>("ConvertingFrom90"))
				{
					path = Path.Combine(path, "..\\");
				}
				fileSource = path + src;
				if (File.Exists(fileSource))
				{
					return true;
				}
			}

			imagePath = ((PropertiesObject)model.Properties).GetPropertyValue<string>("IMAGE_PATH");
			if (imagePath != null)
			{
				imagePath = imagePath + GetBaseImagePath();
				fileSource = imagePath + src;
				if (File.Exists(fileSource))
				{
					return true;
				}
			}

			fileSource = instanceBasePath + GetBaseImagePath() + src;
			return true;
		}

		/// <summary>
		/// For each node matched by xpath, it replaces a non-empty attribute value with the name of
		/// the Image object that CreateImage returns. An empty value is left unchanged. Any
		/// exception, including a missing attribute, skips only that node and leaves its value as
		/// it was.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertImagesToReference(XmlElement documentElement, string xpath, string attribute)
		{
			foreach (XmlNode attr in documentElement.SelectNodes(xpath))
			{
				try
				{
					if (!String.Equals(attr.Attributes[attribute].Value, ""))
					{
						attr.Attributes[attribute].Value = CreateImage((KBModel)this.currentModel, attr.Attributes[attribute].Value).Name;
					}
				}
				catch (Exception)
				{
					continue;
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertActions(XmlDocument instanceFile)
		{
			// Delete the ones that are for print and reports
			DeleteNode(instanceFile.DocumentElement, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");

			//Convert actions
			ConvertReference(instanceFile.DocumentElement, "//actions/action", "gxobject", Guid.Empty);
			// Each image conversion runs before the ConvertReference call on the same attribute,
			// so that call sees the image object name rather than the original file path.
			ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "image");
			ConvertReference(instanceFile.DocumentElement, "//actions/action", "image", ObjClass.Image);
			ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage");
			ConvertReference(instanceFile.DocumentElement, "//actions/action", "disabledImage", ObjClass.Image);

			//Convert RowActions
			ConvertAttributeName(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name");
			// The single-argument call comes first, then the rename to "value", and only then are
			// the parameter nodes turned into argument and arguments. The later calls depend on
			// the attribute names the earlier ones produce.
			ConvertAttributeName(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name", "value");
			ConvertNodesIntoAttribute(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "argument");
			ConvertNodesIntoAttribute(instanceFile.DocumentElement, "//actions/action/parameters", "arguments");

			//Convert Combo actions	
			ConvertReference(instanceFile.DocumentElement, "//actions/comboAction/action", "gxobject", Guid.Empty);
			ConvertNodesIntoAttribute(instanceFile.DocumentElement, "//actions/comboAction/action", "actionInCombo");
			ConvertAttributeName(instanceFile.DocumentElement, "//actions/action", "Layout", "layout");
			ConvertAttributeName(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo", "Layout", "layout");
			ConvertAttributeName(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name");
			ConvertAttributeName(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");
			ConvertNodesIntoAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
			ConvertNodesIntoAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters", "arguments");
			ConvertAttributeName(instanceFile.DocumentElement, "//actions/comboAction", "Layout", "layout");
		}

		#region "ComponentSection"
		/// <summary>
		/// Moves every node matched by path under a single new formSection element, which is
		/// appended to the parent of the first match. Each WebComponent is named by its layout with
		/// a per-layout counter. For layouts Top, Bottom, Top this gives WebComponentTop,
		/// WebComponentBottom and WebComponentTop1. Every matched node must carry a type attribute,
		/// and every WebComponent must also carry a layout attribute.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
		{
			bool hasTop = true;
			int topCounter = 0;
			int bottomCounter = 0;
			XmlNode formSection = null;
			BaseCollection<XmlNode> nodesToMove = new BaseCollection<XmlNode>();

			foreach (XmlNode attribute in currentNode.SelectNodes(path))
			{
				if (hasTop)
				{
					formSection = attribute.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", attribute.OwnerDocument.NamespaceURI);
					hasTop = false;
					attribute.ParentNode.AppendChild(formSection);
				}
				if (attribute.Attributes["type"].Value == "WebComponent")
				{
					XmlAttribute nameAttribute = attribute.OwnerDocument.CreateAttribute("name");
					attribute.Attributes.Append(nameAttribute);
					if (attribute.Attributes["layout"].Value == "Top")
					{
						attribute.Attributes["name"].Value = @"WebComponentTop" + (topCounter > 0 ? topCounter.ToString() : "");
						topCounter++;
					}
					else
					{
						attribute.Attributes["name"].Value = "WebComponentBottom" + (bottomCounter > 0 ? bottomCounter.ToString() : "");
						bottomCounter++;
					}
				}
				// The nodes are collected first so they can be reattached under formSection after
				// DeleteNode removes the originals.
				nodesToMove.Add(attribute);
			}
			DeleteNode(currentNode, path);
			foreach (XmlNode att in nodesToMove)
			{
				formSection.AppendChild(att);
			}
		}
		/// <summary>
		/// Only an align value of "&lt;default&gt;", compared ignoring case, is rewritten. A
		/// section with Bottom layout gets "Center", and any other layout gets the value written
		/// below. A matched element with no align attribute is left alone.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
		{
			foreach (XmlElement element in documentElement.SelectNodes(xpath))
			{
				if ((element.Attributes["align"] == null) ||
					   (!Util.LocalizedStringCompareOrdinalIgnoreCase(element.Attributes["align"].Value, "<default>")))
					continue;
				if (Util.LocalizedStringCompareOrdinalIgnoreCase(element.Attributes["layout"].Value, "Bottom"))
				{
					element.Attributes["align"].Value = "Center";
					continue;
				}
				element.Attributes["align"].Value = "Rigth";
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertComponentSection(XmlDocument instanceFile)
		{
			//Convert Component
			ConvertAttributeName(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name");
			ConvertAttributeName(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name", "value");
			ConvertNodesIntoAttribute(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "argument");
			ConvertNodesIntoAttribute(instanceFile.DocumentElement, "//componentSection/parameters", "arguments");
			ConvertReference(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", ObjClass.Domain);
			ConvertAttributeName(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", "basedOn");
			// The references and align values are converted while the sections still sit at their
			// old paths. After that, the regrouping loops move them under formSection for the
			// final two conversions.
			ConvertReference(instanceFile.DocumentElement, "//componentSection", "gxobject", Guid.Empty);
			ConvertComponentSectionAlignProperty(instanceFile.DocumentElement, "//componentSection");
			// Each selection and each tab element gets its own formSection, so WebComponent
			// counters restart at zero for every one of them.
			foreach (XmlElement currentNode in instanceFile.SelectNodes("//selection"))
			{
				CreateAttributeInFormAndWebComponentInFormFromPath(currentNode, "componentSection");
			}
			foreach (XmlElement currentNode in instanceFile.SelectNodes("//tab"))
			{
				CreateAttributeInFormAndWebComponentInFormFromPath(currentNode, "componentSection");
			}
			// These two calls match only sections already moved under formSection, so they must
			// run after the loops above.
			ConvertNodesIntoAttribute(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");
			ConvertNodesIntoAttribute(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
		}
		#endregion
	}
}
