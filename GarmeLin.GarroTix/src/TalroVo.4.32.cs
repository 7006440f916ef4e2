/*
 * Converts pattern instance XML into a newer element and attribute layout, and resolves names in
 * it to objects of the current model. Each public Convert method rewrites one kind of node in
 * place on the same XmlDocument. It does this through inherited helpers and inherited state:
 * currentModel, instanceBasePath and _dummyWebPanelObject. PostConversionConvertLink checks each
 * link's web panel against the model and swaps in the dummy object when it is not found. Image
 * values go through CreateImage, which reuses an image of the same name or creates and saves a new
 * one; GetFileSource picks the file location it loads from.
 */
namespace GarmeLin.GarroTix
{
	using System;
	using System.IO;
	using System.Xml;

	using Artech.Architecture.Common.Categories;
	using Artech.Architecture.Common.Descriptors;
	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.Common.Properties;
	using Artech.Architecture.Common.Services;
	using Artech.Architecture.Language.Services;
	using Artech.Architecture.UI.Framework.Services;
	using Artech.Common.Diagnostics;
	using Artech.Common.Framework.Commands;
	using Artech.Common.Properties;
	using Artech.Common.Services;
	using Artech.Common.Util;
	using Artech.Common.Framework.IO;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Parts;
	using Artech.Packages.Patterns.Custom;
	using GarmeLin.WorkWithDevices;
	using Artech.Common.Helpers.Patterns;
	using Artech.Packages.Patterns;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.WebPanelBuilderGen;
	using Artech.Udm.Framework.Exceptions;
	using LanviRa.Resources.General;
	using GarmeLin.K2B.Common.Language.Conventions;

	/// <summary>
	/// Groups the per-feature conversion steps that run over one instance document; every method
	/// works on nodes handed to it and keeps no state of its own.
	/// </summary>
	internal class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Adds the attribute named by mode to modesNode, set to "&lt;default&gt;" when hasMode is
		/// true and "False" otherwise. For example, mode "Insert" with condition "X&gt;0" yields
		/// Insert="&lt;default&gt;" and InsertCondition="X&gt;0"; an empty condition adds no
		/// condition attribute.
		/// </summary>
		public void AddStandardMode(XmlNode modesNode, string mode, bool hasMode, string condition)
		{
			XmlAttribute switchAsProtected = modesNode.OwnerDocument.CreateAttribute(mode);
			if (hasMode)
			{
				switchAsProtected.Value = "<default>";
			}
			else
			{
				switchAsProtected.Value = "False";
			}
			modesNode.Attributes.Append(switchAsProtected);
			if (condition != string.Empty)
			{
				XmlAttribute conditionAsProtected = modesNode.OwnerDocument.CreateAttribute(mode + "Condition");
				conditionAsProtected.Value = condition;
				modesNode.Attributes.Append(conditionAsProtected);
			}
		}

