/*
 * Rewrites an XML pattern instance in place so that its actions and component sections take a new
 * shape. Image paths in action attributes become the names of knowledge-base Image objects:
 * ConvertImagesToReference calls CreateImage, which reuses an Image with the same valid name or
 * builds one from the path that GetFileSource resolves. ConvertComponentSection sets default
 * alignments, then moves each selection's and tab's componentSection children into a new
 * formSection, and finally renames them by their type. The reference, rename and delete helpers
 * are inherited from PatternImportHelper.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Extensions;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Packages.Patterns.Custom;
using System.Windows.Forms;
using System.Xml;
using Artech.Common.Collections;
using Artech.Common.Helpers.Structure;
using Artech.Architecture.Common.Helpers;
using Artech.Packages.Patterns;
using Artech.Genexus.Common.Objects;
using GarmeLin.K2B.Common.Custom;
using Artech.Common.Framework.Commands;
using Artech.Architecture.Common.Diagnostics;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Helpers.PropertiesSerializer;
using Artech.Architecture.UI.Framework.Items;
using Artech.Architecture.Common.Services;
using Artech.Common.Properties.Attributes;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts;
using LanviRa.FileSystemUtilities;
using System.IO;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Exceptions;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Parts;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Library;
using SELDAZO.Packages.Editors.UI.Extensions;
using GarmeLin.K2B.Common;
using Artech.Common.Helpers.Types;
using Artech.Genexus.Common.Types;
using System.Runtime.CompilerServices;

namespace GarmeLin.GarroTix
{
    internal class TalroVo : PatternImportHelper
    {
		/// <summary>
		/// Looks up an Image by the sanitized file stem of src and returns it if it exists.
		/// Otherwise it creates one from the resolved file or from the URL, names it, and saves it.
		/// If the name is rejected, it derives a descriptor-based name and saves once more; a
		/// second failure propagates to the caller.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Image CreateImage(KBModel model, string src)
		{
			string imageName = NameHelper.MakeValidName(Path.GetFileNameWithoutExtension(src));
			Image image = Image.Get(model, imageName);
			if (image != null)
				return image;

			string fileSource;
			if (GetFileSource(model, src, out fileSource))
				image = ImageHelper.CreateFromFile(model, fileSource);
			else
				image = ImageHelper.CreateFromUrl(model, src);

			image.Name = imageName;
			try
			{
				image.Save();
			}
			catch (EntityInvalidNameException)
			{
				KBObjectDescriptor descriptor = KBObjectDescriptor.Get(image.Type);
				image.Name = NameHelper.MakeValidName(descriptor.Name, image.Name, descriptor);
				image.Save();
			}
			return image;
		}

		/// <summary>
		/// Tries the candidates in order: the knowledge base folder, then the IMAGE_PATH setting,
		/// then instanceBasePath. The last path is returned without an existence check. For
		/// example, a KB at "D:\Kb\kb.file" that is converting from 9.0, with src "img\a.png",
		/// gives "D:\Kb\..\img\a.png".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool GetFileSource(KBModel model, string src, out string fileSource)
		{
			string kbLocation = model.KB.Location;
			if (!string.IsNullOrEmpty(kbLocation))
			{
				string basePath = Path.GetDirectoryName(kbLocation);
				if (model.KB.DesignModel.Properties.GetPropertyValue<bool>("ConvertingFrom90"))
					basePath = Path.Combine(basePath, "..\\");
				fileSource = Path.Combine(basePath, src);
				if (File.Exists(fileSource))
					return true;
			}

			string configImagePath = model.KB.Properties.GetPropertyValue<string>("IMAGE_PATH");
			if (configImagePath != null)
			{
				configImagePath = Path.Combine(configImagePath, GetBaseImagePath());
				fileSource = Path.Combine(configImagePath, src);
				if (File.Exists(fileSource))
					return true;
			}

			fileSource = Path.Combine(instanceBasePath, GetBaseImagePath());
			fileSource = Path.Combine(fileSource, src);
			return true;
		}

		/// <summary>
		/// Empty values are skipped. Any exception is swallowed, including a missing attribute or a
		/// failed image creation, and the attribute is left as it was.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertImagesToReference(XmlElement documentElement, string xpath, string attribute)
		{
			foreach (XmlNode xmlNode in documentElement.SelectNodes(xpath))
			{
				try
				{
					if (xmlNode.Attributes[attribute].Value != "")
					{
						xmlNode.Attributes[attribute].Value = CreateImage((KBModel)currentModel, xmlNode.Attributes[attribute].Value).Name;
					}
				}
				catch (Exception) { }
			}
		}

		/// <summary>
		/// Order matters here. Images are replaced by Image names before those names are converted
		/// to object references. Parameter names are converted before "name" is renamed to "value".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertActions(XmlDocument instanceFile)
        {
			XmlElement root = instanceFile.DocumentElement;

			DeleteNodes(root, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");

			ConvertObjectsToReference(root, "//actions/action", "gxobject", Guid.Empty);
			ConvertImagesToReference(root, "//actions/action", "image");
			ConvertObjectsToReference(root, "//actions/action", "image", Jalnora.Genexus.Common.ObjClass.Image);
			ConvertImagesToReference(root, "//actions/action", "disabledImage");
			ConvertObjectsToReference(root, "//actions/action", "disabledImage", Jalnora.Genexus.Common.ObjClass.Image);

			ConvertAttributesToReference(root, "//actions/action/parameters/parameter", "name");
			RenameAttribute(root, "//actions/action/parameters/parameter", "name", "value");
			RenameNodes(root, "//actions/action/parameters/parameter", "argument");
			RenameNodes(root, "//actions/action/parameters", "arguments");

			ConvertObjectsToReference(root, "//actions/comboAction/action", "gxobject", Guid.Empty);
			// Combo actions are renamed first, so the Layout rename on "//actions/action" below no
			// longer matches them. They get their own rename on the actionInCombo path.
			RenameNodes(root, "//actions/comboAction/action", "actionInCombo");
			RenameAttribute(root, "//actions/action", "Layout", "layout");
			RenameAttribute(root, "//actions/comboAction/actionInCombo", "Layout", "layout");

			ConvertAttributesToReference(root, "//actions/comboAction/actionInCombo/parameters/parameter", "name");
			RenameAttribute(root, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");
			RenameNodes(root, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
			RenameNodes(root, "//actions/comboAction/actionInCombo/parameters", "arguments");
			RenameAttribute(root, "//actions/comboAction", "Layout", "layout");
		}

		/// <summary>
		/// Collects the nodes that match path under currentNode, deletes them, and appends the
		/// collected nodes to one new formSection. That section is added to the parent of the first
		/// match. If nothing matches, no formSection is created.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
		{
			bool first = true;
			int topCount = 0;
			int bottomCount = 0;
			XmlNode formSection = null;
			ICollection<XmlNode> nodes = new BaseCollection<XmlNode>();

			foreach (XmlNode node in currentNode.SelectNodes(path))
			{
				if (first)
				{
					formSection = node.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", node.OwnerDocument.NamespaceURI);
					first = false;
					node.ParentNode.AppendChild(formSection);
				}

				// Each matched node needs a "type" attribute, and a WebComponent also needs
				// "layout". Names are numbered per side: WebComponentTop, WebComponentTop1,
				// WebComponentTop2. Any layout other than "Top" counts as bottom.
				if (node.Attributes["type"].Value == "WebComponent")
				{
					XmlAttribute nameAttribute = node.OwnerDocument.CreateAttribute("name");
					node.Attributes.Append(nameAttribute);
					if (node.Attributes["layout"].Value == "Top")
					{
						node.Attributes["name"].Value = string.Concat("WebComponentTop", topCount > 0 ? topCount.ToString() : "");
						topCount++;
					}
					else
					{
						node.Attributes["name"].Value = string.Concat("WebComponentBottom", bottomCount > 0 ? bottomCount.ToString() : "");
						bottomCount++;
					}
				}

				nodes.Add(node);
			}

			DeleteNodes(currentNode, path);

			foreach (XmlNode tempNode in nodes)
			{
				formSection.AppendChild(tempNode);
			}
		}

		/// <summary>
		/// Only an align of "&lt;default&gt;" is changed: a Bottom layout becomes Center, and every
		/// other layout becomes Right. Nodes without align are skipped, but a default align
		/// requires a layout attribute.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
        {
			foreach (XmlElement xmlNode in documentElement.SelectNodes(xpath))
			{
				if (xmlNode.Attributes["align"] == null)
					continue;
				if (xmlNode.Attributes["align"].Value != "<default>")
					continue;

				if (xmlNode.Attributes["layout"].Value == "Bottom")
					xmlNode.Attributes["align"].Value = "Center";
				else
					xmlNode.Attributes["align"].Value = "Right";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertComponentSection(XmlDocument instanceFile)
        {
			XmlElement root = instanceFile.DocumentElement;

			ConvertAttributesToReference(root, "//componentSection/parameters/parameter", "name");
			RenameAttribute(root, "//componentSection/parameters/parameter", "name", "value");
			RenameNodes(root, "//componentSection/parameters/parameter", "argument");
			RenameNodes(root, "//componentSection/parameters", "arguments");

			// The domain is turned into a reference before it is renamed to basedOn, so the
			// converted value moves under the new name.
			ConvertObjectsToReference(root, "//componentSection/attributes/attribute", "domain", Jalnora.Genexus.Common.ObjClass.Domain);
			RenameAttribute(root, "//componentSection/attributes/attribute", "domain", "basedOn");
			ConvertObjectsToReference(root, "//componentSection", "gxobject", Guid.Empty);

			// Runs while the nodes are still at "//componentSection", before the moves below place
			// them under formSection.
			ConvertComponentSectionAlignProperty(root, "//componentSection");

			foreach (XmlElement element in instanceFile.SelectNodes("//selection"))
			{
				CreateAttributeInFormAndWebComponentInFormFromPath(element, "componentSection");
			}
			foreach (XmlElement element in instanceFile.SelectNodes("//tab"))
			{
				CreateAttributeInFormAndWebComponentInFormFromPath(element, "componentSection");
			}

			// These renames match only nodes inside formSection, so they must follow the moves
			// above. Sections whose type is neither WebComponent, Attributes nor FreeStyleGrid
			// keep the componentSection name.
			RenameNodes(root, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");
			RenameNodes(root, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
		}
	}
}
