/*
 * Turns an attribute node into web form output. It builds the control container description and
 * gathers the JavaScript initialization for the extended control types. GenerateControlContainer
 * first fills in ControlContainerInfo, then derives the control name from that info's ControlId,
 * and then hands the settings to ControlContainerBuilder. GetTemplateSourceCodes lets each
 * extended-control helper append onload script when the ControlInfoNode child's type matches. It
 * then lets BaseDesignerNodeHelper decide whether the collected script and libraries become a
 * source code request. Smaller helpers supply row container lookups and the JavaScript event flags
 * that depend on the attribute's data type.
 */
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	partial class AttributeNode
	{
		/// <summary>
		/// The settings must be a ControlContainerSettings; any other implementation makes the cast
		/// throw InvalidCastException.
		/// </summary>
		public ControlContainer GenerateControlContainer(IControlContainerSettings settings)
		{
			return LanviRaControlContainers((ControlContainerSettings)settings);
		}
		private ControlContainer LanviRaControlContainers(ControlContainerSettings settings)
		{
			// ControlInfo has to be set before ControlName, because the name is derived from
			// ControlInfo.ControlId.
			settings.ControlInfo = GetControlContainerInfo(settings);
			settings.Parameters.Add(this);
			settings.ControlName = GetControlName(settings.ControlInfo.ControlId);
			return ControlContainerBuilder.GetControlContainer(settings);
		}

		public Boolean AttributeVisible
		{
			get
			{
				return WebFormHelper.ShouldHideItem(this) == false;
			}
		}

		public IEnumerable<IBaseDesignerNode> GetItemsForSecurityValidation()
		{
			return new AttributeNode[] { this };
		}

		/// <summary>
		/// Only the helper whose control type matches the ControlInfoNode child's ControlType
		/// appends script. A request is added only when GetThirdPartyLibsUsed reports that there is
		/// something to emit.
		/// </summary>
		[SourceCode]
		public override void GetTemplateSourceCodes(IBaseDesignerNode targetNode, List<SourceCodeRequest> requestList, ObjectKeyCollection alreadyVisited)
		{
			var codeInJavascript = new StringBuilder();
			var codeInJavascriptOnload = new StringBuilder();
			var libs = new List<string>();
			var libsLocal = new List<DotNetLibUsed>();

			AddColorOptionPickerSourceCodeRequest(codeInJavascript, codeInJavascriptOnload, libsLocal, requestList);
			AddNumericSliderSourceCodeRequest(codeInJavascript, codeInJavascriptOnload, libs, requestList);
			AddImageRegionSelectorSourceCodeRequest(codeInJavascriptOnload, libsLocal, requestList);
			if (BaseDesignerNodeHelper.GetThirdPartyLibsUsed(libs, libsLocal, codeInJavascript, codeInJavascriptOnload, null, out SourceCodeRequest sourceCodeRequest))
			{
				requestList.AddItem(sourceCodeRequest);
			}
		}

		private void AddColorOptionPickerSourceCodeRequest(StringBuilder codeInJavascript,
						StringBuilder codeInJavascriptOnload,
						List<DotNetLibUsed> libsLocal,
						List<SourceCodeRequest> requestList)
		{
			var controlInfo = this.GetChild<ControlInfoNode>();
			if (controlInfo.ControlType == Common.Types.LanviRaControlType_Enum.ColorOptionPicker)
			{
				var customControlsDataSource = controlInfo.ColorOptionPickerDataprovider;
				var customControlsDataSourceParameters = controlInfo.ColorOptionPickerDataproviderParameters;
				var customControlID = GetControlName(((ControlInfoNode)controlInfo).ControlId, true);
				LanviRaExtendedControlsHelper.AppendColorOptionPickerInitialization(codeInJavascriptOnload,
																				customControlID,
																				customControlsDataSource,
																				customControlsDataSourceParameters
																				);
			}
		}

		/// <summary>
		/// Passes the slider's minimum, maximum, step, number visibility and read-only flags into
		/// the onload initialization for the control id.
		/// </summary>
		private void AddNumericSliderSourceCodeRequest(StringBuilder codeInJavascript,
						StringBuilder codeInJavascriptOnload,
						List<string> libs,
						List<SourceCodeRequest> requestList)
		{
			var controlInfo = this.GetChild<ControlInfoNode>();
			if (controlInfo.ControlType == Common.Types.LanviRaControlType_Enum.NumericSlider)
			{
				var customControlID = GetControlName(((ControlInfoNode)controlInfo).ControlId, true);
				LanviRaExtendedControlsHelper.AppendNumericSliderInitialization(codeInJavascriptOnload,
																			customControlID,
																			controlInfo.NumericControlTypeMinValue.Data,
																			controlInfo.NumericControlTypeMaxValue.Data,
																			controlInfo.NumericControlTypeStep.Data,
																			controlInfo.NumericSliderNumberVisible,
																			controlInfo.NumericSliderNumberReadonly);
			}
		}

		private void AddImageRegionSelectorSourceCodeRequest(StringBuilder codeInJavascriptOnload,
							List<DotNetLibUsed> libsLocal,
							List<SourceCodeRequest> requestList)
		{
			var controlInfo = this.GetChild<ControlInfoNode>();
			if (controlInfo.ControlType == Common.Types.LanviRaControlType_Enum.ImageRegionSelector)
			{
				var customControlsDataSource = controlInfo.ImageRegionsDefinitionDataprovider;
				var customControlsDataSourceParameters = controlInfo.ImageRegionsDefinitionDataproviderParameters;
				var customControlID = GetControlName(((ControlInfoNode)controlInfo).ControlId, true);
				LanviRaExtendedControlsHelper.AppendImageRegionSelectorInitialization(codeInJavascriptOnload,
																				customControlID,
																				customControlsDataSource,
																				customControlsDataSourceParameters
																				);
			}
		}

		/// <summary>
		/// Fills a ControlContainerInfo for this attribute. The label, help icon, left and right
		/// texts, run-time selection text and required text all get element ids from the Id entries
		/// declared on the class.
		/// </summary>
		private ControlContainerInfo GetControlContainerInfo(ControlContainerSettings settings)
		{
			settings.Parameters.Add(this);
			// This is a lambda, so the designer settings are looked up again at each of its two
			// uses rather than once.
			Func<WebPanelDesignerSettings> wpJSettings = () => this.KBModel.Settings.GetSettingsFor<WebPanelDesignerSettings>();
			bool replaceGxHtlmLinks = this.GetReplaceGXLinksConfiguration();

			Boolean isSDSummaryControl = IsDataSelectorSummaryControl();
			// The default data selector is any type other than resources, multiple configurable or
			// radio group. The description is hidden only when the control is a summary control
			// and also that default selector; for example, an automatic-load selector hides it.
			Boolean isDataSelectorIsDefault = !(WebFormHelper.IsSelectionWithResources(this) ||
												WebFormHelper.IsSelectionMultipleConfigurableControl(this) ||
												WebFormHelper.IsRadioGroupSelector(this));

			return new ControlContainerInfo
			{
				ContainerDivId = GetControlName(Id.TableContainer),
				ExtendedClassUsesViewMode = false,
				JavascriptEvents = GetJavascriptEvents(),
				Description = replaceGxHtlmLinks ? ((ControlInfoNode)settings.ControlInfo).DescriptionLayout.GetValue() : ((ControlInfoNode)settings.ControlInfo).Description.Data,
				DescriptionElementID = GetControlName(Id.Label),
				DescriptionVisibility = !isSDSummaryControl || (isSDSummaryControl && !isDataSelectorIsDefault),
				AlternativeDescriptionComputed = replaceGxHtlmLinks,
				AlternativeDescription = replaceGxHtlmLinks ? ((ControlInfoNode)settings.ControlInfo).DescriptionLayout.GetValue() : String.Empty,
				Parameters = settings.Parameters,
				HasCellWithIcon = true,
				Image = new WebFormDescriptorIcon
				{
					ElementID = GetControlName(Id.ContextHelpImage),
					Dependant = false,
					ImageType = "help",
					Visible = OMConst.TRUE,
					Help = KBReferenceHelper.GetWebContextHelpForAttributeInformation(Model, "Attribute_ControlIcons", KBReferenceType.Attribute_ControlIcons, KBObjectPart.AttributeDefaultDescription, true, wpJSettings().GenerateSystems),
					WebHelpDescription = this.GetWebHelpDescription(),
					HelpCaption = Model.FindReference(AttributeAttrib.AttributeName).GetObject<Artech.Genexus.Common.Objects.Attribute>().Title,
					HelpType = string.Empty
				},
				MainAttribute = this,
				Row = "1",
				ColumnSpan = "3",
				ColumnEmbedded = isSDSummaryControl,
				LeftText = new WebFormLabelText()
				{
					ElementId = GetControlName(Id.LeftText),
					Visible = false,
					ExtendedClass = CommonHelpers.GetLeftTextClasses(this)
				},
				RightText = new WebFormLabelText()
				{
					ElementId = GetControlName(Id.RightText),
					Visible = false,
					ExtendedClass = CommonHelpers.GetRightTextClasses(this)
				},
				RunTimeSelectionText = new WebFormLabelText()
				{
					ElementId = GetControlName(Id.RunTimeSelectionTextBlock),
					Visible = false,
					ExtendedClass = CommonHelpers.GetRuntimeSelectionTextClasses(this)
				},
				AvailableConditionalClasses = wpJSettings().AvailableConditionalClasses.Select(i => new WPConditionalClass
				{
					Class = i.Split('.')[1],
					Style = i.Split('.')[0] == "definesNull" ? Constants.NULL_VALUE_CSS : i.Split('.')[0]
				}).ToList(),
				ControlDefinitionNeededForControlContainer = false,
				RequiredText = new WPRequiredText()
				{
					ElementId = GetControlName(Id.RequiredTextBlock),
					Required = this.AttGetRequired()
				}
			};
		}

		/// <summary>
		/// Reads the AttributeNode found under this node's ControlInfoNode child.
		/// </summary>
		public AttributeNode GetRelativeToAttribute()
		{
			return this.GetChild<ControlInfoNode>().GetChild<AttributeNode>();
		}

		private String GetLabelExtendedClass()
		{
			return "TextBlock";
		}

		private IBaseDesignerNode GetRowContainerSdtNodeHost()
		{
			return GetRowContainerState().HostNode;
		}

		private String GetRowContainerSdtName()
		{
			return GetRowContainerSdtNodeHost().Name;
		}

		/// <summary>
		/// Because IsDataSelectorControl already includes the automatic-load type, this is true
		/// exactly when the control is an automatic-load selector.
		/// </summary>
		private Boolean IsDataSelectorSummaryControl()
		{
			return this.IsDataSelectorControl() && this.IsAutomaticLoadDataSelector();
		}

		/// <summary>
		/// Returns the first form variable whose location role is the row-container role, or null
		/// if there is none.
		/// </summary>
		private FormVariable GetRowContainerSdtVar()
		{
			return this.GetFormVariables()
					   .Where(var => (var.WebFormLocation as FormVariable.WebFormLocationOptions).Role == Constants.VARIABLE_ROLE_ROW_CONTAINER)
					   .FirstOrDefault();
		}

		/// <summary>
		/// Only the exact lowercase string "true" gives true; "True", null and anything else give
		/// false.
		/// </summary>
		private Boolean ConvertToBool(string value)
		{
			return value == "true" ? true : false;
		}

		/// <summary>
		/// Numeric and date attributes get the ONKEYPRESS flag. Attributes of every other type get
		/// an empty set of events.
		/// </summary>
		private JavascriptEvents GetJavascriptEvents()
		{
			var javascriptEvents = new JavascriptEvents();
			var attributeType = this.GetReferencedObject<Artech.Genexus.Common.Objects.Attribute>(AttributeAttrib.AttributeName).Type;
			switch (attributeType)
			{
				case eDBType.NUMERIC: javascriptEvents.Flags.AddFlag(NodeEnums.EventsForElement.ONKEYPRESS); break;
				case eDBType.DATE: javascriptEvents.Flags.AddFlag(NodeEnums.EventsForElement.ONKEYPRESS); break;
			}
			return javascriptEvents;
		}
		[SourceCode]
		private String GetBottomContent()
		{
			return this.GetChild<ControlInfoNode>().GetBottomContent();
		}
	}
}
