/*
 * Converts an older XML pattern instance document to a newer layout by removing, renaming and
 * rewriting elements and attributes under actions and component sections. Image attribute values
 * are replaced by the Guid of a KB Image object, which CreateImage finds or creates from a local
 * file located by GetFileSource, or else from the value read as a URL. Component sections under
 * each selection and tab are moved into a new formSection child of their parent. Only after that
 * move does the final renaming by section type take place, because those renames match paths under
 * formSection.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Xml;

using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Errors;
using Jalnora.Common.Helpers.IO;
using Jalnora.Common.Helpers.Structures;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Exceptions;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : Jalnora.Packages.Patterns.Custom.PatternImportHelper
	{
	
		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
		private Jalnora.Genexus.Common.Objects.Image CreateImage(KBModel model, String src)
		{
			// The name is the file name without folder or extension, trimmed; for example
			// "img/logo.gif" gives "logo", so sources with the same base name in different folders
			// resolve to one Image.
			string name = Path.GetFileNameWithoutExtension(src).Trim();
			Jalnora.Genexus.Common.Objects.Image destinationObject = Jalnora.Genexus.Common.Objects.Image.Get(model, name);
			// An existing Image of that name is returned as is, without looking at its file.
			if (destinationObject == null)
			{
				string fileSource;
				if (GetFileSource(model, src, out fileSource))
				{
					destinationObject = Jalnora.Genexus.Common.Objects.Image.CreateFromFile(model, fileSource);
				}
				else
				{
					destinationObject = Jalnora.Genexus.Common.Objects.Image.CreateFromUrl(model, src);
				}
				// The derived base name is assigned before the first save, so later lookups by
				// Image.Get find this object.
				destinationObject.Name = name;
				try
				{
					destinationObject.Save();
				}
				catch(EntityInvalidNameException)
				{
					// If the name is rejected, a substitution name is built from the type
					// descriptor and the save is retried once; a failure on that second save
					// propagates to the caller.
					KBObjectDescriptor namedObject = (KBObjectDescriptor)KBObjectDescriptor.Get(destinationObject.Type);
					destinationObject.Name = NamingUtility.GetValidSubstitutionName(namedObject.Description, destinationObject.Name, namedObject);
					destinationObject.Save();
				}
			}
			return destinationObject;
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private bool GetFileSource(KBModel model, string src, out string fileSource)
		{
			// Three candidate paths are tried in order: under the KB location, under IMAGE_PATH,
			// and finally under the instance base path; the first one that exists wins.
			string path = model.KB.Location;

			if (!String.IsNullOrEmpty(path))
			{
				string auxPath = path + Path.DirectorySeparatorChar;
				// When the ConvertingFrom90 property is set, the lookup goes one folder above the
				// KB location, for example "<location>\..\logo.gif".
				if (((PropertiesObject)model.KB.DesignModel.Properties).GetPropertyValue<bool>("ConvertingFrom90"))
				{
					string upperpath = "..\\";
					auxPath = auxPath + upperpath;
				}

				fileSource = auxPath + src;
				if (File.Exists(fileSource))
				{
					return true;
				}
			}

			string imagePath = ((PropertiesObject)model.KB.Properties).GetPropertyValue<string>("IMAGE_PATH");
			if (imagePath != null)
			{
				// No separators are inserted here; IMAGE_PATH, the base image path and src are
				// joined as plain strings.
				imagePath = imagePath + GetBaseImagePath();
				fileSource = imagePath + src;
				if (File.Exists(fileSource))
				{
					return true;
				}
			}

			// When neither candidate file exists, the path under the instance folder is returned
			// and reported as found only if that file exists; otherwise CreateImage takes the
			// CreateFromUrl branch.
			fileSource = instanceBasePath + GetBaseImagePath();
			fileSource = fileSource + src;
			return File.Exists(fileSource);
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		public void ConvertImagesToReference(XmlElement documentElement, String xpath, String attribute)
		{
			foreach (XmlNode node in documentElement.SelectNodes(xpath))
			{
				try
				{
					// A node without the attribute throws here and is skipped by the empty catch,
					// as is any failure in CreateImage; in both cases the node keeps its original
					// value and the loop goes on.
					if (node.Attributes[attribute].Value != "")
					{
						node.Attributes[attribute].Value = CreateImage((KBModel)this.currentModel, node.Attributes[attribute].Value).Guid.ToString();
					}
				}
				catch (Exception)
				{
				}
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		public void ConvertActions(XmlDocument instanceFile)
		{
			// Print and Excel actions are removed first, so none of the later steps touch them.
			RemoveNodes(this, instanceFile.DocumentElement, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");

			ConvertGxObject(this, instanceFile.DocumentElement, "//actions/action", "gxobject", Guid.Empty);
			// Each image attribute is replaced with a Guid by ConvertImagesToReference before
			// ConvertGxObject runs on that same attribute with the Image class.
			ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "image");
			ConvertGxObject(this, instanceFile.DocumentElement, "//actions/action", "image", Jalnora.Genexus.Common.ObjClass.Image);
			ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage");
			ConvertGxObject(this, instanceFile.DocumentElement, "//actions/action", "disabledImage", Jalnora.Genexus.Common.ObjClass.Image);
			IndexedPropertyToUntypedNameValue(this, instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name");
			RenameAttribute(this, instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name", "value");
			RenameNodes(this, instanceFile.DocumentElement, "//actions/action/parameters/parameter", "argument");
			// The parameter elements are renamed before their parent, because the parameter path
			// still names the parent "parameters".
			RenameNodes(this, instanceFile.DocumentElement, "//actions/action/parameters", "arguments");
			ConvertGxObject(this, instanceFile.DocumentElement, "//actions/comboAction/action", "gxobject", Guid.Empty);
			// After this rename, the combo steps below must address these elements as
			// actionInCombo.
			RenameNodes(this, instanceFile.DocumentElement, "//actions/comboAction/action", "actionInCombo");
			RenameAttribute(this, instanceFile.DocumentElement, "//actions/action", "Layout", "layout");
			RenameAttribute(this, instanceFile.DocumentElement, "//actions/comboAction/actionInCombo", "Layout", "layout");
			IndexedPropertyToUntypedNameValue(this, instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name");
			RenameAttribute(this, instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");
			RenameNodes(this, instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
			RenameNodes(this, instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters", "arguments");
			RenameAttribute(this, instanceFile.DocumentElement, "//actions/comboAction", "Layout", "layout");
		}

		#region ConvertComponentSection
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, String path)
		{
			// This flag makes sure only one formSection is created per call. It is appended to the
			// parent of the first matching node; if nothing matches, formSection stays null and
			// the second loop has nothing to do.
			bool doNetAdd = true;
			int top = 0;
			int bottom = 0;
			XmlNode formSection = null;
			Jalnora.Common.Collections.IBaseCollection<System.Xml.XmlNode> nodesWebComponents = new Jalnora.Common.Collections.BaseCollection<System.Xml.XmlNode>();

			foreach (XmlNode node in currentNode.SelectNodes(path))
			{
				if (doNetAdd)
				{
					formSection = node.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", node.OwnerDocument.NamespaceURI);
					doNetAdd = false;
					node.ParentNode.AppendChild(formSection);
				}

				// Every matched node must carry a type attribute, and WebComponent nodes must also
				// carry a layout attribute; there is no catch in this method.
				if (node.Attributes["type"].Value == "WebComponent")
				{
					XmlAttribute nameAttribute = node.OwnerDocument.CreateAttribute("name");
					node.Attributes.Append(nameAttribute);

					// Names are numbered per layout: the first Top becomes "WebComponentTop", the
					// next "WebComponentTop1". Any layout other than Top is counted as bottom.
					if (node.Attributes["layout"].Value == "Top")
					{
						node.Attributes["name"].Value = "WebComponentTop" + (top > 0 ? top.ToString() : "");
						top++;
					}
					else
					{
						node.Attributes["name"].Value = "WebComponentBottom" + (bottom > 0 ? bottom.ToString() : "");
						bottom++;
					}
				}
				// All matched nodes are collected for the move, not only web components.
				nodesWebComponents.Add(node);
			}
			RemoveNodes(this, currentNode, path);
			foreach(System.Xml.XmlNode nodeWebComponent in nodesWebComponents)
			{
				// Appending each collected node under formSection moves it there, after
				// RemoveNodes has run on the same path.
				formSection.AppendChild(nodeWebComponent);
			}
		}
		#endregion

		public void ConvertComponentSectionAlignProperty(XmlElement documentElement, String xpath)
		{
			foreach (XmlElement node in documentElement.SelectNodes(xpath))
			{
				// Sections without align are left alone. A "<default>" value becomes Center for
				// Bottom layout and Right otherwise, while explicit values are kept.
				if (node.Attributes["align"] == null)
				{
					continue;
				}
				if (node.Attributes["align"].Value == "<default>")
				{
					if (node.Attributes["layout"].Value == "Bottom")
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

		public void ConvertComponentSection(XmlDocument instanceFile)
		{
			IndexedPropertyToUntypedNameValue(this, instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name");
			RenameAttribute(this, instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name", "value");
			RenameNodes(this, instanceFile.DocumentElement, "//componentSection/parameters/parameter", "argument");
			RenameNodes(this, instanceFile.DocumentElement, "//componentSection/parameters", "arguments");
			// The domain reference is converted while it is still named domain, and only then
			// renamed to basedOn.
			ConvertGxObject(this, instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", Jalnora.Genexus.Common.ObjClass.Domain); // convertTo Basedon
			RenameAttribute(this, instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", "basedOn");
			ConvertGxObject(this, instanceFile.DocumentElement, "//componentSection", "gxobject", Guid.Empty);

			// Alignment is fixed while sections are still reachable as //componentSection, before
			// they are moved.
			ConvertComponentSectionAlignProperty((XmlElement)instanceFile.DocumentElement, "//componentSection");

			foreach (XmlElement xmlElement in instanceFile.SelectNodes("//selection"))
			{
				CreateAttributeInFormAndWebComponentInFormFromPath(xmlElement, "componentSection");
			}

			foreach (XmlElement xmlElement in instanceFile.SelectNodes("//tab"))
			{
				CreateAttributeInFormAndWebComponentInFormFromPath(xmlElement, "componentSection");
			}

			// Change componentSection type
			RenameNodes(this, instanceFile.DocumentElement, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");
			// Only sections moved under a formSection match, so a componentSection outside any
			// selection or tab keeps its name. Both Attributes and FreeStyleGrid sections become
			// attributesSection.
			RenameNodes(this, instanceFile.DocumentElement, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
		}
	}

}
