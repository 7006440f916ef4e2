/*
 * Checks a control node's designer settings according to its control type, adds a positioned error
 * to the output for each problem, and returns whether every check passed. InternalValidateData
 * branches on ControlType. Stepper, ExtendedCombo, ExtendedSuggest, Rating and ImageRegions
 * controls are checked for the root form's generator and for where they are placed. Controls that
 * take their items from a data provider have the referenced object, its output SDT and the named
 * SDT fields checked. ValidateThatSDTFieldExists handles the optional field names. Most checks
 * record the error and carry on, so one run can report several problems.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
	public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, IGetTypedObject
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
		{
			// Starts true. Each failing check clears it but lets later checks run, so all
			// independent errors reach the output in one pass.
			bool res = true;

			if (ControlType == LanviRaControlType_Enum.Stepper)
			{
				// A stepper is accepted only when the root web form uses the Default generator.
				if ((Instance.Root as WebFormNode).Generator != WebFormGenerators_Enum.Default)
				{
					output.Add(new OutputError(StepperGeneratorMessage(), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					res = false;
				}
				// The stepper cannot be bound to a collection, whether its parent is a plain
				// variable or an SDT variable.
				if ((Parent is VariableNode variableNode && variableNode.IsCollection)
					|| (Parent is SDTVariableNode sdtVariableNode && sdtVariableNode.IsCollection))
				{
					output.Add(new OutputError(StepperCollectionVariableMessage(), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					res = false;
				}
				// The stepper relies on a web panel named K2BT_Stepper in the model, so it is an
				// error if that object is not found.
				if (WebPanel.Get(KBModel, new QualifiedName("K2BT_Stepper")) == null)
				{
					output.Add(new OutputError(StepperObjectMissingMessage(), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					res = false;
				}
				// From here on, each missing or non-numeric value returns false at once, so only
				// the first such problem among step, min and max is reported. For example, a step
				// of "abc" yields the invalid-step message with "abc" in it, and min and max are
				// never examined. The earlier stepper errors stay in the output.
				if (string.IsNullOrEmpty(StepperStep))
				{
					output.Add(new OutputError(StepperStepRequiredMessage(), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					return false;
				}
				// decimal.TryParse without a culture argument uses the current culture's number
				// format, so "1,5" may or may not be accepted depending on that culture.
				if (!decimal.TryParse(StepperStep, out _))
				{
					output.Add(new OutputError(string.Format(StepperStepInvalidMessage(), StepperStep), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					return false;
				}
				if (string.IsNullOrEmpty(StepperMinValue))
				{
					output.Add(new OutputError(StepperMinValueRequiredMessage(), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					return false;
				}
				if (!decimal.TryParse(StepperMinValue, out _))
				{
					output.Add(new OutputError(string.Format(StepperMinValueInvalidMessage(), StepperMinValue), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					return false;
				}
				if (string.IsNullOrEmpty(StepperMaxValue))
				{
					output.Add(new OutputError(StepperMaxValueRequiredMessage(), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					return false;
				}
				if (!decimal.TryParse(StepperMaxValue, out _))
				{
					output.Add(new OutputError(string.Format(StepperMaxValueInvalidMessage(), StepperMaxValue), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					return false;
				}
			}

			if (ControlType == LanviRaControlType_Enum.ExtendedCombo)
			{
				if ((Instance.Root as WebFormNode).Generator != WebFormGenerators_Enum.Default)
				{
					output.Add(new OutputError(ExtendedComboGeneratorMessage(), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					res = false;
				}
				// An extended combo is rejected anywhere below a grid's columns or a free-style
				// section, not only directly under them.
				if (base.IsInsideParentType<GridColumnsNode>() || base.IsInsideParentType<FreeStyleSectionNode>())
				{
					output.Add(new OutputError(ExtendedComboLocationMessage(), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					res = false;
				}
				// Turning on item adding without choosing the component that creates new items is
				// an error.
				if (EnableAddItem && NewItemComponent == null)
				{
					output.Add(new OutputError(NewItemComponentRequiredMessage(), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					res = false;
				}
			}

			// Runs the same three checks as the extended combo but with suggest-specific messages.
			// The missing-component message is shared between the two.
			if (ControlType == LanviRaControlType_Enum.ExtendedSuggest)
			{
				if ((Instance.Root as WebFormNode).Generator != WebFormGenerators_Enum.Default)
				{
					output.Add(new OutputError(ExtendedSuggestGeneratorMessage(), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					res = false;
				}
				if (base.IsInsideParentType<GridColumnsNode>() || base.IsInsideParentType<FreeStyleSectionNode>())
				{
					output.Add(new OutputError(ExtendedSuggestLocationMessage(), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					res = false;
				}
				if (EnableAddItem && NewItemComponent == null)
				{
					output.Add(new OutputError(NewItemComponentRequiredMessage(), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					res = false;
				}
			}

			// A rating control has only the generator restriction.
			if (ControlType == LanviRaControlType_Enum.Rating && (Instance.Root as WebFormNode).Generator != WebFormGenerators_Enum.Default)
			{
				output.Add(new OutputError(RatingGeneratorMessage(), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				res = false;
			}

			// ExtendedSuggest is not in this list, so its data provider settings are not checked
			// here.
			bool usesDataProviderItems = ControlType == LanviRaControlType_Enum.Combo
				|| ControlType == LanviRaControlType_Enum.RadioButtonList
				|| ControlType == LanviRaControlType_Enum.ExtendedCombo
				|| (ControlType == LanviRaControlType_Enum.Edit && InputType == ATT.InputType_Enum.Descriptions);

			if (usesDataProviderItems && DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider)
			{
				// The reference is resolved in the instance's model. A null reference and a
				// reference to something that is not a DataProvider both produce the same
				// required-provider error.
				DataProvider dp = DataProvider == null ? null : Helper.GetObject(DataProvider, Instance.Model) as DataProvider;
				if (dp == null)
				{
					output.Add(new OutputError(DataProviderRequiredMessage(), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					res = false;
				}
				else
				{
					// The provider's OutputSDT property is resolved in the provider's own model.
					// If it is unset or resolves to a non-SDT object, the error names the
					// provider.
					SDT dataProviderSDT = Helper.GetObject(dp.GetPropertyValue<KBObjectReference>("OutputSDT"), dp.Model) as SDT;
					if (dataProviderSDT == null)
					{
						output.Add(new OutputError(string.Format(DataProviderOutputSDTMissingMessage(), dp.Name), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
						res = false;
					}
					else
					{
						// The output counts as a collection if either the provider's
						// OutputCollection property is set or the SDT's root is itself a
						// collection. The error appears only when both are false.
						if (!dp.GetPropertyValue<bool>("OutputCollection") && !dataProviderSDT.SDTStructure.Root.IsCollection)
						{
							output.Add(new OutputError(DataProviderOutputNotCollectionMessage(), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
							res = false;
						}

						// All other list controls always get the field-name checks. An extended
						// combo gets them only when its provider outputs the
						// K2BT_ExtendedControlValues SDT.
						if (ControlType != LanviRaControlType_Enum.ExtendedCombo || dataProviderSDT.Name == "K2BT_ExtendedControlValues")
						{
							string dpItemValue = DataProviderItemValues;
							if (string.IsNullOrEmpty(dpItemValue))
							{
								output.Add(new OutputError(DataProviderItemValuesRequiredMessage(), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
								res = false;
							}
							else if (!(dataProviderSDT.SDTStructure.Root.Items.FirstOrDefault(item => item.Name == dpItemValue) is SDTItem))
							{
								output.Add(new OutputError(string.Format(SDTFieldNotFoundMessage(), dpItemValue, dp.Name), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
								res = false;
							}

							string dpItemDescription = DataProviderItemDescriptions;
							if (string.IsNullOrEmpty(dpItemDescription))
							{
								output.Add(new OutputError(DataProviderItemDescriptionsRequiredMessage(), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
								res = false;
							}
							else
							{
								// Only the SDT root's direct items are searched by exact name, and
								// the `as SDTItem` keeps only plain items. The description field
								// must then be a character, varchar or long varchar type.
								SDTItem descriptionItem = dataProviderSDT.SDTStructure.Root.Items.FirstOrDefault(item => item.Name == dpItemDescription) as SDTItem;
								if (descriptionItem == null)
								{
									output.Add(new OutputError(string.Format(SDTFieldNotFoundMessage(), dpItemDescription, dp.Name), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
									res = false;
								}
								else if (descriptionItem.Type != eDBType.CHARACTER && descriptionItem.Type != eDBType.VARCHAR && descriptionItem.Type != eDBType.LONGVARCHAR)
								{
									output.Add(new OutputError(string.Format(DataProviderItemDescriptionTypeMessage(), dpItemDescription), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
									res = false;
								}
							}

							// The helper call is the left operand of a non-short-circuit &, so it
							// always runs and adds its own error. For example, with res already
							// false and a missing image field, the helper adds one error and false
							// & false stays false. These three fields are optional.
							res = ValidateThatSDTFieldExists(output, dp, dataProviderSDT, DataProviderItemImages) & res;
							res = ValidateThatSDTFieldExists(output, dp, dataProviderSDT, DataProviderItemDetails) & res;
							res = ValidateThatSDTFieldExists(output, dp, dataProviderSDT, DataProviderItemTrailingText) & res;
						}
					}
				}
			}

			// Image regions need the Default generator, and their data provider definition is
			// validated separately against the KB model.
			if (ControlType == LanviRaControlType_Enum.ImageRegions)
			{
				if ((Instance.Root as WebFormNode).Generator != WebFormGenerators_Enum.Default)
				{
					res = false;
					output.Add(new OutputError(ImageRegionsGeneratorMessage(), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				}
				// The helper is evaluated before res and combined with &, so its errors are
				// reported even after the generator error.
				res = ValidateImageRegionsDefinition(KBModel, ImageRegionsDefinitionDataprovider, output, new FormDesignerPosition(this)) & res;
			}

			// Reaching this point means no early stepper return happened. The result is false if
			// any accumulated check failed.
			return res;
		}


		//Validate that the data provider has the required field.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ValidateThatSDTFieldExists(Jalnora.Common.Diagnostics.OutputMessages output, DataProvider dp, SDT dataProviderSDT, string fieldName)
		{
			// A null or empty name means the optional field was not set and passes without a
			// lookup.
			if (!string.IsNullOrEmpty(fieldName))
			{
				// Looks up the name among the SDT root's direct items only. A nested item with the
				// same name is not found and produces the not-found error naming the provider.
				if (!(dataProviderSDT.SDTStructure.Root.Items.FirstOrDefault(item => item.Name == fieldName) is SDTItem))
				{
					output.Add(new OutputError(string.Format(SDTFieldNotFoundMessage(), fieldName, dp.Name), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					return false;
				}
			}
			return true;
		}

	}
}
