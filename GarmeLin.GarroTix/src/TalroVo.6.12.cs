/*
 * Converts an imported pattern instance XML document in place. It rewrites action and
 * component-section elements into a new element and attribute layout, and turns image paths into
 * knowledge base image objects. ConvertActions and ConvertComponentSection are the entry points.
 * Each runs a fixed sequence of inherited helper calls whose XPath strings name the elements and
 * attributes that exist at that step, so every rename must follow all steps that still select by
 * the old name. Image attributes are resolved through ConvertImagesToReference, CreateImage and
 * GetFileSource against the inherited currentModel.
 */
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Explorer;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.UI.Framework.SubTypesSupport;
using Jalnora.Common.Collections;
using Jalnora.Common.Enums;
using Jalnora.Common.Framework;
using Jalnora.Common.Helpers;
using Jalnora.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Common.Services;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Objects;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Services;
using Jalnora.SELDAZO.Common.Services.AspNet;
using Jalnora.SELDAZO.WebPanelBuilderGen.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.CustomElements;
using Jalnora.Packages.Patterns.Objects.Base;
using Jalnora.Packages.Patterns.UI;
using GarmeLin.SELDAZO.Common;
using GarmeLin.GarroTix.PanelForm;
using Jalnora.Udm.Framework.References;
using LanviRa.Common.CSharp;
using LanviRa.Utils.UI.Builders;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.XPath;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Import helper that works only on the XML elements passed in plus the inherited currentModel
	/// and instanceBasePath; it keeps no state of its own.
	/// </summary>
	class TalroVo : PatternImportHelper
	{

		#region Methods Related To Images

		/// <summary>
		/// Returns the Image named after the file-name part of src, creating and saving one when
		/// the model has none. If saving throws EntityInvalidNameException, the name is replaced by
		/// one from NameHelper.GetValidName for the Image descriptor and saved once more; a second
		/// failure propagates to the caller.
		/// </summary>
		private Image CreateImage(KBModel model, String src)
		{
			string imageName = FileHelper.GetFileName(FileLocation.Absolute, src);
			Image image;
			// An existing object with that name is reused, so repeated references to the same file
			// resolve to one Image.
			if ((image = (Image)model.Objects.Get(imageName)) != null)
				return image;

			string fileSource;
			if (!GetFileSource(model, src, out fileSource))
			{
				image = (Image)model.Objects.Get(src);
			}
			else
			{
				// The new Image is created from the full file path that GetFileSource built.
				image = (Image)model.Objects.Create(ObjClass.Image, fileSource, null);
			}
			image.Name = imageName;

			try
			{
				image.Save();
			}
			catch (Jalnora.Udm.Framework.Exceptions.EntityInvalidNameException)
			{
				KBObjectDescriptor newImageDescriptor = KBObjectDescriptor.Get(image.Type);
				image.Name = NameHelper.GetValidName(newImageDescriptor.Name, image.Name, newImageDescriptor);
				image.Save();
			}
			return image;
		}

		/// <summary>
		/// Builds a full path for src by trying candidates in order: the knowledge base folder (or
		/// its parent when the version property ConvertingFrom90 is true), then IMAGE_PATH plus
		/// GetBaseImagePath(). The first file that exists wins. Parts are joined by plain string
		/// concatenation, so src is appended exactly as given. If neither exists, instanceBasePath
		/// plus GetBaseImagePath() plus src is returned with true and no existence check.
		/// </summary>
		private bool GetFileSource(KBModel model, String src, out string fileSource)
		{
			string kbLocation = model.KB.Location;
			if (!string.IsNullOrEmpty(kbLocation))
			{
				string outportDirectory = Path.GetDirectoryName(kbLocation);
				if (model.KBVersion.GetPropertyValue<bool>("ConvertingFrom90"))
				{
					// Steps one level up from the knowledge base directory.
					outportDirectory = Path.Combine(outportDirectory, "..");
				}
				fileSource = outportDirectory + src;
				if (File.Exists(fileSource))
				{
					return true;
				}
			}

			// A null IMAGE_PATH skips this candidate entirely.
			string imagesFolder = model.KBVersion.GetPropertyValue<string>("IMAGE_PATH");
			if (imagesFolder != null)
			{
				imagesFolder = imagesFolder + GetBaseImagePath();
				fileSource = imagesFolder + src;
				if (File.Exists(fileSource))
				{
					return true;
				}
			}

			fileSource = instanceBasePath + GetBaseImagePath();
			fileSource = fileSource + src;
			return true;
		}
		/// <summary>
		/// For each node matched by xpath, replaces a non-empty attribute value (an image path)
		/// with the qualified name of the Image from CreateImage. Any exception, including one from
		/// a missing attribute, is caught per node, so that node keeps its old value and the loop
		/// goes on.
		/// </summary>
		public void ConvertImagesToReference(XmlElement documentElement, String xpath, String attribute)
		{
			foreach (XmlNode image in documentElement.SelectNodes(xpath))
			{
				try
				{
					if (image.Attributes[attribute].Value != "")
						image.Attributes[attribute].Value = CreateImage((KBModel)currentModel, image.Attributes[attribute].Value).QualifiedName.ToString();
				}
				catch (Exception) { }
			}
		}

		#endregion

		#region Methods Related to Actions


		/// <summary>
		/// Image attributes are first turned into Image qualified names and only then passed to
		/// ConvertPropertyToReference with ObjClass.Image.
		/// </summary>
		public void ConvertActions(XmlDocument instanceFile)
		{
			ConvertElementParentRename(instanceFile.DocumentElement, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");
			ConvertPropertyToReference(instanceFile.DocumentElement, "//actions/action", "gxobject", Guid.Empty);
			ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "image");
			ConvertPropertyToReference(instanceFile.DocumentElement, "//actions/action", "image", ObjClass.Image);
			ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage");
			ConvertPropertyToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage", ObjClass.Image);

			// Parameters are renamed bottom-up: name becomes value, parameter becomes argument,
			// and only then parameters becomes arguments, because the earlier XPaths still contain
			// the old parent name.
			ConvertParameterNameAttribute(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name");
			ConvertElementAttributeRename(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name", "value");
			ConvertElementNameRename(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "argument");
			ConvertElementNameRename(instanceFile.DocumentElement, "//actions/action/parameters", "arguments");

			// Combo actions get their gxobject reference while still named action; after the
			// rename to actionInCombo, later steps must select them by the new name.
			ConvertPropertyToReference(instanceFile.DocumentElement, "//actions/comboAction/action", "gxobject", Guid.Empty);
			ConvertElementNameRename(instanceFile.DocumentElement, "//actions/comboAction/action", "actionInCombo");
			ConvertElementAttributeRename(instanceFile.DocumentElement, "//actions/action", "Layout", "layout");
			ConvertElementAttributeRename(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo", "Layout", "layout");

			ConvertParameterNameAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name");
			ConvertElementAttributeRename(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");
			ConvertElementNameRename(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
			ConvertElementNameRename(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters", "arguments");
			ConvertElementAttributeRename(instanceFile.DocumentElement, "//actions/comboAction", "Layout", "layout");

		}
		#endregion

		#region Methods Related to Form and components
		/// <summary>
		/// Moves every child selected by path under currentNode into one new formSection element
		/// appended to the parent of the first match. WebComponent entries also get a name from a
		/// per-layout counter: three Top ones become WebComponentTop, WebComponentTop1,
		/// WebComponentTop2, and any non-Top layout uses the Bottom counter the same way. Each
		/// match needs a type attribute, and each WebComponent a layout attribute. With no match,
		/// no formSection is created.
		/// </summary>
		public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, String path)
		{
			bool attachNodes = true;
			int webComponentTopCount = 0;
			int webComponentBottomCount = 0;
			XmlNode formSectionNode = null;
			ICollection<XmlNode> list = new BaseCollection<XmlNode>();
			foreach (XmlNode node in currentNode.SelectNodes(path))
			{
				if (attachNodes)
				{
					formSectionNode = node.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", node.OwnerDocument.NamespaceURI);
					attachNodes = false;
					node.ParentNode.AppendChild(formSectionNode);
				}
				if (node.Attributes["type"].Value == "WebComponent")
				{
					XmlAttribute attribute = node.OwnerDocument.CreateAttribute("name");
					node.Attributes.Append(attribute);
					if (node.Attributes["layout"].Value == "Top")
					{
						if (webComponentTopCount > 0)
							attribute.Value = "WebComponentTop" + webComponentTopCount;
						else
							attribute.Value = "WebComponentTop";
						webComponentTopCount++;
					}
					else
					{
						if (webComponentBottomCount > 0)
							attribute.Value = "WebComponentBottom" + webComponentBottomCount;
						else
							attribute.Value = "WebComponentBottom";
						webComponentBottomCount++;
					}
				}
				list.Add(node);
			}
			// Nodes are gathered first and moved only after ConvertElementParentRename has run on
			// the same path; AppendChild detaches each node from its current parent.
			ConvertElementParentRename(currentNode, path);
			foreach (var node in list)
				formSectionNode.AppendChild(node);
		}

		/// <summary>
		/// Only align values equal to &lt;default&gt; change: a Bottom layout gives Center, and any
		/// other layout gives Rigth. Elements without align are skipped, and those that have align
		/// must also have layout.
		/// </summary>
		public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
		{
			foreach (XmlElement componentSection in documentElement.SelectNodes(xpath))
			{
				if (componentSection.Attributes["align"] == null)
					continue;
				if (!componentSection.Attributes["align"].Value.Equals("<default>"))
					continue;
				if (componentSection.Attributes["layout"].Value == "Bottom")
					componentSection.Attributes["align"].Value = "Center";
				else
					componentSection.Attributes["align"].Value = "Rigth";
			}
		}
		/// <summary>
		/// Domain attributes become Domain references before being renamed to basedOn, since
		/// ConvertPropertyToReference selects them by the old name.
		/// </summary>
		public void ConvertComponentSection(XmlDocument instanceFile)
		{
			ConvertParameterNameAttribute(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name");
			ConvertElementAttributeRename(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name", "value");
			ConvertElementNameRename(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "argument");
			ConvertElementNameRename(instanceFile.DocumentElement, "//componentSection/parameters", "arguments");
			ConvertPropertyToReference(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", ObjClass.Domain);
			ConvertElementAttributeRename(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", "basedOn");
			ConvertPropertyToReference(instanceFile.DocumentElement, "//componentSection", "gxobject", Guid.Empty);
			ConvertComponentSectionAlignProperty(instanceFile.DocumentElement, "//componentSection");
			// Grouping runs separately for each selection and each tab element, so each one gets
			// its own formSection.
			foreach (XmlElement selection in instanceFile.SelectNodes("//selection"))
			{
				CreateAttributeInFormAndWebComponentInFormFromPath(selection, "componentSection");
			}
			foreach (XmlElement tab in instanceFile.SelectNodes("//tab"))
			{
				CreateAttributeInFormAndWebComponentInFormFromPath(tab, "componentSection");
			}
			// These renames select through formSection, so they must follow the grouping loops;
			// sections of other types keep the name componentSection.
			ConvertElementNameRename(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");
			ConvertElementNameRename(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
		}
		#endregion

	}
}
