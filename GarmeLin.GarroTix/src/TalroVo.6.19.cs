/*
 * Upgrades a pattern instance XML document in place. Image file references in action attributes
 * are resolved to Image objects in the model: an existing one with a matching name is reused,
 * otherwise a file found in one of several folders is imported or an image reference is created,
 * and the attribute then holds that object's fully qualified reference. ConvertActions and
 * ConvertComponentSection run fixed sequences of rename and remove steps, and their order matters
 * because later XPath expressions name elements that earlier steps produce. Component sections
 * under each selection and tab are moved into a new formSection wrapper, web components get
 * generated names, and the moved sections are then renamed by type.
 */
using System;
using System.Collections;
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
	internal class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Looks the image up by a name built from the file name without its extension, so
		/// "img/add.gif" becomes "add" before QualifyUnqualifyImageReference is applied; a new
		/// object is created only when that lookup returns null.
		/// </summary>
		private Jalnora.Genexus.Common.Objects.Image CreateImage(Jalnora.Architecture.Common.Objects.KBModel model, string src)
		{
			string nameImage;
			Jalnora.Genexus.Common.Objects.Image img;
			string fileSource;
			nameImage = QualifyUnqualifyImageReference(Path.GetFileNameWithoutExtension(src));
			img = Jalnora.Genexus.Common.Objects.Image.Get(model, nameImage);
			if (img == null)
			{
				if (GetFileSource(model, src, out fileSource))
				{
					img = ImportImage(model, fileSource);
				}
				else
				{
					img = (Jalnora.Genexus.Common.Objects.Image)GetImageReference(model, src);
				}
				// The name is set before saving so a later call with the same src finds this
				// object instead of importing it again.
				img.Name = nameImage;
				try
				{
					img.Save();
				}
				catch (Jalnora.Udm.Framework.Exceptions.EntityInvalidNameException)
				{
					// On an invalid name, GetValidName derives a replacement from the descriptor's
					// name and the save is retried once; a second failure is not caught here.
					KBObjectDescriptor descriptor = KBObjectDescriptor.Get(img.Type);
					img.Name = GetValidName(descriptor.Name, img.Name, descriptor);
					img.Save();
				}
			}
			return img;
		}

		/// <summary>
		/// Tries three candidate paths in order and returns true at the first existing file: the
		/// folder of the model's file name, the IMAGE_PATH environment property plus
		/// GetBaseImagePath, and instanceBasePath plus GetBaseImagePath. Candidates are built by
		/// string concatenation, so any separators must already be present in the parts.
		/// </summary>
		private bool GetFileSource(Jalnora.Architecture.Common.Objects.KBModel model, string src, out string fileSource)
		{
			string baseImagePath;
			string baseExportFolder;
			string names = GetFileName(model);
			if (!string.IsNullOrEmpty(names))
			{
				baseExportFolder = Path.GetDirectoryName(names);
				// When this design model property is true, the search starts one folder above the
				// export folder.
				if (((PropertiesObject)model.KB.DesignModel.Properties).GetPropertyValue<bool>("ConvertingFrom90"))
				{
					baseExportFolder = Path.Combine(baseExportFolder, "..\\");
				}
				// If neither folder check finds the file, a path under the instance base path is
				// tried, and false is returned when no file exists there, so CreateImage falls
				// back to an image reference.
				fileSource = baseExportFolder + src;
				if (File.Exists(fileSource))
				{
					return true;
				}
			}
			baseImagePath = ((PropertiesObject)model.Environment.Properties).GetPropertyValue<string>("IMAGE_PATH");
			if (baseImagePath != null)
			{
				baseImagePath = baseImagePath + this.GetBaseImagePath();
				fileSource = baseImagePath + src;
				if (File.Exists(fileSource))
				{
					return true;
				}
			}
			fileSource = this.instanceBasePath + this.GetBaseImagePath();
			fileSource = fileSource + src;
			return File.Exists(fileSource);
		}

		/// <summary>
		/// Each matched node with a non-empty attribute gets the reference string of the image that
		/// CreateImage finds or creates. Any exception on a node, such as a missing attribute or a
		/// failed import, leaves that node unchanged, and the loop moves on to the next node.
		/// </summary>
		public void ConvertImagesToReference(System.Xml.XmlElement documentElement, string xpath, string attribute)
		{
			IEnumerator enumerator = documentElement.SelectNodes(xpath).GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					XmlNode currentNode = (XmlNode)enumerator.Current;
					try
					{
						if (currentNode.Attributes[attribute].InnerText != "")
						{
							currentNode.Attributes[attribute].InnerText = this.CreateImage(this.currentModel, currentNode.Attributes[attribute].InnerText).GetFullyQualifiedReference().ToString();
						}
					}
					catch (Exception)
					{
					}
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
					disposable.Dispose();
			}
		}

		public void ConvertActions(XmlDocument instanceFile)
		{
			// Print and Excel actions are removed first, so no images are created for them.
			RemoveNode(instanceFile.DocumentElement, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");
			RemoveStringAttributes(instanceFile.DocumentElement, "//actions/action", "gxobject", Guid.Empty);
			// Images are converted before RemoveStringAttributes runs on the same attribute with
			// ObjClass.Image.
			ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "image");
			RemoveStringAttributes(instanceFile.DocumentElement, "//actions/action", "image", ObjClass.Image);
			ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage");
			RemoveStringAttributes(instanceFile.DocumentElement, "//actions/action", "disabledImage", ObjClass.Image);

			// RenameArgumentElementByArgument reads the name attribute, so it must run before name
			// is renamed to value. The parameter element is renamed next, and the parameters
			// element last, because the earlier XPath expressions pass through parameters.
			RenameArgumentElementByArgument(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name");
			RenameAttribute(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name", "value");
			RenameElement(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "argument");
			RenameElement(instanceFile.DocumentElement, "//actions/action/parameters", "arguments");

			RemoveStringAttributes(instanceFile.DocumentElement, "//actions/comboAction/action", "gxobject", Guid.Empty);
			// Combo actions are renamed to actionInCombo here, and the following steps address
			// them by that new name.
			RenameElement(instanceFile.DocumentElement, "//actions/comboAction/action", "actionInCombo");
			RenameAttribute(instanceFile.DocumentElement, "//actions/action", "Layout", "layout");
			RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo", "Layout", "layout");
			RenameArgumentElementByArgument(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name");
			RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");
			RenameElement(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
			RenameElement(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters", "arguments");
			RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction", "Layout", "layout");
		}

		/// <summary>
		/// Builds the list of matching children first. On the first match it creates a formSection
		/// and appends it to that node's parent, which is currentNode for a relative path. Each web
		/// component is named by its layout: Top ones become "WebComponentTop", "WebComponentTop1",
		/// "WebComponentTop2" and so on, while all other layouts use the same scheme with
		/// "WebComponentBottom". When nothing matches, no wrapper is created.
		/// </summary>
		public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
		{
			bool topOrWebComponent = true;
			int verticalSectionCount = 0;
			int horizontalSectionCount = 0;
			XmlNode parentMainSectionNode = null;
			Jalnora.Common.Collections.IBaseCollection<System.Xml.XmlNode> formChildNodes = new Jalnora.Common.Collections.BaseCollection<System.Xml.XmlNode>();
			var nodeIterator = currentNode.SelectNodes(path).GetEnumerator();
			try
			{
				while (nodeIterator.MoveNext())
				{
					var parentFormSection = (XmlNode)nodeIterator.Current;
					if (topOrWebComponent)
					{
						parentMainSectionNode = parentFormSection.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", parentFormSection.OwnerDocument.NamespaceURI);
						topOrWebComponent = false;
						parentFormSection.ParentNode.AppendChild(parentMainSectionNode);
					}

					if (parentFormSection.Attributes["type"].Value == "WebComponent")
					{
						var attribVertical = parentFormSection.OwnerDocument.CreateAttribute("name");
						parentFormSection.Attributes.Append(attribVertical);
						if (parentFormSection.Attributes["layout"].Value == "Top")
						{
							parentFormSection.Attributes["name"].InnerText = "WebComponentTop" + (verticalSectionCount > 0 ? verticalSectionCount.ToString() : "");
							verticalSectionCount++;
						}
						else
						{
							parentFormSection.Attributes["name"].InnerText = "WebComponentBottom" + (horizontalSectionCount > 0 ? horizontalSectionCount.ToString() : "");
							horizontalSectionCount++;
						}
					}

					formChildNodes.Add(parentFormSection);
				}
			}
			finally
			{
				IDisposable disposable = nodeIterator as IDisposable;
				if (disposable != null)
					disposable.Dispose();
			}
			// The originals are removed and then appended to the wrapper, so they move rather than
			// being copied and keep their document order. The document is changed only after the
			// XPath results have been fully enumerated.
			RemoveNode(currentNode, path);
			foreach (var node in formChildNodes)
			{
				parentMainSectionNode.AppendChild(node);
			}
		}

		/// <summary>
		/// Only an align attribute whose value is "&lt;default&gt;" is replaced. A Bottom layout
		/// becomes "Center", and every other layout gets the second literal. Elements without align
		/// are skipped.
		/// </summary>
		public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
		{
			IEnumerator enumerator = documentElement.SelectNodes(xpath).GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					XmlElement elementNode = (XmlElement)enumerator.Current;
					if(elementNode.Attributes["align"] == null)
						continue;
					if (elementNode.Attributes["align"].InnerText != "<default>")
						continue;
					if (elementNode.Attributes["layout"].InnerText == "Bottom")
						elementNode.Attributes["align"].InnerText = "Center";
					else
						elementNode.Attributes["align"].InnerText = "Rigth";
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
					disposable.Dispose();
			}
		}

		public void ConvertComponentSection(XmlDocument instanceFile)
		{
			// Argument renames come first, then domain becomes basedOn and the align defaults are
			// resolved, all before the sections are moved into wrappers.
			RenameArgumentElementByArgument(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name");
			RenameAttribute(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name", "value");
			RenameElement(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "argument");
			RenameElement(instanceFile.DocumentElement, "//componentSection/parameters", "arguments");
			RemoveStringAttributes(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", ObjClass.Domain);
			RenameAttribute(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", "basedOn");
			RemoveStringAttributes(instanceFile.DocumentElement, "//componentSection", "gxobject", Guid.Empty);
			ConvertComponentSectionAlignProperty(instanceFile.DocumentElement, "//componentSection");
			// Each selection, and each tab below, is processed separately, so each one gets its
			// own formSection.
			var selectNodes = instanceFile.SelectNodes("//selection").GetEnumerator();
			try
			{
				while (selectNodes.MoveNext())
				{
					var node = (XmlElement)selectNodes.Current;
					CreateAttributeInFormAndWebComponentInFormFromPath(node, "componentSection");
				}
			}
			finally
			{
				IDisposable disposable = selectNodes as IDisposable;
				if (disposable != null)
					disposable.Dispose();
			}
			var tabSectionList = instanceFile.SelectNodes("//tab").GetEnumerator();
			try
			{
				while (tabSectionList.MoveNext())
				{
					var node = (XmlElement)tabSectionList.Current;
					CreateAttributeInFormAndWebComponentInFormFromPath(node, "componentSection");
				}
			}
			finally
			{
				IDisposable disposable = tabSectionList as IDisposable;
				if (disposable != null)
					disposable.Dispose();
			}
			// Only sections under a formSection are renamed by type, so a componentSection that is
			// not wrapped keeps its name.
			RenameElement(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");
			RenameElement(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
		}
	}
}
