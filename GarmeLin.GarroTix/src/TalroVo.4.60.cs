/*
 * Converts pattern instance XML during import. Print and Excel actions become a modes element with
 * Report and Export attributes, and parameters, attributes, variables, order attributes and
 * filters are renamed or resolved against model object classes through inherited helpers. Link
 * targets are then checked against the web panels in currentModel. Each public method edits the
 * XmlDocument or node it is given in place and returns nothing.
 */
using System;
using System.Xml;

using Artech.Genexus.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Diagnostics;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using GarmeLin.SELDAZO.Common;


namespace GarmeLin.GarroTix
{
	#region IMPORT
	internal class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Scans every actions/action child of objectNode. If several actions share a name, the
		/// last condition found wins, while an action with no condition attribute keeps the earlier
		/// one. An action with no name attribute makes the name lookup throw a
		/// NullReferenceException.
		/// </summary>
		public void ConvertStandardActionPrintAndExcelToModes(System.Xml.XmlNode objectNode, bool isTabular)
		{
			XmlNode modesNode;
			bool hasPrintMode = false;
			bool hasExportMode = false;
			string printCondition = string.Empty;
			string exportCondition = string.Empty;
			// An existing modes element is reused, so Report and Export are added beside whatever
			// attributes it already has.
			modesNode = objectNode.SelectSingleNode("modes");
			if (modesNode == null)
			{
				modesNode = objectNode.OwnerDocument.CreateElement("modes");
				objectNode.AppendChild(modesNode);
			}
			foreach (XmlNode action in objectNode.SelectNodes("actions/action"))
			{
				if (action.Attributes["name"].Value == "Excel")
				{
					hasExportMode = true;
					if (action.Attributes["condition"] != null)
					{
						exportCondition = action.Attributes["condition"].Value;
					}
				}
				if (action.Attributes["name"].Value == "Print")
				{
					hasPrintMode = true;
					if (action.Attributes["condition"] != null)
					{
						printCondition = action.Attributes["condition"].Value;
					}
				}
			}
			// Print maps to Report and Excel maps to Export. Both attributes are always written,
			// even when no matching action exists.
			AddStandardMode(modesNode, "Report", hasPrintMode, printCondition);
			AddStandardMode(modesNode, "Export", hasExportMode, exportCondition);
		}
		/// <summary>
		/// Sets the mode attribute to "&lt;default&gt;" when the action was present and to "False"
		/// when it was not. For example, mode "Report" with hasMode true and condition "X" gives
		/// Report="&lt;default&gt;" and ReportCondition="X".
		/// </summary>
		public void AddStandardMode(System.Xml.XmlNode modesNode, string mode, bool hasMode, string condition)
		{
			XmlAttribute nodeMode = modesNode.OwnerDocument.CreateAttribute(mode);
			if (hasMode)
			{
				nodeMode.Value = "<default>";
			}
			else
			{
				nodeMode.Value = "False";
			}
			// XmlAttributeCollection.Append replaces an attribute of the same name, so calling
			// this twice for one mode leaves only the latest value.
			modesNode.Attributes.Append(nodeMode);
			// An empty condition writes no Condition attribute, so the mode is left unconditional.
			if (condition != string.Empty)
			{
				XmlAttribute conditionAttribute = modesNode.OwnerDocument.CreateAttribute(mode + "Condition");
				conditionAttribute.Value = condition;
				modesNode.Attributes.Append(conditionAttribute);
			}
		}

