/*
 * Checks a control-info node's settings and reports each problem as an error tied to this node's
 * designer position. The checks branch on ControlType: whether collection variables are supported,
 * which web form generator is used, placement inside grids, readonly parents and the required
 * stepper settings. For controls fed by a data provider, it then checks that the provider
 * resolves, returns a collection SDT and has the named item fields. Most failures set a flag and
 * continue, so one pass can show several errors, but empty stepper numeric settings return at
 * once. ValidateThatSDTFieldExists handles the optional field names with the same case-insensitive
 * lookup.
 */
using System;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	public partial class ControlInfoNode
	{
		protected override bool InternalValidateData(OutputMessages output)
		{
			// Most checks clear this flag and keep going rather than returning, so every
			// applicable error is added to output in a single pass.
			bool bOk = true;

			VariableNode variableNode = Parent as VariableNode;
			// Only a parent VariableNode that is a collection is tested; other parents, and
			// variables that are not collections, skip the collection support check.
			if ((variableNode != null && variableNode.IsCollection) && !ControlTypeProperty.SupportsCollectionVariables(ControlType))
			{
				output.Add(new OutputError(string.Format(Messages.VariableControlTypeNotValidForCollection, variableNode.InternalName, ControlType), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				bOk = false;
			}

			// The first three stepper checks accumulate errors, but the three empty-value checks
			// return false at once. For example, an empty Step hides the MinValue and MaxValue
			// messages and every later check in this method.
			if (ControlType == LanviRaControlType_Enum.Stepper)
			{
				if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Bootstrap)
				{
					output.Add(new OutputError(Messages.StepperOnlyAvailableInRWD, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					bOk = false;
				}

				// Readonly is tested for both kinds of variable parent; an attribute parent is not
				// tested here.
				if ((Parent is VariableNode && (Parent as VariableNode).Readonly) || (Parent is SDTVariableNode && (Parent as SDTVariableNode).Readonly))
				{
					output.Add(new OutputError(Messages.StepperCannotBeUsedInReadonlyAttributesOrVariables, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					bOk = false;
				}

				// The lookup yields null when the model has no user control with this qualified
				// name.
				if (UserControl.Get(Model, new QualifiedName("K2BT_Stepper")) == null)
				{
					output.Add(new OutputError(Messages.StepperUserControlNotFoundInKB, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					bOk = false;
				}

				if (string.IsNullOrEmpty(NumericControlTypeStep))
				{
					output.Add(new OutputError(Messages.StepPropertyCannotBeEmpty, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					return false;
				}

				if (string.IsNullOrEmpty(NumericControlTypeMinValue))
				{
					output.Add(new OutputError(Messages.MinValuePropertyCannotBeEmpty, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					return false;
				}

				if (string.IsNullOrEmpty(NumericControlTypeMaxValue))
				{
					output.Add(new OutputError(Messages.MaxValuePropertyCannotBeEmpty, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					return false;
				}
			}

			// Dynamic combo and tree view share one rule set; the Suggest block below repeats the
			// same three rules with its own messages.
			if (ControlType == LanviRaControlType_Enum.DynamicCombo || ControlType == LanviRaControlType_Enum.TreeView)
			{
				if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Bootstrap)
				{
					output.Add(new OutputError(Messages.DynamicComboLanviRaOnlySupportedInRWD, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					bOk = false;
				}

				if (base.IsInsideParentType<GridColumnsNode>() || base.IsInsideParentType<FreeStyleSectionNode>())
				{
					output.Add(new OutputError(Messages.DynamicComboLanviRaNotSupportedInsideGrids, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					bOk = false;
				}

				// Uses the helper's effective add-item value rather than the raw EnableAddItem
				// property, then requires NewItemComponent to be set.
				if (ControlInfoPropertiesHelper.GetEnableAddItemEffectiveValue(this) && NewItemComponent == null)
				{
					output.Add(new OutputError(Messages.NewItemComponentCannotBeEmpty, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					bOk = false;
				}
			}

			if (ControlType == LanviRaControlType_Enum.Suggest)
			{
				if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Bootstrap)
				{
					output.Add(new OutputError(Messages.SuggestLanviRaOnlySupportedInRWD, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					bOk = false;
				}

				if (base.IsInsideParentType<GridColumnsNode>() || base.IsInsideParentType<FreeStyleSectionNode>())
				{
					output.Add(new OutputError(Messages.SuggestLanviRaNotSupportedInsideGrids, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					bOk = false;
				}

				if (ControlInfoPropertiesHelper.GetEnableAddItemEffectiveValue(this) && NewItemComponent == null)
				{
					output.Add(new OutputError(Messages.NewItemComponentCannotBeEmpty, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					bOk = false;
				}
			}

			if (ControlType == LanviRaControlType_Enum.Switch)
			{
				if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Bootstrap)
				{
					output.Add(new OutputError(Messages.SwitchOnlyAvailableInRWD, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					bOk = false;
				}
			}

			#region Perform validations for sdt based controls

			// Only these control types are checked against a data provider, and an EditBox only
			// when its InputType is Descriptions. For example, a Suggest control, or an EditBox
			// with another input type, skips this whole region even when DataSourceFrom is
			// UseDataProvider.
			if (DataSourceFrom == ControlDataSourceFrom_Enum.UseDataProvider
				&& (ControlType == LanviRaControlType_Enum.ComboBox
					|| ControlType == LanviRaControlType_Enum.RadioGroup
					|| ControlType == LanviRaControlType_Enum.DynamicCombo
					|| ControlType == LanviRaControlType_Enum.TreeView
					|| (ControlType == LanviRaControlType_Enum.EditBox && InputType == ATT.InputType_Enum.Descriptions)))
			{
				// A reference to another object type or to a deleted object resolves to null and
				// is reported as a missing data provider.
				Artech.Genexus.Common.Objects.DataProvider dataProvider = DataProvider?.GetKBObject(FormDesignerPart.Model) as Artech.Genexus.Common.Objects.DataProvider;

				if (dataProvider == null)
				{
					output.Add(new OutputError(Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					bOk = false;
				}
				else
				{
					// The provider's OutputSDT reference is resolved in the provider's own model,
					// and a result that is not an SDT is reported below as not found.
					SDT dataProviderSDT = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(dataProvider.Model) as SDT;

					//output SDT cannot be null
					if (dataProviderSDT == null)
					{
						output.Add(new OutputError(string.Format(Messages.DataProviderOutputSDTNotFound, dataProvider.Name), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
						bOk = false;
					}
					else
					{
						//SDT must be a collection
						if (!dataProvider.GetPropertyValue<bool>("OutputCollection") && !dataProviderSDT.SDTStructure.Root.IsCollection)
						{
							// Reached only when the OutputCollection property is false and the SDT
							// root is not a collection either; either one being true is enough to
							// pass.
							output.Add(new OutputError(Messages.TheSDTReturnedByDataproviderMustBeCollection, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
							bOk = false;
						}

						// Field checks are skipped only for a dynamic combo or tree view whose
						// provider returns the one SDT named here. A combo box or radio group
						// using that same SDT is still checked.
						if ((ControlType != LanviRaControlType_Enum.DynamicCombo && ControlType != LanviRaControlType_Enum.TreeView)
							|| dataProviderSDT.Name != "K2BT_ExtendedControlValues")
						{
							// Item value and item description names are both required. The value
							// item only has to exist, while the description item must also be a
							// string type.
							string dpItemValue = DataProviderItemValues;
							if (string.IsNullOrEmpty(dpItemValue))
							{
								output.Add(new OutputError(Messages.ItemValueCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
								bOk = false;
							}
							else if (!(dataProviderSDT.SDTStructure.Root.Items.FirstOrDefault((i) => i.Name.Equals(dpItemValue, StringComparison.InvariantCultureIgnoreCase)) is SDTItem))
							{
								// FirstOrDefault takes the first root item whose name matches
								// case-insensitively, and a match that is not an SDTItem counts as
								// missing.
								output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, dpItemValue, dataProvider.Name), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
								bOk = false;
							}

							string dpItemDescription = DataProviderItemDescriptions;
							if (string.IsNullOrEmpty(dpItemDescription))
							{
								output.Add(new OutputError(Messages.ItemDescriptionCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
								bOk = false;
							}
							else
							{
								SDTItem name = dataProviderSDT.SDTStructure.Root.Items.FirstOrDefault((i) => i.Name.Equals(dpItemDescription, StringComparison.InvariantCultureIgnoreCase)) as SDTItem;
								if (name == null)
								{
									output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, dpItemDescription, dataProvider.Name), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
									bOk = false;
								}
								else if (name.Type != eDBType.CHARACTER && name.Type != eDBType.VARCHAR && name.Type != eDBType.LONGVARCHAR)
								{
									// Any item type other than character, varchar or longvarchar
									// fails here.
									output.Add(new OutputError(string.Format(Messages.DataProviderItemDescriptionMustBeString, dpItemDescription), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
									bOk = false;
								}
							}

							// The helper call sits on the left of the & so it runs and reports
							// even when bOk is already false. Images, details and trailing text
							// are optional and pass when empty.
							bOk = ValidateThatSDTFieldExists(output, dataProvider, dataProviderSDT, DataProviderItemImages) & bOk;
							bOk = ValidateThatSDTFieldExists(output, dataProvider, dataProviderSDT, DataProviderItemDetails) & bOk;
							bOk = ValidateThatSDTFieldExists(output, dataProvider, dataProviderSDT, DataProviderItemTrailingText) & bOk;
						}
					}
				}
			}

			#endregion

			if (ControlType == LanviRaControlType_Enum.ImageRegionSelector)
			{
				if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Bootstrap)
				{
					bOk = false;
					output.Add(new OutputError(Messages.ImageRegionSelectorCanInlyBeUsedInRWD, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				}

				// IsValidPropertyValue is evaluated before bOk so that its own messages are still
				// added after an earlier failure.
				bOk = ImageRegionsDefinitionDataproviderProperty.IsValidPropertyValue(Model, ImageRegionsDefinitionDataprovider, output, new FormDesignerPosition(this)) && bOk;
			}

			return bOk;
		}

		/// <summary>
		/// An empty field name is valid, so unset optional fields pass. Otherwise a root item with
		/// that name, compared case-insensitively, must exist and be an SDTItem; a miss adds one
		/// error naming both the field and the provider.
		/// </summary>
		private bool ValidateThatSDTFieldExists(OutputMessages output, Artech.Genexus.Common.Objects.DataProvider dp, SDT dataProviderSDT, string fieldName)
		{
			if (string.IsNullOrEmpty(fieldName))
			{
				return true;
			}

			if (dataProviderSDT.SDTStructure.Root.Items.FirstOrDefault((i) => i.Name.Equals(fieldName, StringComparison.InvariantCultureIgnoreCase)) is SDTItem)
			{
				return true;
			}

			output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, fieldName, dp.Name), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
			return false;
		}
	}
}
