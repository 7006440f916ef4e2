/*
 * Validates the designer settings of one form control node, as one part of a partial class that
 * also exposes visibility, validity and typed-object interfaces. The validation override branches
 * on ControlType. Stepper, extended combo, tags, import-file and tree-view controls are checked
 * against the root web form's generator and against their placement and required values.
 * List-style controls fed by a data provider have that provider resolved, its output structured
 * type loaded, and each configured item name looked up among that type's root items. Each problem
 * becomes an OutputError positioned at this node in the shared OutputMessages, and the result is
 * false once any check fails.
 */
using System;
using System.Linq;
using LanviRa.Resources;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Genexus.Common.Properties.ATT;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible = false, ImageProperties = "ControlType")]

	public partial class ControlInfoNode: BaseDesignerNode, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeValidProperty 
													,Jalnora.SELDAZO.ObjectDesigner.Interop.IGetTypedObject
	{
		/// <summary>
		/// Collects every settings problem for this control into output and returns false if any
		/// was found. Most checks keep going after a failure so the designer sees all errors at
		/// once; only the stepper value checks and an unresolved data provider stop at the first problem.
		/// </summary>
		protected override bool InternalValidateData( OutputMessages output)
		{
			// Starts true and is only ever set to false, so a later passing check can never hide
			// an earlier failure.
			bool bResult = true;

			if ( ControlType == LanviRaControlType_Enum.STEPPER )
			{
				// Any generator other than Default on the root web form rejects the stepper, and
				// the checks still continue.
				if ( (Instance.RootNode as WebFormNode).Generator != WebFormGenerators_Enum.Default )
				{
					output.Add(new OutputError( Strings.StepperNotSupportedByGenerator, MessageLevel.Error, new FormDesignerPosition(this)));
					bResult = false;
				}

				// A parent counts only when it is a collection; the is-checks guard the casts, so
				// other parent types skip this check.
				if ( (Parent is VariableNode && (Parent as VariableNode).IsCollection) || (Parent is SDTVariableNode && (Parent as SDTVariableNode).IsCollection) )
				{
					output.Add(new OutputError( Strings.StepperVariableCantBeCollection, MessageLevel.Error, new FormDesignerPosition(this)));
					bResult = false;
				}

				// The stepper object is looked up by qualified name in the model; when it is
				// absent the error is recorded and the value checks still run.
				if ( KBObject.Get(Model, new QualifiedName("K2BT_Stepper")) == null )
				{
					output.Add(new OutputError( Strings.StepperObjectNotFound, MessageLevel.Error, new FormDesignerPosition(this)));
					bResult = false;
				}

				// The values are checked in a fixed order: step, then min, then max. For example,
				// an empty step returns at once, so a non-numeric min value in the same control
				// goes unreported until the step is filled in.
				if ( String.IsNullOrWhiteSpace(StepperStep) )
				{
					output.Add(new OutputError( Strings.StepperStepRequired, MessageLevel.Error, new FormDesignerPosition(this)));
					return false;
				}
				if ( !IsNumeric(StepperStep) )
				{
					output.Add(new OutputError( String.Format(Strings.StepperStepNotNumeric, StepperStep), MessageLevel.Error, new FormDesignerPosition(this)));
					return false;
				}
				if ( String.IsNullOrWhiteSpace(StepperMinValue) )
				{
					output.Add(new OutputError( Strings.StepperMinValueRequired, MessageLevel.Error, new FormDesignerPosition(this)));
					return false;
				}
				if ( !IsNumeric(StepperMinValue) )
				{
					output.Add(new OutputError( String.Format(Strings.StepperMinValueNotNumeric, StepperMinValue), MessageLevel.Error, new FormDesignerPosition(this)));
					return false;
				}
				if ( String.IsNullOrWhiteSpace(StepperMaxValue) )
				{
					output.Add(new OutputError( Strings.StepperMaxValueRequired, MessageLevel.Error, new FormDesignerPosition(this)));
					return false;
				}
				if ( !IsNumeric(StepperMaxValue) )
				{
					output.Add(new OutputError( String.Format(Strings.StepperMaxValueNotNumeric, StepperMaxValue), MessageLevel.Error, new FormDesignerPosition(this)));
					return false;
				}
			}

			// An extended combo can also enter the data provider block further down, so it may
			// collect errors from both blocks.
			if ( ControlType == LanviRaControlType_Enum.EXTENDED_COMBO )
			{
				if ( (Instance.RootNode as WebFormNode).Generator != WebFormGenerators_Enum.Default )
				{
					output.Add(new OutputError( Strings.ExtendedComboNotSupportedByGenerator, MessageLevel.Error, new FormDesignerPosition(this)));
					bResult = false;
				}

				if ( this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>() )
				{
					output.Add(new OutputError( Strings.ExtendedComboCantBeInsideGrid, MessageLevel.Error, new FormDesignerPosition(this)));
					bResult = false;
				}

				// Turning on EnableAddItem without a NewItemComponent is an error; with
				// EnableAddItem off, a null component is accepted.
				if ( EnableAddItem && NewItemComponent == null )
				{
					output.Add(new OutputError( Strings.NewItemComponentRequired, MessageLevel.Error, new FormDesignerPosition(this)));
					bResult = false;
				}
			}

			// Tags use the same three checks as the extended combo, each with its own generator
			// and grid message.
			if ( ControlType == LanviRaControlType_Enum.TAGS )
			{
				if ( (Instance.RootNode as WebFormNode).Generator != WebFormGenerators_Enum.Default )
				{
					output.Add(new OutputError( Strings.TagsNotSupportedByGenerator, MessageLevel.Error, new FormDesignerPosition(this)));
					bResult = false;
				}

				if ( this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>() )
				{
					output.Add(new OutputError( Strings.TagsCantBeInsideGrid, MessageLevel.Error, new FormDesignerPosition(this)));
					bResult = false;
				}

				if ( EnableAddItem && NewItemComponent == null )
				{
					output.Add(new OutputError( Strings.NewItemComponentRequired, MessageLevel.Error, new FormDesignerPosition(this)));
					bResult = false;
				}
			}

			if ( ControlType == LanviRaControlType_Enum.IMPORT_FILE )
			{
				if ( (Instance.RootNode as WebFormNode).Generator != WebFormGenerators_Enum.Default )
				{
					output.Add(new OutputError( Strings.ImportFileNotSupportedByGenerator, MessageLevel.Error, new FormDesignerPosition(this)));
					bResult = false;
				}
			}

			// EDIT enters only with the Descriptions input type, and every entering control also
			// needs DataSourceFrom set to DATAPROVIDER. For example, a COMBO_BOX with DATAPROVIDER
			// enters, while a COMBO_BOX with any other source skips all checks here.
			if ( (ControlType == LanviRaControlType_Enum.COMBO_BOX || ControlType == LanviRaControlType_Enum.RADIO_BUTTON || ControlType == LanviRaControlType_Enum.EXTENDED_COMBO
				|| (ControlType == LanviRaControlType_Enum.EDIT && InputType == InputType_Enum.Descriptions))
				&& DataSourceFrom == ControlDataSourceFrom_Enum.DATAPROVIDER )
			{
				if ( DataProvider == null )
				{
					output.Add(new OutputError( Strings.DataProviderRequired, MessageLevel.Error, new FormDesignerPosition(this)));
					bResult = false;
				}
				else
				{
					// A chosen data provider that no longer resolves is reported as missing.
					Jalnora.Genexus.Common.Objects.DataProvider dataProvider = ObjectHelper.GetObject(DataProvider, Instance.Model) as Jalnora.Genexus.Common.Objects.DataProvider;
					if ( dataProvider == null )
					{
						output.Add(new OutputError( Strings.DataProviderRequired, MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					// The output type reference is read from the provider's OutputSDT property and
					// resolved in the provider's own model.
					Jalnora.Genexus.Common.Objects.SDT dataProviderSDT = ObjectHelper.GetObject(dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT"), dataProvider.Model) as Jalnora.Genexus.Common.Objects.SDT;

					if ( dataProviderSDT == null )
					{
						output.Add(new OutputError( String.Format(Strings.DataProviderOutputSDTNotFound, dataProvider.Name), MessageLevel.Error, new FormDesignerPosition(this)));
						bResult = false;
					}
					else
					{
						// This fails only when neither the provider's OutputCollection flag is set
						// nor the type's root is a collection; either one is enough.
						if ( !dataProvider.GetPropertyValue<bool>("OutputCollection") && !dataProviderSDT.SDTStructure.Root.IsCollection )
						{
							output.Add(new OutputError( Strings.DataProviderDoesntHaveCollectionOut, MessageLevel.Error, new FormDesignerPosition(this)));
							bResult = false;
						}

						// An extended combo checks the item fields only when the output type has
						// the named values type's name; for any other output type it skips them.
						// Every other entering control always checks them.
						if ( ControlType != LanviRaControlType_Enum.EXTENDED_COMBO || dataProviderSDT.Name == "K2BT_ExtendedControlValues" )
						{
							// Values and descriptions are both required and must name a root item
							// of the output type.
							string dpItemValue = DataProviderItemValues;
							if ( String.IsNullOrWhiteSpace(dpItemValue) )
							{
								output.Add(new OutputError( Strings.DataProviderItemValueRequired, MessageLevel.Error, new FormDesignerPosition(this)));
								bResult = false;
							}
							else if ( dataProviderSDT.SDTStructure.Root.Items.FirstOrDefault((item) => String.Equals(item.Name, dpItemValue, StringComparison.OrdinalIgnoreCase)) as SDTItem == null )
							{
								output.Add(new OutputError( String.Format(Strings.SdtBaseMustHaveItem, dpItemValue, dataProvider.Name), MessageLevel.Error, new FormDesignerPosition(this)));
								bResult = false;
							}

							string dpItemDescription = DataProviderItemDescriptions;
							if ( String.IsNullOrWhiteSpace(dpItemDescription) )
							{
								output.Add(new OutputError( Strings.DataProviderItemDescriptionRequired, MessageLevel.Error, new FormDesignerPosition(this)));
								bResult = false;
							}
							else
							{
								// Names match ignoring case against the root's direct items only,
								// so "code" finds an item named "Code".
								SDTItem descriptionItem = dataProviderSDT.SDTStructure.Root.Items.FirstOrDefault((item) => String.Equals(item.Name, dpItemDescription, StringComparison.OrdinalIgnoreCase)) as SDTItem;
								// A description item that is found must also be CHARACTER, VARCHAR
								// or LONGVARCHAR.
								if ( descriptionItem == null )
								{
									output.Add(new OutputError( String.Format(Strings.SdtBaseMustHaveItem, dpItemDescription, dataProvider.Name), MessageLevel.Error, new FormDesignerPosition(this)));
									bResult = false;
								}
								else if ( descriptionItem.Type != eDBType.CHARACTER && descriptionItem.Type != eDBType.VARCHAR && descriptionItem.Type != eDBType.LONGVARCHAR )
								{
									output.Add(new OutputError( String.Format(Strings.DataProviderItemDescriptionMustBeCharacter, dpItemDescription), MessageLevel.Error, new FormDesignerPosition(this)));
									bResult = false;
								}
							}

							// The non-short-circuit & still calls each helper when bResult is
							// already false, so every missing optional field is reported. With &&
							// the calls would be skipped after the first failure.
							bResult = ValidateThatSDTFieldExists(output, dataProvider, dataProviderSDT, DataProviderItemImages) & bResult;
							bResult = ValidateThatSDTFieldExists(output, dataProvider, dataProviderSDT, DataProviderItemDetails) & bResult;
							bResult = ValidateThatSDTFieldExists(output, dataProvider, dataProviderSDT, DataProviderItemTrailingText) & bResult;
						}
					}
				}
			}

			if ( ControlType == LanviRaControlType_Enum.TREEVIEW )
			{
				if ( (Instance.RootNode as WebFormNode).Generator != WebFormGenerators_Enum.Default )
				{
					bResult = false;
					output.Add(new OutputError( Strings.TreeViewNotSupportedByGenerator, MessageLevel.Error, new FormDesignerPosition(this)));
				}
				// The image-region helper runs whatever the generator check found, and its result
				// is combined the same way.
				bResult = ValidateImageRegionDataProvider(Model, ImageRegionsDefinitionDataprovider, output, new FormDesignerPosition(this)) & bResult;
			}
			return bResult;
		}
		
		/// <summary>
		/// Returns true for a blank name, since there is nothing to look up. Otherwise it returns
		/// true only when a root item has that name ignoring case, and when none does it adds an
		/// error naming both the field and the provider.
		/// </summary>
		private bool ValidateThatSDTFieldExists(OutputMessages output, Jalnora.Genexus.Common.Objects.DataProvider dp, Jalnora.Genexus.Common.Objects.SDT dataProviderSDT, string fieldName)
		{
			if ( String.IsNullOrWhiteSpace(fieldName) )
			{
				return true;
			}
			
			if ( dataProviderSDT.SDTStructure.Root.Items.FirstOrDefault((item) => String.Equals(item.Name, fieldName, StringComparison.OrdinalIgnoreCase)) as SDTItem == null )
			{
				output.Add(new OutputError( String.Format(Strings.SdtBaseMustHaveItem, fieldName, dp.Name), MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// Returns true when no provider is given. Otherwise it resolves the output type in the
		/// instance's model and looks up the value's string form with GetItem. It returns false if
		/// the type does not resolve or the item is absent. Value must not be null here, because
		/// ToString is called on it.
		/// </summary>
		private bool SDTDataProviderContainsItem(Jalnora.Genexus.Common.Objects.DataProvider dataProvider, object value, bool searchOnlyChar)
		{
			if( dataProvider == null )
			{
				return true;
			}
			
			Jalnora.Genexus.Common.Objects.SDT dataProviderSDT = ObjectHelper.GetObject(dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT"), Instance.Model) as Jalnora.Genexus.Common.Objects.SDT;
			return dataProviderSDT != null && dataProviderSDT.SDTStructure.Root.GetItem(value.ToString()) != null;
		}
	}
}
