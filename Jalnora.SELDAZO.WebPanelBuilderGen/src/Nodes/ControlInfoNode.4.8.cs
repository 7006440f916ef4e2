/*
 * Checks the settings of a control node in a web form designer and returns whether they pass. Each
 * problem is reported as an error tied to this node's position. InternalValidateData runs the
 * checks for the current ControlType one block after another: form generator, placement,
 * collection use, required numeric properties and, for list-style controls fed by a data provider,
 * that the provider, its output SDT and the named item fields exist. ValidateThatSDTFieldExists
 * handles the optional field names, searching the root level of the output SDT without regard to
 * case. Most checks record an error and carry on, so one pass can report several problems.
 */
using System;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.ProcessExplorer;
using Artech.Common.Framework.Selection;
using Artech.Common.Framework.Services;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.Attributes;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Registers the node kind as "ControlInfo" with an icon taken from the Icons resource type,
	/// and keeps its internal name hidden; ImageProperties names ControlType as the property that
	/// picks the image.
	/// </summary>
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible = false, ImageProperties = "ControlType")]

	public class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, IGetTypedObject
	{
		/// <summary>
		/// The result is true only if every check for the current ControlType passes. The flag
		/// valid gathers failures, but the stepper number checks return false at once and skip all
		/// later blocks.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool valid = true;
			// These two locals are assigned inside the conditions of the data provider block and
			// are read only after those conditions succeed.
			DataProvider dataProvider;
			SDT dataProviderSDT;

			if (ControlType == LanviRaControlType_Enum.Extended_Input_Numeric)
			{
				// A stepper is accepted only when the root web form uses the HTML5 generator; the
				// same test recurs for the other extended controls below.
				if ((ObjectDescriptor.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.HTML5)
				{
					output.AddError("The stepper control is only supported in HTML5 forms", new FormDesignerPosition(this));
					valid = false;
				}

				// A stepper is rejected when its parent is a collection, whether the parent is a
				// plain variable node or an SDT variable node.
				if ((Parent is VariableNode && ((VariableNode)Parent).IsCollection)
					|| (Parent is SDTVariableNode && ((SDTVariableNode)Parent).IsCollection))
				{
					output.AddError("The stepper control can not be used in a collection", new FormDesignerPosition(this));
					valid = false;
				}

				if (SDT.Get(Model, new QualifiedName("K2BT_Stepper")) == null)
				{
					output.AddError("The stepper control requires the K2BT_Stepper structured data type", new FormDesignerPosition(this));
					valid = false;
				}

				// From here on, the first failing stepper property ends validation. An empty Step
				// therefore hides a bad Min Value or Max Value.
				if (string.IsNullOrWhiteSpace(StepperStep))
				{
					output.AddError("The stepper control does not have a valid Step", new FormDesignerPosition(this));
					return false;
				}
				// Each value only has to parse as a decimal under the current culture: "0.5"
				// passes and "abc" fails. The parsed number is discarded.
				if (!decimal.TryParse(StepperStep, out _))
				{
					output.AddError(string.Format("Step '{0}' is not a valid number", StepperStep), new FormDesignerPosition(this));
					return false;
				}
				if (string.IsNullOrWhiteSpace(StepperMinValue))
				{
					output.AddError("The stepper control does not have a valid Min Value", new FormDesignerPosition(this));
					return false;
				}
				if (!decimal.TryParse(StepperMinValue, out _))
				{
					output.AddError(string.Format("Min Value '{0}' is not a valid number", StepperMinValue), new FormDesignerPosition(this));
					return false;
				}
				if (string.IsNullOrWhiteSpace(StepperMaxValue))
				{
					output.AddError("The stepper control does not have a valid Max Value", new FormDesignerPosition(this));
					return false;
				}
				if (!decimal.TryParse(StepperMaxValue, out _))
				{
					output.AddError(string.Format("Max Value '{0}' is not a valid number", StepperMaxValue), new FormDesignerPosition(this));
					return false;
				}
			}

			if (ControlType == LanviRaControlType_Enum.Extended_Combo_Box)
			{
				if ((ObjectDescriptor.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.HTML5)
				{
					output.AddError("The extended combo box control is only supported in HTML5 forms", new FormDesignerPosition(this));
					valid = false;
				}
				// Being anywhere under a grid column node or a free-style section counts as being
				// inside a grid.
				if (IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>())
				{
					output.AddError("The extended combo box control can not be placed inside a grid", new FormDesignerPosition(this));
					valid = false;
				}
				// Turning on EnableAddItem requires NewItemComponent to be set.
				if (EnableAddItem && NewItemComponent == null)
				{
					output.AddError("Add item requires a New Item Component", new FormDesignerPosition(this));
					valid = false;
				}
			}

			if (ControlType == LanviRaControlType_Enum.Image_Selector)
			{
				if ((ObjectDescriptor.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.HTML5)
				{
					output.AddError("The image selector control is only supported in HTML5 forms", new FormDesignerPosition(this));
					valid = false;
				}
				if (IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>())
				{
					output.AddError("The image selector control can not be placed inside a grid", new FormDesignerPosition(this));
					valid = false;
				}
				if (EnableAddItem && NewItemComponent == null)
				{
					output.AddError("Add item requires a New Item Component", new FormDesignerPosition(this));
					valid = false;
				}
			}

			if (ControlType == LanviRaControlType_Enum.Google_Map)
			{
				if ((ObjectDescriptor.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.HTML5)
				{
					output.AddError("The map control is only supported in HTML5 forms", new FormDesignerPosition(this));
					valid = false;
				}
			}

			// The data provider checks cover drop-down lists, checkbox multi-lists and extended
			// combo boxes. Editable drop-downs are covered only when InputType is Descriptions. In
			// every case, DataSourceFrom must be DataProvider.
			if ((ControlType == LanviRaControlType_Enum.DROP_DOWN_LIST
				|| ControlType == LanviRaControlType_Enum.CheckBoxMList
				|| ControlType == LanviRaControlType_Enum.Extended_Combo_Box
				|| (ControlType == LanviRaControlType_Enum.Editable_DropDown
					&& InputType == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions))
				&& DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider)
			{
				if (DataProvider == null)
				{
					output.AddError("Data Source Type - Data Provider is required", new FormDesignerPosition(this));
					valid = false;
				}
				else if ((dataProvider = NodeUtils.GetRelatedObject(DataProvider, ParentObject) as DataProvider) == null)
				{
					output.AddError("Data Source Type - Data Provider could not be found", new FormDesignerPosition(this));
					valid = false;
				}
				else
				{
					// The output SDT reference is resolved relative to the data provider itself,
					// not the form.
					dataProviderSDT = NodeUtils.GetRelatedObject(dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT"), dataProvider) as SDT;

					if (dataProviderSDT == null)
					{
						output.AddError(string.Format("Data Provider {0} does not have a valid Output SDT", dataProvider.Name), new FormDesignerPosition(this));
						valid = false;
					}
					else
					{
						// The output counts as a collection if either the provider's
						// OutputCollection property is set or the SDT root level is itself a
						// collection.
						if (!dataProvider.GetPropertyValue<bool>("OutputCollection") && !dataProviderSDT.StructureIncludingParents.Root.IsCollection)
						{
							output.AddError("Data Provider output must be a collection", new FormDesignerPosition(this));
							valid = false;
						}

						// For extended combo boxes, the item field checks run only when the output
						// SDT is named K2BT_ExtendedControlValues. Every other control type
						// reaching this point always gets them.
						if (ControlType != LanviRaControlType_Enum.Extended_Combo_Box || dataProviderSDT.Name == "K2BT_ExtendedControlValues")
						{
							SDTLevelEntity sdtLevel = dataProviderSDT.StructureIncludingParents.Root;

							string dataProviderItemValue = DataProviderItemValues;
							// The value field is looked up among the root-level items by name,
							// ignoring case. The `is SDTItem` test also rejects a matching entry
							// that is not an SDTItem.
							if (string.IsNullOrWhiteSpace(dataProviderItemValue))
							{
								output.AddError("DropDown does not have a valid Item Value", new FormDesignerPosition(this));
								valid = false;
							}
							else if (!(sdtLevel.Items.FirstOrDefault(item => string.Equals(item.Name, dataProviderItemValue, StringComparison.OrdinalIgnoreCase)) is SDTItem))
							{
								output.AddError(NodeUtils.GetMessage(MsgType.NODES_DATAPROVIDER_ATTRIBUTE, dataProviderItemValue, dataProvider.Name), new FormDesignerPosition(this));
								valid = false;
							}

							string dataProviderItemDescription = DataProviderItemDescriptions;
							if (string.IsNullOrWhiteSpace(dataProviderItemDescription))
							{
								output.AddError("DropDown does not have a valid Item Description", new FormDesignerPosition(this));
								valid = false;
							}
							else
							{
								SDTItem descriptionItem = sdtLevel.Items.FirstOrDefault(item => string.Equals(item.Name, dataProviderItemDescription, StringComparison.OrdinalIgnoreCase)) as SDTItem;
								// The description field must exist and be CHARACTER, VARCHAR or
								// LONGVARCHAR. A numeric field with a matching name still fails
								// here.
								if (descriptionItem == null)
								{
									output.AddError(NodeUtils.GetMessage(MsgType.NODES_DATAPROVIDER_ATTRIBUTE, dataProviderItemDescription, dataProvider.Name), new FormDesignerPosition(this));
									valid = false;
								}
								else if (descriptionItem.Type != eDBType.CHARACTER
									&& descriptionItem.Type != eDBType.VARCHAR
									&& descriptionItem.Type != eDBType.LONGVARCHAR)
								{
									output.AddError(string.Format("Item Description '{0}' must be a character field", dataProviderItemDescription), new FormDesignerPosition(this));
									valid = false;
								}
							}

							// The image, details and trailing text fields are optional. The helper
							// call comes first and is combined with the non-short-circuit &, so
							// every field is checked and reported even after an earlier failure.
							valid = ValidateThatSDTFieldExists(output, dataProvider, dataProviderSDT, DataProviderItemImages) & valid;
							valid = ValidateThatSDTFieldExists(output, dataProvider, dataProviderSDT, DataProviderItemDetails) & valid;
							valid = ValidateThatSDTFieldExists(output, dataProvider, dataProviderSDT, DataProviderItemTrailingText) & valid;
						}
					}
				}
			}

			if (ControlType == LanviRaControlType_Enum.Slider)
			{
				if ((ObjectDescriptor.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.HTML5)
				{
					output.AddError("The slider control is only supported in HTML5 forms", new FormDesignerPosition(this));
					valid = false;
				}
				// Validation of ImageRegionsDefinitionDataprovider is passed to RuleUtils. Because
				// the call sits before `&& valid`, it runs even when valid is already false.
				valid = RuleUtils.ValidateDP_OutputSDTFromDataProviderOrDesigner(Model, ImageRegionsDefinitionDataprovider, output, new FormDesignerPosition(this)) && valid;
			}

			// Reaching this line means no early return occurred, so the result reflects every
			// block that applied to this ControlType.
			return valid;
		}

		/// <summary>
		/// A blank name returns true because the field is optional. Otherwise an item with that
		/// name must exist at the SDT root level, ignoring case, and any item kind counts as a
		/// match.
		/// </summary>
		private bool ValidateThatSDTFieldExists(OutputMessages output, DataProvider dp, SDT dataProviderSDT, string fieldName)
		{
			if (string.IsNullOrWhiteSpace(fieldName))
			{
				return true;
			}

			SDTLevelEntity sdtLevel = dataProviderSDT.StructureIncludingParents.Root;
			if (!sdtLevel.Items.Any(item => string.Equals(item.Name, fieldName, StringComparison.OrdinalIgnoreCase)))
			{
				output.AddError(NodeUtils.GetMessage(MsgType.NODES_DATAPROVIDER_ATTRIBUTE, fieldName, dp.Name), new FormDesignerPosition(this));
				return false;
			}

			return true;
		}
	}
}
