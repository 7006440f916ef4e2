/*
 * Converts the actions and component sections of an XML pattern instance document into a newer
 * layout, working on the XML in place. ConvertActions and ConvertComponentSection each run a fixed
 * series of helper calls (node removal, tag and attribute renames, domain conversion) over XPath
 * selections, so later steps depend on names set by earlier ones. Image attributes are swapped for
 * the names of KB Image objects, which CreateImage reuses or creates from a file path found by
 * GetFileSource. Component sections under each selection and tab are grouped into a new
 * formSection element, and each web component gets a numbered name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom.SMTool;
using Artech.Architecture.Common.Objects;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using Artech.Common.Collections;
using Artech.Architecture.Common.Objects.Properties;
using System.Xml.XPath;
using System.Collections;
using Artech.Common.Properties;
using LanviRa.Utils;
using Artech.Common;
using Artech.Architecture.Common;
using Artech.Common.Helpers.Patterns;
using Artech.Common.Helpers.Reflection;
using Artech.Udm.Framework.Exceptions;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Architecture.Common.Descriptors;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Instance conversion helper; it uses currentModel, instanceBasePath and GetBaseImagePath from
	/// PatternImportHelper.
	/// </summary>
	class TalroVo :Jalnora.Packages.Patterns.Custom.PatternImportHelper
    {
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Image CreateImage(KBModel model, string src)
        {
			// The name passed to Image.Get and to the new image is the file name of src, bounded
			// by 255 - 1, so the lookup and the created object use the same name.
			string imageName = Helper.Substring(Helper.GetFileName(src), 0, (255 - 1));
			Image image = Image.Get(model, imageName);
			// An image already in the model under this name is returned as is, so repeated
			// references to one file give one object.
			if (image != null) {
				return (image);
			}
			string imageSource;
			if (GetFileSource(model, src, out imageSource)) {
				image = CreateImageFromFile(model, imageSource);
			} else {
				image = CreateImageFromUrl(model, src);
			}
			image.Name = imageName;
			// If the KB rejects the name, the type descriptor name is put in front of it and the
			// save is tried once more. A second failure is not caught here.
			try {
				image.Save();
			} catch (EntityInvalidNameException) {
				KBObjectDescriptor typeDescriptor = KBObjectDescriptor.Get(image.Type);
				image.Name = Helper.Substring((typeDescriptor.Name + image.Name), 0, (255 - 1));
				image.Save();
			}
			return (image);
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool GetFileSource(KBModel model, string src, out string fileSource)
        {
			string docKBPath = model.Environment.DocumentFolder;
			if (!String.IsNullOrEmpty(docKBPath)) {
				// temp is built from DocumentFolder with docKBPath replaced by ".", so the
				// candidate path is relative.
				string temp = model.Environment.DocumentFolder.Replace(docKBPath, ".");
				// Instances converted from an older KB get one more parent folder ("..\") in front
				// of src.
				if (((PropertiesObject) model.KB.DesignModel.Environment.TargetLanguage).GetPropertyValue<bool>("ConvertingFrom90")) {
					temp = (temp + @"..\");
				}
				fileSource = (temp + src);
				if (File.Exists(fileSource)) {
					return (true);
				}
			}
			// Second candidate: the target language's IMAGE_PATH property plus the base image
			// path, used only when that file exists.
			string baseImagePath = ((PropertiesObject) model.Environment.TargetLanguage).GetPropertyValue<string>("IMAGE_PATH");
			if (baseImagePath != null) {
				baseImagePath = (baseImagePath + GetBaseImagePath());
				fileSource = (baseImagePath + src);
				if (File.Exists(fileSource)) {
					return (true);
				}
			}
			// Last fallback: instanceBasePath plus the base image path. It returns true without
			// checking that this file exists.
			fileSource = (instanceBasePath + GetBaseImagePath());
			fileSource = (fileSource + src);
			return (true);
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertImagesToReference(XmlElement documentElement, string xpath, string attribute)
        {
			// Each matched node with a non-empty value in the attribute gets the name of the Image
			// object for that value.
			foreach (XmlNode dom in documentElement.SelectNodes(xpath)) {
				try {
					if (dom.Attributes[attribute].Value != "") {
						dom.Attributes[attribute].Value = CreateImage(((KBModel) currentModel), dom.Attributes[attribute].Value).Name;
					}
				} catch (Exception) {
				}
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertActions(XmlDocument instanceFile)
        {
			// Print and Excel actions, in either letter case, are removed first, so none of the
			// later steps act on them.
			RemoveNodes(this, instanceFile.DocumentElement, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");
			ConvertDomain(this, instanceFile.DocumentElement, "//actions/action", "gxobject", Guid.Empty);
			// Image names are turned into Image object names before ConvertDomain runs on the same
			// attribute with ObjClass.Image.
			ConvertImagesToReference(((XmlElement) instanceFile.DocumentElement), "//actions/action", "image");
			ConvertDomain(this, instanceFile.DocumentElement, "//actions/action", "image", ObjClass.Image);
			ConvertImagesToReference(((XmlElement) instanceFile.DocumentElement), "//actions/action", "disabledImage");
			ConvertDomain(this, instanceFile.DocumentElement, "//actions/action", "disabledImage", ObjClass.Image);
			ReplaceAttribute(this, instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name");
			ReplaceAttribute(this, instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name", "value");
			ReplaceTag(this, instanceFile.DocumentElement, "//actions/action/parameters/parameter", "argument");
			ReplaceTag(this, instanceFile.DocumentElement, "//actions/action/parameters", "arguments");
			// These paths still use comboAction/action. They must run before the next line renames
			// that tag to actionInCombo, which the steps after it match on.
			ConvertDomain(this, instanceFile.DocumentElement, "//actions/comboAction/action", "gxobject", Guid.Empty);
			ReplaceTag(this, instanceFile.DocumentElement, "//actions/comboAction/action", "actionInCombo");
			ReplaceAttribute(this, instanceFile.DocumentElement, "//actions/action", "Layout", "layout");
			ReplaceAttribute(this, instanceFile.DocumentElement, "//actions/comboAction/actionInCombo", "Layout", "layout");
			ReplaceAttribute(this, instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name");
			ReplaceAttribute(this, instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");
			ReplaceTag(this, instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
			ReplaceTag(this, instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters", "arguments");
			ReplaceAttribute(this, instanceFile.DocumentElement, "//actions/comboAction", "Layout", "layout");
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
        {
			// One formSection is created per call, under the parent of the first matched node.
			// With no matches nothing is created and the document is unchanged.
			bool topWebComp = true;
			int webComponentTop = 0, webComponentBottom = 0;
			XmlNode parameters = null;
			IBaseCollection<XmlNode> webSections = new BaseCollection<XmlNode>();
			foreach (XmlNode configuration in currentNode.SelectNodes(path)) {
				if (topWebComp) {
					parameters = configuration.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", configuration.OwnerDocument.NamespaceURI);
					topWebComp = false;
					configuration.ParentNode.AppendChild(parameters);
				}
				if (configuration.Attributes["type"].Value == "WebComponent") {
					XmlAttribute nameAttr = configuration.OwnerDocument.CreateAttribute("name");
					configuration.Attributes.Append(nameAttr);
					if (configuration.Attributes["layout"].Value == "Top") {
						// Web components get numbered names by layout. The first Top one is
						// "WebComponentTop", then "WebComponentTop1", "WebComponentTop2". Any
						// layout other than "Top" counts toward the Bottom series.
						configuration.Attributes["name"].Value = ("WebComponentTop" + ((webComponentTop > 0) ? webComponentTop.ToString() : ""));
						++webComponentTop;
					} else {
						configuration.Attributes["name"].Value = ("WebComponentBottom" + ((webComponentBottom > 0) ? webComponentBottom.ToString() : ""));
						++webComponentBottom;
					}
				}
				((ICollection<XmlNode>) webSections).Add(configuration);
			}
			// The matched nodes are removed from the tree, then appended again in their original
			// order, so they end up as children of the new formSection.
			RemoveNodes(this, currentNode, path);
			foreach (XmlNode n in (IEnumerable<XmlNode>) webSections) {
				parameters.AppendChild(n);
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
        {
			// Only an align value of "<default>" is changed. Sections without align, or with any
			// other value, are skipped.
			foreach (XmlElement componentSection in documentElement.SelectNodes(xpath)) {
				if (componentSection.Attributes["align"] == null) {
					continue;
				}
				if (componentSection.Attributes["align"].Value != "<default>") {
					continue;
				}
				// For a "<default>" align, layout "Bottom" gives "Center"; every other layout
				// gives "Rigth".
				if (componentSection.Attributes["layout"].Value != "Bottom") {
					componentSection.Attributes["align"].Value = "Rigth";
					continue;
				}
				componentSection.Attributes["align"].Value = "Center";
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertComponentSection(XmlDocument instanceFile)
        {
			ReplaceAttribute(this, instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name");
			ReplaceAttribute(this, instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name", "value");
			ReplaceTag(this, instanceFile.DocumentElement, "//componentSection/parameters/parameter", "argument");
			ReplaceTag(this, instanceFile.DocumentElement, "//componentSection/parameters", "arguments");
			// ConvertDomain reads the "domain" attribute, so it has to run before the next line
			// renames that attribute to basedOn.
			ConvertDomain(this, instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", ObjClass.Domain);
			ReplaceAttribute(this, instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", "basedOn");
			ConvertDomain(this, instanceFile.DocumentElement, "//componentSection", "gxobject", Guid.Empty);
			ConvertComponentSectionAlignProperty(((XmlElement) instanceFile.DocumentElement), "//componentSection");
			// Within each selection and each tab, the child componentSection elements are grouped
			// into one formSection.
			foreach (XmlElement componentSection in instanceFile.SelectNodes("//selection")) {
				CreateAttributeInFormAndWebComponentInFormFromPath(componentSection, "componentSection");
			}
			foreach (XmlElement componentSection in instanceFile.SelectNodes("//tab")) {
				CreateAttributeInFormAndWebComponentInFormFromPath(componentSection, "componentSection");
			}
			// These renames match formSection/componentSection, which only exists after the two
			// loops above. Web components become webComponent, and Attributes or FreeStyleGrid
			// sections become attributesSection.
			ReplaceTag(this, instanceFile.DocumentElement, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");
			ReplaceTag(this, instanceFile.DocumentElement, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
		}
    }
}
