/*
 * Rewrites imported pattern-instance XML in place into the layout the pattern now expects.
 * Standard Print and Excel actions become Report and Export attributes on a modes element. Link,
 * selection, view and tab parameters, attributes, variables, order attributes and filters are
 * renamed, reclassed and resolved against the knowledge base through shared helpers such as
 * ConvertAttributeOfType, ConvertAttributeByClass, FixAttributeReference and FixVariableName.
 * PostConversionConvertLink also reads currentModel and _dummyWebPanelObject, logging a warning
 * for each link whose web panel cannot be found.
 */
using Artech.Architecture.Language.Serialization;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework.References;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Packages.Patterns.UI.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Attributes;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Helper to handle XML contents obtained from import operation.
	/// </summary>
	internal partial class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Gathers the Print and Excel actions of one object node and records them as Report and
		/// Export settings on its modes child.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, bool isTabular)
		{
			XmlNode modesNode;
			if (isTabular)
			{
				// An existing modes element is reused; otherwise one is created and appended, so
				// both AddStandardMode calls below write onto the same element.
				modesNode		= objectNode["modes"];
				if (modesNode == null)
				{
					modesNode	= objectNode.OwnerDocument.CreateElement("modes");
					objectNode.AppendChild(modesNode);
				}
			}
			else
			{
				modesNode		= objectNode["modes"];
				if (modesNode == null)
				{
					modesNode	= objectNode.OwnerDocument.CreateElement("modes");
					objectNode.AppendChild(modesNode);
				}
			}

			// If an action name appears more than once, the flag stays true and the condition of
			// the last match wins.
			bool hasExport				= false;
			string printCondition	= string.Empty;
			bool hasReport				= false;
			string exportCondition		= string.Empty;

			foreach (XmlNode actionNode in objectNode.SelectNodes("actions/action"))
			{
				// Each action is expected to carry a name attribute, since it is read without a
				// null check.
				if (actionNode.Attributes["name"].Value == "Excel")
				{
					hasExport = true;
					if (actionNode.Attributes["condition"] != null)
					{
						exportCondition = actionNode.Attributes["condition"].Value;
					}
				}
				if (actionNode.Attributes["name"].Value == "Print")
				{
					hasReport = true;
					if (actionNode.Attributes["condition"] != null)
					{
						printCondition = actionNode.Attributes["condition"].Value;
					}
				}
			}
			// Example: only an Excel action with condition "X" yields Report="False",
			// Export="<default>" and ExportCondition="X".
			AddStandardMode(modesNode, "Report", hasReport, printCondition);
			AddStandardMode(modesNode, "Export", hasExport, exportCondition);
		}

		/// <summary>
		/// Adds the mode attribute, "False" when the action was absent and "&lt;default&gt;" when
		/// present, plus an optional condition attribute.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddStandardMode(XmlNode modesNode, string mode, bool hasMode, string condition)
		{
			XmlAttribute modeNode = modesNode.OwnerDocument.CreateAttribute(mode);
			if (!hasMode)
			{
				modeNode.Value = "False";
			}
			else
			{
				modeNode.Value = "<default>";
			}
			// Appending an attribute whose name already exists on the element replaces the earlier
			// one, so repeated calls do not duplicate it.
			modesNode.Attributes.Append(modeNode);
			// The condition attribute is named from the mode, for example "ReportCondition", and
			// is added only for a non-empty condition.
			if (condition != string.Empty)
			{
				XmlAttribute conditionNode = modesNode.OwnerDocument.CreateAttribute(mode + "Condition");
				conditionNode.Value = condition;
				modesNode.Attributes.Append(conditionNode);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertLink(XmlDocument instanceFile)
		{
			// The name and value steps select by the link parameter path, and the two reclassing
			// calls come after them.
			FixVariableName(instanceFile.DocumentElement, "//link/parameters/parameter", "name");
			ConvertAttributeOfType(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");
			ConvertAttributeByClass(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");
			ConvertAttributeByClass(instanceFile.DocumentElement, "//link/parameters", "arguments");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertLink(XmlDocument instanceFile)
		{
			foreach (XmlElement linkNode in instanceFile.SelectNodes("//link"))
			{
				string warnText;
				// The knowledge base is searched for a web panel named "H" plus the converted link
				// name; a null result means it is missing.
				if (KBObject.Get(currentModel, Jalnora.Genexus.Common.ObjClass.WebPanel, new QualifiedName("H" + ConvertObjectName(linkNode.Attributes["webpanel"].Value)))==null)
				{
					warnText 	= "Link to web panel " + linkNode.Attributes["webpanel"].Value + " doesn´t exist in Knowledge Base. Fix object name in converted instance" ; 
					LogWarning(warnText);
					// The error is attached to the link's third ancestor, which must exist.
					LogInstanceError( (XmlNode) linkNode.ParentNode.ParentNode.ParentNode , warnText);
					// A missing panel is replaced by the dummy web panel's name, so the
					// FixAttributeReference call below still gets a name to resolve.
					linkNode.Attributes["webpanel"].Value = _dummyWebPanelObject.Name;
				}
				FixAttributeReference(linkNode, "webpanel", Jalnora.Genexus.Common.ObjClass.WebPanel);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
		{
 			// Selection, view and tab parameters each go through the same three steps: domain to
 			// basedOn, resolve basedOn as a domain, fix the variable name.
 			ConvertAttributeOfType(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");
			FixAttributeReference(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
			FixVariableName(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");
			ConvertAttributeOfType(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");
			FixAttributeReference(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
			FixVariableName(instanceFile.DocumentElement, "//view/parameters/parameter", "name");
			ConvertAttributeOfType(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
			FixAttributeReference(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
			FixVariableName(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertAttributesAndVariables(XmlDocument instanceFile)
		{
			// Domains are moved and resolved before names starting with "&" are reclassed as
			// variables, so variables keep their basedOn.
			ConvertAttributeOfType(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");
			FixAttributeReference(instanceFile.DocumentElement, "//attribute", "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
 
			//Convert attributes whose name starts with "&" into variables
			ConvertAttributeByClass(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");

			//Move the value of each variable to its onLoadValue attribute
			foreach (XmlNode varNode in instanceFile.DocumentElement.SelectNodes("//attributes/variable"))
			{
				// Strips the leading "&", for example "&Customer" becomes "Customer".
				if (varNode.Attributes["name"].Value.StartsWith("&"))
				{
					varNode.Attributes["name"].Value = varNode.Attributes["name"].Value.Substring(1);
				}
				// A value is copied to onLoadValue only when present and non-empty; the value
				// attribute itself stays.
				if (varNode.Attributes["value"] != null)
				{
					if (!string.IsNullOrEmpty(varNode.Attributes["value"].Value))
					{
						XmlAttribute valueAttNode = varNode.OwnerDocument.CreateAttribute("onLoadValue");
						valueAttNode.Value = varNode.Attributes["value"].Value;
						varNode.Attributes.Append(valueAttNode);
					}
				}
			}
			// Runs after reclassing, so only nodes still matching //attribute, not the new
			// variables, get their name resolved as an attribute.
			ConvertAttributeOfType(instanceFile.DocumentElement, "//attribute", "name", "attribute");
			FixAttributeReference(instanceFile.DocumentElement, "//attribute", "attribute", Jalnora.Genexus.Common.ObjClass.Attribute);
			FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertOrderAttributes(XmlDocument instanceFile)
		{
			ConvertAttributeOfType(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");
			FixAttributeReference(instanceFile.DocumentElement, "//orderAttribute", "attribute", Jalnora.Genexus.Common.ObjClass.Attribute);
			ConvertAttributeByClass(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertFilters(XmlDocument instanceFile)
		{
			foreach (XmlNode filterAttributeNode in instanceFile.DocumentElement.SelectNodes("//filterAttribute"))
			{
				// Both "<default>" and "<defautl>" are turned into "True".
				if (filterAttributeNode.Attributes["saveState"].Value == "<default>")
				{
					filterAttributeNode.Attributes["saveState"].Value = "True";
				}
				if (filterAttributeNode.Attributes["saveState"].Value == "<defautl>")
				{
					filterAttributeNode.Attributes["saveState"].Value = "True";
				}
				// Every filterAttribute must carry saveState, name and Enable attributes, since
				// they are read without null checks.
				filterAttributeNode.Attributes["name"].Value = ConvertObjectName(filterAttributeNode.Attributes["name"].Value);
				// Enable is compared case-insensitively; "false" adds readOnly="True", and any
				// other value adds nothing.
				if (filterAttributeNode.Attributes["Enable"].Value.ToLower() == "false")
				{
					XmlAttribute filterReadOnly = filterAttributeNode.OwnerDocument.CreateAttribute("readOnly");
					filterReadOnly.Value = "True";
					filterAttributeNode.Attributes.Append(filterReadOnly);
				}
				// Control info is converted per node inside the loop, before the bulk basedOn and
				// reclassing steps run.
				ConvertFilterControlInfo(filterAttributeNode);
			}
			ConvertAttributeOfType(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");
			FixAttributeReference(instanceFile.DocumentElement, "//filterAttribute", "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
			FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");
			ConvertAttributeByClass(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
		{
			// A filter without a controlInfo child is left unchanged.
			XmlElement controlInfoNode = (XmlElement)filterAttributeNode["controlInfo"];
			if (filterAttributeNode["controlInfo"] != null)
			{
				// The item value is converted first, and both item value and item description are
				// then resolved as attributes.
				ConvertAttributeCollection(controlInfoNode, "itemValues", "itemValue");
				FixAttributeReference(controlInfoNode, "itemValue", Jalnora.Genexus.Common.ObjClass.Attribute);
				FixAttributeReference(controlInfoNode, "itemDescription", Jalnora.Genexus.Common.ObjClass.Attribute);
			}
		}
	}
}
