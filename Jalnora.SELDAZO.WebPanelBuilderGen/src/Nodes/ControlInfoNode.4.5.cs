/*
 * Checks a form designer control node's settings against rules chosen by its control type, adding
 * an OutputError positioned at this node to the output list for each problem and returning whether
 * every applicable check passed. Stepper, Tags, GoogleMaps, Slider and ImageRegions controls must
 * be built by the WCF web form generator and have further placement and setting rules. List-style
 * controls fed by a data provider are checked against the provider's output SDT and the item names
 * chosen on the node. Most failures clear the result and keep going so that several errors show at
 * once, and ValidateThatSDTFieldExists handles the optional item names.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Artech.Common.Framework.Management;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Services;
using Artech.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Parts.Variables;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Architecture.Common.Locations;
using Artech.Genexus.Common.Properties.ATT;
using Artech.Common.Converters;
using Artech.Architecture.Common.Categories;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons),
	InternalNameVisible=false, ImageProperties="ControlType")]
	public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.IGetTypedObject
	{
		/// <summary>
		/// Runs each control-type block in turn; for a given control type only the blocks whose
		/// condition matches apply, so their errors all land in the same output list.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			// Starts true and is only ever cleared, so one failed check anywhere makes the whole
			// result false.
			bool ret = true;
			if (this.ControlType == LanviRaControlType_Enum.Stepper)
			{
				if ((this.Model.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.WCF)
				{
					output.Add(new OutputError(Resources.StepperOnlySupportedInWCF, MessageLevel.Error, new FormDesignerPosition(this)));
					ret = false;
				}
				// A stepper is rejected when its direct parent is a collection variable or a
				// collection SDT variable; other parent kinds are not checked here.
				if ((this.Parent is VariableNode && (this.Parent as VariableNode).IsCollection) || (this.Parent is SDTVariableNode && (this.Parent as SDTVariableNode).IsCollection))
				{
					output.Add(new OutputError(Resources.StepperInCollectionNotSupported, MessageLevel.Error, new FormDesignerPosition(this)));
					ret = false;
				}
				// A null lookup of the object named K2BT_Stepper in the current knowledge base
				// model means the stepper cannot be generated.
				if (KBObject.Get(this.KBModel, new QualifiedName("K2BT_Stepper")) == null)
				{
					output.Add(new OutputError(Resources.StepperObjectNotFound, MessageLevel.Error, new FormDesignerPosition(this)));
					ret = false;
				}
				// From here on each stepper failure returns at once, skipping the remaining
				// stepper checks, and the emptiness test comes before the numeric test so a blank
				// step gets the mandatory message rather than a not-numeric one, e.g. "" gives
				// StepperStepMandatory while "abc" gives StepperStepNotNumeric.
				if (String.IsNullOrEmpty(this.StepperStep))
				{
					output.Add(new OutputError(Resources.StepperStepMandatory, MessageLevel.Error, new FormDesignerPosition(this)));
					return false;
				}
				if (!Util.IsNumeric(this.StepperStep))
				{
					output.Add(new OutputError(String.Format(Resources.StepperStepNotNumeric, this.StepperStep), MessageLevel.Error, new FormDesignerPosition(this)));
					return false;
				}
				// The minimum is checked only once the step has passed, so a bad step hides any
				// minimum or maximum errors until it is corrected.
				if (String.IsNullOrEmpty(this.StepperMinValue))
				{
					output.Add(new OutputError(Resources.StepperMinValueMandatory, MessageLevel.Error, new FormDesignerPosition(this)));
					return false;
				}
				if (!Util.IsNumeric(this.StepperMinValue))
				{
					output.Add(new OutputError(String.Format(Resources.StepperMinValueNotNumeric, this.StepperMinValue), MessageLevel.Error, new FormDesignerPosition(this)));
					return false;
				}
				if (String.IsNullOrEmpty(this.StepperMaxValue))
				{
					output.Add(new OutputError(Resources.StepperMaxValueMandatory, MessageLevel.Error, new FormDesignerPosition(this)));
					return false;
				}
				if (!Util.IsNumeric(this.StepperMaxValue))
				{
					output.Add(new OutputError(String.Format(Resources.StepperMaxValueNotNumeric, this.StepperMaxValue), MessageLevel.Error, new FormDesignerPosition(this)));
					return false;
				}
			}

			if (this.ControlType == LanviRaControlType_Enum.Tags)
			{
				if ((this.Model.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.WCF)
				{
					output.Add(new OutputError(Resources.TagsOnlySupportedInWCF, MessageLevel.Error, new FormDesignerPosition(this)));
					ret = false;
				}
				// Tags are refused when IsInsideParentType reports the node is inside either a
				// grid columns node or a free style section node.
				if (this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>())
				{
					output.Add(new OutputError(Resources.TagsNotSupportedInGridOrFreeStyle, MessageLevel.Error, new FormDesignerPosition(this)));
					ret = false;
				}
				// Allowing new items to be added requires a component to create them, so a null
				// NewItemComponent is an error only when EnableAddItem is on.
				if (this.EnableAddItem && this.NewItemComponent == null)
				{
					output.Add(new OutputError(Resources.NewItemComponentMandatory, MessageLevel.Error, new FormDesignerPosition(this)));
					ret = false;
				}
			}

			if (this.ControlType == LanviRaControlType_Enum.GoogleMaps)
			{
				if ((this.Model.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.WCF)
				{
					output.Add(new OutputError(Resources.GoogleMapsOnlySupportedInWCF, MessageLevel.Error, new FormDesignerPosition(this)));
					ret = false;
				}
				if (this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>())
				{
					output.Add(new OutputError(Resources.GoogleMapsInFreeStyleNotSupported, MessageLevel.Error, new FormDesignerPosition(this)));
					ret = false;
				}
				if (this.EnableAddItem && this.NewItemComponent == null)
				{
					output.Add(new OutputError(Resources.NewItemComponentMandatory, MessageLevel.Error, new FormDesignerPosition(this)));
					ret = false;
				}
			}

			if (this.ControlType == LanviRaControlType_Enum.Slider)
			{
				if ((this.Model.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.WCF)
				{
					output.Add(new OutputError(Resources.SliderOnlySupportedInWCF, MessageLevel.Error, new FormDesignerPosition(this)));
					ret = false;
				}
			}

			// These are the control types that show a list of items; an Edit qualifies only when
			// its InputType is Descriptions, and the checks apply only when the items come from a
			// data provider.
			if (this.ControlType == LanviRaControlType_Enum.ComboBox || this.ControlType == LanviRaControlType_Enum.RadioButton || this.ControlType == LanviRaControlType_Enum.Tags || (this.ControlType == LanviRaControlType_Enum.Edit && this.InputType == InputType_Enum.Descriptions))
			{
				if (this.DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider)
				{
					// A null DataProvider reference skips the lookup, and a reference that
					// resolves to something other than a DataProvider also yields null, so both
					// cases report DataProviderNotSpecified.
					Jalnora.Genexus.Common.Objects.DataProvider dp = this.DataProvider == null ? null : Util.GetKBObject(this.DataProvider, this.Model.KBModel) as Jalnora.Genexus.Common.Objects.DataProvider;
					if (dp == null)
					{
						output.Add(new OutputError(Resources.DataProviderNotSpecified, MessageLevel.Error, new FormDesignerPosition(this)));
						ret = false;
					}
					else
					{
						// The output SDT is resolved from the provider's OutputSDT property
						// against the provider's own model.
						Jalnora.Genexus.Common.Objects.SDT sdtOutput = Util.GetKBObject(dp.GetPropertyValue<KBObjectReference>("OutputSDT"), dp.Model) as Jalnora.Genexus.Common.Objects.SDT;

						if (sdtOutput == null)
						{
							output.Add(new OutputError(String.Format(Resources.DataProviderOutputSDTNotFound, dp.Name), MessageLevel.Error, new FormDesignerPosition(this)));
							ret = false;
						}
						else
						{
							// Either the provider marking its output as a collection or the SDT
							// root itself being a collection is enough; the error appears only
							// when neither holds.
							if (!dp.GetPropertyValue<bool>("OutputCollection") && !sdtOutput.SDTStructure.Root.IsCollection)
							{
								output.Add(new OutputError(Resources.DataProviderOutputNotCollection, MessageLevel.Error, new FormDesignerPosition(this)));
								ret = false;
							}

							// For Tags the item fields are validated only when the output SDT is
							// named K2BT_ExtendedControlValues; every other list control type
							// always validates them.
							if (this.ControlType != LanviRaControlType_Enum.Tags || sdtOutput.Name == "K2BT_ExtendedControlValues")
							{
								string itemValue = this.DataProviderItemValues;
								// The item holding the values is mandatory and must name a
								// top-level item of the SDT root.
								if (String.IsNullOrEmpty(itemValue))
								{
									output.Add(new OutputError(Resources.DataProviderItemValuesMandatory, MessageLevel.Error, new FormDesignerPosition(this)));
									ret = false;
								}
								else if (!(sdtOutput.SDTStructure.Root.Items.FirstOrDefault(tmp => tmp.Name == itemValue) is Jalnora.Genexus.Common.Parts.SDT.SDTItem))
								{
									output.Add(new OutputError(String.Format(Resources.ControlInfoNode_DataProviderItemTextNotFound, itemValue, dp.Name), MessageLevel.Error, new FormDesignerPosition(this)));
									ret = false;
								}

								string itemDescription = this.DataProviderItemDescriptions;
								if (String.IsNullOrEmpty(itemDescription))
								{
									output.Add(new OutputError(Resources.DataProviderItemDescriptionsMandatory, MessageLevel.Error, new FormDesignerPosition(this)));
									ret = false;
								}
								else
								{
									// Names are matched exactly against the root's direct items,
									// and a match that is not an SDTItem is treated as not found.
									Jalnora.Genexus.Common.Parts.SDT.SDTItem item = sdtOutput.SDTStructure.Root.Items.FirstOrDefault(tmp => tmp.Name == itemDescription) as Jalnora.Genexus.Common.Parts.SDT.SDTItem;

									if (item == null)
									{
										output.Add(new OutputError(String.Format(Resources.ControlInfoNode_DataProviderItemTextNotFound, itemDescription, dp.Name), MessageLevel.Error, new FormDesignerPosition(this)));
										ret = false;
									}
									else
									{
										// The description item must hold text, so only the
										// CHARACTER, VARCHAR and LONGVARCHAR types pass.
										if (item.DBType != eDBType.CHARACTER && item.DBType != eDBType.VARCHAR && item.DBType != eDBType.LONGVARCHAR)
										{
											output.Add(new OutputError(String.Format(Resources.DataProviderTextNotCHAR, itemDescription), MessageLevel.Error, new FormDesignerPosition(this)));
											ret = false;
										}
									}
								}

								// The validation call is placed before && ret so it still runs and
								// reports its error even when ret is already false; written the
								// other way round, short-circuiting would skip it.
								ret = this.ValidateThatSDTFieldExists(output, dp, sdtOutput, DataProviderItemImages) && ret;
								ret = this.ValidateThatSDTFieldExists(output, dp, sdtOutput, DataProviderItemDetails) && ret;
								ret = this.ValidateThatSDTFieldExists(output, dp, sdtOutput, DataProviderItemTrailingText) && ret;
							}
						}
					}
				}
			}

			if (this.ControlType == LanviRaControlType_Enum.ImageRegions)
			{
				if ((this.Model.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.WCF)
				{
					output.Add(new OutputError(Resources.ImageRegionsOnlySupportedInWCF, MessageLevel.Error, new FormDesignerPosition(this)));
					ret = false;
				}
				// Same ordering as above, so the image regions data provider is validated and
				// reports its own errors even after an earlier failure.
				ret = Util.ValidateImageRegionsDataProvider(this.KBModel, this.ImageRegionsDefinitionDataprovider, output, new FormDesignerPosition(this)) && ret;
			}
			
			return ret;
		}
		/// <summary>
		/// Checks an optional item name: an empty or null name passes, otherwise it must match a
		/// direct SDTItem of the SDT root, and a mismatch adds
		/// ControlInfoNode_DataProviderItemTextNotFound with the name and provider name.
		/// </summary>
		private bool ValidateThatSDTFieldExists(OutputMessages output, Jalnora.Genexus.Common.Objects.DataProvider dp, Jalnora.Genexus.Common.Objects.SDT dataProviderSDT, string fieldName)
		{
			if (String.IsNullOrEmpty(fieldName))
			{
				return true;
			}

			Jalnora.Genexus.Common.Parts.SDT.SDTItem item = dataProviderSDT.SDTStructure.Root.Items.FirstOrDefault(tmp => tmp.Name == fieldName) as Jalnora.Genexus.Common.Parts.SDT.SDTItem;

			if (item == null)
			{
				output.Add(new OutputError(String.Format(Resources.ControlInfoNode_DataProviderItemTextNotFound, fieldName, dp.Name), MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			return true;
		}

	}
}
