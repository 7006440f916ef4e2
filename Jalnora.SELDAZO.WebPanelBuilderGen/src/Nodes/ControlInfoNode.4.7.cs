/*
 * Validates one control node of a designer tree and writes its problems into an OutputMessages
 * collection. InternalValidateData first checks where the node sits among its parents, then
 * branches on ControlType. Some branches return at once and others clear isValid and go on, so
 * several messages can come from one pass. Only the node name checks at the end are shared by
 * every type that gets that far. ValidateThatSDTFieldExists is used by both the stepper and list
 * branches to confirm that a configured "Parent.Name" field exists in a data provider's output
 * SDT.
 */
using System;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Common.Classes;
using Artech.Architecture.Common.Services;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Framework;
using Artech.Common.Framework.Commands;
using Artech.Common.Controls;
using Artech.Common.Framework;
using Artech.Common.Framework.Components;
using Artech.Common.Framework.Creation;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Indexers;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Artech.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Framework.Diagnostics;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Properties.ATT;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("ControlInfo", Images = typeof(LanviRa.Resources.Icons), ImageResource = "ControlInfo", ImageProperties = "ControlType", InternalNameVisible = false )]
	public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, IGetTypedObject
	{
		/// <summary>
		/// Blocking rules return false at once, while softer rules set isValid to false and
		/// continue. Because every message is written through output?., a null output still runs
		/// all checks but drops the messages.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool isValid = true;

			// The two parent-type restrictions come before anything else, so a node placed wrongly
			// is rejected before its type is looked at.
			if (new NodePropertyRestriction_IsValid(this.IsInsideParentType<ColumnsNode>()).HasErrors(output))
				return false;

			if (new NodePropertyRestriction_IsValid(this.IsInsideParentType<BHandlerNode>()).HasErrors(output))
				return false;

			// For a Checkbox the result rests only on the label caption requirement, and no later
			// check, including the name checks, runs for it.
			if (this.ControlType == LanviRaControlType_Enum.Checkbox)
				return !new NodePropertyRestriction_IsRequired(MatrixHelper.IsNotEmpty(this.LabelCaption, base.GetFQNProperty(Lib.LanviRa.Constants.LanviRaLibrary), "ReqLabelCaption")).HasErrors(output);

			if (ControlType == LanviRaControlType_Enum.Edit)
			{

				// The stepper rules apply only when the node's library property resolves to a
				// stepper control, and other Edit controls skip them.
				if (Lib.LanviRa.Constants.IsStepperControl(base.GetFQNProperty(Lib.LanviRa.Constants.LanviRaLibrary)))
				{
					if (this.EnableAddItem)
					{
						if (NewItemComponent == null)
						{
							output?.AddError(Messages.NEWITEMCOMPONENT_MANDATORY_IFADDENABLED, this);
							isValid = false;
						}
					}
					// Zero counts as unset here, so a minimum of exactly 0 is rejected.
					if (StepperMinValue == 0)
					{
						output?.AddError(Messages.STEPPERMINVALUE_MANDATORY, this);
						return false;
					}

					// This fails only when both values are zero. For example, Max=10 with Step=0
					// passes.
					if (StepperMaxValue == 0 && StepperStep == 0)
					{
						output?.AddError(Messages.STEPPERMAXVALUE_AND_STEPERSTEP_MANDATORY, this);
						return false;
					}

					// These two range checks only add messages and neither changes isValid nor
					// returns.
					if (StepperMinValue > StepperMaxValue)
						output?.AddError(Messages.STEPPERMINVALUE_SHOULDBELESSTHAN, StepperMinValue, StepperMaxValue);

					if (StepperStep > StepperMaxValue)
						output?.AddError(Messages.STEPPERSTEP_SHOULD_BE_LESSTHAN_STEPPERMAXVALUE, StepperStep, StepperMaxValue);

					DataProvider datasourceDataProvider;
					// The data provider is resolved against KBVersion, but its output SDT is
					// resolved against the provider's own Model.
					datasourceDataProvider = KBObject.FromKBObjectReference(this.DataProvider, this.KBVersion) as DataProvider;
					if (datasourceDataProvider != null)
					{
						SDT sdt_sournondataprovider;
						sdt_sournondataprovider = KBObject.FromKBObjectReference(datasourceDataProvider.GetPropertyValue<KBObjectReference>("OutputSDT"), datasourceDataProvider.Model) as SDT;
						if (sdt_sournondataprovider != null)
							isValid = ValidateThatSDTFieldExists(output, datasourceDataProvider, sdt_sournondataprovider, "K2BT_ExtendedControlValues") && isValid;
					}
				}
				// An Edit control inside a free-style section always fails, after any stepper
				// messages have already been added.
				if (this.IsInsideParentType<FreeStyleSectionNode>())
					return !new NodePropertyRestriction_IsValid(false, Messages.NODE_IS_NOT_VALID_FOR_FREESTYLE, this.NodeTypeDescriptor.Name).HasErrors(output);
			}

			if (this.ControlType == LanviRaControlType_Enum.Image)
			{
				// An Image control under any of these three parent types is rejected with the
				// free-style message.
				if (this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FormLevelNode>() || this.IsInsideParentType<FreeStyleSectionNode>())
					return !new NodePropertyRestriction_IsValid(false, Messages.NODE_IS_NOT_VALID_FOR_FREESTYLE, this.NodeTypeDescriptor.Name).HasErrors(output);

				// This reads the integer control type stored on the FileName attribute, and only
				// the value 7 combined with a FormItemNode parent triggers the region checks.
				int filenameControlType = this.GetAttributeByName("FileName").GetPropertyValue<int>("K2BControlType");

				if (this.IsInsideParentType<FormItemNode>() && filenameControlType == 7)
				{
					if (this.ImageRegionsDefinitionDataprovider.IsNullOrEmpty())
					{
						isValid = false;
						output?.AddError(Messages.IMAGEREGIONDATAPROVIDER_MANDATORY);
					}
					else
					{
						isValid = this.ValidateThatRegionDataSourceAttributesExists(Model, ImageRegionsDefinitionDataprovider, output, new FormDesignerPosition(this));
					}

				}

				// Picture and theme class cannot be used together on the same image.
				if (this.UsesPictureProperty && this.UsesThemeClass)
				{
					output?.AddError(Messages.NOT_ALLOWED_TO_USE_PICTURE_AND_THEME_CLASS, this.ThemeClassName, this.Picture);
					return false;
				}
			}
			else if (this.ControlType == LanviRaControlType_Enum.ComboBox ||
						this.ControlType == LanviRaControlType_Enum.RadioButton ||
						this.ControlType == LanviRaControlType_Enum.FileUpload ||
						this.ControlType == LanviRaControlType_Enum.DateComboWeb)
					return !new NodePropertyRestriction_IsValid(MatrixHelper.IsNotEmpty(this.LabelCaption, base.GetFQNProperty(Lib.LanviRa.Constants.LanviRaLibrary), "ReqLabelCaption")).HasErrors(output);


			// ComboBox, RadioButton, FileUpload and DateComboWeb have already returned in the
			// else-if above on the label caption alone, so only the other types reach this point.
			if (this.ControlType == LanviRaControlType_Enum.Grid && this.IsInsideParentType<FreeStyleSectionNode>())
				return !new NodePropertyRestriction_IsValid(false, Messages.NODE_IS_NOT_VALID_FOR_FREESTYLE, this.NodeTypeDescriptor.Name).HasErrors(output);

			if (this.ControlType == LanviRaControlType_Enum.CheckboxListCollection ||
					this.ControlType == LanviRaControlType_Enum.RadioGroupCollection ||
					this.ControlType == LanviRaControlType_Enum.MultipleSelectionListCollection ||
					this.ControlType == LanviRaControlType_Enum.SimpleSelectionListCollection ||
					this.ControlType == LanviRaControlType_Enum.ColorPalette)
			{
				// Enabling add-item requires a component for new items, and this applies to all
				// five collection-style types.
				if (this.EnableAddItem)
				{
					if (NewItemComponent == null)
					{
						output?.AddError(Messages.NEWITEMCOMPONENT_MANDATORY_IFADDENABLED, this);
						isValid = false;
					}

				}
				// Without a data provider, ColorPalette falls back to the label caption rule, and
				// the four list types fail without any message from this method.
				if (this.DataProvider.IsNullOrEmpty())
				{
					if (this.ControlType == LanviRaControlType_Enum.ColorPalette)
						return !new NodePropertyRestriction_IsValid(MatrixHelper.IsNotEmpty(this.LabelCaption, base.GetFQNProperty(Lib.LanviRa.Constants.LanviRaLibrary), "ReqLabelCaption")).HasErrors(output);

					return false;
				}

				var datasourceDataProvider = KBObject.FromKBObjectReference(this.DataProvider, this.KBVersion) as DataProvider;

				if (this.ControlType == LanviRaControlType_Enum.CheckboxListCollection || this.ControlType == LanviRaControlType_Enum.RadioGroupCollection ||
					this.ControlType == LanviRaControlType_Enum.MultipleSelectionListCollection || this.ControlType == LanviRaControlType_Enum.SimpleSelectionListCollection)
				{
					// The source-field checks apply only when the data comes from GenXpLite, and
					// other sources pass this block.
					if (this.DataSourceFrom == ControlDataSourceFrom_Enum.GenXpLite)
					{
						var data = new { dpItemValue = this.DataProviderItemValues };
						if (data.dpItemValue.IsNullOrEmpty())
						{
							output?.AddError(Messages.VALUEOFPORVIDER_MANDATORY_DATASOURCE_IS_GENEXUSLITE);
							isValid = false;
						}

						var data1 = new { dpItemDescription = this.DataProviderItemDescriptions };
						if (data1.dpItemDescription.IsNullOrEmpty())
						{
							output?.AddError(Messages.DESCRIPTIONOFPROVIDER_MANDATORY_DATASOURCE_IS_GENEXUSLITE);
							isValid = false;
						}


						// If the provider or its output SDT cannot be resolved, the method returns
						// false without adding a message.
						if (datasourceDataProvider == null)
							return false;

						SDT sdt_sournondataprovider;
						sdt_sournondataprovider = KBObject.FromKBObjectReference(datasourceDataProvider.GetPropertyValue<KBObjectReference>("OutputSDT"), datasourceDataProvider.Model) as SDT;
						if (sdt_sournondataprovider == null)
							return false;

						var data2 = new { isSdtItem = (Func<IStructureItem, bool>)(x => x is Jalnora.Genexus.Common.Parts.SDT.SDTItem) };
						// Because FirstOrDefault stops at the first true result, this predicate
						// adds a message for each non-simple SDTItem it meets before the first
						// match. For example, items [Date, Char] give one message and then match
						// the Char item.
						var data3 = new { isSimpleTypeItem = (Func<IStructureItem, bool>)(x =>
						{
							if (x is Jalnora.Genexus.Common.Parts.SDT.SDTItem)
							{
								var y = x as Jalnora.Genexus.Common.Parts.SDT.SDTItem;
								if (y.Type.TypeId == eDBType.NUMERIC || y.Type.TypeId == eDBType.CHARACTER || y.Type.TypeId == eDBType.BOOLEAN)
									return true;
								else
								{
									output?.AddError(Messages.VALUE_MEMBER_SDT_NOT_NUMERIC_CHAR, this);
									return false;
								}
							}
							return false;
						})
						};


						// The description check looks at the first SDTItem of any type, and its
						// message does not clear isValid.
						SDTItem sdtItemDescription = sdt_sournondataprovider.Structure.Items.FirstOrDefault(data2.isSdtItem) as SDTItem;

						if (sdtItemDescription != null)
						{
							switch (sdtItemDescription.Type.TypeId)
							{
								case eDBType.NUMERIC:
								case eDBType.CHARACTER:
								case eDBType.BOOLEAN:
									break;
								default:
									output?.AddError(Messages.VALUE_DESCRIPTION_SDT_NOT_NUMERIC_CHAR, this);
									break;
							}
						}

						// Each of the four configured field names is checked in turn, and a name
						// left empty passes.
						isValid = ValidateThatSDTFieldExists(output, datasourceDataProvider, sdt_sournondataprovider, DataProviderItemValues) && isValid;

						isValid = ValidateThatSDTFieldExists(output, datasourceDataProvider, sdt_sournondataprovider, DataProviderItemDescriptions) && isValid;

						isValid = ValidateThatSDTFieldExists(output, datasourceDataProvider, sdt_sournondataprovider, DataProviderItemImages) && isValid;

						SDTItem sdtItemTrailingText = sdt_sournondataprovider.Structure.Items.FirstOrDefault(data3.isSimpleTypeItem) as SDTItem;

						if (sdtItemTrailingText != null)
						{
							switch (((Jalnora.Genexus.Common.Parts.SDT.SDTItem)sdtItemTrailingText).Type.TypeId)
							{
								case eDBType.NUMERIC:
								case eDBType.CHARACTER:
								case eDBType.BOOLEAN:
									break;
								default:
									output?.AddError(Messages.TRAILINGTEXT_SDT_NOT_NUMERIC_CHAR, this);
									break;
							}
						}

						isValid = ValidateThatSDTFieldExists(output, datasourceDataProvider, sdt_sournondataprovider, DataProviderItemTrailingText) && isValid;
					}
				}
			}

			if (ControlType == LanviRaControlType_Enum.FormattedLabelControl)
			{
				// A formatted label takes its SDT from the Model's ObjectProviderElement property,
				// not from the node's DataProvider, and that SDT needs at least one CHARACTER
				// item.
				var sdt_sournondataprovider = KBObject.FromKBObjectReference(Model.GetPropertyValue<KBObjectReference>("ObjectProviderElement"), Model) as SDT;

				if (sdt_sournondataprovider == null)
				{
					output?.AddError(Messages.FORMATTEDLABEL_FIELD_SDT_IS_MANDATORY, this);
					return false;
				}

				if (sdt_sournondataprovider.Structure.Items.FirstOrDefault(x =>
				{
					if (x is Jalnora.Genexus.Common.Parts.SDT.SDTItem)
					{
						var y = x as Jalnora.Genexus.Common.Parts.SDT.SDTItem;
						if (y.Type.TypeId == eDBType.CHARACTER)
							return true;
					}
					return false;
				}) == null)
				{
					output?.AddError(Messages.FORMATTEDLABEL_FIELD_SDT_NOT_CHAR, this);
					return false;
				}

				var att = GetAttributeByName("FormattedContent");

				if (att == null)
				{
					output?.AddError(Messages.FORMATTEDLABEL_NO_FORMATTEDCONTENT, this);
					return false;
				}

				FormDesignerPosition designerPosition = new FormDesignerPosition(this);

				// Parsing the formatted content, and reporting its messages, is left to
				// Helpers.ProcessFormattedContent at this node's designer position.
				isValid = Helpers.ProcessFormattedContent(att.GetPropertyValue<string>("FormattedContent"), Model, output, designerPosition);
			}

			// The name checks run last and are reached only by control types that did not return
			// earlier.
			if (this.Name == "")
			{
				isValid = false;
				output?.AddError(Messages.CONTROL_ANTE_NAME_MANDATORY, this);
			}

			// The prefix comparison is case-sensitive, so a name such as "imagefile1" is not
			// caught.
			if (this.Name.StartsWith("Imagefile"))
			{
				isValid = false;
				output?.AddError(Messages.CONTROL_NAME_STARTS_WITH_IMAGEFILEKEY, this);
			}

			return isValid;
		}

		/// <summary>
		/// Returns true when fieldName is empty or matches an item of dataProviderSDT, and
		/// otherwise reports the field and provider name and returns false.
		/// </summary>
		bool ValidateThatSDTFieldExists(OutputMessages output, DataProvider dp, SDT dataProviderSDT, string fieldName)
		{
			var data = new { fieldName = fieldName };

			if (data.fieldName.IsNullOrEmpty())
				return true;

			var data2 = new { isMatchingField = (Func<IStructureItem, bool>)(x =>
			{
				if (x is Jalnora.Genexus.Common.Parts.SDT.SDTItem)
				{
					var y = x as Jalnora.Genexus.Common.Parts.SDT.SDTItem;
					// The match uses a qualified "Parent.Name" form. For example, an item Code
					// under a parent Colors matches "Colors.Code", but a bare "Code" never
					// matches.
					if (String.Format("{0}.{1}", y.Parent.Name, y.Name) == data.fieldName)
						return true;
				}
				return false;
			})
			};

			if (dataProviderSDT.Structure.Items.FirstOrDefault(data2.isMatchingField) == null)
			{
				output?.AddError(Messages.SDTFIELD_NOT_FOUND_IN_DATAPROVIDER_SDT, data.fieldName, dp.Name);
				return false;
			}

			return true;
		}
	}
}
