/*
 * Upgrades a stored pattern instance from an older format version to a newer one.
 * ConvertBeforeRead edits the raw XmlDocument before it is loaded, and ConvertAfterRead edits the
 * loaded PatternInstance element tree. Each step runs only when fromVersion is below its threshold
 * and toVersion is at or above it, and steps run in ascending threshold order, so later steps see
 * the output of earlier ones. Each step reports whether it changed anything, and each override ORs
 * these into its result. GetTableRows and GetItemPositionInParent place a labelled item in its
 * parent's rows so that FixLabelSizes can move its label width into the parent's responsive sizes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using LanviRa.Utils;
using Artech.Common.Collections;
using Artech.Genexus.Common.CustomTypes;
using GarmeLin.SELDAZO.Common;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace GarmeLin.ValriRex.Custom
{
	class ValriRexVersionAdapter : PatternInstanceVersionAdapter
	{
		/// <summary>
		/// Both constants hold "description": one is used as the XML attribute name in
		/// ConvertNoSkipProperty, the other as the property name passed to the description default
		/// converter.
		/// </summary>
		const string DescriptionAttribute = "description";
		const string DESCRIPTION = "description";
		/// <summary>
		/// Cached thresholds for the three newest steps; the older steps build their Version on
		/// each call.
		/// </summary>
		static readonly Version V14_0 = new Version(14, 0);
		static readonly Version V14_4 = new Version(14, 4);
		static readonly Version V14_5 = new Version(14, 5);

		/// <summary>
		/// Worked example: from 13.3 to 14.0 only the 13.4 and 14.0 steps run, because 13.3 is not
		/// below 13.3 and 14.0 is below 14.4.
		/// </summary>
		protected override bool ConvertBeforeRead(PatternBaseData settings, XmlDocument document, Version fromVersion, Version toVersion)
		{
			bool converted = false;

			if ((fromVersion < new Version(10, 81)) && (toVersion >= new Version(10, 81)))
			{
				// FixControlNames always returns true, so this step alone marks the document as
				// converted.
				converted = FixControlNames(document, converted);
			}

			if ((fromVersion < new Version(10, 82)) && (toVersion >= new Version(10, 82)))
			{
				// FixLabelSizes returns true even when no node has a labelSize attribute.
				converted |= FixLabelSizes(document);
			}

			if ((fromVersion < new Version(10, 83)) && (toVersion >= new Version(10, 83)))
			{
				InstanceConverterHelper.ConvertToKeyRegularDontMatchControlName(document, "//attributes", "Name", "Attributes_conv");
				converted = true;
			}

			if ((fromVersion < new Version(10, 83)) && (toVersion >= new Version(10, 83)))
			{
				InstanceConverterHelper.ConvertToKeyRegularDontMatchControlName(document, "//attributes", "Name", "Attributes_conv");
				converted = true;
			}

			if ((fromVersion < new Version(10, 85)) && (toVersion >= new Version(10, 85)))
			{
				ConvertConfirmMessageProperty(document);
				converted = true;
			}

			if ((fromVersion < new Version(11, 2)) && (toVersion >= new Version(11, 2)))
			{
				ConvertConfirmMessagePropertyToExpression(document);
				converted = true;
			}

			if ((fromVersion < new Version(13, 3)) && (toVersion >= new Version(13, 3)))
			{
				// The call comes before "|| converted" so it always runs. Written the other way
				// round, short-circuiting would skip it once an earlier step had set the flag.
				converted = ConvertDatasourceFromProperty(document) || converted;
			}

			if ((fromVersion < new Version(13, 4)) && (toVersion >= new Version(13, 4)))
			{
				converted = ConvertControlInfoDatasourceProperties(settings.Model, document) || converted;
			}

			if ((fromVersion < V14_0) && (toVersion >= V14_0))
			{
				converted = ConvertNoSkipProperty(settings.Model, document) || converted;
			}

			if ((fromVersion < V14_4) && (toVersion >= V14_4))
			{
				converted = InstanceConverterHelper.ConvertControlInfoProperties(document) || converted;
			}

			if ((fromVersion < V14_5) && (toVersion >= V14_5))
			{
				// The cast gives null when the parent is not a Transaction, and
				// ConvertItemDescriptionDefault then returns false without touching the document.
				converted = ConvertItemDescriptionDefault(settings.Model, document, settings.Parent as Transaction) || converted;
			}

			return converted;
		}

		/// <summary>
		/// Returns false at once when there is no transaction, because descriptions are resolved
		/// against it.
		/// </summary>
		private bool ConvertItemDescriptionDefault(KBModel model, XmlDocument document, Transaction transaction)
		{
			bool converted = false;

			if (transaction == null)
				return converted;

			// The flag is kept across passes, so the result reports whether any attribute node
			// changed.
			foreach (object node in document.SelectNodes("//attribute"))
			{
				converted = VersionAdapters.ConvertNodeItemDescriptionDefault((XmlNode)node, model, transaction, "attribute", DESCRIPTION, false) || converted;
			}
			return converted;
		}

		/// <summary>
		/// Rewrites every element that carries a noSkip attribute, so the result is true whenever
		/// at least one such element exists. A value equal to "false" in any letter case becomes a
		/// new row. Any other value becomes the same cell when the item has no visible description,
		/// and a new cell otherwise.
		/// </summary>
		private bool ConvertNoSkipProperty(KBModel model, XmlDocument document)
		{
			bool converted = false;

			foreach (XmlNode prompt in document.SelectNodes(@"//*[@noSkip]"))
			{
				// Only "false" is tested explicitly, so "true", an empty value or any other text
				// all take the else branch.
				if (prompt.Attributes["noSkip"].Value.ToLower() == "false")
				{
					InstanceConverterHelper.SetNoSkipToNewRow(prompt);
				}
				else
                {
					// The description counts as empty in two cases: the attribute is absent and
					// the helper reports an empty default, or the attribute is present with an
					// empty value.
					if ((prompt.Attributes[DescriptionAttribute] == null && InstanceConverterHelper.DefaultDescriptionIsEmpty(model, prompt, true)) ||
						(prompt.Attributes[DescriptionAttribute] != null && prompt.Attributes[DescriptionAttribute].Value == ""))
					{
						InstanceConverterHelper.SetNoSkipToSameCell(prompt);
					}
					else
					{
						InstanceConverterHelper.SetNoSkipToNewCell(prompt);
					}
				}

				converted = true;
			}

			return converted;
		}

		/// <summary>
		/// For each controlInfo element, each legacy attribute that is present is copied into the
		/// matching custom property, and absent attributes are skipped. itemValue and
		/// itemDescription are references to attributes, so they go through the helper that
		/// resolves them against the model. That helper reports its own change flag.
		/// </summary>
		private bool ConvertControlInfoDatasourceProperties(KBModel model, XmlDocument document)
		{
			bool converted = false;

			foreach (XmlNode controlInfo in document.SelectNodes(@"//controlInfo"))
			{
				string parameters = controlInfo.Attributes["parameters"]?.Value;

				if (parameters != null)
				{
					XmlHelpers.SetCustomXmlProperty(controlInfo, Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DatasourceDataproviderParametersProperty.PropertyName, parameters);
					converted = true;
				}

				string instantiatedAttributes = controlInfo.Attributes["instantiatedAttributes"]?.Value;

				if (instantiatedAttributes != null)
				{
					XmlHelpers.SetCustomXmlProperty(controlInfo, Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.InstantiatedAttributesProperty.PropertyName, instantiatedAttributes);
					converted = true;
				}

				string conditions = controlInfo.Attributes["conditions"]?.Value;

				if (conditions != null)
				{
					XmlHelpers.SetCustomXmlProperty(controlInfo, Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ConditionsProperty.PropertyName, conditions);
					converted = true;
				}

				string sortDescriptions = controlInfo.Attributes["sortDescriptions"]?.Value;

				if (sortDescriptions != null)
				{
					XmlHelpers.SetCustomXmlProperty(controlInfo, Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.SortDescriptionsProperty.PropertyName, sortDescriptions);
					converted = true;
				}

				string dataProviderItemValue = controlInfo.Attributes["dataProviderItemValue"]?.Value;

				if (dataProviderItemValue != null)
				{
					XmlHelpers.SetCustomXmlProperty(controlInfo, Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DataProviderItemValuesProperty.PropertyName, dataProviderItemValue);
					converted = true;
				}

				string dataProviderItemDescription = controlInfo.Attributes["dataProviderItemDescription"]?.Value;

				if (dataProviderItemDescription != null)
				{
					XmlHelpers.SetCustomXmlProperty(controlInfo, Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DataProviderItemDescriptionsProperty.PropertyName, dataProviderItemDescription);
					converted = true;
				}

				string dataProvider = controlInfo.Attributes["dataProvider"]?.Value;

				if (dataProvider != null)
				{
					XmlHelpers.SetCustomXmlProperty(controlInfo, "DataProvider", dataProvider);
					converted = true;
				}

				string itemValue = controlInfo.Attributes["itemValue"]?.Value;

				if (itemValue != null)
				{
					converted = InstanceConverterHelper.ConvertAttributeReferenceToCustomProperty(model, controlInfo, itemValue, Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ItemValuesProperty.PropertyName) || converted;
				}

				string itemDescription = controlInfo.Attributes["itemDescription"]?.Value;

				if (itemDescription != null)
				{
					converted = InstanceConverterHelper.ConvertAttributeReferenceToCustomProperty(model, controlInfo, itemDescription, "ItemDescriptions") || converted;
				}
			}

			return converted;
		}

		/// <summary>
		/// Moves the dataSourceFrom attribute of each controlInfo into its custom property. Returns
		/// true only if at least one controlInfo had it.
		/// </summary>
		private bool ConvertDatasourceFromProperty(XmlDocument document)
		{
			bool converted = false;

			foreach (XmlNode controlInfo in document.SelectNodes(@"//controlInfo"))
			{
				string dataSourceFrom = controlInfo.Attributes["dataSourceFrom"]?.Value;

				if (dataSourceFrom != null)
				{
					XmlHelpers.SetCustomXmlProperty(controlInfo, Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DatasourceFromProperty.PropertyName, dataSourceFrom);
					converted = true;
				}
			}

			return converted;
		}

		/// <summary>
		/// Turns the confirm message into a string-literal expression by wrapping it in double
		/// quotes. For example, Are you sure? becomes "Are you sure?".
		/// </summary>
		private void ConvertConfirmMessagePropertyToExpression(XmlDocument document)
		{
			foreach (XmlNode action in document.SelectNodes(@"//action"))
			{
				if (action.Attributes["confirmMessage"] != null)
				{
					action.Attributes["confirmMessage"].Value = "\"" + action.Attributes["confirmMessage"].Value + "\"";
				}
			}
		}

		/// <summary>
		/// Passes each action node to the helper together with the confirmMessage name. The caller
		/// counts this step as a change whether or not any node was altered.
		/// </summary>
		private void ConvertConfirmMessageProperty(XmlDocument document)
		{
			foreach (XmlNode action in document.SelectNodes(@"//action"))
			{
				InstanceConverterHelper.ResetPropertyIfDeprecatedDefault(action, "confirmMessage");
			}
		}

		/// <summary>
		/// Groups the direct children of parent into layout rows. Item nodes (attribute, variable,
		/// action) collect into the current row. An item whose noSkip is absent or exactly "False"
		/// closes the previous item row. Every other child becomes a row of its own. Example: A,
		/// B(noSkip="True"), group G, V gives [A,B], [G], [V]: A opens a row, B joins it, G flushes
		/// [A,B] and adds [G], and V is added at the end.
		/// </summary>
		public static List<List<XmlNode>> GetTableRows(XmlNode parent)
		{
			List<List<XmlNode>> result = new List<List<XmlNode>>();

			// True at the start and right after a non-item child, so the next item opens its row
			// without flushing an empty list.
			bool dataFieldsNextRow = true;
			List<XmlNode> dataRow = new List<XmlNode>();

			foreach (XmlNode node in parent.ChildNodes)
			{
				if (iitemNodes.Contains(node.Name))
				{
					// The comparison is case-sensitive, so a value of "false" keeps the item in
					// the current row here.
					if (node.Attributes["noSkip"] == null || node.Attributes["noSkip"].Value == "False")
					{
						if (!dataFieldsNextRow)
						{
							if (dataRow != null)
							{
								result.Add(dataRow);
							}
							dataRow = new List<XmlNode>();
						}
					}

					dataRow.Add(node);
					dataFieldsNextRow = false;
				}
				else
				{
					if (!dataFieldsNextRow && dataRow != null)
					{
						result.Add(dataRow);
					}
					dataRow = new List<XmlNode>();

					dataRow.Add(node);
					result.Add(dataRow);

					dataRow = new List<XmlNode>();
					dataFieldsNextRow = true;
				}
			}
			// Adds the last item row. The count check avoids an empty row when the final child was
			// not an item.
			if ((dataRow != null) && (dataRow.Count > 0))
			{
				result.Add(dataRow);
			}

			return result;
		}

		/// <summary>
		/// Element names GetTableRows treats as row items; anything else stands alone in its row.
		/// </summary>
		static string[] iitemNodes = { "attribute", "variable", "action" };

		/// <summary>
		/// For every element with a labelSize attribute, the first run of digits before a percent
		/// sign becomes the label width, for example "30%" gives 30. That width is written into the
		/// cell at the item's row and column in every scale except xs. The parent's responsiveSizes
		/// attribute is read, or started empty, and then written back.
		/// </summary>
		private bool FixLabelSizes(XmlDocument document)
		{
			Regex percentageRegex = new Regex(@"(\d+)%");

			foreach (XmlNode node in document.SelectNodes(@"//*[@labelSize]"))
			{
				string str = node.Attributes["labelSize"].Value;

				// Requires at least one match; the value must hold digits followed by %.
				uint value = uint.Parse(percentageRegex.Matches(str)[0].Groups[1].Value);

				XmlNode parent = node.ParentNode;
				List<List<XmlNode>> result = GetTableRows(parent);

				// Item counts per row, for example [2,1,1] for rows [A,B], [G], [V], used to fill
				// default cells for each row.
				int[] totalDataRows = result.Select(list => list.Count).ToArray();
				LanviRaResponsiveSizes responsiveSizes = null;

				if (parent.Attributes["responsiveSizes"] != null)
				{
					responsiveSizes = (LanviRaResponsiveSizes)new LanviRaResponsiveSizesConverter().ConvertFrom(parent.Attributes["responsiveSizes"].Value);
				}
				else
				{
					responsiveSizes = new LanviRaResponsiveSizes();
				}

				responsiveSizes.PropagateDefaults(totalDataRows);

				GetItemPositionInParent(node, result, out int rowIndex, out int rowColumnIndex);

				// Scales whose rows or cells do not reach this position are left unchanged.
				foreach (ResponsiveScaleValues responsiveScaleValues in responsiveSizes.Values.Where(sv => sv.Scale != ResponsiveScale.xs))
				{
					if (rowIndex < responsiveScaleValues.Rows.Count)
					{
						if (rowColumnIndex < responsiveScaleValues.Rows[rowIndex].Cells.Count)
						{
							ResponsiveCellValues cell = responsiveScaleValues.Rows[rowIndex].Cells[rowColumnIndex];

							cell.LabelWidthIsDefault = false;
							cell.LabelWidthPercentage = value;
						}
					}
				}

				// Writing back on every node means a later labelSize sibling reads the widths
				// already set by earlier ones.
				if (parent.Attributes["responsiveSizes"] == null)
				{
					parent.Attributes.Append(document.CreateAttribute("responsiveSizes"));
				}
				parent.Attributes["responsiveSizes"].Value = new LanviRaResponsiveSizesConverter().ConvertToString(responsiveSizes);
			}

			return true;
		}

		/// <summary>
		/// Finds dataNode by reference and returns its row index and its index within that row. If
		/// the node is not found, row ends at rows.Count, which the caller's bounds checks then
		/// skip.
		/// </summary>
		private void GetItemPositionInParent(XmlNode dataNode, List<List<XmlNode>> rows, out int row, out int column)
		{
			row = 0;
			column = 0;

			foreach (List<XmlNode> collumn in rows)
			{
				column = 0;

				foreach (XmlNode rowItem in collumn)
				{
					if (rowItem == dataNode)
					{
						return;
					}

					column++;
				}

				row++;
			}
		}

		/// <summary>
		/// Rekeys four kinds of control with the helper, each by its XPath, key attribute and
		/// prefix. The incoming flag is overwritten, so the method always returns true.
		/// </summary>
		private static bool FixControlNames(XmlDocument document, bool converted)
		{
			//====================================
			//LineSeparator
			//====================================
			InstanceConverterHelper.ConvertToKey(document, @"//lineSeparator", "Id", "ls");
			//====================================
			//Tabs
			//====================================
			InstanceConverterHelper.ConvertToKey(document, @"//Tabs", @"ControlName", @"tabs");
			//====================================
			//Group
			//====================================
			InstanceConverterHelper.ConvertToKey(document, @"//Group", @"controlName", @"group");
			//====================================
			//Columns
			//====================================
			InstanceConverterHelper.ConvertToKey(document, @"//Columns", @"ControlName", @"columns");
			converted = true;

			return converted;
		}

		/// <summary>
		/// Steps here need the loaded element tree and the model rather than raw XML.
		/// </summary>
		protected override bool ConvertAfterRead(PatternInstance instance, XmlDocument rawData, Version fromVersion, Version toVersion)
		{
			bool converted = false;

			if ((fromVersion < new Version(10, 61)) && (toVersion >= new Version(10, 61)))
			{
				converted = AddLevelNames(instance, converted);
			}

			if ((fromVersion < new Version(13, 0)) && (toVersion >= new Version(13, 0)))
			{
				ConvertDefaultDescriptions(instance);
				converted = true;
			}

			return converted;
		}

		/// <summary>
		/// For each attribute or variable element whose description is still the default, computes
		/// the description it would have shown under the old rules. If that differs from the
		/// current resolved default, it is stored explicitly, so the element keeps showing its old
		/// text.
		/// </summary>
		private void ConvertDefaultDescriptions(PatternInstance instance)
		{
			foreach (PatternInstanceElement nodeWithDescription in instance.PatternPart.SelectElements(@"//attribute | //variable"))
			{
				if (nodeWithDescription.Attributes.GetProperty("description") != null && nodeWithDescription.Attributes.GetProperty("description").IsDefault)
				{
					string oldDescription = GetOldDescription(instance.Parent as Transaction, nodeWithDescription);

					if (oldDescription != DynamicDescriptionResolver.GetDescriptionValue(nodeWithDescription.Attributes.GetPropertyValue<string>("description"), instance.Model))
					{
						((PropertiesObject)nodeWithDescription.Attributes)["description"] = oldDescription;
					}
				}
			}
		}

		/// <summary>
		/// Attributes use their "attribute" property, and variables are handled only when basedOn
		/// is an Attribute. The last argument is false inside a grid and true elsewhere. All other
		/// cases give an empty string.
		/// </summary>
		private string GetOldDescription(Transaction mainTransaction, PatternInstanceElement nodeWithDescription)
		{
			if (nodeWithDescription.Type == "Attribute")
			{
				Attribute attriButeReference = nodeWithDescription.Attributes.GetPropertyValue<Attribute>("attribute");
				if (GarmeLin.ValriRex.Editor.TrnFormResolverHelper.IsInsideGrid(nodeWithDescription.Attributes))
				{
					return VersionAdapterDescriptionResolver.GetAttributeDescription(mainTransaction, attriButeReference, nodeWithDescription.Instance.Model, false);
				}
				else
				{
					return VersionAdapterDescriptionResolver.GetAttributeDescription(mainTransaction, attriButeReference, nodeWithDescription.Instance.Model, true);
				}
			}
			else if (nodeWithDescription.Type == "Variable")
			{
				object basedOn = nodeWithDescription.Attributes.GetPropertyValue<object>("basedOn");

				if (basedOn is Attribute)
				{
					if (GarmeLin.ValriRex.Editor.TrnFormResolverHelper.IsInsideGrid(nodeWithDescription.Attributes))
					{
						return VersionAdapterDescriptionResolver.GetAttributeDescription(mainTransaction, basedOn as Attribute, nodeWithDescription.Instance.Model, false);
					}
					else
					{
						return VersionAdapterDescriptionResolver.GetAttributeDescription(mainTransaction, basedOn as Attribute, nodeWithDescription.Instance.Model, true);
					}
				}
			}

			return string.Empty;
		}

		/// <summary>
		/// Names each "attributes" child of every TrnForm and levelFreeStyle element. The base name
		/// is the parent object's name, or the levelFreeStyle's own name. A sibling that has a name
		/// property replaces the base and adds the "Summary" suffix to later children. Repeats
		/// within one level get a counter: for a parent named Customer, three attributes children
		/// become Customer, Customer1 and Customer2.
		/// </summary>
		private bool AddLevelNames(PatternInstance instance, bool converted)
		{
			string entityName = instance.Parent.Name;

			converted = true;
			foreach (PatternInstanceElement levelNode in instance.PatternPart.SelectElements(@"//TrnForm | //levelFreeStyle"))
			{
				if (levelNode.Name == "levelFreeStyle")
				{
					entityName = ((PropertiesObject)levelNode.Attributes)["name"].ToString();
				}

				converted = true;
				// Names already used in this level; it is reset for each level element.
				BaseCollection<string> jump = new BaseCollection<string>();
				int i = 1;
				string name = "";
				foreach (PatternInstanceElement levelChildNode in (BaseCollection<PatternInstanceElement>)(levelNode.Children))
				{
					if (levelChildNode.Name == "attributes")
					{
						var nameAux = entityName + name;
						if (InBaseCollection(jump, nameAux))
						{
							nameAux = nameAux + i.ToString();
							i = i + 1;
						}
						jump.Add(nameAux);
						((PropertiesObject)levelChildNode.Attributes)["name"] = nameAux;
					}
					else if (levelChildNode.Attributes.ContainsPropertyDefinition("name"))
					{
						entityName = ((PropertiesObject)levelChildNode.Attributes)["name"].ToString();
						name = "Summary";
					}
				}
			}
			return converted;
		}

		/// <summary>
		/// True when the collection holds a string equal to elementInCollection.
		/// </summary>
		private bool InBaseCollection(BaseCollection<string> collection, string elementInCollection)
		{
			return collection.Find(new Predicate<string>(delegate (string item)
			{
				return item == elementInCollection;
			})) != null;
		}
	}
}
