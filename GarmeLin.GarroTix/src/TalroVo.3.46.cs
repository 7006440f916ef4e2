/*
 * Converts imported pattern instance XML into the current format, working on an XmlDocument or a
 * single node in place through the helpers inherited from PatternImportHelper. Most methods
 * rewrite one kind of element in a fixed sequence. They copy or rename properties, turn plain
 * names into references to knowledge base objects such as domains, attributes and web panels, and
 * add derived attributes. PostConversionConvertLink checks link targets against the current model
 * after conversion. ConvertImagesToReference resolves image paths to image objects in the model
 * and creates and saves any that do not exist yet.
 */
using System;
using System.IO;
using System.Xml;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using System.Linq;
using Artech.Udm.Framework.Exceptions;
using Artech.Architecture.Common.Objects.Properties;
using Artech.Common.Properties;
using Artech.Architecture.Common.Helpers;

namespace GarmeLin.GarroTix
{
	//< Custom import
	internal class TalroVo: PatternImportHelper
	{
		#region Public Methods

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void AddStandardMode(XmlNode modesNode, string mode, bool hasMode, string condition)
		{
			XmlAttribute add;
			XmlAttribute modifyCondition;
			add = modesNode.OwnerDocument.CreateAttribute(mode);
			add.Value = !hasMode ? "False" : "<default>";
			modesNode.Attributes.Append(add);
			if (condition != string.Empty)
			{
				modifyCondition = modesNode.OwnerDocument.CreateAttribute(mode + "Condition");
				modifyCondition.Value = condition;
				modesNode.Attributes.Append(modifyCondition);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertLink(XmlDocument instanceFile)
		{
			// The parameter-level calls run before the call on the parameters element itself,
			// because their XPath goes through that element.
			ConvertAttributeProperty(instanceFile.DocumentElement, "//link/parameters/parameter", "name");
			SetAttributeValue(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");
			ConvertNodeProperty(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");
			ConvertNodeProperty(instanceFile.DocumentElement, "//link/parameters", "arguments");
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void PostConversionConvertLink(XmlDocument instanceFile)
		{
			string warnMsg;
			// Each link's webpanel value is passed through ConvertName and prefixed with "H"
			// before being looked up as a WebPanel in currentModel.
			foreach (XmlElement linkxmlnode in instanceFile.SelectNodes("//link"))
			{
				if (currentModel.Objects.Get(ObjClass.WebPanel, new QualifiedName(string.Concat("H", ConvertName(linkxmlnode.Attributes["webpanel"].Value.ToString())))) == null)
				{
					warnMsg = string.Concat("Link to web panel ", linkxmlnode.Attributes["webpanel"].Value.ToString(), " doesn´t exist in Knowledge Base. Fix object name in converted instance");
					LogWarning(warnMsg);
					LogInstanceError(linkxmlnode.FirstChild.FirstChild.FirstChild, warnMsg);
					linkxmlnode.Attributes["webpanel"].Value = _dummyWebPanelObject.ToString();
				}
				UpdateReferences(linkxmlnode, "webpanel", ObjClass.WebPanel);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
		{
			// The same three steps repeat for selection, view and tab parameters. First the domain
			// is moved to basedOn, then basedOn becomes a Domain reference, and then the name
			// property is converted.
			SetAttributeValue(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");
			SetAttributeValueToAttributesObjectRef(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", ObjClass.Domain);
			ConvertAttributeProperty(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");
			SetAttributeValue(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");
			SetAttributeValueToAttributesObjectRef(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", ObjClass.Domain);
			ConvertAttributeProperty(instanceFile.DocumentElement, "//view/parameters/parameter", "name");
			SetAttributeValue(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
			SetAttributeValueToAttributesObjectRef(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", ObjClass.Domain);
			ConvertAttributeProperty(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertAttributesAndVariables(XmlDocument instanceFile)
		{
			// Attribute domains become Domain references first. Nodes whose name starts with "&"
			// are then handed to ConvertNodeProperty as variables.
			SetAttributeValue(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");
			SetAttributeValueToAttributesObjectRef(instanceFile.DocumentElement, "//attribute", "basedOn", ObjClass.Domain);
			ConvertNodeProperty(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");
			// Strips one leading "&" from each variable name, so "&Count" becomes "Count". A
			// non-empty value is copied into a new onLoadValue attribute, while a missing or empty
			// value adds nothing.
			foreach (XmlNode variable in instanceFile.DocumentElement.SelectNodes("//attributes/variable"))
			{
				if (variable.Attributes["name"].Value.StartsWith("&"))
					variable.Attributes["name"].Value = variable.Attributes["name"].Value.Substring(1);
				if (variable.Attributes["value"] == null)
					continue;
				if (string.IsNullOrEmpty(variable.Attributes["value"].Value))
					continue;
				XmlAttribute variableValueProperty = variable.OwnerDocument.CreateAttribute("onLoadValue");
				variableValueProperty.Value = variable.Attributes["value"].Value;
				variable.Attributes.Append(variableValueProperty);
			}
			// Only after the variable pass are the names of //attribute nodes turned into
			// Attribute object references. The basedOn of the variables is then fixed from their
			// names.
			SetAttributeValue(instanceFile.DocumentElement, "//attribute", "name", "attribute");
			SetAttributeValueToAttributesObjectRef(instanceFile.DocumentElement, "//attribute", "attribute", ObjClass.Attribute);
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertOrderAttributes(XmlDocument instanceFile)
		{
			// Order attributes get their name turned into an Attribute reference before the node
			// itself is converted under //order.
			SetAttributeValue(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");
			SetAttributeValueToAttributesObjectRef(instanceFile.DocumentElement, "//orderAttribute", "attribute", ObjClass.Attribute);
			ConvertNodeProperty(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertFilters(XmlDocument instanceFile)
		{
			// Every filterAttribute node must carry saveState, name and Enable attributes, because
			// each one is read without a null check.
			foreach (XmlNode filter in instanceFile.DocumentElement.SelectNodes("//filterAttribute"))
			{
				XmlAttribute readOnlyProperty;
				if (filter.Attributes["saveState"].Value.Equals("<default>"))
					filter.Attributes["saveState"].Value = "True";
				if (filter.Attributes["saveState"].Value.Equals("<defautl>"))
					filter.Attributes["saveState"].Value = "True";
				filter.Attributes["name"].Value = ConvertName(filter.Attributes["name"].Value);
				// An Enable value equal to "false", ignoring case, adds readOnly="True". Any other
				// value leaves the filter editable.
				if (filter.Attributes["Enable"].Value.ToLower().Equals("false"))
				{
					readOnlyProperty = filter.OwnerDocument.CreateAttribute("readOnly");
					readOnlyProperty.Value = "True";
					filter.Attributes.Append(readOnlyProperty);
				}
				// Control info is converted per filter before the domain, basedOn and attributes
				// conversions below run on all filters at once.
				ConvertFilterControlInfo(filter);
			}
			SetAttributeValue(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");
			SetAttributeValueToAttributesObjectRef(instanceFile.DocumentElement, "//filterAttribute", "basedOn", ObjClass.Domain);
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");
			ConvertNodeProperty(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
		{
			XmlElement filterControlInfo;
			// Only the first controlInfo child is handled. Its itemValues attribute is renamed
			// first, because the next UpdateReferences call reads itemValue.
			if (filterAttributeNode.SelectSingleNode("controlInfo") != null)
			{
				filterControlInfo = (XmlElement)filterAttributeNode.SelectSingleNode("controlInfo");
				RenameAttribute(filterControlInfo, "itemValues", "itemValue");
				UpdateReferences(filterControlInfo, "itemValue", ObjClass.Attribute);
				UpdateReferences(filterControlInfo, "itemDescription", ObjClass.Attribute);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private Image CreateImage(KBModel model, string src)
		{
			string name;
			Image image;
			string fileSource;
			// The image is looked up by file name without extension, so "img/logo.png" is looked
			// up as "logo". An existing image is returned unchanged.
			name = Path.GetFileNameWithoutExtension(src);
			image = (Image)model.Images.Get(name);
			if (image == null)
			{
				if (GetFileSource(model, src, out fileSource))
					image = (Image)model.Objects.Get(fileSource);
				else
					image = (Image)model.Images.Get(src);
				// A new image is stored under that name and saved. If the name is rejected with
				// EntityInvalidNameException, it is stored again under the name from
				// GetImageValidName and saved a second time.
				image.StoreInRepository(name);
				try
				{
					image.Save();
				}
				catch (EntityInvalidNameException)
				{
					KBObjectDescriptor imageName = image.Descriptor;
					image.StoreInRepository(GetImageValidName(model, image, imageName));
					image.Save();
				}
			}
			return image;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool GetFileSource(KBModel model, string src, out string fileSource)
		{
			string exportPath;
			string imagePath;
			string basePath;
			// Tries three locations in turn. The first is the KB location, plus a parent-directory
			// segment when ConvertingFrom90 is set. The second is IMAGE_PATH plus
			// GetBaseImagePath. The first two are used only if the file exists there.
			exportPath = model.KB.Location;
			if (!string.IsNullOrEmpty(exportPath))
			{
				basePath = Path.GetFullPath(exportPath);
				if (model.GetPropertyValue<bool>("ConvertingFrom90"))
					basePath += "..\\";
				fileSource = basePath + src;
				if (File.Exists(fileSource))
					return true;
			}
			imagePath = model.GetPropertyValue<string>("IMAGE_PATH");
			if (imagePath != null)
			{
				imagePath += GetBaseImagePath();
				fileSource = imagePath + src;
				if (File.Exists(fileSource))
					return true;
			}
			// The last fallback, instanceBasePath plus GetBaseImagePath plus src, is returned
			// without an existence check. Every path through this method therefore returns true.
			fileSource = instanceBasePath + GetBaseImagePath();
			fileSource += src;
			return true;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertImagesToReference(XmlElement documentElement, string xpath, string attribute)
		{
			foreach (XmlNode image in documentElement.SelectNodes(xpath))
			{
				// If creating the image throws, the exception is swallowed. That node keeps its
				// original value and the loop moves on to the next node. Empty values are skipped,
				// and every other value is replaced by the image's string form.
				try
				{
					if (image.Attributes[attribute].Value != "")
					{
						image.Attributes[attribute].Value = CreateImage((KBModel)currentModel, image.Attributes[attribute].Value).ToString();
					}
				}
				catch (Exception)
				{
				}
			}
		}
		#endregion
	}
}
