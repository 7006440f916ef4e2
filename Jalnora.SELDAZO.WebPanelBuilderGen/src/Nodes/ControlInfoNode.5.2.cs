/*
 * Validates a form designer control node and adds one error, located at this node, for each
 * problem it finds. The checks depend on ControlType: Stepper, ExtendedCombo, Tags and Rating each
 * have their own block; list-style controls fed by a data provider property have their SDT mapping
 * checked; ImageRegions has its regions checked. Most failures set result to false and carry on,
 * so one pass can report several errors. The Stepper value checks instead return at their first
 * failure.
 */
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Common.Location;
using Artech.Common.Properties;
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
		protected override bool InternalValidateData(OutputMessages output)
		{
			// Starts true and only ever turns false, so the method returns true just when no block
			// reported a problem.
			bool result = true;
			if (ControlType == LanviRaControlType_Enum.Stepper)
			{
				// The cast assumes the root node is a WebFormNode, and any other root throws
				// InvalidCastException. Stepper needs the HTML_Object_Scripts generator.
				if (((WebFormNode)Instance.RootNode).WebFormGenerator != WebFormGenerators_Enum.HTML_Object_Scripts)
				{
					output.Add(new OutputError(FORM.Message.ERR_StepperGeneratorNotSupported, MessageLevel.Error, new IPosition[]
					{
						new FormDesignerPosition(this)
					}));
					result = false;
				}
				// Rejects a stepper bound to a collection variable or to a collection SDT level.
				// Under any other kind of parent this check passes.
				if ((Parent is VariableNode && ((VariableNode)Parent).IsCollection) || (Parent is SDTVariableNode && ((SDTVariableNode)Parent).IsLevelCollection))
				{
					output.Add(new OutputError(FORM.Message.ERR_StepperInvalidVariable, MessageLevel.Error, new IPosition[]
					{
						new FormDesignerPosition(this)
					}));
					result = false;
				}
				// Looks up the object by qualified name in the model, and null means the knowledge
				// base lacks it.
				if (KBObject.Get(Model, new QualifiedName("K2BT_Stepper")) == null)
				{
					output.Add(new OutputError(FORM.Message.ERR_StepperObjectMissing, MessageLevel.Error, new IPosition[]
					{
						new FormDesignerPosition(this)
					}));
					result = false;
				}
				// From here each failure returns at once, so an empty step hides any min or max
				// errors. Errors already added above stay in output.
				if (string.IsNullOrEmpty(StepperStep))
				{
					output.Add(new OutputError(FORM.Message.ERR_StepperStepRequired, MessageLevel.Error, new IPosition[]
					{
						new FormDesignerPosition(this)
					}));
					return false;
				}
				// Each value is checked for emptiness first, so IsNumeric only ever receives a
				// non-empty string.
				if (!IsNumeric(StepperStep))
				{
					output.Add(new OutputError(string.Format(FORM.Message.ERR_StepperStepInvalid, StepperStep), MessageLevel.Error, new IPosition[]
					{
						new FormDesignerPosition(this)
					}));
					return false;
				}
				if (string.IsNullOrEmpty(StepperMinValue))
				{
					output.Add(new OutputError(FORM.Message.ERR_StepperMinValueRequired, MessageLevel.Error, new IPosition[]
					{
						new FormDesignerPosition(this)
					}));
					return false;
				}
				if (!IsNumeric(StepperMinValue))
				{
					output.Add(new OutputError(string.Format(FORM.Message.ERR_StepperMinValueInvalid, StepperMinValue), MessageLevel.Error, new IPosition[]
					{
						new FormDesignerPosition(this)
					}));
					return false;
				}
				if (string.IsNullOrEmpty(StepperMaxValue))
				{
					output.Add(new OutputError(FORM.Message.ERR_StepperMaxValueRequired, MessageLevel.Error, new IPosition[]
					{
						new FormDesignerPosition(this)
					}));
					return false;
				}
				if (!IsNumeric(StepperMaxValue))
				{
					output.Add(new OutputError(string.Format(FORM.Message.ERR_StepperMaxValueInvalid, StepperMaxValue), MessageLevel.Error, new IPosition[]
					{
						new FormDesignerPosition(this)
					}));
					return false;
				}
			}
			// ExtendedCombo and Tags run the same three checks with their own messages: the
			// generator, no placement inside grid columns or a free style section, and a component
			// when adding items is enabled.
			if (ControlType == LanviRaControlType_Enum.ExtendedCombo)
			{
				if (((WebFormNode)Instance.RootNode).WebFormGenerator != WebFormGenerators_Enum.HTML_Object_Scripts)
				{
					output.Add(new OutputError(FORM.Message.ERR_ExtendedComboGeneratorNotSupported, MessageLevel.Error, new IPosition[]
					{
						new FormDesignerPosition(this)
					}));
					result = false;
				}
				if (base.IsInsideParentType<GridColumnsNode>() || base.IsInsideParentType<FreeStyleSectionNode>())
				{
					output.Add(new OutputError(FORM.Message.ERR_ControlInsideGridColumns, MessageLevel.Error, new IPosition[]
					{
						new FormDesignerPosition(this)
					}));
					result = false;
				}
				// Turning on EnableAddItem requires a NewItemComponent, and leaving it null is an
				// error.
				if (EnableAddItem && NewItemComponent == null)
				{
					output.Add(new OutputError(FORM.Message.ERR_RequiredNewItemComponent, MessageLevel.Error, new IPosition[]
					{
						new FormDesignerPosition(this)
					}));
					result = false;
				}
			}
			if (ControlType == LanviRaControlType_Enum.Tags)
			{
				if (((WebFormNode)Instance.RootNode).WebFormGenerator != WebFormGenerators_Enum.HTML_Object_Scripts)
				{
					output.Add(new OutputError(FORM.Message.ERR_TagsGeneratorNotSupported, MessageLevel.Error, new IPosition[]
					{
						new FormDesignerPosition(this)
					}));
					result = false;
				}
				if (base.IsInsideParentType<GridColumnsNode>() || base.IsInsideParentType<FreeStyleSectionNode>())
				{
					output.Add(new OutputError(FORM.Message.ERR_TagsInsideGridColumns, MessageLevel.Error, new IPosition[]
					{
						new FormDesignerPosition(this)
					}));
					result = false;
				}
				if (EnableAddItem && NewItemComponent == null)
				{
					output.Add(new OutputError(FORM.Message.ERR_RequiredNewItemComponent, MessageLevel.Error, new IPosition[]
					{
						new FormDesignerPosition(this)
					}));
					result = false;
				}
			}
			// Rating has only the generator requirement.
			if (ControlType == LanviRaControlType_Enum.Rating && ((WebFormNode)Instance.RootNode).WebFormGenerator != WebFormGenerators_Enum.HTML_Object_Scripts)
			{
				output.Add(new OutputError(FORM.Message.ERR_RatingGeneratorNotSupported, MessageLevel.Error, new IPosition[]
				{
					new FormDesignerPosition(this)
				}));
				result = false;
			}
			// Covers ComboBox, RadioButton, ExtendedCombo, and Edit only when its InputType is
			// Descriptions, and only when the data source is DataProviderViaProperty. An Edit with
			// another InputType skips this whole block.
			if ((ControlType == LanviRaControlType_Enum.ComboBox || ControlType == LanviRaControlType_Enum.RadioButton || ControlType == LanviRaControlType_Enum.ExtendedCombo || (ControlType == LanviRaControlType_Enum.Edit && InputType == ATT.InputType_Enum.Descriptions)) && DataSourceFrom == ControlDataSourceFrom_Enum.DataProviderViaProperty)
			{
				// Fails both when no reference is set and when the reference resolves to something
				// that is not a DataProvider.
				if (DataProvider == null || !(DataProvider.GetObject(Instance.Model) is DataProvider))
				{
					output.Add(new OutputError(FORM.Message.ERR_RequiredDataProvider, MessageLevel.Error, new IPosition[]
					{
						new FormDesignerPosition(this)
					}));
					result = false;
				}
				else
				{
					DataProvider dataProvider = DataProvider.GetObject(Instance.Model) as DataProvider;
					SDT outputSDT = ((PropertiesObject)dataProvider).GetPropertyValue<KBObjectReference>("OutputSDT").GetObject(dataProvider.Model) as SDT;
					if (outputSDT == null)
					{
						output.Add(new OutputError(string.Format(FORM.Message.ERR_DataProviderMissingSDT, dataProvider.Name), MessageLevel.Error, new IPosition[]
						{
							new FormDesignerPosition(this)
						}));
						result = false;
					}
					else
					{
						SDTLevelEntity root = outputSDT.SDTStructure.Root;
						// Fails only when both are false. A provider marked OutputCollection
						// passes even if its SDT root is not a collection, and a collection root
						// passes even if the property is false.
						if (!((PropertiesObject)dataProvider).GetPropertyValue<bool>("OutputCollection") && !root.IsCollection)
						{
							output.Add(new OutputError(FORM.Message.ERR_DataProviderMustReturnCollection, MessageLevel.Error, new IPosition[]
							{
								new FormDesignerPosition(this)
							}));
							result = false;
						}
						// Item mappings are checked for every control type except ExtendedCombo,
						// which is checked only when its output SDT is the named one. For example,
						// an ExtendedCombo whose provider returns some other SDT skips the item
						// checks.
						if (ControlType != LanviRaControlType_Enum.ExtendedCombo || outputSDT.Name == "K2BT_ExtendedControlValues")
						{
							// Items are matched by name among the root level's direct items and
							// must be an SDTItem, so a name that matches something else counts as
							// missing.
							string dpItemValue = DataProviderItemValues;
							if (string.IsNullOrEmpty(dpItemValue))
							{
								output.Add(new OutputError(FORM.Message.ERR_ItemValueRequired, MessageLevel.Error, new IPosition[]
								{
									new FormDesignerPosition(this)
								}));
								result = false;
							}
							else if (!(((StructureItem<SDTLevelEntity>)root).Items.FirstOrDefault((IStructureItem i) => Equals(i.Name, dpItemValue)) is SDTItem))
							{
								output.Add(new OutputError(string.Format(FORM.Message.ERR_ItemMissingInSDT, dpItemValue, dataProvider.Name), MessageLevel.Error, new IPosition[]
								{
									new FormDesignerPosition(this)
								}));
								result = false;
							}
							string dpItemDescription = DataProviderItemDescriptions;
							if (string.IsNullOrEmpty(dpItemDescription))
							{
								output.Add(new OutputError(FORM.Message.ERR_ItemDescriptionRequired, MessageLevel.Error, new IPosition[]
								{
									new FormDesignerPosition(this)
								}));
								result = false;
							}
							else
							{
								// The description item must exist at root level and be CHARACTER,
								// VARCHAR or LONGVARCHAR; a numeric item here reports
								// ERR_ItemValueMustBeChar.
								SDTItem sDTItem = ((StructureItem<SDTLevelEntity>)root).Items.FirstOrDefault((IStructureItem i) => Equals(i.Name, dpItemDescription)) as SDTItem;
								if (sDTItem == null)
								{
									output.Add(new OutputError(string.Format(FORM.Message.ERR_ItemMissingInSDT, dpItemDescription, dataProvider.Name), MessageLevel.Error, new IPosition[]
									{
										new FormDesignerPosition(this)
									}));
									result = false;
								}
								else if (sDTItem.Type != eDBType.CHARACTER && sDTItem.Type != eDBType.VARCHAR && sDTItem.Type != eDBType.LONGVARCHAR)
								{
									output.Add(new OutputError(string.Format(FORM.Message.ERR_ItemValueMustBeChar, dpItemDescription), MessageLevel.Error, new IPosition[]
									{
										new FormDesignerPosition(this)
									}));
									result = false;
								}
							}
							// The call comes before "&& result", so it always runs and records its
							// own errors even when result is already false. Swapping the operands
							// would let short-circuiting skip it.
							result = (ValidateThatSDTFieldExists(output, dataProvider, outputSDT, DataProviderItemImages) && result);
							result = (ValidateThatSDTFieldExists(output, dataProvider, outputSDT, DataProviderItemDetails) && result);
							result = (ValidateThatSDTFieldExists(output, dataProvider, outputSDT, DataProviderItemTrailingText) && result);
						}
					}
				}
			}
			// Image regions need the HTML_Object_Scripts generator. Its definition data provider
			// is then checked whatever the generator outcome was.
			if (ControlType == LanviRaControlType_Enum.ImageRegions)
			{
				if (((WebFormNode)Instance.RootNode).WebFormGenerator != WebFormGenerators_Enum.HTML_Object_Scripts)
				{
					result = false;
					output.Add(new OutputError(FORM.Message.ERR_ImageRegionsGeneratorNotSupported, MessageLevel.Error, new IPosition[]
					{
						new FormDesignerPosition(this)
					}));
				}
				// As above, the validation runs first so its errors are always added before it is
				// combined with the earlier result.
				result = (ValidateThatRegionsIsNotEmpty(Model, ImageRegionsDefinitionDataprovider, output, new FormDesignerPosition(this)) && result);
			}
			// A stepper that passed its value checks also reaches this point with any errors from
			// its first three checks reflected in result.
			return result;
		}
	}
}
