/*
 * Checks a designer control node's settings before generation, adding an error for each problem to
 * the supplied OutputMessages and returning whether every check passed. InternalValidateData
 * branches on ControlType. Stepper, extended combo box, extended multi-select, image carousel and
 * image regions controls must sit in a web form whose generator is LanviRa, and each adds its own
 * checks. List-style controls fed by a data provider have that provider resolved, its output SDT
 * found, and the configured item names matched against the SDT's items, with
 * ValidateThatSDTFieldExists handling the optional item properties. Most failures only clear a
 * flag so later checks still run, but the stepper's numeric property checks stop at the first
 * failure.
 */
using System;
using System.Windows.Forms;
using System.Linq;

using Jalnora.Genexus.Common;
using Jalnora.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.WebFormDesigner.Nodes;
using Jalnora.Common.Location;
using Jalnora.SELDAZO.PairControlDesigner.WebForm.Interop;
using Jalnora.SELDAZO.PairControlDesigner.WebForm.Nodes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Genexus.Common.Parts.SDT;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons),
        InternalNameVisible = false,
        ImageProperties = "ControlType"
        )]
    public partial class ControlInfoNode : BaseDesignerNode,
        INodeIsVisibleProperty,
        INodeValidProperty,
        IGetTypedObject
    {
        /// <summary>
        /// Every error is tied to this node through FormDesignerPosition, so the designer can point
        /// at the offending control. The method returns true only if no check below cleared result
        /// or returned early.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            // Starts true and is cleared by a failing check instead of returning, so one
            // validation pass can report several independent problems together.
            bool result = true;
            // Both references stay null unless the data-provider branch below resolves them.
            Jalnora.Genexus.Common.Objects.DataProvider dp = null;
            Jalnora.Genexus.Common.Objects.SDT dataProviderSDT = null;

            // Stepper rules: LanviRa generator, not inside a collection variable, the K2BT_Stepper
            // SDT present in the model, and integer step, minimum and maximum values.
            if (ControlType == LanviRaControlType_Enum.Stepper)
            {
                // The ControlInfo part's Parent is treated as the owning WebFormNode, and its
                // WebFormGenerator must be LanviRa.
                if (((WebFormNode)(((ControlInfo)ContentDescriptor.Part).Parent as WebFormNode)).WebFormGenerator != WebFormGenerators_Enum.LanviRa)
                {
                    output.Add(new OutputError(Messages.K2BT_Stepper_Error_Only4LanviRa(), MessageLevel.Error, new FormDesignerPosition(this)));
                    result = false;
                }

                // A stepper under a collection variable is rejected, whether the parent is a
                // VariableNode or an SDTVariableNode; the else-if adds at most one
                // InsideCollection message.
                if (this.ParentNode is VariableNode && ((VariableNode)this.ParentNode).IsCollection)
                {
                    output.Add(new OutputError(Messages.K2BT_Stepper_Error_InsideCollection(), MessageLevel.Error, new FormDesignerPosition(this)));
                    result = false;
                }
                else if (this.ParentNode is SDTVariableNode && ((SDTVariableNode)this.ParentNode).IsCollection)
                {
                    output.Add(new OutputError(Messages.K2BT_Stepper_Error_InsideCollection(), MessageLevel.Error, new FormDesignerPosition(this)));
                    result = false;
                }

                // The model must contain an SDT with the qualified name K2BT_Stepper, looked up
                // through Model.
                if (Jalnora.Genexus.Common.Objects.SDT.Get(Model, new QualifiedName("K2BT_Stepper")) == null)
                {
                    output.Add(new OutputError(Messages.K2BT_Stepper_Error_MissingSDT(), MessageLevel.Error, new FormDesignerPosition(this)));
                    result = false;
                }

                // From here on each failure returns false immediately, so errors already added
                // stay in output but later stepper properties go unchecked. For example, a
                // StepperStep of "abc" yields one numeric error, and the minimum and maximum are
                // never examined.
                if (String.IsNullOrEmpty(StepperStep))
                {
                    output.Add(new OutputError(Messages.PropMustBeSetEnum_Property_Control(Messages.PropertyStepperStep(), ControlType.ToString("G")), MessageLevel.Error, new FormDesignerPosition(this)));
                    return false;
                }
                else
                {
                    // The parsed number is discarded; only the fact that the text is an int
                    // matters. "5" or "-3" passes, while "2.5" fails.
                    int output_int = 0;
                    if (!int.TryParse(StepperStep, out output_int))
                    {
                        output.Add(new OutputError(Messages.ValueMustBeNumericEnum_Property_Control(Messages.PropertyStepperStep(), ControlType.ToString("G")), MessageLevel.Error, new FormDesignerPosition(this)));
                        return false;
                    }
                }

                if (String.IsNullOrEmpty(StepperMinValue))
                {
                    output.Add(new OutputError(Messages.PropMustBeSetEnum_Property_Control(Messages.PropertyStepperMinValue(), ControlType.ToString("G")), MessageLevel.Error, new FormDesignerPosition(this)));
                    return false;
                }
                else
                {
                    // Same set-then-integer rule as the step, applied to the minimum value.
                    int output_int = 0;
                    if (!int.TryParse(StepperMinValue, out output_int))
                    {
                        output.Add(new OutputError(Messages.ValueMustBeNumericEnum_Property_Control(Messages.PropertyStepperMinValue(), ControlType.ToString("G")), MessageLevel.Error, new FormDesignerPosition(this)));
                        return false;
                    }
                }

                if (String.IsNullOrEmpty(StepperMaxValue))
                {
                    output.Add(new OutputError(Messages.PropMustBeSetEnum_Property_Control(Messages.PropertyStepperMaxValue(), ControlType.ToString("G")), MessageLevel.Error, new FormDesignerPosition(this)));
                    return false;
                }
                else
                {
                    // Same rule for the maximum value.
                    int output_int = 0;
                    if (!int.TryParse(StepperMaxValue, out output_int))
                    {
                        output.Add(new OutputError(Messages.ValueMustBeNumericEnum_Property_Control(Messages.PropertyStepperMaxValue(), ControlType.ToString("G")), MessageLevel.Error, new FormDesignerPosition(this)));
                        return false;
                    }
                }
            }

            // Extended combo box rules: LanviRa generator, not inside grid columns or a free-style
            // section, and a new-item component whenever adding items is enabled. It is also
            // checked again by the data-provider block further down.
            if (ControlType == LanviRaControlType_Enum.ExtendedComboBox)
            {
                if (((WebFormNode)(((ControlInfo)ContentDescriptor.Part).Parent as WebFormNode)).WebFormGenerator != WebFormGenerators_Enum.LanviRa)
                {
                    output.Add(new OutputError(Messages.K2BT_ExtendedComboBox_Error_Only4LanviRa(), MessageLevel.Error, new FormDesignerPosition(this)));
                    result = false;
                }

                if (IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>())
                {
                    output.Add(new OutputError(Messages.K2BT_ExtendedComboBox_Error_InGridColumnsOrFreeStyle(), MessageLevel.Error, new FormDesignerPosition(this)));
                    result = false;
                }

                // With EnableAddItem on, NewItemComponent must be set; with it off, a missing
                // component is accepted.
                if (EnableAddItem && NewItemComponent == null)
                {
                    output.Add(new OutputError(Messages.MissingNewItemPart(), MessageLevel.Error, new FormDesignerPosition(this)));
                    result = false;
                }
            }

            // Extended multi-select gets the same three rules as the extended combo box, each
            // reported with its own multi-select message.
            if (ControlType == LanviRaControlType_Enum.ExtendedMultiSelect)
            {
                if (((WebFormNode)(((ControlInfo)ContentDescriptor.Part).Parent as WebFormNode)).WebFormGenerator != WebFormGenerators_Enum.LanviRa)
                {
                    output.Add(new OutputError(Messages.K2BT_ExtendedMultiSelect_Error_Only4LanviRa(), MessageLevel.Error, new FormDesignerPosition(this)));
                    result = false;
                }

                if (IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>())
                {
                    output.Add(new OutputError(Messages.K2BT_ExtendedMultiSelect_Error_InGridColumnsOrFreeStyle(), MessageLevel.Error, new FormDesignerPosition(this)));
                    result = false;
                }

                if (EnableAddItem && NewItemComponent == null)
                {
                    output.Add(new OutputError(Messages.MissingNewItemPart(), MessageLevel.Error, new FormDesignerPosition(this)));
                    result = false;
                }
            }

            // An image carousel only needs the LanviRa generator check.
            if (ControlType == LanviRaControlType_Enum.ImageCarousel)
            {
                if (((WebFormNode)(((ControlInfo)ContentDescriptor.Part).Parent as WebFormNode)).WebFormGenerator != WebFormGenerators_Enum.LanviRa)
                {
                    output.Add(new OutputError(Messages.K2BT_ImageCarousel_Error_Only4LanviRa(), MessageLevel.Error, new FormDesignerPosition(this)));
                    result = false;
                }
            }

            // Data-source checks cover combo boxes, radio buttons, extended combo boxes, and Edit
            // controls whose InputType is Descriptions. Nothing here runs unless DataSourceFrom is
            // UseDataProvider.
            if (ControlType == LanviRaControlType_Enum.ComboBox ||
                ControlType == LanviRaControlType_Enum.RadioButton ||
                ControlType == LanviRaControlType_Enum.ExtendedComboBox ||
                (ControlType == LanviRaControlType_Enum.Edit && InputType == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions))
            {
                if (DataSourceFrom == ControlDataSourceFrom_Enum.UseDataProvider)
                {
                    // An unset DataProvider reference reports the property as missing and skips
                    // all SDT checks.
                    if (DataProvider == null)
                    {
                        output.Add(new OutputError(Messages.PropMustBeSetEnum_Property_Control(Jalnora.Genexus.Common.Resources.Messages.PropertyDataProvider(), ControlType.ToString("G")), MessageLevel.Error, new FormDesignerPosition(this)));
                        result = false;
                    }
                    else
                    {
                        // The reference is resolved in the knowledge base of Source. If the result
                        // is not a DataProvider, the "as" cast leaves dp null.
                        dp = DataProvider.Get(
                            ((Jalnora.Genexus.Common.Wrappers.IContextualizablePropertyWrapper)Source).GetContextKB()) as Jalnora.Genexus.Common.Objects.DataProvider;

                        // The output SDT comes from the provider's OutputSDT property, resolved in
                        // the provider's own knowledge base. The conditional avoids dereferencing
                        // a null dp.
                        dataProviderSDT = dp == null ? null : ((PropertiesObject)dp).GetPropertyValue<KBObjectReference>("OutputSDT").Get(
                            ((Jalnora.Genexus.Common.Wrappers.IContextualizablePropertyWrapper)dp).GetContextKB()) as Jalnora.Genexus.Common.Objects.SDT;

                        // A reference that does not resolve gets the same "must be set" message as
                        // an empty one.
                        if (dp == null)
                        {
                            output.Add(new OutputError(Messages.PropMustBeSetEnum_Property_Control(Jalnora.Genexus.Common.Resources.Messages.PropertyDataProvider(), ControlType.ToString("G")), MessageLevel.Error, new FormDesignerPosition(this)));
                            result = false;
                        }
                        else if (dataProviderSDT == null)
                        {
                            output.Add(new OutputError(Messages.K2BT_ControlDataProvider_Error_OutputSDTNotFound(dp.Name), MessageLevel.Error, new FormDesignerPosition(this)));
                            result = false;
                        }
                        else
                        {
                            // This error fires only when both are false: the provider's
                            // OutputCollection property and the SDT structure's IsCollection.
                            // Either one being true is enough to pass.
                            if (!((PropertiesObject)dp).GetPropertyValue<bool>("OutputCollection") && !dataProviderSDT.Structure.GetStructureForEditing().IsCollection)
                            {
                                output.Add(new OutputError(Messages.K2BT_ControlDataProvider_Error_SDTOfTypeCollection(Messages.PropertyDataProvider()), MessageLevel.Error, new FormDesignerPosition(this)));
                                result = false;
                            }

                            // An extended combo box checks item names only when its output SDT is
                            // named K2BT_ExtendedControlValues. The other control types in this
                            // block always go through these checks once the SDT is found.
                            if (ControlType != LanviRaControlType_Enum.ExtendedComboBox || dataProviderSDT.Name == "K2BT_ExtendedControlValues")
                            {
                                // The values item is required. It matches an SDTItem in the
                                // structure's Items by either its Name or its Identifier.
                                if (!String.IsNullOrEmpty(DataProviderItemValues))
                                {
                                    IStructureItem itemValue = dataProviderSDT.Structure.GetStructureForEditing().Items.FirstOrDefault(siValue => siValue is Jalnora.Genexus.Common.Parts.SDT.SDTItem &&
                                        (((Jalnora.Genexus.Common.Parts.SDT.SDTItem)siValue).Name == DataProviderItemValues ||
                                        (((Jalnora.Genexus.Common.Parts.SDT.SDTItem)siValue).Identifier == DataProviderItemValues)
                                        ));
                                    // FirstOrDefault gives null when nothing matches, and null
                                    // fails the "is SDTItem" test, so an unknown name lands here.
                                    if (!(itemValue is Jalnora.Genexus.Common.Parts.SDT.SDTItem))
                                    {
                                        output.Add(new OutputError(Messages.K2BT_ControlDataProvider_Error_SDTItemDoesNotExists(Messages.PropertyDataProviderItemValues(), DataProviderItemValues, dp.Name), MessageLevel.Error, new FormDesignerPosition(this)));
                                        result = false;
                                    }
                                }
                                else
                                {
                                    output.Add(new OutputError(Messages.PropMustBeSetEnum_Property_Control(Messages.PropertyDataProviderItemValues(), ControlType.ToString("G")), MessageLevel.Error, new FormDesignerPosition(this)));
                                    result = false;
                                }

                                // The descriptions item is required too, uses the same
                                // Name-or-Identifier match, and must also have a text type.
                                if (!String.IsNullOrEmpty(DataProviderItemDescriptions))
                                {
                                    Jalnora.Genexus.Common.Parts.SDT.SDTItem itemDescription = dataProviderSDT.Structure.GetStructureForEditing().Items.FirstOrDefault(siValue => siValue is Jalnora.Genexus.Common.Parts.SDT.SDTItem &&
                                        (((Jalnora.Genexus.Common.Parts.SDT.SDTItem)siValue).Name == DataProviderItemDescriptions ||
                                        (((Jalnora.Genexus.Common.Parts.SDT.SDTItem)siValue).Identifier == DataProviderItemDescriptions)
                                        )) as Jalnora.Genexus.Common.Parts.SDT.SDTItem;
                                    if (itemDescription == null)
                                    {
                                        output.Add(new OutputError(Messages.K2BT_ControlDataProvider_Error_SDTItemDoesNotExists(Messages.PropertyDataProviderItemDescription(), DataProviderItemDescriptions, dp.Name), MessageLevel.Error, new FormDesignerPosition(this)));
                                        result = false;
                                    }
                                    else if (itemDescription.Type != eDBType.CHARACTER &&
                                             itemDescription.Type != eDBType.LONGVARCHAR &&
                                             itemDescription.Type != eDBType.VARCHAR)
                                    {
                                        output.Add(new OutputError(Messages.K2BT_ControlDataProvider_Error_DescriptionMustBeCharacter(DataProviderItemDescriptions), MessageLevel.Error, new FormDesignerPosition(this)));
                                        result = false;
                                    }
                                }
                                else
                                {
                                    output.Add(new OutputError(Messages.PropMustBeSetEnum_Property_Control(Messages.PropertyDataProviderItemDescription(), ControlType.ToString("G")), MessageLevel.Error, new FormDesignerPosition(this)));
                                    result = false;
                                }

                                // Images, details and trailing text are optional. The helper is
                                // called before "&& result" so it still runs and reports its error
                                // even after an earlier failure; the reverse order would
                                // short-circuit and hide it.
                                if (!String.IsNullOrEmpty(DataProviderItemImages))
                                {
                                    result = ValidateThatSDTFieldExists(output, dp, dataProviderSDT, DataProviderItemImages) && result;
                                }

                                if (!String.IsNullOrEmpty(DataProviderItemDetails))
                                {
                                    result = ValidateThatSDTFieldExists(output, dp, dataProviderSDT, DataProviderItemDetails) && result;
                                }

                                if (!String.IsNullOrEmpty(DataProviderItemTrailingText))
                                {
                                    result = ValidateThatSDTFieldExists(output, dp, dataProviderSDT, DataProviderItemTrailingText) && result;
                                }
                            }
                        }
                    }
                }
            }

            // Image regions need the LanviRa generator, and their definition data provider is
            // checked by ImageRegionsHelper.
            if (ControlType == LanviRaControlType_Enum.ImageRegions)
            {
                if (((WebFormNode)(((ControlInfo)ContentDescriptor.Part).Parent as WebFormNode)).WebFormGenerator != WebFormGenerators_Enum.LanviRa)
                {
                    output.Add(new OutputError(Messages.K2BT_ImageRegions_Error_Only4LanviRa(), MessageLevel.Error, new FormDesignerPosition(this)));
                    result = false;
                }

                // The helper call comes first in the expression for the same reason as above, so
                // its messages are added even when result is already false.
                result = ImageRegionsHelper.ValidateDefinitionDataProvider(Model, ImageRegionsDefinitionDataprovider, output, new FormDesignerPosition(this)) && result;
            }

            return result;
        }

        /// <summary>
        /// Reports whether fieldName names an SDTItem in the data provider's output SDT. Null or
        /// empty counts as valid, a match returns true, and a miss adds an error naming the field
        /// and provider, then returns false.
        /// </summary>
        private bool ValidateThatSDTFieldExists(OutputMessages output, Jalnora.Genexus.Common.Objects.DataProvider dp, Jalnora.Genexus.Common.Objects.SDT dataProviderSDT, string fieldName)
        {
            if(String.IsNullOrEmpty(fieldName))
            {
                return true;
            }
            else
            {
                // Uses the same matching as the values and descriptions checks: a structure item
                // that is an SDTItem whose Name or Identifier equals fieldName exactly.
                IStructureItem siValue = dataProviderSDT.Structure.GetStructureForEditing().Items.FirstOrDefault(si => si is Jalnora.Genexus.Common.Parts.SDT.SDTItem &&
                                (((Jalnora.Genexus.Common.Parts.SDT.SDTItem)si).Name == fieldName ||
                                (((Jalnora.Genexus.Common.Parts.SDT.SDTItem)si).Identifier == fieldName)
                                ));
                // A null result from FirstOrDefault also fails this type test, so a missing item
                // and a non-SDTItem match are treated the same way.
                if (!(siValue is Jalnora.Genexus.Common.Parts.SDT.SDTItem))
                {
                    output.Add(new OutputError(Messages.K2BT_ControlDataProvider_Error_SDTItemDoesNotExists(Messages.PropertyDataProviderItemDetails(), fieldName, dp.Name), MessageLevel.Error, new FormDesignerPosition(this)));
                    return false;
                }
            }
            return true;
        }
    }
}
