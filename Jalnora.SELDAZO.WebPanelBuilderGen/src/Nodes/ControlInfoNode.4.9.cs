/*
 * Checks a control node's settings against rules that depend on its control type and reports each
 * broken rule as an error at this node's designer position. Most checks set the result to false
 * and carry on, so one validation run can report several problems. The stepper's numeric settings
 * return at the first missing or malformed value. For list-style controls fed by a data provider,
 * the provider's output structure is resolved and the configured value, description and optional
 * fields are checked against its top-level items through the private helpers.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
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
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool result = true;
			// The root node is cast to a web form so that its generator can be compared in the
			// stepper, multiple-choice, select, picture-grid and image checks.
			WebFormNode webFormNode = Instance.RootNode as WebFormNode;

			if (ControlType == LanviRaControlType_Enum.Stepper)
			{
				if (webFormNode.Generator != WebFormGenerators_Enum.Default)
				{
					AddOutputError(output, "One or more errors detected");
					result = false;
				}

				VariableNode variableNode = ParentNode as VariableNode;
				SDTVariableNode sdtVariableNode = ParentNode as SDTVariableNode;
				// A stepper is rejected if either kind of variable parent holds a collection.
				if ((variableNode != null && variableNode.IsCollection) || (sdtVariableNode != null && sdtVariableNode.IsCollection))
				{
					AddOutputError(output, "One or more errors detected");
					result = false;
				}

				// The model must contain a web panel named K2BT_Stepper.
				if (WebPanel.Get(Model, new QualifiedName("K2BT_Stepper")) == null)
				{
					AddOutputError(output, "One or more errors detected");
					result = false;
				}

				if (string.IsNullOrWhiteSpace(StepperStep))
				{
					AddOutputError(output, "One or more errors detected");
					// This early return skips only the remaining stepper fields, because no later
					// block applies to a stepper. Errors already added stay in the output.
					return false;
				}
				// With NumberStyles.Number and the invariant culture, "-0.5" and "1,000.25" parse,
				// but "1e3" fails because exponents are not allowed. The parsed value is
				// discarded.
				if (!decimal.TryParse(StepperStep, NumberStyles.Number, CultureInfo.InvariantCulture, out _))
				{
					AddOutputError(output, string.Format("One or more errors detected: {0}", StepperStep));
					return false;
				}

				if (string.IsNullOrWhiteSpace(StepperMinValue))
				{
					AddOutputError(output, "One or more errors detected");
					return false;
				}
				if (!decimal.TryParse(StepperMinValue, NumberStyles.Number, CultureInfo.InvariantCulture, out _))
				{
					AddOutputError(output, string.Format("One or more errors detected: {0}", StepperMinValue));
					return false;
				}

				if (string.IsNullOrWhiteSpace(StepperMaxValue))
				{
					AddOutputError(output, "One or more errors detected");
					return false;
				}
				if (!decimal.TryParse(StepperMaxValue, NumberStyles.Number, CultureInfo.InvariantCulture, out _))
				{
					AddOutputError(output, string.Format("One or more errors detected: {0}", StepperMaxValue));
					return false;
				}
			}

			if (ControlType == LanviRaControlType_Enum.MultipleChoice)
			{
				if (webFormNode.Generator != WebFormGenerators_Enum.Default)
				{
					AddOutputError(output, "One or more errors detected");
					result = false;
				}
				// These controls are rejected when any ancestor is a grid column collection or a
				// free-style section.
				if (IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>())
				{
					AddOutputError(output, "One or more errors detected");
					result = false;
				}
				// Turning on item adding requires a component to be set for new items.
				if (EnableAddItem && NewItemComponent == null)
				{
					AddOutputError(output, "One or more errors detected");
					result = false;
				}
			}

			if (ControlType == LanviRaControlType_Enum.HtmlSelect)
			{
				if (webFormNode.Generator != WebFormGenerators_Enum.Default)
				{
					AddOutputError(output, "One or more errors detected");
					result = false;
				}
				if (IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>())
				{
					AddOutputError(output, "One or more errors detected");
					result = false;
				}
				if (EnableAddItem && NewItemComponent == null)
				{
					AddOutputError(output, "One or more errors detected");
					result = false;
				}
			}

			if (ControlType == LanviRaControlType_Enum.PictureGrid)
			{
				if (webFormNode.Generator != WebFormGenerators_Enum.Default)
				{
					AddOutputError(output, "One or more errors detected");
					result = false;
				}
			}

			// Data-provider checks apply to combos, data combos, multiple choice, and edits whose
			// input type is Descriptions.
			if (ControlType == LanviRaControlType_Enum.Combo
				|| ControlType == LanviRaControlType_Enum.DataCombo
				|| ControlType == LanviRaControlType_Enum.MultipleChoice
				|| (ControlType == LanviRaControlType_Enum.Edit && InputType == ATT.InputType_Enum.Descriptions))
			{
				if (DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider)
				{
					if (DataProvider == null)
					{
						AddOutputError(output, "One or more errors detected");
						result = false;
					}
					else
					{
						// The reference is resolved in this instance's model, and the output SDT
						// is then resolved in the provider's own model. If either lookup gives
						// null, the null-conditional chain leaves the SDT null and the single
						// error below is reported.
						DataProvider dataProvider = DataProvider.GetKBObject(Instance.Model) as DataProvider;
						SDT dataProviderSDT = dataProvider?.GetPropertyValue<KBObjectReference>("OutputSDT")?.GetKBObject(dataProvider.Model) as SDT;

						if (dataProviderSDT == null)
						{
							AddOutputError(output, string.Format("One or more errors detected: {0}", dataProvider?.Name));
							result = false;
						}
						else
						{
							// The provider fails only when its OutputCollection property is false
							// and the SDT root is also not a collection.
							if (!dataProvider.GetPropertyValue<bool>("OutputCollection") && !dataProviderSDT.SDTStructure.Root.IsCollection)
							{
								AddOutputError(output, "One or more errors detected");
								result = false;
							}

							// Multiple choice checks item fields only when the output SDT is named
							// K2BT_ExtendedControlValues. Every other type listed above always
							// checks them.
							if (ControlType != LanviRaControlType_Enum.MultipleChoice || dataProviderSDT.Name == "K2BT_ExtendedControlValues")
							{
								string dpItemValue = DataProviderItemValues;
								if (string.IsNullOrWhiteSpace(dpItemValue))
								{
									AddOutputError(output, "One or more errors detected");
									result = false;
								}
								else if (!(dataProviderSDT.SDTStructure.Root.Items.FirstOrDefault(item => item.Name == dpItemValue) is SDTItem))
								{
									AddOutputError(output, string.Format("One or more errors detected: {0} ({1})", dpItemValue, dataProvider.Name));
									result = false;
								}

								string dpItemDescription = DataProviderItemDescriptions;
								if (string.IsNullOrWhiteSpace(dpItemDescription))
								{
									AddOutputError(output, "One or more errors detected");
									result = false;
								}
								else
								{
									SDTItem descriptionItem = dataProviderSDT.SDTStructure.Root.Items.FirstOrDefault(item => item.Name == dpItemDescription) as SDTItem;
									if (descriptionItem == null)
									{
										AddOutputError(output, string.Format("One or more errors detected: {0} ({1})", dpItemDescription, dataProvider.Name));
										result = false;
									}
									else if (descriptionItem.Type != eDBType.CHARACTER && descriptionItem.Type != eDBType.LONGVARCHAR && descriptionItem.Type != eDBType.VARCHAR)
									{
										AddOutputError(output, string.Format("One or more errors detected: {0}", dpItemDescription));
										result = false;
									}
								}

								// The non-short-circuit & always runs the helper, so its error is
								// still reported when result is already false.
								result = ValidateThatSDTFieldExists(output, dataProvider, dataProviderSDT, DataProviderItemImages) & result;
								result = ValidateThatSDTFieldExists(output, dataProvider, dataProviderSDT, DataProviderItemDetails) & result;
								result = ValidateThatSDTFieldExists(output, dataProvider, dataProviderSDT, DataProviderItemTrailingText) & result;
							}
						}
					}
				}
			}

			if (ControlType == LanviRaControlType_Enum.Image)
			{
				if (webFormNode.Generator != WebFormGenerators_Enum.Default)
				{
					result = false;
					AddOutputError(output, "One or more errors detected");
				}
				// The & here also makes sure the image-region check always runs and adds its own
				// messages.
				result = ValidationUtilities.ValidateImageRegionsDataProvider(Model, ImageRegionsDefinitionDataprovider, output, new FormDesignerPosition(this)) & result;
			}

			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ValidateThatSDTFieldExists(OutputMessages output, DataProvider dp, SDT dataProviderSDT, string fieldName)
		{
			// Image, detail and trailing-text fields are optional. An empty or whitespace-only
			// name passes without any lookup.
			if (string.IsNullOrWhiteSpace(fieldName))
				return true;

			// Only top-level items of the SDT root are searched, and names must match exactly with
			// case sensitivity.
			if (dataProviderSDT.SDTStructure.Root.Items.FirstOrDefault(item => item.Name == fieldName) is SDTItem)
				return true;

			AddOutputError(output, string.Format("One or more errors detected: {0} ({1})", fieldName, dp.Name));
			return false;
		}

		private void AddOutputError(OutputMessages output, string message)
		{
			// Every error is placed at this node's designer position, so all messages point to the
			// same control.
			output.Add(new OutputError(message, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
		}
	}
}
