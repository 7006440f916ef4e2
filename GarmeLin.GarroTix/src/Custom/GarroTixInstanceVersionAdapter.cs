/*
 * Upgrades a stored pattern instance to a newer pattern version, first as raw XML and then as
 * loaded PatternInstance elements. ConvertBeforeRead checks a fixed list of version thresholds in
 * ascending order and runs the private converters for every threshold the upgrade crosses. All of
 * them edit the same XmlDocument, so each later step sees what the earlier steps wrote. The
 * converters rename elements and attributes, rewrite legacy values, or move attributes into the
 * serialized PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute. ConvertAfterRead does the steps that
 * need the loaded element tree. Both methods return a flag telling the caller whether the instance
 * should be saved again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Windows.Forms;
using System.Text.RegularExpressions;

using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.CustomTypes;
using GarmeLin.SELDAZO.Common.CommonElements;
using Artech.Common.Helpers;
using LanviRa.Utils.PropertiesDefinition;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using GarmeLin.SELDAZO.Common.Helpers;
using LanviRa.Utils;
using LanviRa.Utils.Helpers;
using Artech.Packages.Patterns;
using Context = LanviRa.Utils.Context;
using Strings = LanviRa.Utils.Helpers.Strings;
using ConditionsHelper = Jalnora.SELDAZO.Common.Helpers.ConditionsHelper;

namespace GarmeLin.GarroTix.Custom
{
	/// <summary>
	/// Supplies the two version hooks of PatternInstanceVersionAdapter. A few steps consult the
	/// knowledge base model for settings, transactions and web panels, and one can save a
	/// transaction while the instance is still being read.
	/// </summary>
	internal class GarroTixInstanceVersionAdapter :
		PatternInstanceVersionAdapter
	{
		/// <summary>
		/// Fixed thresholds compared against fromVersion and toVersion. System.Version compares the
		/// minor part as a whole integer, so 10.80 sorts above 10.9 and below 10.100, and the 10.x
		/// steps further down are ordered by that number.
		/// </summary>
		private static readonly Version V15_1 = new Version(15, 1);
		private static readonly Version V14_9 = new Version(14, 9);
		private static readonly Version V14_8 = new Version(14, 8);
		private static readonly Version V14_7 = new Version(14, 7);
		private static readonly Version V14_6 = new Version(14, 6);
		private static readonly Version V10_80 = new Version(10, 80);

		/// <summary>
		/// Each guarded block runs only when fromVersion is below its threshold and toVersion
		/// reaches it. Example: going from 10.85 to 11.2 runs the 10.86 through 11.2 blocks and
		/// skips every earlier one. It also runs the 12.3 block, because that block has no
		/// toVersion check. The blocks must stay in ascending order, because later converters
		/// expect the XML shape produced by earlier ones.
		/// </summary>
		protected override bool ConvertBeforeRead(PatternBaseData settings, XmlDocument document, Version fromVersion, Version toVersion)
		{
			// Some steps set the flag unconditionally. Others set it only when their converter
			// reports a change.
			bool reSave = false;

			if (fromVersion < new Version(1, 3) && toVersion >= new Version(1, 3))
			{
				// Copies grid paging and size attributes down to the grid's attributes child
				// before event elements are renamed.
				this.UpdateGridProperties(document);
				this.ConverEventElement(document);

				reSave = true;
			}

			if (fromVersion < new Version(2, 0) && toVersion >= new Version(2, 0))
			{
				// Moves the start value of each declared variable from the value attribute to a
				// new onStartValue attribute.
				foreach (XmlNode variableNode in document.SelectNodes("//variables/variable"))
				{
					XmlAttribute valueAttribute = variableNode.Attributes["value"];
					// A missing or empty value attribute is left as it is, and that variable alone
					// does not request a resave.
					if (valueAttribute != null && !string.IsNullOrEmpty(variableNode.Attributes["value"].Value))
					{
						XmlAttribute onStartValueAttribute = variableNode.OwnerDocument.CreateAttribute("onStartValue");
						onStartValueAttribute.Value = valueAttribute.Value;

						// The old attribute is removed and the new one appended, so onStartValue
						// ends up last in the attribute list.
						variableNode.Attributes.Remove(valueAttribute);
						variableNode.Attributes.Append(onStartValueAttribute);

						reSave = true;
					}
				}
			}

			if (fromVersion < new Version(10, 52) && toVersion >= new Version(10, 52))
			{
				// Maps the old boolean useTransaction to the Always or NotInDisplay values that
				// the 10.97 step later reads.
				ConvertUseTransactionProperty(document);

				reSave = true;
			}

			if (fromVersion < new Version(10, 64) && toVersion >= new Version(10, 64))
			{
				ConvertTargetInActions(document);

				reSave = true;
			}

			// Unlike the other steps, this check includes 10.80 itself and does not look at
			// toVersion, so action names are cleaned on every read of an instance stored at 10.80
			// or earlier.
			if (fromVersion <= V10_80)
			{
				// The converter is called before the || operator. With the operands swapped,
				// short-circuiting would skip the conversion once reSave was already true. The
				// same pattern is used for every boolean-returning step below.
				reSave = FixActionControlNames(document) || reSave;
			}
			
			if (fromVersion < V10_80 && toVersion >= V10_80)
			{
				// An upgrade that crosses both 10.80 and 10.81, such as 10.70 to 11.0, runs these
				// four key conversions here and again in the 10.81 block.
				this.ConvertTabs(document);
				this.ConvertLineSeparators(document);
				this.ConvertColumns(document);
				this.ConvertGroups(document);

				reSave = true;
			}

			if (fromVersion < new Version(10, 81) && toVersion >= new Version(10, 81))
			{
				this.ConvertTabs(document);
				this.ConvertLineSeparators(document);
				this.ConvertColumns(document);
				this.ConvertGroups(document);
				this.ConvertIncludeInMenuProperty(document);

				reSave = true;
			}

			if (fromVersion < new Version(10, 82) && toVersion >= new Version(10, 82))
			{
				// Grid conditions are converted with the model, because the helper receives it
				// alongside each grid node.
				this.ConvertConditions(document, settings.Model);

				reSave = true;
			}

			if (fromVersion < new Version(10, 84) && toVersion >= new Version(10, 84))
			{
				// FixLabelSizes always returns true, so its result is not used and the flag is set
				// directly.
				FixLabelSizes(document);
				reSave = true;
			}

			if (fromVersion < new Version(10, 85) && toVersion >= new Version(10, 85))
			{
				ConvertFiltersStructure(document);
				reSave = true;
			}

			if (fromVersion < new Version(10, 86) && toVersion >= new Version(10, 86))
			{
				ConvertDefaultValueInModes(document);
				reSave = true;
			}

			if (fromVersion < new Version(10, 88) && toVersion >= new Version(10, 88))
			{
				FixUseInProperties(document);
				reSave = true;
			}

			if (fromVersion < new Version(10, 89) && toVersion >= new Version(10, 89))
			{
				// May save the related transaction to the design model as a side effect. That
				// object is separate from this XML document.
				ConvertAfterTrnValue(document, settings.Model, settings.Parent);
				reSave = true;
			}

			if (fromVersion < new Version(10, 90) && toVersion >= new Version(10, 90))
			{
				ConvertLayoutProperties(document);
				reSave = true;
			}

			if (fromVersion < new Version(10, 91) && toVersion >= new Version(10, 91))
			{
				// Must run after the 10.90 layout step, because the master page lookup reads the
				// per-node LayoutObject and ResponsiveLayoutObject attributes that step writes.
				ConvertMasterPageProperty(document, settings.Model);
				reSave = true;
			}

			if (fromVersion < new Version(10, 92) && toVersion >= new Version(10, 92))
			{
				// Resets confirmMessage defaults here, before the 11.2 step wraps the remaining
				// confirm messages with Strings.DelimitText.
				ConvertConfirmMessageProperty(document);
				reSave = true;
			}

			if (fromVersion < new Version(10, 94) && toVersion >= new Version(10, 94))
			{
				AddCodeToComponents(document);
				reSave = true;
			}

			if (fromVersion < new Version(10, 95) && toVersion >= new Version(10, 95))
			{
				ConvertPageAndDisplayPageCount(document);
				// Page counts are normalized before history components are added. The two steps
				// touch different elements.
				ConvertHistoryComponent(document, settings.Model);
				reSave = true;
			}

			if (fromVersion < new Version(10, 96) && toVersion >= new Version(10, 96))
			{
				// A parent that is not a Transaction gives null. The converter then does nothing,
				// but the flag is still set.
				ConvertSecurityNameActions(document, settings.Parent as Transaction, settings.Model);
				reSave = true;
			}

			if (fromVersion < new Version(10, 97) && toVersion >= new Version(10, 97))
			{
				// Reads the Always and NotInDisplay values produced by the 10.52 step and turns
				// them into content-mode properties.
				this.ConvertUseTransactionPropertyToContentProperties(document);
				reSave = true;
			}

			if (fromVersion < new Version(11, 1) && toVersion >= new Version(11, 1))
			{
				this.ConvertActionLayoutProperty(document);
				reSave = true;
			}
			if (fromVersion < new Version(11, 2) && toVersion >= new Version(11, 2))
			{
				this.ConvertConfirmMessagePropertyToExpression(document);
				reSave = true;
			}
			if (fromVersion < new Version(11, 3) && toVersion >= new Version(11, 3))
			{
				this.ConvertGridColumnProperties(document);
				reSave = true;
			}
			if (fromVersion < new Version(11, 4) && toVersion >= new Version(11, 4))
			{
				this.ConvertGeneratedObjectNameProperties(document);
				reSave = true;
			}
			if (fromVersion < new Version(11, 5) && toVersion >= new Version(11, 5))
			{
				this.ConvertAttributeListProperties(document);
				reSave = true;
			}
			if (fromVersion < new Version(12, 1) && toVersion >= new Version(12, 1))
			{
				UpdateNumericManualInputTypeProperty(document);
				reSave = true;
			}
			if (fromVersion < new Version(12, 2) && toVersion >= new Version(12, 2))
			{
				UpdateDateRangeInputTypeProperty(document);
				reSave = true;
			}
			// No toVersion check here, so any instance older than 12.3 gets its query and
			// component attributes moved, whatever the target version is.
			if (fromVersion < new Version(12, 3))
				reSave = ChangeQueryObjectAttributesToCustomProperties(document) || reSave;

			if (fromVersion < new Version(13, 1) && toVersion >= new Version(13, 1))
			{
				// From 13.1 on, every step only sets the flag when its converter reports that
				// something changed.
				reSave = ConvertComponentDistributionTableToCard(document) || reSave;
			}
			if (fromVersion < new Version(13, 2) && toVersion >= new Version(13, 2))
			{
				reSave = ConvertComboActions(document) || reSave;
			}
			if (fromVersion < new Version(13, 3) && toVersion >= new Version(13, 3))
			{
				reSave = ConvertDatasourceFromProperty(document) || reSave;
			}

			if (fromVersion < new Version(13, 4) && toVersion >= new Version(13, 4))
			{
				reSave = this.ConvertControlInfoDatasourceProperties(settings.Model, document) || reSave;
			}

			if (fromVersion < new Version(14, 0) && toVersion >= new Version(14, 0))
			{
				// The noSkip layout conversion and the CSV flag conversion work on different
				// attributes, so their order inside this block does not matter.
				reSave = this.ConvertNoSkipProperty(settings, document) || reSave;
				reSave = this.ConvertUseInCSVProperty(document) || reSave;
			}

			if (fromVersion < new Version(14, 4) && toVersion >= new Version(14, 4))
			{
				reSave = InstanceConverterHelper.ConvertControlInfoProperties(document) || reSave;
			}

			if (fromVersion < new Version(14, 5) && toVersion >= new Version(14, 5))
			{
				reSave = InstanceConverterHelper.ConvertVariableDefinitionIsCollectionProperty(document) || reSave;
			}

			if (fromVersion < V14_6 && toVersion >= V14_6)
			{
				// Needs the parent transaction to resolve filter description defaults. Without
				// one, the converter returns false.
				reSave = this.ConvertItemDescriptionDefault(settings.Model, document, settings.Parent as Transaction) || reSave;
			}
			if (fromVersion < V14_7 && toVersion >= V14_7)
			{
				reSave = VersionAdapters.SetSecurityProperty(settings.Model, document) || reSave;
			}
			if (fromVersion < V14_8 && toVersion >= V14_8)
			{
				reSave = ConvertTwoPaneToMasterDetail(document) || reSave;
			}
			if (fromVersion < V14_9 && toVersion >= V14_9)
			{
				// Copies report and paper settings of the modes elements into custom properties.
				reSave = ConvertTo14_9(document) || reSave;
			}
			if (fromVersion < V15_1 && toVersion >= V15_1)
			{
				// Removes the leading ampersand from variable-like names.
				reSave = ConvertToV15_1(document) || reSave;
			}

			// Tells the caller whether the converted document differs enough from the stored one
			// to be saved again.
			return reSave;
		}

		/// <summary>
		/// Strips one leading ampersand from the name of filter attributes, SDT items, business
		/// components, SDTs and variables. Example: "&amp;Amount" becomes "Amount", and
		/// "&amp;&amp;X" becomes "&amp;X".
		/// </summary>
		private bool ConvertToV15_1(XmlDocument document)
		{
			bool reSave = false;

			string query = "//filterAttribute|//sdtItem|//businessComponent|//sdt|//variable";

			foreach (XmlNode node in document.SelectNodes(query))
			{
				// When the name attribute is missing, the ?. operator yields null and ?? turns it
				// into false, so such nodes are skipped.
				if (node.Attributes["name"]?.Value.StartsWith("&") ?? false)
				{
					node.Attributes["name"].Value = node.Attributes["name"].Value.Substring(1);
					reSave = true;
				}
			}

			return reSave;
		}

		/// <summary>
		/// Copies five legacy attributes of the modes element under workWith or subWorkWith into
		/// custom properties. paperType is stored as PaperSize and orientation as PaperOrientation.
		/// This method does not remove the source attributes.
		/// </summary>
		private bool ConvertTo14_9(XmlDocument document)
		{
			bool returnValue = false;
			foreach (XmlNode modesNode in document.SelectNodes("//workWith/modes | //subWorkWith/modes"))
			{
				if (modesNode.Attributes["Report"] != null)
				{
					XmlHelpers.SetCustomXmlProperty(modesNode, "Report", modesNode.Attributes["Report"].Value);
					returnValue = true;
				}
				if (modesNode.Attributes["ReportCondition"] != null)
				{
					XmlHelpers.SetCustomXmlProperty(modesNode, "ReportCondition", modesNode.Attributes["ReportCondition"].Value);
					returnValue = true;
				}
				if (modesNode.Attributes["ReportLayout"] != null)
				{
					XmlHelpers.SetCustomXmlProperty(modesNode, "ReportLayout", modesNode.Attributes["ReportLayout"].Value);
					returnValue = true;
				}
				if (modesNode.Attributes["paperType"] != null)
				{
					XmlHelpers.SetCustomXmlProperty(modesNode, "PaperSize", modesNode.Attributes["paperType"].Value);
					returnValue = true;
				}
				if (modesNode.Attributes["orientation"] != null)
				{
					XmlHelpers.SetCustomXmlProperty(modesNode, "PaperOrientation", modesNode.Attributes["orientation"].Value);
					returnValue = true;
				}
			}
			return returnValue;
		}

		/// <summary>
		/// Renames the two-pane settings to master-detail on every modes element anywhere in the
		/// document, then on workWith and subWorkWith nodes.
		/// </summary>
		private bool ConvertTwoPaneToMasterDetail(XmlDocument document)
		{
			foreach (XmlNode modesNode in document.SelectNodes("//modes"))
			{
				modesNode.RenameXmlProperty("twoPaneUpdate", "masterDetailUpdate");
				modesNode.RenameXmlProperty("twoPaneDelete", "masterDetailDelete");
			}

			foreach (XmlNode patternNode in document.SelectNodes("//workWith | //subWorkWith"))
			{
				// Only the exact value TwoPane is rewritten. Any other EditMode value is kept.
				if (patternNode.Attributes["EditMode"]?.Value == "TwoPane")
					patternNode.Attributes["EditMode"].Value = "Master Detail";

				patternNode.RenameXmlProperty("TwoPaneLayoutObject", "MasterDetailLayoutObject");
				patternNode.RenameXmlProperty("TwoPaneResponsiveLayoutObject", "MasterDetailResponsiveLayoutObject");
			}

			// Returns true even when nothing matched, so crossing 14.8 always asks for a resave.
			return true;
		}

		/// <summary>
		/// Resolves the default item description of each filter attribute against the parent
		/// transaction, using its basedOn and description attributes.
		/// </summary>
		private bool ConvertItemDescriptionDefault(KBModel model, XmlDocument document, Transaction transaction)
		{
			bool result = false;

			if (transaction == null)
			{
				return result;
			}

			foreach (XmlNode node in document.SelectNodes("//filterAttribute"))
			{
				result = VersionAdapters.ConvertNodeItemDescriptionDefault(node, model, transaction, "basedOn", "description", true) || result;
			}
			return result;
		}

		private bool ConvertUseInCSVProperty(XmlDocument document)
		{
			bool ret = false;
			// Missing UseInExport or visible attributes count as "True". A node is marked as
			// excluded from CSV import and export only when one of them is explicitly "False".
			// Example: visible="False" with no UseInExport gives the property "False".
			foreach (XmlNode node in document.SelectNodes("//attribute | //variable"))
			{
				string useInExportValue = node.Attributes["UseInExport"]?.Value ?? "True";
				string visibleValue = node.Attributes["visible"]?.Value ?? "True";

				if (useInExportValue == "False" || visibleValue == "False")
				{
					XmlHelpers.SetCustomXmlProperty(node, Jalnora.SELDAZO.Common.PropertyDefinitions.UseInCSVImportExportProperty.PropertyName, "False");
					ret = true;
				}
			}

			return ret;
		}

		/// <summary>
		/// The first child of each fixedData attributes block must start a new row. It is marked
		/// only when it has no noSkip of its own, so an explicit value is handled later by
		/// ConvertNoSkipProperty.
		/// </summary>
		private bool ConvertFirstRowFixedData(KBModel model, XmlDocument document)
		{
			bool ret = false;
			foreach (XmlNode attributesNode in document.SelectNodes("//fixedData/attributes"))
			{
				XmlNode firstChild = attributesNode.FirstChild;

				if (firstChild != null && firstChild.Attributes["noSkip"] == null)
				{
					InstanceConverterHelper.SetNoSkipToNewRow(firstChild);
					ret = true;
				}
			}

			return ret;
		}

		private void CheckIfElementRelativePosition(PatternBaseData settings, XmlDocument document)
		{
			// This is a plain substring test on the whole serialized document, so the text matches
			// in element names, attribute values and content alike. When found, it writes the
			// entire XML to the event log.
			if (document.OuterXml.Contains("ElementRelativePosition"))
			{
				ErrorHandler.ErrorToEventViewer("The instance " + settings.Name + " has elementRelativePostion when it should´nt exist. More information of the node " + document.OuterXml, null, settings.Model);
			}
		}


		/// <summary>
		/// Turns the boolean noSkip into a placement. "false", in any case, means a new row. Any
		/// other value means the same cell when the item is in a leading run of fixed data or has
		/// an empty description, and a new cell otherwise.
		/// </summary>
		private bool ConvertNoSkipProperty(PatternBaseData settings, XmlDocument document)
		{
			CheckIfElementRelativePosition(settings, document);

			// Runs the fixed-data first-row pass before the general pass, so both passes are
			// reflected in the returned flag.
			bool ret = this.ConvertFirstRowFixedData(settings.Model, document);
			foreach (XmlNode node in document.SelectNodes("//*[@noSkip]"))
			{
				string noSkipValue = node.Attributes["noSkip"].Value;

				// Basado en la convención se realiza la conversión de la prop noSkip
				if (noSkipValue.ToLower() == "false")
				{
					InstanceConverterHelper.SetNoSkipToNewRow(node);
				}	
				else
				{
					// Three cases lead to the same cell: a leading run in fixed data, no
					// description attribute with an empty default description from the model, or
					// an explicit empty description. Example: description="" gives the same cell
					// whatever the position.
					if (this.IsInFixedDataSameCellRegion(node) ||
							(node.Attributes["description"] == null && InstanceConverterHelper.DefaultDescriptionIsEmpty(settings.Model, node, false)) ||
							(node.Attributes["description"] != null && node.Attributes["description"].Value == ""))
					{
						InstanceConverterHelper.SetNoSkipToSameCell(node);
					}
					else
					{
						InstanceConverterHelper.SetNoSkipToNewCell(node);
					}
				}
				// Any node that carries noSkip counts as converted, whichever branch handled it.
				ret = true;
			}

			return ret;
		}

		/// <summary>
		/// En WW antes de la 14, cuando un fixedData estaba en la misma fila se le asignaban los mismos anchos.
		/// Esto ahora hay que inferirlo al realizar la conversión. 
		/// </summary>
		private bool IsInFixedDataSameCellRegion(XmlNode nodeWithNoSkip)
		{
			// Walks the siblings in order. The node qualifies only if every sibling before it has
			// noSkip "true", in any case. Example: with siblings [A noSkip=true, B noSkip=true,
			// C], C is in the region. With [A without noSkip, B], B is not. The first child of the
			// block always qualifies.
			if (nodeWithNoSkip.ParentNode != null && nodeWithNoSkip.ParentNode.ParentNode != null && nodeWithNoSkip.ParentNode.ParentNode.Name == "fixedData")
			{
				foreach (XmlNode siblingNode in nodeWithNoSkip.ParentNode.ChildNodes)
				{
					if (siblingNode == nodeWithNoSkip)
					{
						return true;
					}

					if (siblingNode.Attributes["noSkip"] == null || siblingNode.Attributes["noSkip"].Value.ToLower() != "true")
					{
						return false;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Copies each legacy datasource attribute of a controlInfo node into its own custom
		/// property. This method does not remove the attributes. Any attribute that is present
		/// counts as a change, including one with an empty value.
		/// </summary>
		private bool ConvertControlInfoDatasourceProperties(KBModel model, XmlDocument document)
		{
			bool ret = false;
			foreach (XmlNode node in document.SelectNodes("//controlInfo"))
			{
				// Convertir parametros
				string parametersValue = node.Attributes["parameters"]?.Value;
				if (parametersValue != null)
				{
					XmlHelpers.SetCustomXmlProperty(node, Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DatasourceDataproviderParametersProperty.PropertyName, parametersValue);
					ret = true;
				}

				// Convertir instantiatedAttributes
				string instantiatedAttributesValue = node.Attributes["instantiatedAttributes"]?.Value;
				if (instantiatedAttributesValue != null)
				{
					XmlHelpers.SetCustomXmlProperty(node, Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.InstantiatedAttributesProperty.PropertyName, instantiatedAttributesValue);
					ret = true;
				}

				// Convertir conditionsValue
				string conditionsValue = node.Attributes["conditions"]?.Value;
				if (conditionsValue != null)
				{
					// Conditions are normalized by ConditionsHelper.AddSemicolon before they are
					// stored.
					XmlHelpers.SetCustomXmlProperty(node, Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ConditionsProperty.PropertyName, ConditionsHelper.AddSemicolon(conditionsValue));
					ret = true;
				}

				// Convertir sortDescriptionsValue
				string sortDescriptionsValue = node.Attributes["sortDescriptions"]?.Value;
				if (sortDescriptionsValue != null)
				{
					XmlHelpers.SetCustomXmlProperty(node, Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.SortDescriptionsProperty.PropertyName, sortDescriptionsValue);
					ret = true;
				}

				// Convertir dataProviderItemValue
				string dataProviderItemValue = node.Attributes["dataProviderItemValue"]?.Value;
				if (dataProviderItemValue != null)
				{
					XmlHelpers.SetCustomXmlProperty(node, Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DataProviderItemValuesProperty.PropertyName, dataProviderItemValue);
					ret = true;
				}

				// Convertir dataProviderItemDescription
				string dataProviderItemDescriptionValue = node.Attributes["dataProviderItemDescription"]?.Value;
				if (dataProviderItemDescriptionValue != null)
				{
					XmlHelpers.SetCustomXmlProperty(node, Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DataProviderItemDescriptionsProperty.PropertyName, dataProviderItemDescriptionValue);
					ret = true;
				}

				// Convertir dataProvider
				string dataProvider = node.Attributes["dataProvider"]?.Value;
				if (dataProvider != null)
				{
					XmlHelpers.SetCustomXmlProperty(node, "DataProvider", dataProvider);
					ret = true;
				}

				// Convertir ItemValuesValue
				string itemValuesValue = node.Attributes["itemValue"]?.Value;
				if (itemValuesValue != null)
				{
					// The item value and item description references go through a helper that
					// resolves them against the model. Only their results are ORed into the flag.
					ret = InstanceConverterHelper.ConvertAttributeReferenceToCustomProperty(model, node, itemValuesValue, Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ItemValuesProperty.PropertyName) || ret;
				}

				// Convertir itemDescriptionsValue
				string itemDescriptionsValue = node.Attributes["itemDescription"]?.Value;
				if (itemDescriptionsValue != null)
				{
					ret = InstanceConverterHelper.ConvertAttributeReferenceToCustomProperty(model, node, itemDescriptionsValue, "ItemDescriptions") || ret;
				}
			}

			return ret;
		}

		/// <summary>
		/// Moves dataSourceFrom on every controlInfo into the DatasourceFrom custom property,
		/// leaving the attribute in place.
		/// </summary>
		private bool ConvertDatasourceFromProperty(XmlDocument document)
		{
			bool ret = false;
			foreach (XmlNode node in document.SelectNodes("//controlInfo"))
			{
				string datasourceFrom = node.Attributes["dataSourceFrom"]?.Value;
				if (datasourceFrom != null)
				{
					XmlHelpers.SetCustomXmlProperty(node, Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DatasourceFromProperty.PropertyName, datasourceFrom);
					ret = true;
				}
			}
			return ret;
		}

		/// <summary>
		/// Inside each actions container, replaces every actionInCombo with an action element and
		/// every comboAction with an actionGroup element, copying attributes and deep-cloning
		/// children. The node lists are copied with ToList first, because replacing nodes while
		/// enumerating a live selection would disturb the iteration.
		/// </summary>
		private bool ConvertComboActions(XmlDocument document)
		{
			bool ret = false;
			foreach (XmlNode actionsNode in document.SelectNodes("//actions").Cast<XmlNode>().ToList())
			{
				// Combo items are converted first. The later deep clone of each comboAction then
				// carries action children, not actionInCombo children.
				foreach (XmlNode actionInCombo in actionsNode.SelectNodes(".//actionInCombo").Cast<XmlNode>().ToList())
				{
					XmlNode newnode = document.CreateNode(XmlNodeType.Element, "action", "");

					foreach (XmlAttribute att in actionInCombo.Attributes)
					{
						newnode.Attributes.Append((XmlAttribute)att.Clone());
					}

					foreach (XmlNode child in actionInCombo.ChildNodes)
					{
						newnode.AppendChild(child.CloneNode(true));
					}

					// The name check also sees actions converted earlier in this loop. Example:
					// inside a comboAction named More, an item Delete that clashes with an
					// existing Delete action gets caption "Delete" if it had no caption, and
					// becomes "More_Delete".
					if (actionsNode.SelectNodes(".//action").Cast<XmlNode>().Any(a => a.Attributes["name"].Value == newnode.Attributes["name"].Value))
					{
						if (string.IsNullOrEmpty(newnode.Attributes["caption"]?.Value))
						{
							newnode.SetXmlProperty("caption", newnode.Attributes["name"].Value);
						}

						newnode.Attributes["name"].Value = actionInCombo.ParentNode.Attributes["name"].Value + "_" + newnode.Attributes["name"].Value;

					}

					// The replacement takes the original node's place among its siblings, so the
					// action order is kept.
					actionInCombo.ParentNode.ReplaceChild(newnode, actionInCombo);

					ret = true;
				}

				foreach (XmlNode comboAction in actionsNode.SelectNodes(".//comboAction").Cast<XmlNode>().ToList())
				{
					XmlNode newnode = document.CreateNode(XmlNodeType.Element, "actionGroup", "");

					foreach (XmlAttribute att in comboAction.Attributes)
					{
						newnode.Attributes.Append((XmlAttribute)att.Clone());
					}

					foreach (XmlNode child in comboAction.ChildNodes)
					{
						newnode.AppendChild(child.CloneNode(true));
					}

					comboAction.ParentNode.ReplaceChild(newnode, comboAction);

					ret = true;
				}
			}

			return ret;
		}


		/// <summary>
		/// Rewrites the Table distribution of components to Cards. Only the exact attribute value
		/// Table is selected.
		/// </summary>
		private bool ConvertComponentDistributionTableToCard(XmlDocument document)
		{
			bool ret = false;
			foreach (XmlNode node in document.SelectNodes("//components[@componentDistribution='Table']"))
			{
				node.Attributes["componentDistribution"].Value = "Cards";
				ret = true;
			}

			return ret;
		}

		/// <summary>
		/// Moves the query-object attributes, and the component position of each component-bearing
		/// element, into their custom-properties XML. The first list holds seven query property
		/// names. The second list holds only ComponentPosition.
		/// </summary>
		private bool ChangeQueryObjectAttributesToCustomProperties(XmlDocument document)
		{
			bool ret = false;
			string[] propNames = new string[] {
				QueryCodeProperty.Instance.Name,
				QueryTitleProperty.Instance.Name,
				QueryIconProperty.Instance.Name,
				QueryCollapsibleProperty.Instance.Name,
				QueryStartCollapsedProperty.Instance.Name,
				ComponentPositionProperty.Instance.Name,
				QueryAdditionalConditionsProperty.Instance.Name
			};

			foreach (XmlNode node in document.SelectNodes("//queryObject"))
			{
				ret = StandardToCustomProperties(node, propNames) || ret;
			}

			propNames = new string[] {
				ComponentPositionProperty.Instance.Name,
			};

			foreach (XmlNode node in document.SelectNodes("//subWorkWith"))
			{
				ret = StandardToCustomProperties(node, propNames) || ret;
			}

			foreach (XmlNode node in document.SelectNodes("//general"))
			{
				ret = StandardToCustomProperties(node, propNames) || ret;
			}

			foreach (XmlNode node in document.SelectNodes("//paralelTransaction"))
			{
				ret = StandardToCustomProperties(node, propNames) || ret;
			}

			foreach (XmlNode node in document.SelectNodes("//userDefined"))
			{
				ret = StandardToCustomProperties(node, propNames) || ret;
			}

			foreach (XmlNode node in document.SelectNodes("//historyComponent"))
			{
				ret = StandardToCustomProperties(node, propNames) || ret;
			}

			foreach (XmlNode node in document.SelectNodes("//components"))
			{
				ret = StandardToCustomProperties(node, propNames) || ret;
			}

			return ret;
		}

		/// <summary>
		/// Merges each listed attribute of the node into its serialized custom-properties document,
		/// then removes those attributes from the node. An existing Property entry has its Value
		/// replaced, and a missing one is appended. The custom-properties attribute is created and
		/// rewritten even when no listed attribute is present. The node then holds an empty
		/// Properties element.
		/// </summary>
		private static bool StandardToCustomProperties(XmlNode node, string[] QueryProperties)
		{
			bool ret = false;

			XmlAttribute customAttrs = node.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];

			if (customAttrs == null)
			{
				customAttrs = node.OwnerDocument.CreateAttribute("PATTERN_ELEMENT_CUSTOM_PROPERTIES");
				node.Attributes.Append(customAttrs);
			}

			string NodeValue = customAttrs.Value;
			XmlDocument Doc = new XmlDocument();
			if (string.IsNullOrWhiteSpace(NodeValue))
				Doc.LoadXml("<Properties></Properties>");
			else
				Doc.LoadXml(NodeValue);

			// Attributes are collected and removed after the loop. Removing them inside the
			// foreach would change the collection being enumerated.
			List<XmlAttribute> cleanUpList = new List<XmlAttribute>();

			XmlElement propertiesElem = Doc.SelectSingleNode("/Properties") as XmlElement;

			foreach (XmlAttribute att in node.Attributes)
			{
				if (QueryProperties.Contains(att.Name))
				{
					ret = true;
					XmlNode valueElem;

					// This query returns the Name element of a matching entry. The branch below
					// therefore reaches its Value through ParentNode. In the new-entry branch,
					// attrNode instead holds the Property element itself.
					XmlNode attrNode = Doc.SelectSingleNode("//Property/Name[text()='" + att.Name + "']");
					if (attrNode == null)
					{
						attrNode = propertiesElem.AppendChild(Doc.CreateElement("Property"));
						attrNode.AppendChild(Doc.CreateElement("Name")).InnerText = att.Name;
						valueElem = attrNode.AppendChild(Doc.CreateElement("Value"));
					}
					else
						valueElem = attrNode.ParentNode.SelectSingleNode("./Value");

					valueElem.InnerText = att.Value;

					cleanUpList.Add(att);
				}
			}

			foreach (var att in cleanUpList)
			{
				node.Attributes.Remove(att);
			}

			// The whole merged document is written back as a single string, replacing the previous
			// serialization.
			customAttrs.Value = Doc.OuterXml;

			return ret;
		}
		/// <summary>
		/// Sets dateRangeManualInputType to TwoFields on every DateRange filter, overwriting any
		/// earlier value.
		/// </summary>
		private void UpdateDateRangeInputTypeProperty(XmlDocument document)
		{
			foreach (XmlNode node in document.SelectNodes("//filterAttribute[@filterType='DateRange']"))
			{
				node.SetXmlProperty("dateRangeManualInputType", "TwoFields");
			}
		}

		/// <summary>
		/// Renames only the legacy Fields value to TwoFields. Other values stay.
		/// </summary>
		private void UpdateNumericManualInputTypeProperty(XmlDocument tmpDocument)
		{
			foreach (XmlNode node in tmpDocument.SelectNodes("//filterAttribute[@numericRangeManualInputType='Fields']"))
			{
				node.Attributes["numericRangeManualInputType"].Value = "TwoFields";
			}
		}

		/// <summary>
		/// In the custom properties of filters, turns the separators of the condition attribute
		/// list from semicolons into commas. Example: "A;B;C" becomes "A,B,C".
		/// </summary>
		private void ConvertAttributeListProperties(XmlDocument document)
		{
			foreach (XmlNode node in document.SelectNodes("//filter | //filterAttribute"))
			{
				XmlAttribute customProperties = node.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
				if (customProperties != null)
				{
					string nodeValue = customProperties.Value;
					XmlDocument doc = new XmlDocument();
					doc.LoadXml(nodeValue);

					// SelectSingleNode returns only the first match of the union in document
					// order, so only one of the two property names is rewritten per node.
					XmlNode conditionAttributesNode = doc.SelectSingleNode("//Property/Name[text()='genericFilterConditionAttributes']" + " | " + "//Property/Name[text()='conditionAttributes']");
					if (conditionAttributesNode != null)
					{
						XmlNode valueElem = conditionAttributesNode.ParentNode.SelectSingleNode("./Value");
						valueElem.InnerText = valueElem.InnerText.Replace(";", ",");
					}

					customProperties.Value = doc.OuterXml;
				}
			}
		}

		private void ConvertGeneratedObjectNameProperties(XmlDocument document)
		{
			foreach (XmlNode node in document.SelectNodes("//workWith | //subWorkWith | //general | //paralelTransaction | //entityManager"))
			{
				// A name equal to "<default>" is removed entirely rather than stored as text.
				if (node.Attributes["name"] != null && node.Attributes["name"].Value == "<default>")
					node.Attributes.Remove(node.Attributes["name"]);
			}
		}

		/// <summary>
		/// For each grid's attributes child, copies five grid settings across from the parent
		/// workWith or subWorkWith, one call per attribute name.
		/// </summary>
		private void ConvertGridColumnProperties(XmlDocument document)
		{
			foreach (XmlNode node in document.SelectNodes("//workWith/attributes|//subWorkWith/attributes"))
			{
				XmlNode parent = node.ParentNode;
				InstanceConverterHelper.CopyAttributeValueIfExists(parent, "conditions", node, "conditions");
				InstanceConverterHelper.CopyAttributeValueIfExists(parent, "pageCount", node, "pageCount");
				InstanceConverterHelper.CopyAttributeValueIfExists(parent, "persistSelectedRows", node, "persistSelectedRows");
				InstanceConverterHelper.CopyAttributeValueIfExists(parent, "hidePagingBarIfOnePage", node, "hidePagingBarIfOnePage");
				InstanceConverterHelper.CopyAttributeValueIfExists(parent, "useBaseTrn", node, "useBaseTrn");
			}
		}

		/// <summary>
		/// Every action that has a confirmMessage attribute, even an empty one, has its text passed
		/// through Strings.DelimitText. Running this a second time would delimit the text again.
		/// Only the version guard stops that.
		/// </summary>
		private void ConvertConfirmMessagePropertyToExpression(XmlDocument document)
		{
			foreach (XmlNode node in document.SelectNodes("//action"))
			{
				if (node.Attributes["confirmMessage"] != null)
					node.Attributes["confirmMessage"].Value = Strings.DelimitText(node.Attributes["confirmMessage"].Value);
			}
		}

		/// <summary>
		/// Puts the layout value of an action or combo action into a one-property PropertiesObject.
		/// Its serialization becomes the whole PATTERN_ELEMENT_CUSTOM_PROPERTIES value of that
		/// node.
		/// </summary>
		private void ConvertActionLayoutProperty(XmlDocument document)
		{
			foreach (XmlNode node in document.SelectNodes("//action " + " | " + "//comboAction"))
			{
				if (node.Attributes["layout"] != null)
				{
					string valueNode = node.Attributes["layout"].Value;
					PropDefinitionCollection propDefinitionList = new PropDefinitionCollection();
					PropDefinition propDefinition = new PropDefinition("layout", typeof(string));
					propDefinitionList.Add(propDefinition);
					PropertiesObject customPropertiesData = new PropertiesObject(propDefinitionList);
					customPropertiesData.SetPropertyValue("layout", valueNode);
					node.SetXmlProperty("PATTERN_ELEMENT_CUSTOM_PROPERTIES", customPropertiesData.SerializeToXml());
				}
			}
		}

		private void ConvertUseTransactionPropertyToContentProperties(XmlDocument document)
		{
			foreach (XmlNode node in document.SelectNodes("//general" + "|" + "//paralelTransaction"))
			{
				if (node.Attributes["useTransaction"] != null)
				{
					// NotInDisplay switches only the display mode to attributes. Never switches
					// both display and edit modes. Always, or any other value, leaves the node
					// unchanged.
					switch (node.Attributes["useTransaction"].Value)
					{
						case "NotInDisplay":
							node.SetPropertyAndAddAttribute("contentInDisplayMode", "Attributes");
							break;
						case "Never":
							node.SetPropertyAndAddAttribute("contentInDisplayMode", "Attributes");
							node.SetPropertyAndAddAttribute("contentInEditModes", "Attributes");
							break;
						default:
							// Inside this switch, continue simply moves on to the next node, just
							// as break would.
							continue;
					}
				}
			}
		}

		/// <summary>
		/// For each action with a non-empty activityName, finds the related transaction. The action
		/// then records that transaction's name and its security entity name as properties.
		/// </summary>
		private void ConvertSecurityNameActions(XmlDocument document, Transaction transaction, KBModel model)
		{
			if (transaction != null)
			{
				foreach (XmlNode node in document.SelectNodes("//action " + " | " + "//actionInCombo "))
				{
					if (node.Attributes["activityName"] != null && node.Attributes["activityName"].Value != string.Empty)
					{
						Transaction trnRelated = InstanceConverterHelper.FindRelatedTransaction(transaction, node, model);
						if (trnRelated != null)
						{
							node.SetPropertyAndAddAttribute("transactionName", trnRelated.Name);
							node.SetPropertyAndAddAttribute("entityName", Jalnora.SELDAZO.Common.PropertyDefinitions.EntitySecurityNameTrnProperty.Instance.GetValue(trnRelated));
						}
					}
				}
			}
		}

		/// <summary>
		/// Resets deprecated defaults of pageCount and page on every attributes element, then
		/// normalizes page. "&lt;unlimited&gt;" becomes "0", an integer such as "20" is kept, and
		/// text such as "abc" is removed.
		/// </summary>
		public void ConvertPageAndDisplayPageCount(XmlDocument document)
		{
			foreach (XmlNode node in document.SelectNodes("//attributes"))
			{
				InstanceConverterHelper.ResetPropertyIfDeprecatedDefault(node, "pageCount");
				InstanceConverterHelper.ResetPropertyIfDeprecatedDefault(node, "page");

				// page is read after the reset, so an attribute removed by the reset is seen here
				// as null.
				XmlAttribute attr = node.Attributes["page"];
				if (attr != null && attr.Value == "<unlimited>")
				{
					node.Attributes["page"].Value = "0";
				}
				else if (attr != null)
				{
					int recPage;
					if (!int.TryParse(attr.Value, out recPage))
					{
						node.Attributes.Remove(attr);
					}
				}
			}
		}
		/// <summary>
		/// Adds a historyComponent child to the components of each entityManager. It copies the
		/// legacy name, description and condition into objectName, description and condition.
		/// </summary>
		private void ConvertHistoryComponent(XmlDocument document, KBModel model)
		{
			bool genHistoryComponentDefaultValue = GarroTixSettings.Get(model).Template.GenerateHistoryComponent;
			foreach (XmlNode node in document.SelectNodes("//entityManager"))
			{
				XmlAttribute attr = node.Attributes["generateHistoryComponent"];
				// When the template default is on, every entityManager gets the component, even
				// one whose generateHistoryComponent is "False". When the default is off, only an
				// explicit "True" adds it.
				if (genHistoryComponentDefaultValue || (attr != null && attr.Value == "True"))
				{
					XmlNode compNode = document.CreateNode(XmlNodeType.Element, "historyComponent", "");
					if (node.Attributes["historyComponentName"] != null)
					{
						XmlAttribute nameAttr = document.CreateAttribute("objectName");
						nameAttr.Value = node.Attributes["historyComponentName"].Value;
						compNode.Attributes.Append(nameAttr);
					}
					if (node.Attributes["historyComponentDescription"] != null)
					{
						XmlAttribute descriptionAttr = document.CreateAttribute("description");
						descriptionAttr.Value = node.Attributes["historyComponentDescription"].Value;
						compNode.Attributes.Append(descriptionAttr);
					}
					if (node.Attributes["historyComponentCondition"] != null)
					{
						XmlAttribute secCondAttr = document.CreateAttribute("condition");
						secCondAttr.Value = node.Attributes["historyComponentCondition"].Value;
						compNode.Attributes.Append(secCondAttr);
					}
					// Assumes each selected entityManager has a components child to append to.
					node.SelectSingleNode("./components").AppendChild(compNode);
				}
			}
		}

		/// <summary>
		/// Sets code="components" on every components element, overwriting any code it already had.
		/// </summary>
		private void AddCodeToComponents(XmlDocument document)
		{
			foreach (XmlNode node in document.SelectNodes("//components"))
			{
				XmlAttribute codeAttribute = node.Attributes["code"];
				if (codeAttribute == null)
				{
					codeAttribute = document.CreateAttribute("code");
					node.Attributes.Append(codeAttribute);
				}
				codeAttribute.Value = "components";
			}
		}

		/// <summary>
		/// Only the deprecated default of confirmMessage is reset. Custom messages are left for the
		/// later 11.2 step.
		/// </summary>
		private void ConvertConfirmMessageProperty(XmlDocument document)
		{
			foreach (XmlNode node in document.SelectNodes("//action"))
			{
				InstanceConverterHelper.ResetPropertyIfDeprecatedDefault(node, "confirmMessage");
			}
		}

		private void ConvertMasterPageProperty(XmlDocument document, KBModel model)
		{
			foreach (XmlNode node in document.SelectNodes("//workWith"))
			{
				ConvertMasterPageProperty(document, node, model, true);
			}

			foreach (XmlNode node in document.SelectNodes("//entityManager"))
			{
				ConvertMasterPageProperty(document, node, model, false);
			}
		}

		/// <summary>
		/// Acts when the node names a master page explicitly, meaning a value other than
		/// "&lt;default&gt;" or GetFromLayoutObject, or when the instance has an associatedContext.
		/// Without an explicit value, the layout's master page is used, and associatedContext is
		/// appended to its name in the same module. Example: master page MainMaster with context
		/// Mobile resolves to MainMasterMobile.
		/// </summary>
		private void ConvertMasterPageProperty(XmlNode document, XmlNode masterPageNode, KBModel model, bool isWorkWith)
		{
			string associatedContext = string.Empty;
			// The document node is searched for its instance root, and associatedContext stays
			// empty when the root lacks that attribute.
			if (document.SelectSingleNode("instance").Attributes["associatedContext"] != null)
			{
				associatedContext = document.SelectSingleNode("instance").Attributes["associatedContext"].Value;
			}

			if (((masterPageNode.Attributes["masterPage"] != null && masterPageNode.Attributes["masterPage"].Value != "<default>" &&
				masterPageNode.Attributes["masterPage"].Value != "GetFromLayoutObject")) ||
				!string.IsNullOrEmpty(associatedContext))
			{
				WebPanelReference newMasterPageValue = null;

				if (masterPageNode.Attributes["masterPage"] == null || masterPageNode.Attributes["masterPage"].Value == "GetFromLayoutObject" ||
					masterPageNode.Attributes["masterPage"].Value == "<default>")
				{
					WebPanel masterPage = GetMasterPageFromLayout(document, masterPageNode, model, isWorkWith);

					if (masterPage != null)
					{
						WebPanel webPanel = WebPanel.Get(model, new QualifiedName(masterPage.QualifiedName.ModuleName, masterPage.QualifiedName.ObjectName + associatedContext));

						if (webPanel != null)
						{
							newMasterPageValue = new WebPanelReference(webPanel);
						}
					}
				}
				else
				{
					if (masterPageNode.Attributes["masterPage"].Value == "<none>")
					{
						newMasterPageValue = new WebPanelReference();
					}
					else
					{
						WebPanel webPanel = WebPanel.Get(model, new QualifiedName(masterPageNode.Attributes["masterPage"].Value));

						if (webPanel != null)
						{
							newMasterPageValue = new WebPanelReference(webPanel);
						}
					}
				}

				// When no web panel is found, the node's custom properties are left untouched.
				if (newMasterPageValue != null)
				{
					PropDefinitionCollection propDefinitionList = new PropDefinitionCollection();
					PropDefinition propDefinition = new PropDefinition("MasterPageObject", typeof(WebPanelReference));
					propDefinitionList.Add(propDefinition);
					PropertiesObject customPropertiesData = new PropertiesObject(propDefinitionList);
					customPropertiesData.SetPropertyValue("MasterPageObject", newMasterPageValue);
					masterPageNode.SetXmlProperty("PATTERN_ELEMENT_CUSTOM_PROPERTIES", customPropertiesData.SerializeToXml());
				}
			}
		}

		/// <summary>
		/// Chooses the responsive or classic layout object and returns the web panel named by that
		/// layout's MasterPage property, or null. The node's own layout reference comes first. If
		/// it has none, the template default for work-with or entity-manager layouts is used.
		/// </summary>
		private WebPanel GetMasterPageFromLayout(XmlNode document, XmlNode masterPageNode, KBModel model, bool isWorkWith)
		{
			bool isWebResposive;

			// The instance's webFormDefaults wins. Only when it is absent is the design system
			// family of the general settings consulted.
			if (document.SelectSingleNode("instance").Attributes["webFormDefaults"] == null)
			{
				isWebResposive = DesignSystemFamilyProperty.Instance.GetValue(SELDAZOGeneralSettings.Get(model)) == DesignSystemFamily.ResponsiveDesign;
			}
			else
			{
				isWebResposive = document.SelectSingleNode("instance").Attributes["webFormDefaults"].Value == "Responsive Web Design";
			}

			WebPanel layoutObject;
			if (isWebResposive)
			{
				if (masterPageNode.Attributes["ResponsiveLayoutObject"] != null)
				{
					layoutObject = Jalnora.SELDAZO.Common.Helpers.Helpers.ConvertReferenceToWebPanel(masterPageNode.Attributes["ResponsiveLayoutObject"].Value, model);
				}
				else
				{
					GarroTixSettings settings = GarroTixSettings.Get(model);
					if (isWorkWith)
						layoutObject = settings.Layout.ResponsiveWorkWithLayout;
					else
						layoutObject = settings.Layout.ResponsiveEntityManagerLayout;
				}
			}
			else
			{
				if (masterPageNode.Attributes["LayoutObject"] != null)
				{
					layoutObject = Jalnora.SELDAZO.Common.Helpers.Helpers.ConvertReferenceToWebPanel(masterPageNode.Attributes["LayoutObject"].Value, model);
				}
				else
				{
					GarroTixSettings settings = GarroTixSettings.Get(model);
					if (isWorkWith)
						layoutObject = settings.Layout.WorkWithLayout;
					else
						layoutObject = settings.Layout.EntityManagerLayout;
				}
			}

			if (layoutObject == null)
			{
				return null;
			}

			// A layout without a MasterPage reference gives null, and no master page is written.
			WebPanelReference masterPage = layoutObject.GetPropertyValue<WebPanelReference>("MasterPage");
			if (masterPage != null)
			{
				return WebPanel.Get(model, masterPage.ObjKey.Id);
			}

			return null;
		}

		/// <summary>
		/// Pushes each instance-level layout setting down to the matching pattern nodes. General
		/// and paralelTransaction nodes both take the GeneralLayout values. The instance attributes
		/// themselves stay in place.
		/// </summary>
		private void ConvertLayoutProperties(XmlDocument document)
		{
			XmlNode instanceNode = document.SelectSingleNode("instance");
			this.ConvertTopLayoutPropertyToObject(instanceNode, "WorkWithLayout", "//workWith", "LayoutObject");
			this.ConvertTopLayoutPropertyToObject(instanceNode, "SubWorkWithLayout", "//subWorkWith", "LayoutObject");
			this.ConvertTopLayoutPropertyToObject(instanceNode, "GeneralLayout", "//general", "LayoutObject");
			this.ConvertTopLayoutPropertyToObject(instanceNode, "GeneralLayout", "//paralelTransaction", "LayoutObject");
			this.ConvertTopLayoutPropertyToObject(instanceNode, "EntityManagerLayout", "//entityManager", "LayoutObject");
			this.ConvertTopLayoutPropertyToObject(instanceNode, "ResponsiveWorkWithLayout", "//workWith", "ResponsiveLayoutObject");
			this.ConvertTopLayoutPropertyToObject(instanceNode, "ResponsiveSubWorkWithLayout", "//subWorkWith", "ResponsiveLayoutObject");
			this.ConvertTopLayoutPropertyToObject(instanceNode, "ResponsiveGeneralLayout", "//general", "ResponsiveLayoutObject");
			this.ConvertTopLayoutPropertyToObject(instanceNode, "ResponsiveGeneralLayout", "//paralelTransaction", "ResponsiveLayoutObject");
			this.ConvertTopLayoutPropertyToObject(instanceNode, "ResponsiveEntityManagerLayout", "//entityManager", "ResponsiveLayoutObject");
		}

		private void ConvertTopLayoutPropertyToObject(XmlNode instanceNode, string oldProperty, string newNodeXPath, string newProperty)
		{
			// An empty or missing instance value skips the copy. A non-empty one overwrites any
			// value the target nodes already had.
			if (instanceNode.Attributes[oldProperty] != null && !string.IsNullOrEmpty(instanceNode.Attributes[oldProperty].Value))
			{
				// The path starts with //, so the whole document is searched, not only the
				// instance node's descendants.
				foreach (XmlNode newNode in instanceNode.SelectNodes(newNodeXPath))
				{
					XmlAttribute destinyAttribute = newNode.Attributes[newProperty];
					if (destinyAttribute == null)
					{
						destinyAttribute = newNode.OwnerDocument.CreateAttribute(newProperty);
						newNode.Attributes.Append(destinyAttribute);
					}

					destinyAttribute.Value = instanceNode.Attributes[oldProperty].Value;
				}
			}
		}
		/// <summary>
		/// Copies the after-insert, after-update and after-delete navigation to the transaction
		/// only once. Once the transaction has LanviRa_NavigationConverted set, it is skipped.
		/// Runs only on a server knowledge base, and any exception is swallowed so opening the
		/// design continues.
		/// </summary>
		private void ConvertAfterTrnValue(XmlDocument document, KBModel model, KBObject parentObject)
		{
			if (!Context.GetIsServerKnowledgeBase(model)) return;
			try
			{
				Transaction trn = null;
				XmlNode trnNode = document.SelectSingleNode("instance/transaction");
				// A parent transaction takes precedence. Otherwise the reference in the
				// instance/transaction element is resolved against the model.
				if (parentObject != null && parentObject is Transaction)
				{
					trn = parentObject as Transaction;
				}
				else if (trnNode != null)
				{
					trn = Jalnora.SELDAZO.Common.Helpers.Helpers.ConvertReferenceToTransaction(trnNode.Attributes["transaction"].Value, model);
				}

				if (trn != null)
				{
					// Fetches the design-model copy by qualified name. The navigation flag is read
					// from this copy, and both copies are handed to the helper.
					Transaction trnModified = Transaction.Get(model.KB.DesignModel, trn.QualifiedName);
					if (!trnModified.GetPropertyValue<bool>("LanviRa_NavigationConverted"))
					{
						bool afterInsertSaved = false;
						bool afterUpdateSaved = false;
						bool afterDeleteSaved = false;
						// A missing afterInsert, afterUpdate or afterDelete attribute passes null
						// to the helper.
						afterInsertSaved = InstanceConverterHelper.SetPropertyToTransaction(trnModified, trn, "LanviRa_AfterInsert", trnNode.Attributes["afterInsert"]?.Value);
						afterUpdateSaved = InstanceConverterHelper.SetPropertyToTransaction(trnModified, trn, "LanviRa_AfterUpdate", trnNode.Attributes["afterUpdate"]?.Value);
						afterDeleteSaved = InstanceConverterHelper.SetPropertyToTransaction(trnModified, trn, "LanviRa_AfterDelete", trnNode.Attributes["afterDelete"]?.Value);

						// The flag is set and the transaction saved only when at least one of the
						// three values was stored.
						if (afterInsertSaved || afterUpdateSaved || afterDeleteSaved)
						{
							trn.SetPropertyValue("LanviRa_NavigationConverted", true);
							trn.Save();
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}
		/// <summary>
		/// Resets the deprecated defaults of the six mode switches on every modes element.
		/// </summary>
		private void ConvertDefaultValueInModes(XmlDocument document)
		{
			foreach (XmlNode node in document.SelectNodes("//modes"))
			{
				InstanceConverterHelper.ResetPropertyIfDeprecatedDefault(node, "Insert");
				InstanceConverterHelper.ResetPropertyIfDeprecatedDefault(node, "Update");
				InstanceConverterHelper.ResetPropertyIfDeprecatedDefault(node, "Delete");
				InstanceConverterHelper.ResetPropertyIfDeprecatedDefault(node, "Display");
				InstanceConverterHelper.ResetPropertyIfDeprecatedDefault(node, "Report");
				InstanceConverterHelper.ResetPropertyIfDeprecatedDefault(node, "Export");
			}
		}

		/// <summary>
		/// Flattens filter/attributes into the filter. The two layout attributes are lifted onto
		/// the filter, and the child items are moved up in their original order.
		/// </summary>
		private void ConvertFiltersStructure(XmlDocument document)
		{
			foreach (XmlNode node in document.SelectNodes("//filter"))
			{
				XmlNode attributesFilter = node.SelectSingleNode("./attributes");
				if (attributesFilter != null)
				{
					node.RemoveChild(attributesFilter); //Same as renaming

					if (attributesFilter.Attributes["responsiveSizes"] != null)
					{
						// XmlAttributeCollection.Append replaces any attribute of the same name
						// already on the filter, so the value from the attributes child wins.
						node.Attributes.Append(document.CreateAttribute("responsiveSizes"));
						node.Attributes["responsiveSizes"].Value = attributesFilter.Attributes["responsiveSizes"].Value;
					}

					if (attributesFilter.Attributes["descriptionsLayout"] != null)
					{
						node.Attributes.Append(document.CreateAttribute("descriptionsLayout"));
						node.Attributes["descriptionsLayout"].Value = attributesFilter.Attributes["descriptionsLayout"].Value;
					}

					// AppendChild moves the node out of attributesFilter, so taking FirstChild
					// repeatedly empties it and keeps the order.
					while (attributesFilter.FirstChild != null)
					{
						node.AppendChild(attributesFilter.FirstChild);
					}
				}
			}
		}

		/// <summary>
		/// Grid conditions of workWith and subWorkWith nodes are handed to ConditionsHelper
		/// together with the model.
		/// </summary>
		private void ConvertConditions(XmlDocument document, KBModel model)
		{
			foreach (XmlNode node in document.SelectNodes("//workWith"))
				ConditionsHelper.ConvertGridConditions(node, model);
			foreach (XmlNode node in document.SelectNodes("//subWorkWith"))
				ConditionsHelper.ConvertGridConditions(node, model);
		}

		private void ConvertIncludeInMenuProperty(XmlDocument document)
		{
			try
			{
				foreach (XmlNode node in document.SelectNodes("//workWith"))
				{
					if (node.Attributes["includeInMenu"] != null)
					{
						// Any value other than true or false, in any case, is cleared. Exceptions
						// are swallowed, so a failure leaves the nodes already processed converted
						// and the rest unchanged.
						string workvalue = node.Attributes["includeInMenu"].Value.ToLower();
						if (workvalue != "true" && workvalue != "false")
						{
							node.Attributes["includeInMenu"].Value = null;
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}

		private void ConvertLineSeparators(XmlDocument document)
		{
			// The line separator, tabs, group and columns conversions all delegate to
			// ConvertToKey. Each passes its own XPath, key attribute name and prefix.
			InstanceConverterHelper.ConvertToKey(document, "//lineSeparator", "Id", "ls");
		}

		/// <summary>
		/// A valid control name starts with a letter, followed by letters, digits or underscores,
		/// in either case. "Btn_1" matches, while "1Btn" and "New Item" do not.
		/// </summary>
		private static readonly Regex validControlNameRegexp = new Regex("^[a-z][a-z0-9_]*$", RegexOptions.IgnoreCase);

		public static bool IsValidControlName(string name)
		{
			return name != null && validControlNameRegexp.IsMatch(name);
		}

		public static string CleanControlName(string name)
		{
			// Drops every character that is not an ASCII letter, digit or underscore. "New Item!"
			// becomes "NewItem", and null stays null.
			return name != null ? new Regex("[^a-zA-Z0-9_]").Replace(name, string.Empty) : null;
		}

		/// <summary>
		/// Cleans the name of every action whose name fails IsValidControlName, and reports whether
		/// any action was changed.
		/// </summary>
		private bool FixActionControlNames(XmlDocument document)
		{
			bool foundControlsToFix = false;
			foreach (XmlNode node in document.SelectNodes("//action"))
			{
				XmlAttribute nameAttribute = node.Attributes["name"];

				if (!IsValidControlName(nameAttribute?.Value))
				{
					nameAttribute.Value = CleanControlName(nameAttribute.Value);
					foundControlsToFix = true;
				}
			}

			return foundControlsToFix;
		}

		private void ConvertTabs(XmlDocument document)
		{
			InstanceConverterHelper.ConvertToKey(document, "//Tabs", "ControlName", "tabs");
		}

		private void ConvertGroups(XmlDocument document)
		{
			// The key attribute is passed exactly as written, so controlName here and ControlName
			// for tabs and columns are different attributes.
			InstanceConverterHelper.ConvertToKey(document, "//Group", "controlName", "group");
		}

		private void ConvertColumns(XmlDocument document)
		{
			InstanceConverterHelper.ConvertToKey(document, "//Columns", "ControlName", "columns");
		}
		/// <summary>
		/// Coloca PopUp como valor target a los actions con useWindowsDataType="True" y elimina el valor PopUp de target cuando useWindowsDataType="False"
		/// </summary>
		public void ConvertTargetInActions(XmlDocument document)
		{
			try
			{
				foreach (XmlNode node in document.SelectNodes("//action"))
				{
					// The useWindowsDataType test ignores case. A matching action gets a target
					// attribute created if needed, then set to PopUp.
					if (node.Attributes["useWindowsDataType"] != null && node.Attributes["useWindowsDataType"].Value.ToLower() == "true")
					{
						if (node.Attributes["target"] == null)
						{
							XmlAttribute node_att = node.OwnerDocument.CreateAttribute("target");
							node.Attributes.Append(node_att);
						}

						node.Attributes["target"].Value = "PopUp";
					}
					else if (node.Attributes["target"] != null && node.Attributes["target"].Value == "PopUp")
					{
						// An action that keeps a PopUp target without the window flag is moved to
						// "_blank", so PopUp remains only where the flag asks for it.
						node.Attributes["target"].Value = "_blank";
					}
				}

				// Combo items only gain PopUp. Append replaces any existing target, and items
				// without the flag keep their target. Any exception ends the conversion silently.
				foreach (XmlNode node in document.SelectNodes("//actionInCombo"))
				{
					if (node.Attributes["useWindowsDataType"] != null)
					{
						if (node.Attributes["useWindowsDataType"].Value.ToLower() == "true")
						{
							XmlAttribute node_att = node.OwnerDocument.CreateAttribute("target");
							node_att.Value = "PopUp";
							node.Attributes.Append(node_att);
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}

		public void ConvertUseTransactionProperty(XmlDocument document)
		{
			foreach (XmlNode node in document.SelectNodes("//general"))
			{
				ConvertUseTransactionProperty(node);
			}

			foreach (XmlNode node in document.SelectNodes("//paralelTransaction"))
			{
				ConvertUseTransactionProperty(node);
			}
		}

		/// <summary>
		/// "true", in any case, becomes Always. Every other value, "false" included, becomes
		/// NotInDisplay. A node without useTransaction is left alone.
		/// </summary>
		public void ConvertUseTransactionProperty(XmlNode tabularNode)
		{
			if (tabularNode.Attributes["useTransaction"] != null)
			{
				if (tabularNode.Attributes["useTransaction"].Value.ToLower() == "true")
					tabularNode.Attributes["useTransaction"].Value = "Always";
				else
				{
					tabularNode.Attributes["useTransaction"].Value = "NotInDisplay";
				}
			}
		}

		public void ConverEventElement(XmlDocument document)
		{
			// Every event element is replaced by an eventOrSub element with the same attributes
			// and children.
			foreach (XmlNode node in document.SelectNodes("//event"))
			{
				this.RenameNode((XmlElement)node, "eventOrSub");
			}
		}

		/// <summary>
		/// Moves every attribute and child into a new element, then swaps it into the parent.
		/// Moving empties the old node, which is what ends both loops. Attribute and child order
		/// are kept. A node without a parent stays detached, and the replacement is dropped.
		/// </summary>
		public void RenameNode(XmlElement eventsNode, string newName)
		{
			XmlElement replacement = eventsNode.OwnerDocument.CreateElement(newName);

			while (eventsNode.HasAttributes) { replacement.SetAttributeNode(eventsNode.RemoveAttributeNode(eventsNode.Attributes[0])); }
			while (eventsNode.HasChildNodes) { replacement.AppendChild(eventsNode.FirstChild); }
			if (eventsNode.ParentNode != null) eventsNode.ParentNode.ReplaceChild(replacement, eventsNode);
		}

		public void UpdateGridProperties(XmlDocument document)
		{
			// For each grid, the page, pageCount, scroll, height and width attributes are copied
			// down to its attributes child.
			foreach (XmlNode node in document.SelectNodes("//workwith | //subWorkWith"))
			{
				XmlNode subNodeTmp = node.SelectSingleNode("attributes");
				if (subNodeTmp != null)
				{
					this.ConvertAttributeToNode(node, subNodeTmp, "page");
					this.ConvertAttributeToNode(node, subNodeTmp, "pageCount");
					this.ConvertAttributeToNode(node, subNodeTmp, "scroll");
					this.ConvertAttributeToNode(node, subNodeTmp, "height");
					this.ConvertAttributeToNode(node, subNodeTmp, "width");
				}
			}
		}

		public void ConvertAttributeToNode(XmlNode sourceNode, XmlNode destinyNode, string attributeName)
		{
			// Copies only when the source has the attribute and the target does not yet have it.
			// The source keeps its copy.
			if (sourceNode.Attributes[attributeName] != null
				&& sourceNode.Attributes[attributeName].Value != null
				&& destinyNode.Attributes[attributeName] == null)
			{
				XmlAttribute destinyAttribute = destinyNode.OwnerDocument.CreateAttribute(attributeName);
				destinyAttribute.Value = sourceNode.Attributes[attributeName].Value;
				destinyNode.Attributes.Append(destinyAttribute);
			}
		}

		/// <summary>
		/// Element names treated as layout items when rows are built. Every other child occupies a
		/// row on its own.
		/// </summary>
		private static readonly string[] iitemNodes = new string[] { "attribute", "variable", "filterAttribute" };

		/// <summary>
		/// Splits a container's children into layout rows. An item with noSkip missing or "False"
		/// starts a new row, another item with any other noSkip joins the current row, and a
		/// non-item element forms a row alone. Example: [A, B noSkip=True, group G, V] gives
		/// [[A,B],[G],[V]].
		/// </summary>
		public static List<List<XmlNode>> GetTableRows(XmlNode parent)
		{
			List<List<XmlNode>> parentRows = new List<List<XmlNode>>();

			// newrow is true at the start and right after a standalone element, so the next item
			// opens a row without pushing an empty one.
			bool newrow = true;
			List<XmlNode> currentRow = new List<XmlNode>();
			foreach (XmlNode child in parent.ChildNodes)
			{
				if (iitemNodes.Contains(child.Name))
				{
					if ((child.Attributes["noSkip"] == null) || (child.Attributes["noSkip"].Value == "False"))
					{
						if (!newrow)
						{
							if (currentRow != null)
							{
								parentRows.Add(currentRow);
							}
							currentRow = new List<XmlNode>();
						}
					}
					currentRow.Add(child);
					newrow = false;
				}
				else
				{
					if (!newrow)
					{
						if (currentRow != null)
						{
							parentRows.Add(currentRow);
						}
					}
					currentRow = new List<XmlNode> { child };
					parentRows.Add(currentRow);
					currentRow = new List<XmlNode>();
					newrow = true;
				}
			}
			// Adds the last open row, which has not been pushed inside the loop.
			if (currentRow != null && currentRow.Count > 0)
			{
				parentRows.Add(currentRow);
			}
			return parentRows;

		}

		/// <summary>
		/// For each element with a percentage labelSize, writes that percentage into the parent's
		/// responsive sizes. The target is the cell at the element's row and column, for every
		/// scale except Tablet.
		/// </summary>
		private bool FixLabelSizes(XmlDocument document)
		{
			Regex regex = new Regex(@"(\d+)%");
			foreach (XmlNode node in document.SelectNodes("//*[@labelSize]"))
			{
				string labelSize = node.Attributes["labelSize"].Value;
				// Takes the first run of digits that is directly followed by '%'; "30%" gives 30.
				// A value with no such run is left as it is.
				MatchCollection labelSizeMatches = regex.Matches(labelSize);
				if (labelSizeMatches.Count == 0)
					continue;
				// Only the digits of the first match are parsed as the new label width.
				uint newLabelSize = uint.Parse(labelSizeMatches[0].Groups[1].Value);

				XmlNode parent = node.ParentNode;

				List<List<XmlNode>> parentRows = GetTableRows(parent);
				// One entry per row, holding its cell count. The row example above gives [2,1,1].
				int[] rowSizes = parentRows.Select(list => list.Count).ToArray();

				LanviRaResponsiveSizes sizes = null;
				// Existing responsiveSizes text is parsed with the converter. Without it, a fresh
				// LanviRaResponsiveSizes is filled from the row sizes by PropagateDefaults.
				if (parent.Attributes["responsiveSizes"] != null)
				{
					sizes = (LanviRaResponsiveSizes)new LanviRaResponsiveSizesConverter().ConvertFrom(parent.Attributes["responsiveSizes"].Value);
				}
				else
				{
					sizes = new LanviRaResponsiveSizes();
				}

				sizes.PropagateDefaults(rowSizes);

				int row, column;
				this.GetItemPositionInParent(node, parentRows, out row, out column);

				foreach (var value in sizes.Values.Where(sv => sv.Scale != ResponsiveScale.Tablet))
				{
					// Scales whose grid has fewer rows or cells than the item's position are
					// skipped, not extended.
					if (row < value.Rows.Count && column < value.Rows[row].Cells.Count)
					{
						var cell = value.Rows[row].Cells[column];
						cell.LabelWidthIsDefault = false;
						cell.LabelWidthPercentage = newLabelSize;
					}
				}

				// The attribute is created when absent, then overwritten with the re-serialized
				// sizes, so every scale's changes are kept.
				if (parent.Attributes["responsiveSizes"] == null)
					parent.Attributes.Append(document.CreateAttribute("responsiveSizes"));

				parent.Attributes["responsiveSizes"].Value = new LanviRaResponsiveSizesConverter().ConvertToString(sizes);
			}

			// Returns true unconditionally. ConvertBeforeRead sets its flag on its own anyway.
			return true;
		}

		/// <summary>
		/// Gives the zero-based row and column of the node. For V in [[A,B],[G],[V]] that is row 2,
		/// column 0. If the node is absent, row ends up equal to the number of rows, and
		/// FixLabelSizes's bounds check then skips every scale.
		/// </summary>
		private void GetItemPositionInParent(XmlNode dataNode, List<List<XmlNode>> rows, out int row, out int column)
		{
			row = 0;
			column = 0;
			foreach (var rowNodes in rows)
			{
				column = 0;
				foreach (var node in rowNodes)
				{
					if (node == dataNode)
					{
						return;
					}

					column++;
				}

				row++;
			}
		}
		/// <summary>
		/// Splits the single UseIn choice into three flags by adding a "False" attribute for each
		/// excluded use. UseIn itself stays. All, or any unlisted value, adds nothing but still
		/// counts as a change.
		/// </summary>
		private bool FixUseInProperties(XmlDocument document)
		{
			bool ret = false;
			foreach (XmlNode node in document.SelectNodes("//*[@UseIn]"))
			{
				ret = true;

				switch (node.Attributes["UseIn"].Value)
				{
					case "WorkWith":
						DisableExport(document, node);
						DisableReport(document, node);
						break;
					case "Export":
						DisableReport(document, node);
						DisableWorkWith(document, node);
						break;
					case "Report":
						DisableExport(document, node);
						DisableWorkWith(document, node);
						break;
					case "WorkWithAndReport":
						DisableExport(document, node);
						break;
					case "WorkWithAndExport":
						DisableReport(document, node);
						break;
					case "ReportAndExport":
						DisableWorkWith(document, node);
						break;
					case "All":
						break;
				}
			}
			return ret;
		}

		private static void DisableWorkWith(XmlDocument document, XmlNode dataNode)
		{
			// The WorkWith, Report and Export helpers each append an attribute, and Append
			// replaces an existing attribute of the same name, so the value is always "False"
			// afterwards.
			XmlAttribute useInWorkWith = document.CreateAttribute("UseInWorkWith");
			useInWorkWith.Value = bool.FalseString;
			dataNode.Attributes.Append(useInWorkWith);
		}

		private static void DisableReport(XmlDocument document, XmlNode dataNode)
		{
			XmlAttribute useInReport = document.CreateAttribute("UseInReport");
			useInReport.Value = bool.FalseString;
			dataNode.Attributes.Append(useInReport);
		}

		private static void DisableExport(XmlDocument document, XmlNode dataNode)
		{
			XmlAttribute useInExport = document.CreateAttribute("UseInExport");
			useInExport.Value = bool.FalseString;
			dataNode.Attributes.Append(useInExport);
		}

		/// <summary>
		/// Runs on the loaded instance rather than on XML, for steps that need typed element
		/// access. The same threshold rule and the same change flag apply as in ConvertBeforeRead.
		/// </summary>
		protected override bool ConvertAfterRead(PatternInstance instance, XmlDocument rawData, Version fromVersion, Version toVersion)
		{
			bool reSave = false;
			if (fromVersion < new Version(10, 93) && toVersion >= new Version(10, 93))
			{
				this.ConvertOldOrders(instance);
				reSave = true;
			}
			if (fromVersion < new Version(13, 0) && toVersion >= new Version(13, 0))
			{
				// Default description conversion is delegated and always requests a resave.
				GarmeLin.SELDAZO.Common.VersionAdapterDescriptionResolver.ConvertDefaultDescriptions(instance);
				reSave = true;
			}
			if (fromVersion < new Version(13, 1) && toVersion >= new Version(13, 1))
			{
				reSave = ConvertPropertiesToGenerateGridSettings(instance) || reSave;
			}

			return reSave;
		}

		/// <summary>
		/// Only for instances whose root webFormDefaults is Responsive Web Design. A grid for which
		/// IsGeneratingGridSettings returns false over the listed property names gets
		/// generateGridSettings set to false.
		/// </summary>
		private bool ConvertPropertiesToGenerateGridSettings(PatternInstance instance)
		{
			bool ret = false;
			if (instance.PatternPart.RootElement.Attributes.GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design")
			{
				foreach (var workWithNode in instance.PatternPart.SelectElements("//workWith | //subWorkWith"))
				{
					if (!workWithNode.IsGeneratingGridSettings(
							"allowGridViewPersistence",
							"pageOptions",
							"pagingMode",
							"page",
							"attributes",
							"layoutContent",
							"orders",
							"order",
							"simpleOrder",
							"AllowRuntimeColumnSelection"
							))
					{
						workWithNode.Attributes.SetPropertyValue("generateGridSettings", false);
						ret = true;
					}
				}
			}

			return ret;
		}

		/// <summary>
		/// Within each orders element, groups the single-child orders by the attribute their child
		/// references. Each attribute with one or two orders is replaced by one simpleOrder. Orders
		/// with several children, and attributes with three or more orders, stay as they are.
		/// </summary>
		private void ConvertOldOrders(PatternInstance instance)
		{
			foreach (PatternInstanceElement patternElement in instance.PatternPart.SelectElements("//orders"))
			{
				Dictionary<EntityKey, List<PatternInstanceElement>> attributesList = new Dictionary<EntityKey, List<PatternInstanceElement>>();

				foreach (PatternInstanceElement order in patternElement.Children)
				{
					if (order.Children.Count == 1)
					{
						EntityKey attribute = order.Children.First().Attributes.GetPropertyValue<KBObjectReference>("attributeReference").EntityKey;
						if (!(attributesList.ContainsKey(attribute)))
						{
							attributesList[attribute] = new List<PatternInstanceElement>();
						}
						attributesList[attribute].Add(order);
					}
				}

				foreach (EntityKey attribute in attributesList.Keys)
				{
					List<PatternInstanceElement> ordersForAttribute = attributesList[attribute];
					if (ordersForAttribute.Count <= 2)
					{
						PatternInstanceElement newSimpleOrder = patternElement.Children.CreateChildElement("simpleOrder");
						newSimpleOrder.Attributes.SetPropertyValue("attributeReference", new KBObjectReference(attribute));

						PatternInstanceElement ascOrder = ordersForAttribute.FirstOrDefault(order => order.Children.First().Attributes.GetPropertyValue<bool>("ascending"));

						PatternInstanceElement descOrder = ordersForAttribute.FirstOrDefault(order => !(order.Children.First().Attributes.GetPropertyValue<bool>("ascending")));

						bool newOrderAdded = false;

						// One ascending and one descending order give direction Both, and the
						// order names become the two captions. Two orders in the same direction
						// match no branch and are left unchanged.
						if (ascOrder != null && descOrder != null && ordersForAttribute.Count == 2)
						{
							newSimpleOrder.Attributes.SetPropertyValue("direction", "Both");
							newSimpleOrder.Attributes.SetPropertyValue("ascendingCaption", ascOrder.Attributes.GetPropertyValue<string>("name"));
							newSimpleOrder.Attributes.SetPropertyValue("descendingCaption", descOrder.Attributes.GetPropertyValue<string>("name"));
							newOrderAdded = true;
						}
						else if (ascOrder != null && ordersForAttribute.Count == 1)
						{
							newSimpleOrder.Attributes.SetPropertyValue("direction", "Ascending");
							newSimpleOrder.Attributes.SetPropertyValue("ascendingCaption", ascOrder.Attributes.GetPropertyValue<string>("name"));
							newOrderAdded = true;
						}
						else if (descOrder != null && ordersForAttribute.Count == 1)
						{
							newSimpleOrder.Attributes.SetPropertyValue("direction", "Descending");
							newSimpleOrder.Attributes.SetPropertyValue("descendingCaption", descOrder.Attributes.GetPropertyValue<string>("name"));
							newOrderAdded = true;
						}

						if (newOrderAdded)
						{
							// The index of the earliest original is taken before removal. Every
							// removed order sits at or after it, so the simpleOrder lands exactly
							// where that first order was.
							int index = patternElement.Children.IndexOf(ordersForAttribute.First());
							patternElement.Children.RemoveAll(ordersForAttribute);
							patternElement.Children.Insert(index, newSimpleOrder);
						}
					}
				}
			}
		}
	}
}