        public void ConvertLink(System.Xml.XmlDocument instanceFile)
		{
			objectNameConvert(instanceFile.DocumentElement, "//link/parameters/parameter", "name");

            //Object Name Token from ObjClass, must be calculated here.
            attribNameConvert(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");
            attribNameConvert(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");
			attribNameConvert(instanceFile.DocumentElement, "//link/parameters", "arguments");
		}

		public void PostConversionConvertLink(System.Xml.XmlDocument instanceFile)
		{
			// For each link, looks up a WebPanel named "H" plus the internal name of its webpanel
			// value; a value "Orders", for example, is looked up as "H" +
			// GetInternalName("Orders"). When nothing is found, a warning is logged and the
			// webpanel is redirected to the dummy web panel's name. EnsureHighLevel runs for every
			// link, including redirected ones.
			foreach(System.Xml.XmlElement linkNode in instanceFile.SelectNodes("//link"))
			{
                string warn;
                if (currentModel.Objects.Get(ObjClass.WebPanel, new QualifiedName("H" + GetInternalName(linkNode.Attributes["webpanel"].Value.ToString()))) == null)
                {
                    warn = "Link to web panel " + linkNode.Attributes["webpanel"].Value.ToString() + " doesn´t exist in Knowledge Base. Fix object name in converted instance";
					this.LogWarning(warn);
                    // The instance error is attached to the link's great-grandparent node, not to
                    // the link itself.
                    LogInstanceError(linkNode.ParentNode.ParentNode.ParentNode,warn);
                    linkNode.Attributes["webpanel"].Value = _dummyWebPanelObject.Name;
                }
                EnsureHighLevel(linkNode, "webpanel", ObjClass.WebPanel);
			}
		}

		public void ConvertSelectionViewAndTabsParameters(System.Xml.XmlDocument instanceFile)
		{
			attribNameConvert(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");
			objectNameConvert(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
			objectNameConvert(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");

			attribNameConvert(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");
			objectNameConvert(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
			objectNameConvert(instanceFile.DocumentElement, "//view/parameters/parameter", "name");

			attribNameConvert(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
			objectNameConvert(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
			objectNameConvert(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
		}

		public void ConvertAttributesAndVariables(System.Xml.XmlDocument instanceFile)
		{
            attribNameConvert(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");
            objectNameConvert(instanceFile.DocumentElement, "//attribute", "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);

			// Only attribute elements whose name begins with "&" get the variable conversion.
			attribNameConvert(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");
			foreach(XmlNode variableNode in instanceFile.DocumentElement.SelectNodes("//attributes/variable"))
			{
				// Names beginning with "&" are passed through GetInternalName with a second
				// argument of 1, and the result is written back.
				if (variableNode.Attributes["name"].Value.StartsWith("&"))
				{
					variableNode.Attributes["name"].Value = GetInternalName(variableNode.Attributes["name"].Value, 1);
				}
				// A missing or empty value skips the onLoadValue copy. A value such as "0"
				// produces onLoadValue="0", and the original value attribute stays in place.
				if (variableNode.Attributes["value"] == null)
				{
					continue;
				}
				if (string.IsNullOrEmpty(variableNode.Attributes["value"].Value))
				{
					continue;
				}
				XmlAttribute onLoadValue = variableNode.OwnerDocument.CreateAttribute("onLoadValue");
				onLoadValue.Value = variableNode.Attributes["value"].Value;
				variableNode.Attributes.Append(onLoadValue);
			}
			attribNameConvert(instanceFile.DocumentElement, "//attribute", "name", "attribute");
			objectNameConvert(instanceFile.DocumentElement, "//attribute", "attribute", Jalnora.Genexus.Common.ObjClass.Attribute);
			this.FixVariableBasedOnProperty(instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
		}

		public void ConvertOrderAttributes(XmlDocument instanceFile)
		{
            attribNameConvert(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");
            objectNameConvert(instanceFile.DocumentElement, "//orderAttribute", "attribute", Jalnora.Genexus.Common.ObjClass.Attribute);
			
			attribNameConvert(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
		}

		public void ConvertFilters(XmlDocument instanceFile)
		{
			foreach (XmlNode filterNode in instanceFile.DocumentElement.SelectNodes("//filterAttribute"))
			{
				// Both literal spellings map to "True", and any other saveState value is left as
				// it is. The saveState, name and Enable attributes are read without null checks,
				// so every filterAttribute must carry them.
				if (filterNode.Attributes["saveState"].Value == "<default>")
				{
					filterNode.Attributes["saveState"].Value = "True";
				}
				if (filterNode.Attributes["saveState"].Value == "<defautl>")
				{
					filterNode.Attributes["saveState"].Value = "True";
				}
				filterNode.Attributes["name"].Value = this.GetInternalName(filterNode.Attributes["name"].Value);
				
				// The comparison is case-insensitive, so "False" and "FALSE" both add
				// readOnly="True". Any other Enable value adds nothing.
				if (filterNode.Attributes["Enable"].Value.ToLower() == "false")
				{
					XmlAttribute xmlAttribute = filterNode.OwnerDocument.CreateAttribute("readOnly");
					xmlAttribute.Value = "True";
					filterNode.Attributes.Append(xmlAttribute);
				}
				// Control info is converted per filter, before the domain and basedOn conversions
				// below run over all filters.
				this.ConvertFilterControlInfo(filterNode);
			}
			attribNameConvert(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");
			objectNameConvert(instanceFile.DocumentElement, "//filterAttribute", "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
			this.FixVariableBasedOnProperty(instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");
			attribNameConvert(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");
		}

		/// <summary>
		/// Filters without a controlInfo child are left unchanged. When one exists, itemValues is
		/// converted to itemValue, and both itemValue and itemDescription are then resolved as
		/// Attribute objects.
		/// </summary>
		public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
		{
			XmlElement controlInfoNode = (XmlElement)filterAttributeNode.SelectSingleNode("controlInfo");
			if (controlInfoNode != null)
			{
				genPropertyNameConvert(controlInfoNode, "itemValues", "itemValue");
				EnsureHighLevel(controlInfoNode, "itemValue", Jalnora.Genexus.Common.ObjClass.Attribute);
				EnsureHighLevel(controlInfoNode, "itemDescription", Jalnora.Genexus.Common.ObjClass.Attribute);
			}
		}

	}
	#endregion
}
