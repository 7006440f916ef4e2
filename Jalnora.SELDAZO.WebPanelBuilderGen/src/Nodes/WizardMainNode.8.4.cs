/*
 * Models a multi-step wizard inside a web form and turns its settings into generated variables,
 * event methods, form markup and rewritten event source. Class attributes declare the wizard's
 * variables, controls and methods, and GetVariables, GetMethods and GetDynamicMethods switch on
 * those internal ids to emit code text. AfterInsert builds a new wizard, while OnAfterImport and
 * AfterClone recover the layout object from existing parts. The generators read that object and
 * the lazily cached step strings, so one of those three must run first. Navigate must also be
 * called before method generation for WebForm and WorkWithWeb generators.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Extensions;
using Artech.Common.Controls;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Bindings;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.ComponentModel;
using Artech.Common.Framework.Selection;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Attributes;
using Artech.Common.Helpers.SourceCode;
using Artech.Common.Messages;
using Artech.Common.Properties;
using Artech.Common.Services;
using Artech.Core.UI.Framework.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Patterns;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Parts.WorkWithForWeb;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Parsers.Source;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Kb.Img;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Kb.UCSections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Variables;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.Themes;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The first argument of each VariableDef, ControlDef and MethodDef attribute is the internal
	// id that the generator switches below compare against, and the fourth is a name template
	// carrying an {InternalName} placeholder. The Step or NotStep type on each MethodDef decides
	// which generator looks at it: GetDynamicMethods keeps only Step methods and GetMethods keeps
	// only the others.
	[NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons), InternalNameDescription = "Wizard", InternalNameVisible = false)]
	[VariableDefAttribute("WizardSDT", VariableVisibilityType_Enum.DoNotInsert, "WizardSDT_{InternalName}", true)]
	[VariableDefAttribute("IsValidWizard", VariableVisibilityType_Enum.DoNotInsert, "IsValid_{InternalName}", true)]
	[VariableDefAttribute("IncreaseStep", VariableVisibilityType_Enum.DoNotInsert, "IncreaseStep_{InternalName}", true)]
	[VariableDefAttribute("IsWizardStepAvailable", VariableVisibilityType_Enum.DoNotInsert, "IsWizardStepAvailable_{InternalName}", true)]
	[VariableDefAttribute("Steps", VariableVisibilityType_Enum.DoNotInsert, "Steps_{InternalName}", true)]
	[VariableDefAttribute("Step", VariableVisibilityType_Enum.DoNotInsert, "Step_{InternalName}", true)]
	[VariableDefAttribute("WizardData", VariableVisibilityType_Enum.DoNotInsert, "WizardData_{InternalName}", true)]
	[VariableDefAttribute("AuxIndex", VariableVisibilityType_Enum.DoNotInsert, "Index_{InternalName}", true)]
	[VariableDefAttribute("StepNumber", VariableVisibilityType_Enum.DoNotInsert, "StepNumber_{InternalName}", true)]
	[VariableDefAttribute("WizardStep", VariableVisibilityType_Enum.DoNotInsert, "WizardStep_{InternalName}", true)]
	[VariableDefAttribute("IsFinish", VariableVisibilityType_Enum.DoNotInsert, "IsFinish_{InternalName}", true)]
	[ControlDefAttribute("TableMainWizard", ControlType_Enum.Binded, ControlVisibilityType_Enum.DoNotInsert, "TableMainWizard_{InternalName}", true)]
	[ControlDefAttribute("ResponsiveTable_ContainerNode", ControlType_Enum.Binded, ControlVisibilityType_Enum.DoNotInsert, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDefAttribute("Description", ControlType_Enum.NotBinded, ControlVisibilityType_Enum.DoNotInsert, "Description_{InternalName}", true)]
	[ControlDefAttribute("Icon", ControlType_Enum.NotBinded, ControlVisibilityType_Enum.DoNotInsert, "Icon_{InternalName}", true)]
	[ControlDefAttribute("TitleTextblock", ControlType_Enum.NotBinded, ControlVisibilityType_Enum.DoNotInsert, "TextBlock_Title_{InternalName}", true)]
	[ControlDefAttribute("TitleContainerTable", ControlType_Enum.NotBinded, ControlVisibilityType_Enum.DoNotInsert, "TitleContainerTable_{InternalName}", true)]
	[ControlDefAttribute("TitleCell", ControlType_Enum.NotBinded, ControlVisibilityType_Enum.DoNotInsert, "TitleCell_Title_{InternalName}", true)]
	[ControlDefAttribute("CollapsibleImage", ControlType_Enum.NotBinded, ControlVisibilityType_Enum.DoNotInsert, "CollapsibleImage_{InternalName}", true)]
	[ControlDefAttribute("CollapsibleImageContainer", ControlType_Enum.NotBinded, ControlVisibilityType_Enum.DoNotInsert, "CollapsibleImageContainer_{InternalName}", true)]
	[ControlDefAttribute("Cancel", ControlType_Enum.NotBinded, ControlVisibilityType_Enum.DoNotInsert, "Cancel_{InternalName}", true)]
	[ControlDefAttribute("Next", ControlType_Enum.NotBinded, ControlVisibilityType_Enum.DoNotInsert, "Next_{InternalName}", true)]
	[ControlDefAttribute("Finish", ControlType_Enum.NotBinded, ControlVisibilityType_Enum.DoNotInsert, "Finish_{InternalName}", true)]
	[ControlDefAttribute("Previous", ControlType_Enum.NotBinded, ControlVisibilityType_Enum.DoNotInsert, "Previous_{InternalName}", true)]
	[ControlDefAttribute("WizardStepComponent", ControlType_Enum.NotBinded, ControlVisibilityType_Enum.DoNotInsert, "StepComponent_{InternalName}", true)]
	[MethodDefAttribute("UserBeforeCompleteWizard", MethodType_Enum.NotStep, MethodVisibilityType_Enum.Hidden,
		"'U_BeforeComplete({InternalName})'", true)]
	[MethodDefAttribute("UserAfterCompleteSub", MethodType_Enum.NotStep, MethodVisibilityType_Enum.Hidden,
		"'U_AfterComplete({InternalName})'", true)]
	[MethodDefAttribute("UserLoadStep", MethodType_Enum.NotStep, MethodVisibilityType_Enum.Hidden,
		"'U_LoadStep({InternalName})'", true)]
	[MethodDefAttribute("U_GlobalWizardNext", MethodType_Enum.NotStep, MethodVisibilityType_Enum.Hidden,
		"'U_WizardNext'", true)]
	[MethodDefAttribute("LoadStep", MethodType_Enum.NotStep, MethodVisibilityType_Enum.DoNotInsert,
		"'LoadStep({InternalName})'", true)]
	[MethodDefAttribute("GoToStep", MethodType_Enum.NotStep, MethodVisibilityType_Enum.DoNotInsert,
		"'GoToStep({InternalName})'", true)]
	[MethodDefAttribute("DoNext", MethodType_Enum.NotStep, MethodVisibilityType_Enum.DoNotInsert,
		"'DoNext({InternalName})'", true)]
	[MethodDefAttribute("DoPrevious", MethodType_Enum.NotStep, MethodVisibilityType_Enum.DoNotInsert,
		"'DoPrevious({InternalName})'", true)]

	[MethodDefAttribute("ToggleSubroutine", MethodType_Enum.NotStep, MethodVisibilityType_Enum.DoNotInsert,
		"'ToggleCollapsibleSection({InternalName})'", true)]
	[MethodDefAttribute("CollapsibleImageClick", MethodType_Enum.Step, MethodVisibilityType_Enum.DoNotInsert,
		"CollapsibleImage_{InternalName}.Click", true)]
	[MethodDefAttribute("TitleClick", MethodType_Enum.Step, MethodVisibilityType_Enum.DoNotInsert,
		"TextBlock_Title_{InternalName}.Click", true)]

	[MethodDefAttribute("LoadConditionalStepControler", MethodType_Enum.NotStep, MethodVisibilityType_Enum.DoNotInsert,
		"'LoadConditionalStepController({InternalName})'", true)]
	[MethodDefAttribute("InitializeWizardSDT", MethodType_Enum.NotStep, MethodVisibilityType_Enum.Hidden,
		"'U_InitializeWizardSDT({InternalName})'", true)]
	[MethodDefAttribute("Next", MethodType_Enum.Step, MethodVisibilityType_Enum.DoNotInsert,
		"'Next({InternalName})'", true)]
	[MethodDefAttribute("Finish", MethodType_Enum.Step, MethodVisibilityType_Enum.DoNotInsert,
		"'Finish({InternalName})'", true)]
	[MethodDefAttribute("Cancel", MethodType_Enum.Step, MethodVisibilityType_Enum.DoNotInsert,
		"'Cancel({InternalName})'", true)]
	[MethodDefAttribute("Previous", MethodType_Enum.Step, MethodVisibilityType_Enum.DoNotInsert,
		"'Previous({InternalName})'", true)]
	[MethodDefAttribute("GlobalWizardNext", MethodType_Enum.Step, MethodVisibilityType_Enum.DoNotInsert,
		"GlobalEvents.SELDAZO_WizardNext", true)]
	[ControlDefAttribute("SELDAZOWizardStepsUC", ControlType_Enum.NotBinded,
		ControlVisibilityType_Enum.DoNotInsert, "SELDAZOWizardStepsUC_{InternalName}", true)]
	
	public partial class WizardMainNode :
		BaseDesignerNode,
		IAbstractWebFormGenerator,
		INodeGetDefaultValue,
		IGetCommands,
		IVariablesGenerator,
		IMethodsGenerator,
		INodeIsVisibleProperty,
		IDynamicMethodsGenerator,
		ICardComponent
	{
		// Assigned in OnAfterImport from the first qualifying part's WizardWithTitle flag.
		// AfterInsert and AfterClone do not assign it, so after those it keeps its previous value,
		// false by default. HasTitle is read by GetMethods to decide whether the collapsible
		// toggle code becomes a step event.
		private bool FHasTitle;
		public bool HasTitle()
		{
			return FHasTitle;
		}

		// Rebuilds in-memory state after import. It keeps only the parts that have a "UI" location
		// in ParseSource and asks GetLayoutFromParts for the part holding the generator's wizard
		// basic layout. On success it caches the basic layout and title flag from the first
		// qualifying part, the child node lists and the pattern link key. When no wizard layout is
		// found, a PatternException naming the first part's root element is thrown.
		protected override void OnAfterImport()
		{
			base.OnAfterImport();

			List<FormDesignerPart> parts = new List<FormDesignerPart>();
			foreach (FormDesignerPart part in ParseSource.FindParts<FormDesignerPart>())
			{
				if (ParseSource.GetAssociatedLocations(part, "UI").Length > 0)
				{
					parts.Add(part);
				}
			}
			WizardMainLayoutObject = GetLayoutFromParts(parts);
			if (WizardMainLayoutObject != null)
			{
				WizardMainLayoutObject.BasicLayout = parts[0].RootTableLayout;
				// These lists feed later steps: FStepsNodeList drives CompleteStepsValue and the
				// default for the Steps element, and the first AttributesNodeList entry supplies
				// the step SDT value in AddLoadWizardStepSourceCode.
				AttributesNodeList = this.GetStructuralChildrenWithIdType(AttributesNode.AttributesNodeType);
				FStepsNodeList = this.GetStructuralChildrenWithIdType(WizardStepNode.WizardStepNodeType);
				FHasTitle = parts[0].WizardWithTitle;
				PatternLinkKey = new PropertyDescriptor(WizardMainLayoutObject, LayoutPatternProperty.PATTERN_LINK_KEY);
			}
			else
				throw new PatternException(string.Format(Messages.ObjectLayoutIsNotForWizard, parts[0].RootElement.Name));

		}

		/// <summary>
		/// Gets the validation errors of the pattern properties.
		/// </summary>
		/// <returns>The validation errors of the pattern properties.</returns>
		public override PatternValidationMessages GetPatternPropertyErrors()
		{
			// Both checks run independently, so the result can hold zero, one or two errors, and
			// an empty collection means the properties passed. WizardMainLayoutObject itself is
			// dereferenced, so import, insert or clone must already have set it.
			PatternValidationMessages messages = new PatternValidationMessages();
			if (WizardMainLayoutObject.BasicLayout == null)
			{
				messages.Add(new PatternValidationMessage(PatternValidationMessageType.Error, Messages.WizardBasicLayout_NotFound));
			}

			if (WizardSDT == null)
			{
				messages.Add(new PatternValidationMessage(PatternValidationMessageType.Error, Messages.WizardSDTNotSet));
			}

			return messages;
		}
		// Guid of the picture bound to the Icon attribute, or null when the node has no Icon
		// attribute. It is filled after the document loads and replaced when a new attribute whose
		// display name is Icon receives an id.
		private Guid? FIconPictureGuid;
		protected override void OnAfterDocumentLoad()
		{
			// The cast requires the attribute value to be a Guid or null; a value of any other
			// type throws InvalidCastException.
			FIconPictureGuid = (Guid?)((UDMNodeAttribute)GetAttribute("Icon"))?.Value;
		}
		protected override Guid OnAfterNewAttribute(UDMNodeAttribute attribute, Guid newId)
		{
			if (attribute.GetMetadataDescriptor().DisplayName == "Icon")
			{
				FIconPictureGuid = newId;
			}

			return base.OnAfterNewAttribute(attribute, newId);
		}

		// Fills the value of attributes matched by display name; any other attribute comes back
		// unchanged. Step, Steps and IsWizardStepAvailable take the cached strings. Steps,
		// IsWizardStepAvailable and WizardData are wrapped by WebLayoutHelper.WebComponent with
		// the WebComponent setting, while Step is stored as is.
		public override UDMNodeAttribute SetDefaultValue(UDMNodeAttribute attribute)
		{
			switch (attribute.GetMetadataDescriptor().DisplayName)
			{
				case "Description":
					// Left untouched when no layout object is loaded yet, so the description is
					// only set after import or insert has run.
					if (WizardMainLayoutObject != null)
						attribute.Value = WizardMainLayoutObject.Description;
					break;

				case "CollapsibleImageContainerClass":
					attribute.Value = KBWPDSettingsManager.Instance.WizardSectionClass;
					break;

				case "TableWithoutBorderClass":
					attribute.Value = KBWPDSettingsManager.Instance.TableWithoutBorderClass;
					break;

				case "Step":
					if (StepValue == null)
						CompleteStepValue();
					attribute.Value = StepValue;
					break;

				case "Steps":
					if (StepsValue == null)
						CompleteStepsValue();
					attribute.Value = WebLayoutHelper.WebComponent(StepsValue, KBWPDSettingsManager.Instance.WebComponent);
					break;
				case "IsWizardStepAvailable":
					if (IsWizardStepAvailableValue == null)
						CompleteIsWizardStepAvailableValue();
					attribute.Value = WebLayoutHelper.WebComponent(IsWizardStepAvailableValue,
						KBWPDSettingsManager.Instance.WebComponent);
					break;
				case "WizardData":
					attribute.Value = WebLayoutHelper.WebComponent(WizardDataValue, KBWPDSettingsManager.Instance.WebComponent);
					break;
			}
			return attribute;
		}

		// Cached generator strings. Each is filled on first read through its matching property
		// while it is null or empty, and a non-empty value is reused on later reads. When the
		// wizard has no steps, StepsValue stays empty and is rebuilt on every read.
		private String FStepValue, FStepsValue, FIsWizardStepAvailableValue;

		private String StepValue
		{
			get
			{
				if (string.IsNullOrEmpty(FStepValue))
				{
					CompleteStepValue();
				}
				return FStepValue;
			}
		}

		private String StepsValue
		{
			get
			{
				if (string.IsNullOrEmpty(FStepsValue))
				{
					CompleteStepsValue();
				}
				return FStepsValue;
			}
		}

		private String IsWizardStepAvailableValue
		{
			get
			{
				if (string.IsNullOrEmpty(FIsWizardStepAvailableValue))
				{
					CompleteIsWizardStepAvailableValue();
				}
				return FIsWizardStepAvailableValue;
			}
		}

		// Substitutes the two placeholders in the WizardIsStepAvailable setting. For a setting of
		// "{WizardSDT}.IsAvailable({WizardStep})", a WizardSDTValue of "Wiz" and a StepValue of
		// "S1", the result is "Wiz.IsAvailable(S1)". Reading StepValue here may itself run
		// CompleteStepValue first.
		private void CompleteIsWizardStepAvailableValue()
		{
			FIsWizardStepAvailableValue = KBWPDSettingsManager.Instance.WizardIsStepAvailable;
			FIsWizardStepAvailableValue = FIsWizardStepAvailableValue.Replace("{WizardSDT}", WizardSDTValue);
			FIsWizardStepAvailableValue = FIsWizardStepAvailableValue.Replace("{WizardStep}", StepValue);
		}

		// Formats the WizardStep setting with WebComponent as {0} and WizardSDTValue as {1}. A
		// setting that does not use those indexes ignores them, while one using a higher index
		// throws FormatException.
		private void CompleteStepValue()
		{
			FStepValue = string.Format(KBWPDSettingsManager.Instance.WizardStep, WebComponent, WizardSDTValue);
		}

		// Concatenates one tag pair per step title, using the first-step tag for the first node
		// and the regular tag for the rest. With tags "first" and "step" and titles A, B, C, the
		// result is "<first>A</first><step>B</step><step>C</step>". FStepsNodeList must already
		// hold the step nodes, and each item must be a WizardStepNode or the foreach cast fails.
		private void CompleteStepsValue()
		{
			int i = 1;
			FStepsValue = string.Empty;
			foreach (WizardStepNode step in FStepsNodeList)
			{
				if (i == 1)
				{
					FStepsValue += "<" + KBWPDSettingsManager.Instance.WizardFirstStepStringTag + ">" + step.Title + "</" + KBWPDSettingsManager.Instance.WizardFirstStepStringTag + ">";
				}
				else
				{
					FStepsValue += "<" + KBWPDSettingsManager.Instance.WizardStepStringTag + ">" + step.Title + "</" + KBWPDSettingsManager.Instance.WizardStepStringTag + ">";
				}

				i = i + 1;
			}
		}


		// Navigation arguments from the last Navigate call. GetMethods and GetDynamicMethods read
		// RootForm from it for the WebForm and WorkWithWeb generators, so it must be set before
		// those run.
		private NavigateToEventArgs FNavigation;

		public void Navigate(NavigateToEventArgs navigation)
		{
			this.FNavigation = navigation;
		}

		// Merges the base node's information lines with those of each child, dropping repeated
		// lines but keeping first-seen order. For base lines a, b and child lines b, c, the result
		// is a, b, c. Each item must be a string for Cast<string> to succeed.
		public override System.Collections.IEnumerable GetNodeInformation()
		{
			System.Collections.IEnumerable info = base.GetNodeInformation();
			List<string> lines = new List<string>();
			lines.AddRange(info.Cast<string>());

			foreach (AbstractNode node in base.ChildNodes)
			{
				System.Collections.IEnumerable childInformation = node.GetNodeInformation();
				lines.AddRange(childInformation.Cast<string>());
			}
			List<string> uniqueLines = new List<string>();
			foreach (string line in lines)
			{
				if (!uniqueLines.Contains(line))
				{
					uniqueLines.Add(line);
				}
			}

			return uniqueLines;
		}

		// Maps the event name of each method to the Guid parsed from its internal id. Methods for
		// which GetEventNameFromId returns null are skipped. A non-Guid internal id throws
		// FormatException, and two methods with the same event name make ListDictionary.Add throw
		// ArgumentException.
		protected override ListDictionary GetEvents()
		{
			ListDictionary eventList = new ListDictionary();

			foreach (MethodData method in this.GetMethods(MethodType.All))
			{
				string eventName;

				eventName = GetEventNameFromId(method.InternalId);
				if (eventName != null)
				{
					eventList.Add(eventName, new Guid(method.InternalId));
				}
			}
			return eventList;
		}



		// Produces the client-side step events. For WebForm and WorkWithWeb generators nothing is
		// returned unless the navigation root form is the form being generated. Among Step methods
		// only GlobalWizardNext is handled, and it is emitted only when the node has a
		// U_GlobalWizardNext method.
		IEnumerable<DynamicMethod> IDynamicMethodsGenerator.GetDynamicMethods(bool allLanguages)
		{
			List<DynamicMethod> methodList = new List<DynamicMethod>();

			switch (WebFormGenerator)
			{
				case WebFormGenerators_Enum.WebForm:
				case WebFormGenerators_Enum.WorkWithWeb:
					if (FNavigation.RootForm != GenerationInformation.Instance.CurrentForm)
						return methodList;
					break;
			}

			foreach (MethodDefAttribute method in NodeAttributeService.Instance.GetAllMethodOrVariableDef(this))
			{
				if (method.MethodType == MethodType_Enum.Step)
				{
					switch (method.InternalId)
					{
						case "GlobalWizardNext":
							if (this.GetMethod("U_GlobalWizardNext") != null)
							{
								// The generated event branches on Task::IsOnMagicRuntime(): one
								// branch calls the dsbGlobalWizardNext user control method, the
								// other sends a synchronous ajax dispatcher request. Placeholders
								// such as {WebFormName} are written into the text as they stand.
								StringBuilder code = new StringBuilder();
								code.AppendLine("if (Task::IsOnMagicRuntime())");
								code.AppendLine("{0");
								code.AppendLine("UserControlMethod(\"dsbGlobalWizardNext\",\"URL={WebFormName}\",\"URLType=<%=UrlType.Relative%>\");");
								code.AppendLine("}0 else {0");
								code.AppendLine("gx.ajax.dispatcherRequestSync(\"\" , JSON.stringify(gxgrid.dsbGlobalWizardNext), { \"dynUrl\": \"{WebFormName}\", \"hashBase61Enabled\": true });");
								code.AppendLine("}0");
								methodList.Add(new DynamicMethod("GlobalEvents.SELDAZO_WizardNext", "GlobalEvents.SELDAZO_WizardNext",
									method,
									StructureType_Enum.SingleEvent,
									code.ToString()));
							}
							break;
					}
				}
			}

			return methodList;
		}

		// Builds the non-step event methods after the same form check as GetDynamicMethods. Each
		// recognised internal id appends a fixed launcher line or snippet. Most cases then pass
		// that text, together with the matching source block of the layout object, to
		// LayoutsParser.SetSourceCode and replace code with the builder it returns.
		IEnumerable<Method> IMethodsGenerator.GetMethods(bool allLanguages, bool inThrowawayScenario)
		{
			List<Method> methodList = new List<Method>();

			switch (WebFormGenerator)
			{
				case WebFormGenerators_Enum.WebForm:
				case WebFormGenerators_Enum.WorkWithWeb:
					if (FNavigation.RootForm != GenerationInformation.Instance.CurrentForm)
						return methodList;
					break;
			}

			foreach (MethodDefAttribute method in NodeAttributeService.Instance.GetAllMethodOrVariableDef(this))
			{
				if (method.MethodType != MethodType_Enum.Step)
				{
					// Only ToggleSubroutine can set this, making its method a StepEvent when the
					// wizard has a title; otherwise each method built here is a SingleEvent.
					bool isStep = false;
					StringBuilder code = new StringBuilder();
					switch (method.InternalId)
					{
						// The user hook body is a single comment line holding the user event
						// description, so it is non-empty and still gets emitted.
						case "U_GlobalWizardNext":
							code.AppendLine("// " + Messages.UserEventDescription);
							break;
						case "UserBeforeCompleteWizard":
							code.AppendLine("UserControlMethod(\"dsbWizardBefore\",\"URL={WebFormName}\",\"URLType=<%=UrlType.Relative%>\");");
							code = LayoutsParser.SetSourceCode(WizardMainLayoutObject.BeforeCompleteBlock, code.ToString());
							break;
						case "UserAfterCompleteSub":
							code.AppendLine("UserControlMethod(\"dsbWizardAfter\",\"URL={WebFormName}\",\"URLType=<%=UrlType.Relative%>\");");
							code = LayoutsParser.SetSourceCode(WizardMainLayoutObject.AfterCompleteBlock, code.ToString());
							break;
						case "UserLoadStep":
							code.AppendLine("UserControlMethod(\"dsbLoadWizardPreStep\",\"URL={WebFormName}\",\"URLType=<%=UrlType.Relative%>\");");
							code = LayoutsParser.SetSourceCode(WizardMainLayoutObject.BeforeLoadStepBlock, code.ToString());
							break;
						case "LoadStep":
							code.AppendLine(CodeSnippetManager.GetText(CodeSnippets.WPBLuncherCheckSDT));
							// WorkWithWeb generators take the layout's WorkWith-specific LoadStep
							// block, and every other generator takes the general one.
							code = WebFormGenerator == WebFormGenerators_Enum.WorkWithWeb ? LayoutsParser.SetSourceCode(WizardMainLayoutObject.SourceInLoadStepForWWBlock, code.ToString())
								: LayoutsParser.SetSourceCode(WizardMainLayoutObject.SourceInLoadStepBlock, code.ToString());
							break;
						case "LoadConditionalStepControler":
							code.AppendLine("ConditionalStepsControllerLauncher(\"dsbLoadStepController\", 'URL={MethodName}', 'URLType=<%=UrlType.Relative%>');");
							code.AppendLine("METHOD UserControl" + method.InternalName);
							code.AppendLine("Parm(in:Class_Attributes," + CodeSnippetManager.GetText(CodeSnippets.WPBSourceCodeLauncherVariableDef) + ");");
							code = LayoutsParser.SetSourceCode(WizardMainLayoutObject.ConditionToShowSourceBlock, code.ToString());
							break;
						case "InitializeWizardSDT":
							code.AppendLine(CodeSnippetManager.GetText(CodeSnippets.WPBLauncherControlInitializeSDT));
							code.AppendLine("&WizardSDT:" + WizardSDTValue + ";");
							code.AppendLine("&WizardSDT);");
							code.AppendLine("METHOD UserControl" + method.InternalName);
							code.AppendLine("Parm(in:Class_Attributes," + CodeSnippetManager.GetText(CodeSnippets.WPBSourceCodeLauncherVariableDef) + ");");
							code = LayoutsParser.SetSourceCode(WizardMainLayoutObject.InitializeWizardSDTBlock, code.ToString());
							break;
						case "UserSaveStep":
							code.AppendLine("METHOD UserControl" + method.InternalName);
							code.AppendLine("Parm(in:Class_Attributes," + CodeSnippetManager.GetText(CodeSnippets.WPBSourceCodeLauncherVariableDef) + ");");
							code = LayoutsParser.SetSourceCode(WizardMainLayoutObject.SaveStepBlock, code.ToString());
							break;
						// GoToStep appends nothing, so its builder stays empty and the Length
						// check below drops it.
						case "GoToStep":
							break;
						case "DoNext":
							// The DoNext call text is built from StepsValue and from
							// StepNumberValue, or StepValue when that is null, as
							// DoNextStepMethodImplementation shows.
							code.AppendLine(DoNextStepMethodImplementation());
							code.AppendLine("&" + method.InternalName + ";");
							code = LayoutsParser.SetSourceCode(WizardMainLayoutObject.SourceInDoNextBlock, code.ToString());
							break;
						case "DoPrevious":
							code.AppendLine("UserControlMethod(\"dsbWizardDoPrevious\",\"URL={WebFormName}\",\"URLType=<%=UrlType.Relative%>\");");
							code.AppendLine("&" + method.InternalName + ";");
							code = LayoutsParser.SetSourceCode(WizardMainLayoutObject.DoPreviousSourceBlock, code.ToString());
							break;
						case "ToggleSubroutine":
							code.AppendLine(CodeSnippetManager.GetText(CodeSnippets.WWPClickablesClientEvent) + ";");
							code.AppendLine("Event " + GetEventNameFromId(method.InternalId));
							code.AppendLine(CodeSnippetManager.GetText(CodeSnippets.WPBCloseSubToggler) + ";");
							code.AppendLine(CodeSnippetManager.GetText(CodeSnippets.WWPEndEvent));
							code.AppendLine("Subroutine");
							// The toggle subroutine body comes from CardComponentGeneratorHelper
							// and sits between the Subroutine and EndSub lines, which follow the
							// event's end snippet.
							var toggleSub = Helpers.CardComponentGeneratorHelper.GenerateToggleSubroutineCode(this, this.Part);
							code.AppendLine(toggleSub);
							code.AppendLine("EndSub");
							isStep = this.HasTitle();
							break;
						case "TitleClick":
							code.AppendLine("UserControlMethod(\"dsbClickTitle\",\"URL={WebFormName}\",\"URLType=<%=UrlType.Relative%>\");");
							code.AppendLine(Helpers.CardComponentGeneratorHelper.GenerateTitleClickEvent(this, this.Part));
							break;
						case "CollapsibleImageClick":
							code.AppendUserControlMethod("dsbClickCollapsibleImage", false,
								Helpers.CardComponentGeneratorHelper.GetCardToggleMethodArguments("CollapsibleState"));
							code.AppendLine(Helpers.CardComponentGeneratorHelper.GenerateCollapsibleImageClickEvent(this, this));
							break;
						case "Next":
							code.AppendLine(
								CodeSnippetManager.GetText(CodeSnippets.WPBWizardNexMethodDef));
							code = LayoutsParser.SetSourceCode(WizardMainLayoutObject.NextSourceBlock, code.ToString());
							break;
						case "Cancel":
							code.AppendLine(CodeSnippetManager.GetText(CodeSnippets.WPBWizardCancelMethodDef));
							code = LayoutsParser.SetSourceCode(WizardMainLayoutObject.CancelSourceBlock, code.ToString());
							break;
						case "Finish":
							code.AppendLine(CodeSnippetManager.GetText(CodeSnippets.WPBWizardFinishMethodDef));
							code = LayoutsParser.SetSourceCode(WizardMainLayoutObject.FinishSourceBlock, code.ToString());
							break;
						case "Previous":
							code.AppendLine("Parm(in:&" + CodeSnippetManager.GetText(CodeSnippets.WPBIsSuccessConfirmed) + ",out:" + IsValidValue + ");");
							// The orientation sets the argument text: Vertical writes
							// ChangeStep(1) and Previous(1), and any other orientation writes
							// ChangeStep(2) and Previous(2).
							code.AppendLine("&DS = 'ChangeStep("+ ((this.StepsOrientation == StepOrientationEnum.Vertical) ? "1" : "2") +")';");
							code.AppendLine("&CallingObject = &DS;");
							code.AppendLine("UserControlMethod(\"dsbOnWizardStepChanging\",'URL={MethodName}','URLType=<%=UrlType.Relative%>');");
							code.AppendLine("If " + IsValidValue);
							// The counter name joins "&StepNumber" with StepsValue, and the
							// emitted statement decrements that counter by one.
							code.AppendLine("&StepNumber" + StepsValue + " = &StepNumber" + StepsValue + " - 1;");
							code.AppendLine("UserControlMethod(\"dsbDoPrevious\",\"URL={WebFormName}\",\"URLType=<%=UrlType.Relative%>\");");
							code.AppendLine("&DS = 'Previous("+ ((this.StepsOrientation == StepOrientationEnum.Vertical) ? "1" : "2") +")';");
							code.AppendLine("&CallingObject = &DS;");
							code.AppendLine("UserControlMethod(\"dsbOnWizardStepChanged\",'URL={MethodName}','URLType=<%=UrlType.Relative%>');");
							code.AppendLine("EndIf");
							code = LayoutsParser.SetSourceCode(WizardMainLayoutObject.PreviousSourceBlock, code.ToString());
							break;
						case "GlobalWizardNext":
							// When the confirmation flag is set, the emitted block calls NextStep,
							// DoNext, LoadStep and Refresh. Otherwise it reloads the step and
							// calls the user hook, and when the error flag is set it also adds
							// messages and commits, before focusing the invalid field.
							code.AppendLine("Parm(in:&" + CodeSnippetManager.GetText(CodeSnippets.WPBIsSuccessConfirmed) + ",out:&" + CodeSnippetManager.GetText(CodeSnippets.WPBShowErrorMessages) + ");");
							code.AppendLine("If &" + CodeSnippetManager.GetText(CodeSnippets.WPBIsSuccessConfirmed));
							code.AppendLine("&WizardSDT.NextStep();");
							code.AppendLine("CallOnEvent ( Event: '{WizardMainName}.DoNext' );");
							code.AppendLine("CallOnEvent ( Event: '{WizardMainName}.LoadStep' );");
							code.AppendLine("CallOnEvent ( Event: '{WebFormName}.Refresh' );");
							code.AppendLine("Else");
							code.AppendLine("CallOnEvent ( Event: '{WizardMainName}.LoadStep' );");
							code.AppendLine("CallOnEvent ( Event: '{WizardMainName}.U_GlobalWizardNext' );");
							code.AppendLine("If &" + CodeSnippetManager.GetText(CodeSnippets.WPBShowErrorMessages));
							code.AppendLine("CallOnEvent ( Event: '{WebFormName}.WWPAddMessages' );");
							code.AppendLine("&AddNewMessageFromAttribute=False;");
							code.AppendLine("Commit;");
							code.AppendLine("EndIf");
							code.AppendLine("CallOnEvent ( Event: '{WebFormName}.WWPFocusOnInvalidField' );");
							code.AppendLine("EndIf");
							code = LayoutsParser.SetSourceCode(WizardMainLayoutObject.GlobalWizardNextSourceBlock, code.ToString());
							break;
					}

					// Ids with no case here, and cases that append nothing, leave an empty builder
					// and produce no method.
					if (code.Length > 0)
					{
						methodList.Add(new Method(GetEventNameFromId(method.InternalId),
							GetEventNameFromId(method.InternalId),
							method,
							isStep ? StructureType_Enum.StepEvent : StructureType_Enum.SingleEvent,
							code.ToString()));
					}
				}
			}

			return methodList;
		}

		// Declares the wizard's variables. Each recognised internal id maps to a type text, and
		// the declaration is the WPBVarRequired snippet chosen by whether the variable's
		// visibility is ParmRule, then a space, the type and a semicolon. For IncreaseStep, which
		// is not ParmRule, this gives the false-keyed snippet followed by " Boolean;". Ids without
		// a case are skipped.
		IEnumerable<VariableDescriptor> IVariablesGenerator.GetVariables(bool allLanguages)
		{
			List<VariableDescriptor> variableList = new List<VariableDescriptor>();

			foreach (MethodDefAttribute method in NodeAttributeService.Instance.GetAllMethodOrVariableDef(this))
			{
				string code = null;
				switch (method.InternalId)
				{
					case "WizardSDT":
						code = WizardSDTValue;
						break;
					case "AuxIndex":
						code = "Numeric";
						break;
					case "StepNumber":
						code = "Numeric";
						break;
					case "IncreaseStep":
						code = "Boolean";
						break;
					case "IsFinish":
						code = "Boolean";
						break;
					case "Steps":
						code = "SDT<" + KBWPDSettingsManager.Instance.WizardStepSDTName + ">";
						break;
					case "Step":
						// Step is declared by reference to the variable named in the
						// WizardStepVariableName setting, not by a type name.
						code = "&" + KBWPDSettingsManager.Instance.WizardStepVariableName;
						break;
					case "IsWizardStepAvailable":
						code = "Boolean";
						break;
					case "IsValidWizard":
						code = "Boolean";
						break;
					case "WizardData":
						code = WizardDataValue;
						break;
					case "WizardStep":
						code = "SDT<" + KBWPDSettingsManager.Instance.WizardStepSDTName + ">";
						break;
				}
				if (code != null)
				{
					variableList.Add(new VariableDescriptor(method.InternalId, VariableType_Enum.User, method,
						CodeSnippetManager.GetText(CodeSnippets.WPBVarRequired[method.VariableVisibilityType == VariableVisibilityType_Enum.ParmRule]) + " " + code + ";"));
				}
			}

			return variableList;
		}

		// Read from the parent WebFormNode; a parent of any other type makes the cast throw
		// InvalidCastException.
		private WebFormGenerators_Enum WebFormGenerator => ((WebFormNode)ParentNode).WebFormGenerator;
		// Layout object shared by the generators. OnAfterImport, AfterInsert and AfterClone set
		// it, and after a clone that finds no wizard layout it is null.
		private AbstractBuilderLayout WizardMainLayoutObject;
		private XmlNodeList AttributesNodeList;
		private XmlNodeList FStepsNodeList;


		public IBuilderLayout LayoutObject => WizardMainLayoutObject;

		// Delegates form building to the parent, which must be an AttributesNode for the cast to
		// succeed.
		XmlElement IAbstractWebFormGenerator.GetAbstractWebForm(FormDesignerPart part)
		{
			return ((AttributesNode)Parent).GetAbstractWebForm(part);
		}

		// The association and initialisation hooks leave their lists and the part as they are; the
		// wizard adds nothing of its own at these points.
		void IAbstractWebFormGenerator.AssociatedWebComponent(List<string> webComponents)
		{
		}

		void IAbstractWebFormGenerator.AssociatedWebVariables(List<string> webVariables)
		{
		}

		void IAbstractWebFormGenerator.AssociatedWebMethod(List<string> webMethods)
		{
		}

		void IAbstractWebFormGenerator.InitializeFormat(AbstractWebFormGenerator webFormGenerator, FormDesignerPart part)
		{
		}

		void IAbstractWebFormGenerator.Initialize(FormDesignerPart part)
		{
		}

		// Adjusts the body element of the part and then rewrites events. The body is named
		// MAINFORM_ plus the internal name. Inside a card it takes the card class suffix;
		// elsewhere it takes the layout's table class and the table-style properties. The result
		// of GetAbstractWebForm is not used here.
		void IAbstractWebFormGenerator.Next(FormDesignerPart part)
		{
			XmlElement rootElement = part.RootElement["body"];

			XmlHelpers.SetXmlProperty(rootElement, "name", "MAINFORM_" + this.InternalName);

			if ((this.Parent as AttributesNode).IsInCard())
			{
				XmlHelpers.SetXmlProperty(rootElement, "class", (this.Parent as AttributesNode).CardClassSuffix);
			}
			else
			{
				XmlHelpers.SetXmlProperty(rootElement, "class", WizardMainLayoutObject.TableClass);
				XmlHelpers.SetXmlProperty(rootElement, "tablestylecomponent", "true");
				XmlHelpers.SetXmlProperty(rootElement, "vertical-align", "top");
				XmlHelpers.SetXmlProperty(rootElement, "data-gx-stylecomponent-name", "GxWpTableStyle");
			}

			((IAbstractWebFormGenerator)this).GetAbstractWebForm(part);

			// Only the part whose id, formatted as 32 uppercase hex digits without dashes, equals
			// this constant gets its events rewritten; other parts keep theirs.
			switch (part.PartId.Guid.ToString("N").ToUpper())
			{
				case "49380FE4470409E50E8D4BA18435605F":
					// The stages run as a chain. UpdateIncreaseStepOnDoNextEvent updates the
					// events and then calls this lambda, which first runs
					// UpdateWizardStepOnDoNextEvent and passes the list it returns to
					// UpdateRelatedGridsRefreshOnDoNextEvent. When IncreaseStepValue is empty,
					// none of the stages runs.
					UpdateIncreaseStepOnDoNextEvent(part, parts =>
						UpdateRelatedGridsRefreshOnDoNextEvent(part, UpdateWizardStepOnDoNextEvent(part, parts))
					);
					break;
			}

		}

		// Inserts the WPBEnableWizardStep snippet after each dsbDoNext call, followed by Else,
		// return and Endif lines. Before insertion the snippet's {enableVariable}, {webformName}
		// and {maiwWizardName} placeholders take IncreaseStepValue, the parent's root form name
		// and this node's name.
		private void UpdateIncreaseStepOnDoNextEvent(FormDesignerPart part, Action<VEventList> previousProcess) {
			if (!string.IsNullOrEmpty(IncreaseStepValue))
			{
				VEventList events = EventsParser.Parse(part);
				foreach (VEvent vevent in events)
				{
					if (vevent.Block.Text.IndexOf("Call(dsbDoNext)", StringComparison.OrdinalIgnoreCase) >= 0)
					{
						string source = CodeSnippetManager.GetText(CodeSnippets.WPBEnableWizardStep);
						source = source.Replace("{enableVariable}", IncreaseStepValue);
						source = source.Replace("{webformName}", ((WebFormNode)this.Parent).RootForm.Name);
						source = source.Replace("{maiwWizardName}", this.Name);

						vevent.Block.Text = vevent.Block.Text.Replace("Call(dsbDoNext)",
							@"Call(dsbDoNext)
" + source + @"
 Else
 return
 Endif
");
					}
				}

				// The callback given to Update adds the step-available parameter to LoadStep
				// methods and inserts the layout's DoNext source into the MAIN user control block
				// of the events it visits.
				EventsParser.Update(string.Empty, events, vevent => {
					if (vevent.EventName == "LoadStep") {
						AddIsWizardStepAvailableParameterToMethod(part, vevent);
					}
					InsertSourceCodeInUserControlBlock(vevent, "MAIN", WizardMainLayoutObject.SourceInDoNextBlock.Source);
				});

				previousProcess(events);
			}
		}

		// Adds a parm(in:&...) rule for the WizardIsStepAvailableStringTag variable to each method
		// whose signature matches the event name, then saves each one. It returns without changes
		// when the event definition already has a parameter with that internal name. For a tag of
		// "Avail", the appended text is "parm(in:&Avail);" followed by the C# statement terminator
		// for C# objects and a newline.
		private void AddIsWizardStepAvailableParameterToMethod(FormDesignerPart part, VEvent vevent)
		{
			foreach (var eventParameter in vevent.EventDefinition.Parameters)
			{
				if (eventParameter.InternalName.Equals(KBWPDSettingsManager.Instance.WizardIsStepAvailableStringTag))
					return;
			}

			var methods = part.Parent.Methods.GetBySignature(vevent.EventName, null).ToArray();
			foreach (var method in methods)
			{
				method.Rule += "parm(in:&" + KBWPDSettingsManager.Instance.WizardIsStepAvailableStringTag + ");" +
								(method.KBObject.Language is CSharpLanguage ? CSharpLanguage.CSharpStatementTerminator : "") + Environment.NewLine;
				method.Save();
			}
		}

		// Rewrites the DoNext and LoadStep events, matched by exact name, using the
		// WizardUserControl key. It writes them back with EventsParser.Update and returns the same
		// list for the next stage.
		private VEventList UpdateWizardStepOnDoNextEvent(FormDesignerPart part, VEventList events)
		{
			if (StepValue != null)
			{
				const string UC_WIZARD_STEP_NAME = "WizardUserControl";
				const string DO_NEXT = "DoNext";
				const string LOAD_STEP = "LoadStep";
				foreach (VEvent vevent in events)
				{
					if (vevent.EventName == DO_NEXT)
					{
						UpdateDoNextEventSourceCode(vevent, UC_WIZARD_STEP_NAME);
					}
					if (vevent.EventName == LOAD_STEP)
					{
						AddLoadWizardStepSourceCode(vevent, UC_WIZARD_STEP_NAME, part);
					}
				}
				EventsParser.Update(string.Empty, events);

			}
			return events;
		}

		// Runs only for wizards inside a card. The DoNext body is replaced wholesale by a call to
		// dsbDoNextWizardCardControl and a Return, so whatever the earlier stage wrote there is
		// discarded. The Update callback then refreshes each responsive grid of a WorkWith node
		// under the milestone whose inner grid condition points at this wizard's key. For a
		// principal table named Order, the refresh statement is
		// "{{DataPanel:Order}}.Properties.Refresh();".
		private void UpdateRelatedGridsRefreshOnDoNextEvent(FormDesignerPart part, VEventList events)
		{
			if ((this.Parent as AttributesNode).IsInCard())
			{
				const string DO_NEXT = "DoNext";
				foreach (VEvent vevent in events)
				{
					if (vevent.EventName == DO_NEXT)
					{
						vevent.Block.Text = @"
dsbDoNextWizardCardControl.Call(dsbDoNext);
Return
";
					}
				}
				EventsParser.Update(string.Empty, events, vevent => {
					foreach(var workWithNode in this.Milestone.GetChildNodes().OfType<WorkWithNode>()) {
						foreach(var gridNode in workWithNode.GetResponsivePlusAlternativeGrids()) {
							var innerGridCondition = gridNode.InnerGridCondition;
							if (innerGridCondition != null && innerGridCondition.Key == this.Key)
								vevent.Block.Text = gridNode.GetSourceRefreshWhenIsLoadInWizardLayout(vevent.Block.Text, "{{DataPanel:" + gridNode.GetPrincipalAttributeTableName() + "}}.Properties.Refresh();",part);
						}
					}
				});
			}

		}

		// Rewrites the DoNext run call into a user-control call keyed by UCkey, and swaps the
		// numeric argument after UCkey for &CLASSES.
		private void UpdateDoNextEventSourceCode(VEvent vevent, string UCkey)
		{
			// The refresh source calls dsbRefreshStep and then refreshes the variable whose name
			// joins StepsValue and StepValue.
			StringBuilder source = new StringBuilder();
			source.Append(Messages.UserControlCallMethod("dsbRefreshStep"));
			source.Append("&" + StepsValue + StepValue + ".Refresh();");
			string regexSecondParameter;
			// The pattern matches a run of digits followed by a comma that directly follows
			// UCkey and a comma.
			regexSecondParameter = string.Format("(?<={0},)(\\d+,)", Regex.Escape(UCkey));
			// The Format call puts a double quote before &MODE and before &PANEL. For the key
			// WizardUserControl, the searched text is
			// Call(Method(run',"&MODE,"&PANEL',WizardUserControl) and it becomes
			// UserControl(Method(run',"&MODE","&PANEL",WizardUserControl. The match is exact and
			// case-sensitive.
			vevent.Block.Text = vevent.Block.Text.Replace(String.Format("Call(Method(run',{0}&MODE,{0}&PANEL',{1})", '"', UCkey), "UserControl(Method(run',\"&MODE\",\"&PANEL\"" + "," + UCkey);
			var regex = new Regex(regexSecondParameter, RegexOptions.IgnoreCase);
			// Only the numeric argument right after UCkey is replaced. For example,
			// "WizardUserControl,12," becomes "WizardUserControl,&CLASSES,".
			vevent.Block.Text = regex.Replace(vevent.Block.Text, "&CLASSES,");
			// The refresh source is inserted into the user control block after the call is
			// updated, and the layout key is then recorded as a reference of the event.
			UserControlHelper.Instance.UpdateUserControlCallMethod(vevent, UCkey);
			InsertSourceCodeInUserControlBlock(vevent, UCkey, source.ToString());
			vevent.NodeReferenceKeys.Add(WizardMainLayoutObject.Key);
		}

		// Sets up the LoadStep event by updating its user control call. Unless the part already
		// has a variable named WizardStep, it also inserts a getter for the current step into the
		// user control block, records the layout key, and adds grid refresh code to the event's
		// method in ParseSource.
		private void AddLoadWizardStepSourceCode(VEvent vevent, string UCkey, FormDesignerPart part)
		{
			StringBuilder source = new StringBuilder();

			source.Append(Messages.UserControlCallGetMethodSDT("dsbRefreshStep_Get"));
			source.Append("&WizardStep = &" + StepsValue + StepValue + ";");
			source.Append("&WizardStep;");

			UserControlHelper.Instance.UpdateUserControlCallMethod(vevent, UCkey);
			foreach (var variable in part.Variables)
			{
				// An existing WizardStep variable ends the method here, after the call update, so
				// the block insertion and the ParseSource update are both skipped.
				if (variable.InternalName.Equals("WizardStep"))
					return;
			}
			InsertSourceCodeInUserControlBlock(vevent, UCkey, source.ToString());
			vevent.NodeReferenceKeys.Add(WizardMainLayoutObject.Key);

			// The step SDT value comes from the first attributes node. For a value of Order, the
			// added lines are xref(&CallingObject.GridName, '{{DataPanel:Order}}'); then
			// Call(Method('OrderMethods',
			// '&CallingObject.GridName',&CallingObject.Grid.CurrentRecordId)); then the grid
			// refresh.
			string sdtStepValue = XmlHelpers.GetXmlProperty(AttributesNodeList[0], KBWPDSettingsManager.Instance.StepValue);
			string gridToRefreshInWizard = "{{DataPanel:" + sdtStepValue + "}}";
			string doNextEventSourceCode = "xref(&CallingObject.GridName, '" + gridToRefreshInWizard + "');";
			doNextEventSourceCode += Environment.NewLine + "Call(Method('" + sdtStepValue + "Methods', '&CallingObject.GridName',&CallingObject.Grid.CurrentRecordId));";
			doNextEventSourceCode += Environment.NewLine + "&CallingObject.Grid.Properties.Refresh();" + Environment.NewLine;
			ParseSource = EventsParser.UpdateMethod(ParseSource, vevent.EventName, doNextEventSourceCode);
		}

		// Works in two passes over the event text. The first pass turns an "if &ISVALID
		// Call('run',...)" statement into a guarded call that passes UCkey, &CLASSES, &SDTINFO and
		// &SDTPANEL, keeping any leading endif and the remainder. The second pass matches the
		// rewritten text again. It either appends an else branch with the call and the given
		// source to each match or, when nothing matches, puts the call after every "else".
		private void InsertSourceCodeInUserControlBlock(VEvent vEvent, string UCkey, string source)
		{
			string regexString;
			Regex regex;
			// The replacement run call, preceded by a guard that returns while &ISVALID is greater
			// than zero.
			string newMethodCallText =
				"if &ISVALID >0 return endif if &ISVALID Call('run',\"&MODE\",\"&PANEL\"," +
				UCkey +
				",&CLASSES,&SDTINFO,&SDTPANEL);";
			// The pattern depends on whether the text already contains StepsValue after a comma
			// and space. With it, the matched else branch is a single Call up to the first endif
			// that does not contain StepsValue. Without it, one or more else Call branches not
			// beginning with StepsValue are matched up to an endif followed by " EndData".
			if (vEvent.Block.Text.Contains(@", " + StepsValue))
				regexString = "(?<callUserControl>endif[\\s]*?\\s+)?(?<callUCmethod>if[\\s]*?&ISVALID[\\s]+?(?<methodname>Call[\\s]*?\\(([\\s]+?)\\'run\\',\\\'(" + UCkey + ")?(\\{MODE\\}|&MODE|&SMODE|&SdtInfo)?\\',\\\'(" +
							  UCkey + ")?(\\{PANEL\\}|&PANEL|&SPANEL|&SdtPanelInfo)?\\\'\\)[\\s]*?\\);[\\s]*?)(?<remainder>(?<callagainWizard>else(?<callagain>\\s+Call[\\s\\n]*?\\(((?!endif)(?!" + Regex.Escape(StepsValue) + ").)*?\\bendif[ ]*))|.*?$)";
			else
				regexString = "(?<callUserControl>endif[\\s]*?\\s+)?(?<callUCmethod>if[\\s]*?&ISVALID[\\s]+?(?<methodname>Call[\\s]*?\\(([\\s]+?)\\'run\\',\\\'(" + UCkey + ")?(\\{MODE\\}|&MODE|&SMODE|&SdtInfo)?\\',\\\'(" +
							  UCkey + ")?(\\{PANEL\\}|&PANEL|&SPANEL|&SdtPanelInfo)?\\\'\\)[\\s]*?\\);[\\s]*?)(?<remainder>(?<callagainWizard>else(?<callagain>\\s+Call[\\s\\n]*?\\(((?!" +
							  Regex.Escape(StepsValue) + ")((?!endif).)*)\\bendif[ ]*)+?(?= EndData))|.*?$)";

			// Singleline lets "." cross line breaks, so a statement and its else branch can span
			// several lines. IgnoreCase lets If, EndIf and Call match in any case.
			regex = new Regex(regexString, RegexOptions.IgnoreCase | RegexOptions.Singleline);
			vEvent.Block.Text = regex.Replace(vEvent.Block.Text, "${callUserControl}if &ISVALID >0 return endif " + newMethodCallText + "${remainder}");

			// The first pass may have changed the text, so the StepsValue test and the pattern are
			// computed again before matching.
			if (vEvent.Block.Text.Contains(@", " + StepsValue))
				regexString = "(?<callUserControl>endif[\\s]*?\\s+)?(?<callUCmethod>if[\\s]*?&ISVALID[\\s]+?(?<methodname>Call[\\s]*?\\(([\\s]+?)\\'run\\',\\\'(" + UCkey + ")?(\\{MODE\\}|&MODE|&SMODE|&SdtInfo)?\\',\\\'(" +
							  UCkey + ")?(\\{PANEL\\}|&PANEL|&SPANEL|&SdtPanelInfo)?\\\'\\)[\\s]*?\\);[\\s]*?)(?<remainder>(?<callagainWizard>else(?<callagain>\\s+Call[\\s\\n]*?\\(((?!endif)(?!" + Regex.Escape(StepsValue) + ").)*?\\bendif[ ]*))|.*?$)";
			else
				regexString = "(?<callUserControl>endif[\\s]*?\\s+)?(?<callUCmethod>if[\\s]*?&ISVALID[\\s]+?(?<methodname>Call[\\s]*?\\(([\\s]+?)\\'run\\',\\\'(" + UCkey + ")?(\\{MODE\\}|&MODE|&SMODE|&SdtInfo)?\\',\\\'(" +
							  UCkey + ")?(\\{PANEL\\}|&PANEL|&SPANEL|&SdtPanelInfo)?\\\'\\)[\\s]*?\\);[\\s]*?)(?<remainder>(?<callagainWizard>else(?<callagain>\\s+Call[\\s\\n]*?\\(((?!" +
							  Regex.Escape(StepsValue) + ")((?!endif).)*)\\bendif[ ]*)+?(?= EndData))|.*?$)";
			regex = new Regex(regexString, RegexOptions.IgnoreCase | RegexOptions.Singleline);

			bool match = regex.IsMatch(vEvent.Block.Text);
			if (!match)
			{
				// string.Replace inserts the call after every occurrence of "else" in the block
				// text.
				vEvent.Block.Text = vEvent.Block.Text.Replace("else", "else " + newMethodCallText);
			}
			else
			{
				// Each match is kept as it is and followed by an else branch with the guarded
				// call, an endif and then the given source.
				vEvent.Block.Text = regex.Replace(vEvent.Block.Text, Match => {
					StringBuilder methodContent = new StringBuilder();
					methodContent.Append(Match.Groups[0].ToString());

					methodContent.Append("else if &ISVALID>0 return endif ");
					methodContent.Append(newMethodCallText);
					methodContent.Append("endif " + source);

					return methodContent.ToString();
				});
			}
		}

		// Builds the DoNext call: the dsbDoNext user control method text, followed by a Display
		// call on the variable whose name joins StepsValue with StepNumberValue, or with StepValue
		// when StepNumberValue is null. With StepsValue "S", StepValue "X" and no step number
		// value, the tail is "&SX.Display();".
		private string DoNextStepMethodImplementation()
		{
			StringBuilder code = new StringBuilder();
			code.Append(Messages.UCMethodToCall("dsbDoNext"));
			code.Append("&" + StepsValue + (StepNumberValue ?? StepValue) + ".Display();");

			return code.ToString();
		}

		// Builds a new wizard node in order. It resolves the layout object for the generator, adds
		// an unnamed container for the steps with the StepConditional attribute, and creates the
		// attributes child. It then adds one step node per described data item, creates the UI
		// part with launcher source, and creates the layout part from the generator's prototype
		// layout.
		public override AbstractNode AfterInsert()
		{
			WizardMainLayoutObject = BasicLayoutResolver.ResolveAbstractLayout(WizardMainModelService.GetIdByWebFormGenerator(WebFormGenerator), this.GetModel());
			PatternLinkKey = new PropertyDescriptor(WizardMainLayoutObject, LayoutPatternProperty.PATTERN_LINK_KEY);

			//Create Children Nodes
			//WizardSteps NodeListName
			BaseDesignerNode stepsNodeListParent = new BaseDesignerNode();
			stepsNodeListParent.Initialize(this, XmlElement, "");
			base.AddChildNode(stepsNodeListParent);

			UDMNodeAttributeDefinition attr;
			attr = UDMAttributeHelper.GetAttribute(XmlElement, KBWPDSettingsManager.Instance.StepConditionalStringTag);
			// WebPanel and WorkWithWeb store the generator name as the default. Other generators
			// store SmartDevices when the generator's numeric value is 4 and Web otherwise.
			switch (this.WebFormGenerator)
			{
				case WebFormGenerators_Enum.WebPanel:
				case WebFormGenerators_Enum.WorkWithWeb:
					attr.DefaultValue = WebFormGenerator.ToString();
					break;
				default:
					attr.DefaultValue = (int)WebFormGenerator == 4 ? "SmartDevices" : "Web";
					break;
			}
			XmlHelpers.AppendXmlNode(this.XmlElement, XmlHelpers.LoadXmlElement(this.XmlElement.OwnerDocument, attr.XmlNode.OuterXml), KBWPDSettingsManager.Instance.StepConditionalStringTag);
			ChildInsert(stepsNodeListParent);

			CreateNode(AttributesNode.AttributesNodeType, null);

			// One uuid is shared by all step ids created in this insert, and the counter is
			// pre-incremented, so the first step gets 1. Data items with an empty LongDescription
			// are skipped without using a counter value. For descriptions "A", "" and "B", the
			// steps get 1 and 2 with titles A and B.
			string uuid = KBObject.NewGuid().ToString();
			IdTemplate template = new IdTemplate(uuid);

			int stepCounter = 0;
			foreach (DataItem dataItem in Data.DataItem)
			{
				if (dataItem.LongDescription != string.Empty)
				{
					UDMNode stepNode = new UDMNode();
					stepNode.Initialize(stepsNodeListParent, XmlHelpers.LoadXmlElement(this.XmlElement.OwnerDocument, string.Format(KBWPDSettingsManager.Instance.StepTemplate, dataItem.Id)), null);

					XmlNode stepPropertiesNode = stepNode.XmlElement.SelectSingleNode("Properties");

					UDMNodeAttributeDefinition nodeAttr = UDMAttributeHelper.GetAttribute(stepPropertiesNode, "Id", uuid);
					nodeAttr.DefaultValue = template.GetNewStepId(stepNode, nodeAttr, ++stepCounter);
					XmlHelpers.AppendXmlNode(stepPropertiesNode, XmlHelpers.LoadXmlElement(stepPropertiesNode.OwnerDocument, nodeAttr.XmlNode.OuterXml), null);

					nodeAttr = UDMAttributeHelper.GetAttribute(stepPropertiesNode, "Title");
					nodeAttr.DefaultValue = dataItem.LongDescription;
					XmlHelpers.AppendXmlNode(stepPropertiesNode, XmlHelpers.LoadXmlElement(stepPropertiesNode.OwnerDocument, nodeAttr.XmlNode.OuterXml), null);

					stepsNodeListParent.ChildInsert(stepNode);
				}
			}

			FormDesignerPart frmDesignerContent = CreateDefaultPart(PartType.UI);
			StringBuilder panelSource = new StringBuilder();

			// The UI source opens a user control named Wizard Main, then starts the load method,
			// using the web component variant for WebForm generators. It calls LoadStep and closes
			// the source before UserControlHelper parses it into the part.
			panelSource.AppendLine(String.Format(CodeSnippetManager.GetText(CodeSnippets.WPBBeginUC), "Wizard Main"));

			panelSource.AppendLine(CodeSnippetManager.GetText(WebFormGenerator == WebFormGenerators_Enum.WebForm ? CodeSnippets.WPBBeginWizardWebComponentMethodLoad : CodeSnippets.WPBBeginWizardMethodLoad));

			panelSource.AppendLine(String.Format(CodeSnippetManager.GetText(CodeSnippets.WPBCallsFormUCMethod), "LoadStep"));

			panelSource.AppendLine(CodeSnippetManager.GetText(CodeSnippets.WPBEndSource));

			UserControlHelper.Instance.ParseMethod(this, frmDesignerContent, panelSource, "Wizard Main");

			FormDesignerPart layoutPart = CreateDefaultPart(PartType.Layout);

			// The basic layout name joins "Basic", the WizardCardMainLayoutName setting and the
			// generator's layout suffix.
			string basicLayoutName = "Basic" + KBWPDSettingsManager.Instance.WizardCardMainLayoutName + KBWPDSettingsManager.Instance.GetLayoutSuffix(WebFormGenerator);

			string source = WizardMainModelService.GetPrototypeLayoutByWebFormGenerator(this.GetModel(), WebFormGenerator);

			// Parse loads the prototype into LayoutsParser and must come first. The calls after it
			// use the parser's FormDesignerPart or its layout model.
			LayoutsParser.Parse(source, this);
			LayoutsParser.Update(WebFormGenerator == WebFormGenerators_Enum.WorkWithWeb, true);
			// An empty builder is passed for each of the cell, image, final-msg, cancel and finish
			// keys.
			LayoutsParser.UpdateIn
				(
					new Dictionary<String, StringBuilder> 
						{
							{"cell", new StringBuilder("")},
							{"image", new StringBuilder("")},
							{"final-msg", new StringBuilder("")},
							{"cancel", new StringBuilder("")},
							{"finish", new StringBuilder("")}
						}
				);

			WebPanelIconGeneratorService.AssociateIcon(this, LayoutsParser.FormDesignerPart, layoutPart, "Icon");

			LayoutsParser.FormDesignerPart.Rename(basicLayoutName);

			// The layout part is appended with the wizard layout object before the parsed part is
			// appended with the parser's layout model. The layout part's active layout is then
			// taken from the parsed part.
			AppendNodeToParent(layoutPart, WizardMainLayoutObject);
			Session session = new Session();
			session.Populate (LayoutsParser.FormDesignerPart);

			AppendNodeToParent(LayoutsParser.FormDesignerPart, LayoutsParser.LayoutModel);
			layoutPart.ActiveLayout = LayoutsParser.FormDesignerPart.ActiveLayout;

			return (this);
		}

		// Asks for confirmation with No as the default button, and any answer other than Yes
		// cancels and leaves the node intact. On Yes, the node's methods are deleted first and
		// then the layout nodes of its part.
		public override bool BeforeDelete()
		{
			if (MessageBox.Show(String.Format("{0}{1}{1}{2}", Messages.AskDeleteNode(base.DescriptiveName, this.KBParent.FullName), Environment.NewLine, Messages.DataNodeDeleteLayout), "GeneXus", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
				return (false);

			this.DeleteMethods();

			this.Part.UDM().DeleteNodesByType(LayoutNode.LayoutNodeType);

			return (true);
		}

		// Sets the default for the Steps element only: when no default is defined, it selects the
		// first step's internal name. With no steps, or for any other element, the attribute comes
		// back unchanged. FStepsNodeList must be non-null when the Steps element is reached.
		public override UDMNodeAttribute SetDefaultValue(XmlNode node, UDMNodeAttribute attr)
		{
			if (attr.DefaultValue == null)
			{
				if (node.Name == KBWPDSettingsManager.Instance.Steps)
				{
					if (FStepsNodeList.Count > 0)
					{
						attr.Value = ((WizardStepNode)FStepsNodeList[0]).InternalName;
					}
				}
			}

			return (attr);
		}

		// Does nothing for WebPanel generators. Otherwise it selects the node's KB object and, if
		// the NewForm command is enabled, runs it synchronously and then executes a fixed command
		// key. GetCommands uses the same guard when offering NewForm.
		public void DoNow()
		{
			if (WebFormGenerator != WebFormGenerators_Enum.WebPanel)
			{
				SelectionService.Select(this.KBObject, SelectionTypes.Selected);
				ICommandService commandService = (ICommandService)Services.Providers.GetService<ICommandService>();
				if (commandService.IsEnabled(this, KBPackageCommands.NewForm))
				{
					commandService.RunSync(this, KBPackageCommands.NewForm);
					this.ExecuteCommand(new CommandKey(new Guid("AE1E7D8E-709A-484B-9B37-A167FA699A97"), 140, 0));
				}
			}
		}

		// Unlike OnAfterImport, the parts here are filtered by a non-empty ActiveLayout rather
		// than a UI location, and only the layout object is refreshed. The child lists, title flag
		// and pattern link key are not reassigned. When no matching layout is found, the layout
		// object becomes null without an exception.
		public override void AfterClone(AbstractNode original)
		{
			base.AfterClone(original);

			List<FormDesignerPart> parts = new List<FormDesignerPart>();
			foreach (FormDesignerPart part in ParseSource.FindParts<FormDesignerPart>())
			{
				if (part.ActiveLayout != Guid.Empty)
					parts.Add(part);
			}

			WizardMainLayoutObject = GetLayoutFromParts(parts);
		}

		// Offers the NewForm command for every generator except WebPanel, matching the guard in
		// DoNow.
		public List<string> GetCommands()
		{
			List<string> commandList = new List<string>();

			if (this.WebFormGenerator != WebFormGenerators_Enum.WebPanel)
			{
				commandList.Add(KBPackageCommands.NewForm.ToString());
			}

			return commandList;
		}

		/// <summary>
		/// Obtain the advanced properties for the selected XmlNode
		/// </summary>
		/// <param name="node">XmlNode</param>
		/// <param name="list">List of Advanced Properties</param>
		public override void GetAdvancedPropertyColumns(XmlNode node, ref List<string> list)
		{
			if (node != null)
			{
				XmlNode parentNode = node.ParentNode;
				if (parentNode != null)
				{
					if (node.Name == KBWPDSettingsManager.Instance.Steps)
					{
						list.Add(KBWPDSettingsManager.Instance.CheckConditionTitle);
						list.Add(KBWPDSettingsManager.Instance.UCTemplateTitle);
						list.Add(KBWPDSettingsManager.Instance.CellWidthTitle);
					}
					else
						if (parentNode.Name == KBWPDSettingsManager.Instance.Steps
							|| node.Name == KBWPDSettingsManager.Instance.StepConditional
							|| node.Name == KBWPDSettingsManager.Instance.CellWidth)
						{
							list.Add(KBWPDSettingsManager.Instance.ConditionTitle);
							list.Add(KBWPDSettingsManager.Instance.UCTemplateTitle);
							list.Add(KBWPDSettingsManager.Instance.MethodTitle);
						}
				}
			}
		}

		public bool HasSmoothUX()
		{
			return ((WebFormNode)ParentNode).HasSmoothUX();
		}
		// Hides the Orientation property when the parent form uses smooth UX; every other property
		// is visible.
		public bool IsVisibleProperty(string objectName, string propertyName)
		{
			switch (propertyName)
			{
				case "Orientation":
					return (!this.HasSmoothUX());
				default:
					return (true);
			}
		}
		[NodeGetDefaultValueImpl(AdditionalType = typeof(Messages))]
		[PropertyDescriptorValueGetterImpl(DisplayName = "StepsOrientation", PropertyTypeID = "StepsOrientation", AdditionalType = typeof(Messages))]
		private StepOrientationEnum StepsOrientation
		{
			get
			{
				// When the StepConditional element is absent or its text does not parse, TryParse
				// sets the out value to default, so the getter returns the enum's zero value.
				StepOrientationEnum wizardOrientation;
				Enum.TryParse(XmlElement[KBWPDSettingsManager.Instance.StepConditional]?.InnerText, out wizardOrientation);
				return wizardOrientation;
			}
			set
			{
				// Both branches store the chosen value. The element must already exist, or the
				// indexer returns null.
				if (value.ToString() != KBWPDSettingsManager.Instance.StepSmoothUX && value.ToString() != KBWPDSettingsManager.Instance.StepSmoothUXWw)
				{
					XmlElement[KBWPDSettingsManager.Instance.StepConditional].InnerText = value.ToString();
				}
				else
				{
					XmlElement[KBWPDSettingsManager.Instance.StepConditional].InnerText = value.ToString();
				}
			}
		}

		// Searches all given parts for a basic layout whose name equals the wizard layout name
		// configured for the generator: web, web panel, or phones for any other generator. It
		// returns the part that owns that layout. SingleOrDefault yields null when nothing matches
		// and throws InvalidOperationException when more than one layout matches across the parts.
		private FormDesignerPart GetLayoutFromParts(IEnumerable<FormDesignerPart> parts)
		{
			BasicLayout layout;

			switch (this.WebFormGenerator)
			{
				case WebFormGenerators_Enum.WorkWithWeb:
				case WebFormGenerators_Enum.WebForm:
					layout = parts.SelectMany(p => p.FindLayouts<WebFormBasicLayout>(p.RootElement).Where(ly => ly.Name.Value == KBWPDSettingsManager.Instance.LayoutNameWizardWeb))
										.Cast<WebFormBasicLayout>().SingleOrDefault();
					break;

				case WebFormGenerators_Enum.WebPanel:
					layout = parts.SelectMany(p => p.FindLayouts<WebPanelBasicLayout>(p.RootElement).Where(ly => ly.Name.Value == KBWPDSettingsManager.Instance.LayoutNameWizardWebPanel))
										.Cast<WebPanelBasicLayout>().SingleOrDefault();
					break;
				default:
					layout = parts.SelectMany(p => p.FindLayouts<NavigableFormBasicLayout>(p.RootElement).Where(ly => ly.Name.Value == KBWPDSettingsManager.Instance.LayoutNameWizardPhones))
										.Cast<NavigableFormBasicLayout>().SingleOrDefault();
					break;
			}

			return ((FormDesignerPart)layout?.Parent);
		}

	}
}