		public void ConvertLink(XmlDocument instanceFile)
		{
			// The attribute-level calls run first and the element renames run last, so the earlier
			// XPath selections, which name parameter elements, still find them.
			ReplaceAtribute(instanceFile.DocumentElement, "//link/parameters/parameter", "name");
			ReplaceAtribute(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");
			ReplaceElement(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");
			ReplaceElement(instanceFile.DocumentElement, "//link/parameters", "arguments");
		}

		public void PostConversionConvertLink(XmlDocument instanceFile)
		{
			string warnMsj;
			// Every link element must carry a webpanel attribute, or the lookup throws.
			foreach (XmlElement linkEl in instanceFile.SelectNodes("//link"))
			{
				// Looks up a web panel whose name is "H" followed by the namespace form of the
				// link's webpanel value.
				if (currentModel.GetObject(ObjClass.WebPanel, new QualifiedName("H" + Reference2NameSpace(linkEl.Attributes["webpanel"].Value))) == null)
				{
					warnMsj = "Link to web panel " + linkEl.Attributes["webpanel"].Value + " doesn´t exist in Knowledge Base. Fix object name in converted instance";
					LogWarning(warnMsj);
					// The error is logged against the link's great-grandparent node, so the
					// message lands on the enclosing instance element.
					LogInstanceError(linkEl.ParentNode.ParentNode.ParentNode, warnMsj);
					// The link is pointed at the dummy web panel, so the ConvertReference call
					// below still runs for links whose target is not found.
					linkEl.Attributes["webpanel"].Value = _dummyWebPanelObject.ToString();
				}
				ConvertReference(linkEl, "webpanel", ObjClass.WebPanel);
			}
		}

		public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
		{
			// Each of the selection, view and tab parameter sets goes through the same three
			// steps: domain to basedOn, basedOn as a Domain reference, then name.
			ReplaceAtribute(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");
			ReplaceElement(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", ObjClass.Domain);
			ReplaceAtribute(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");
			ReplaceAtribute(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");
			ReplaceElement(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", ObjClass.Domain);
			ReplaceAtribute(instanceFile.DocumentElement, "//view/parameters/parameter", "name");
			ReplaceAtribute(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
			ReplaceElement(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", ObjClass.Domain);
			ReplaceAtribute(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
		}

		public void ConvertAttributesAndVariables(XmlDocument instanceFile)
		{
			ReplaceAtribute(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");
			ReplaceElement(instanceFile.DocumentElement, "//attribute", "basedOn", ObjClass.Domain);
			// Attributes whose name starts with "&" are treated as variables and handled
			// separately from model attributes.
			ReplaceElement(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");

			foreach (XmlNode attNode in instanceFile.DocumentElement.SelectNodes("//attributes/variable"))
			{
				if (attNode.Attributes["name"].Value.StartsWith("&"))
				{
					// Strips the variable marker, so "&Count" becomes "Count".
					attNode.Attributes["name"].Value = attNode.Attributes["name"].Value.Substring(1);
				}
				if (attNode.Attributes["value"] != null)
				{
					// Only a non-empty value is copied into onLoadValue; a missing or empty value
					// adds nothing.
					if (!string.IsNullOrEmpty(attNode.Attributes["value"].Value))
					{
						XmlAttribute valueToOnLoadAttribute = attNode.OwnerDocument.CreateAttribute("onLoadValue");
						valueToOnLoadAttribute.Value = attNode.Attributes["value"].Value;
						attNode.Attributes.Append(valueToOnLoadAttribute);
					}
				}
			}

			// Runs after the variable split, so only the remaining attribute nodes are resolved as
			// Attribute references.
			ReplaceAtribute(instanceFile.DocumentElement, "//attribute", "name", "attribute");
			ReplaceElement(instanceFile.DocumentElement, "//attribute", "attribute", ObjClass.Attribute);
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
		}

		public void ConvertOrderAttributes(XmlDocument instanceFile)
		{
			ReplaceAtribute(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");
			ReplaceElement(instanceFile.DocumentElement, "//orderAttribute", "attribute", ObjClass.Attribute);
			ReplaceElement(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
		}

		public void ConvertFilters(XmlDocument instanceFile)
		{
			foreach (XmlNode filterAttributeNode in instanceFile.DocumentElement.SelectNodes("//filterAttribute"))
			{
				// Every filterAttribute must have saveState, name and Enable attributes, or the
				// indexer returns null and the access throws.
				if (filterAttributeNode.Attributes["saveState"].Value == "<default>")
				{
					filterAttributeNode.Attributes["saveState"].Value = "True";
				}
				// A second spelling of the default token is mapped to "True" as well.
				if (filterAttributeNode.Attributes["saveState"].Value == "<defautl>")
				{
					filterAttributeNode.Attributes["saveState"].Value = "True";
				}

				filterAttributeNode.Attributes["name"].Value = Reference2NameSpace(filterAttributeNode.Attributes["name"].Value);

				// The comparison ignores case, so "False" and "FALSE" both add readOnly="True".
				if (filterAttributeNode.Attributes["Enable"].Value.ToLower() == "false")
				{
					XmlAttribute readOnlyAttribute = filterAttributeNode.OwnerDocument.CreateAttribute("readOnly");
					readOnlyAttribute.Value = "True";
					filterAttributeNode.Attributes.Append(readOnlyAttribute);
				}
				ConvertFilterControlInfo(filterAttributeNode);
			}
			// Domain conversion and variable basedOn fixing run after the loop, so they see the
			// namespace-converted names.
			ReplaceAtribute(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");
			ReplaceElement(instanceFile.DocumentElement, "//filterAttribute", "basedOn", ObjClass.Domain);
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");
			// The container is renamed last, because the XPath on the line above still selects by
			// the filterAttributes name.
			ReplaceElement(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");
		}

		public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
		{
			XmlElement controlInfoEl;

			// Filters without a controlInfo child are left unchanged.
			if (filterAttributeNode.SelectSingleNode("controlInfo") != null)
			{
				controlInfoEl = (XmlElement)filterAttributeNode.SelectSingleNode("controlInfo");
				ConvertReferences(controlInfoEl, "itemValues", "itemValue");
				ConvertReference(controlInfoEl, "itemValue", ObjClass.Attribute);
				ConvertReference(controlInfoEl, "itemDescription", ObjClass.Attribute);
			}
		}

		private Image CreateImage(KBModel model, string src)
		{
			string imageName;
			Image image;
			string fileSource;

			// The image name is the file name without directory or extension, so "images/logo.png"
			// gives "logo".
			imageName = Path.GetFileNameWithoutExtension(Path.GetFileName(src));
			image = Image.Get(model, imageName);
			// An existing image of that name is reused, and no file is read.
			if (image == null)
			{
				if (GetFileSource(model, src, out fileSource))
				{
					image = Image.CreateFromFile(model, fileSource);
				}
				else
				{
					image = Image.CreateFromUrl(model, src);
				}
				image.Name = imageName;
				try
				{
					image.Save();
				}
				catch (EntityInvalidNameException)
				{
					KBObjectDescriptor descriptor = KBObjectDescriptor.Get(image.Type);
					image.Name = descriptor.NamingPolicy.GetUniqueName(image.Name, descriptor);
					image.Save();
				}
			}
			return image;
		}

		private bool GetFileSource(KBModel model, string src, out string fileSource)
		{
			string baseWPATH;
			string imagePath;
			string relativeImagePath;

			// Candidate locations are tried in order: the model's web location, then IMAGE_PATH
			// plus the base image path, then the instance base path. Each of the first two is used
			// only if the file exists there.
			baseWPATH = model.WebLocation;
			if (!string.IsNullOrEmpty(baseWPATH))
			{
				relativeImagePath = Path.GetFullPath(baseWPATH);
				// When the target model's ConvertingFrom90 property is true, "..\\" is appended to
				// the web location before src.
				if (((PropertiesObject)model.KB.WorkingEnvironment.TargetModel).GetPropertyValue<bool>("ConvertingFrom90"))
				{
					relativeImagePath = relativeImagePath + "..\\";
				}
				fileSource = relativeImagePath + src;

				if (File.Exists(fileSource))
				{
					return true;
				}
			}

			imagePath = ((PropertiesObject)model.Environment.TargetModel).GetPropertyValue<string>("IMAGE_PATH");
			if (imagePath != null)
			{
				imagePath = imagePath + GetBaseImagePath();
				fileSource = imagePath + src;

				if (File.Exists(fileSource))
				{
					return true;
				}
			}

			// The last candidate is returned without an existence check.
			fileSource = instanceBasePath + GetBaseImagePath();
			fileSource = fileSource + src;
			return true;
		}

		public void ConvertImagesToReference(XmlElement documentElement, string xpath, string attribute)
		{
			foreach (XmlNode node in documentElement.SelectNodes(xpath))
			{
				try
				{
					// Empty values are skipped; a non-empty value is replaced by the string form
					// of the image object.
					if (node.Attributes[attribute].Value != "")
					{
						node.Attributes[attribute].Value = CreateImage((KBModel)currentModel, node.Attributes[attribute].Value).ToString();
					}
				}
				catch (Exception)
				{
				}
			}
		}
	}
}
