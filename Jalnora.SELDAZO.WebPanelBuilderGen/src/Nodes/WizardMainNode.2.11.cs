/*
 * Declares the designer node for a wizard. Its class attributes register an icon and the controls,
 * variables, events and subroutines the node adds to the generated web panel. Each of these has a
 * name template in which {InternalName} is substituted, so two wizards on one panel get distinct
 * names. GetCommands picks the designer commands to offer from the node's current references and
 * children. The remaining static members take untyped arguments, cast them to the expected types
 * and forward to a single property, helper or library call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;
using Artech.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Categories;
using Artech.Architecture.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.IObjectDesigner;
using Artech.Genexus.Common.Types;
using Artech.Packages.Genexus.Objects;
using Artech.Genexus.Common.Entities;
using Artech.Common.Diagnostics;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Utils;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;

#pragma warning disable CS0618

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Registers the node as WizardMain with its icon resource, hides the internal name in the
	// designer and describes it as Wizard; every template below embeds {InternalName}, so renaming
	// the node renames all generated members together.
	[NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.VISIBLE, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.VISIBLE, "TableMainWizard_{InternalName}", true)]
	[ControlDef("Icon", ControlType_Enum.Control, ControlVisibilityType_Enum.VISIBLE, "Icon_{InternalName}", true)]
	[ControlDef("CollapsibleImageContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.VISIBLE, "CollapsibleImageContainer_{InternalName}", true)]
	[ControlDef("CollapsibleImage", ControlType_Enum.Control, ControlVisibilityType_Enum.VISIBLE, "CollapsibleImage_{InternalName}", true)]
	[MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.PRIVATE, "CollapsibleImage_{InternalName}.Click", true)]
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.PRIVATE, "IncreaseStep_{InternalName}", true)]
	[MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.PRIVATE, "TextBlock_Title_{InternalName}.Click", true)]
	[ControlDef("TitleCell", ControlType_Enum.Control, ControlVisibilityType_Enum.VISIBLE, "TitleCell_Title_{InternalName}", true)]
	[ControlDef("TitleContainerTable", ControlType_Enum.Control, ControlVisibilityType_Enum.VISIBLE, "TitleContainerTable_{InternalName}", true)]
	[ControlDef("Previous", ControlType_Enum.Control, ControlVisibilityType_Enum.VISIBLE, "Previous_{InternalName}", true)]
	[ControlDef("Finish", ControlType_Enum.Control, ControlVisibilityType_Enum.VISIBLE, "Finish_{InternalName}", true)]
	[ControlDef("WizardStepComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.VISIBLE, "StepComponent_{InternalName}", true)]
	[ControlDef("Description", ControlType_Enum.Control, ControlVisibilityType_Enum.VISIBLE, "Description_{InternalName}", true)]
	[ControlDef("Cancel", ControlType_Enum.Control, ControlVisibilityType_Enum.VISIBLE, "Cancel_{InternalName}", true)]
	[ControlDef("Next", ControlType_Enum.Control, ControlVisibilityType_Enum.VISIBLE, "Next_{InternalName}", true)]
	[VariableDef("WizardSDT", VariableVisibilityType_Enum.PRIVATE, "WizardSDT_{InternalName}", true)]
	[VariableDef("IsValidWizard", VariableVisibilityType_Enum.PRIVATE, "IsValid_{InternalName}", true)]
	[VariableDef("WizardStep", VariableVisibilityType_Enum.PRIVATE, "WizardStep_{InternalName}", true)]
	[VariableDef("StepNumber", VariableVisibilityType_Enum.PRIVATE, "StepNumber_{InternalName}", true)]
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.PRIVATE, "Index_{InternalName}", true)]
	[VariableDef("Step", VariableVisibilityType_Enum.PRIVATE, "Step_{InternalName}", true)]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.PRIVATE, "IsWizardStepAvailable_{InternalName}", true)]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.PRIVATE, "IsFinish_{InternalName}", true)]
	[ControlDef("TitleTextblock", ControlType_Enum.Control, ControlVisibilityType_Enum.VISIBLE, "TextBlock_Title_{InternalName}", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.PRIVATE, "WizardData_{InternalName}", true)]
	[VariableDef("Steps", VariableVisibilityType_Enum.PRIVATE, "Steps_{InternalName}", true)]
	[ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.Control, ControlVisibilityType_Enum.VISIBLE, "SELDAZOWizardStepsUC_{InternalName}", true)]
	[MethodDef("UserLoadStep", MethodType_Enum.ServerSubroutine, MethodVisibilityType_Enum.PUBLIC, "'U_LoadStep({InternalName})'", true)]
	[MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.PRIVATE, "GlobalEvents.SELDAZO_WizardNext", true)]
	[MethodDef("LoadStep", MethodType_Enum.ServerSubroutine, MethodVisibilityType_Enum.PRIVATE, "'LoadStep({InternalName})'", true)]
	[MethodDef("ToggleSubroutine", MethodType_Enum.ServerSubroutine, MethodVisibilityType_Enum.PRIVATE, "'ToggleCollapsibleSection({InternalName})'", true)]
	[MethodDef("U_GlobalWizardNext", MethodType_Enum.ServerSubroutine, MethodVisibilityType_Enum.PUBLIC, "'U_WizardNext'", true)]
	[MethodDef("GoToStep", MethodType_Enum.ServerSubroutine, MethodVisibilityType_Enum.PRIVATE, "'GoToStep({InternalName})'", true)]
	[MethodDef("UserAfterCompleteSub", MethodType_Enum.ServerSubroutine, MethodVisibilityType_Enum.PUBLIC, "'U_AfterComplete({InternalName})'", true)]
	[MethodDef("DoPrevious", MethodType_Enum.ServerSubroutine, MethodVisibilityType_Enum.PRIVATE, "'DoPrevious({InternalName})'", true)]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.ServerSubroutine, MethodVisibilityType_Enum.PUBLIC, "'U_BeforeComplete({InternalName})'", true)]
	[MethodDef("DoNext", MethodType_Enum.ServerSubroutine, MethodVisibilityType_Enum.PRIVATE, "'DoNext({InternalName})'", true)]
	[MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.PRIVATE, "'Cancel({InternalName})'", true)]
	[MethodDef("InitializeWizardSDT", MethodType_Enum.ServerSubroutine, MethodVisibilityType_Enum.PUBLIC, "'U_InitializeWizardSDT({InternalName})'", true)]
	[MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.PRIVATE, "'Next({InternalName})'", true)]
	[MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.PRIVATE, "'Previous({InternalName})'", true)]
	[MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.PRIVATE, "'Finish({InternalName})'", true)]
	[MethodDef("LoadConditionalStepControler", MethodType_Enum.ServerSubroutine, MethodVisibilityType_Enum.PRIVATE, "'LoadConditionalStepController({InternalName})'", true)]

	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
	{
		// Runs as an iterator, so each condition is checked when the sequence is enumerated, not
		// when GetCommands is called; enumerating twice can give different results if the node
		// changed in between.
		IEnumerable<IBaseDesignerNodeCommand> Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands.GetCommands()
		{
			// Step creation is offered unconditionally and always comes first.
			yield return new CommandCreateWizardStep();

			// The after-complete panel command appears only while that panel reference is set.
			if(AfterCompletePanel != null)
			{
				yield return new CommandOpenAfterCompletePanel();
			}

			// Opening the wizard SDT makes sense only once an SDT is assigned, so a null SDT
			// suppresses the command.
			if (SDT != null)
			{
				yield return new CommandOpenWizardSDT();
			}

			// GetChildByType returns null when the node has no AttributesNode child; as soon as
			// one exists, none of the three import commands is offered.
			if (GetChildByType<AttributesNode>() == null)
			{
				// The three import sources are yielded together in a fixed order: transaction,
				// data provider, then SDT.
				yield return new CommandAddAttributesFromTransaction();

				yield return new CommandAddAttributesFromDataProvider();

				yield return new CommandAddAttributesFromSDT();
			}
		}
		

		// Each helper from here on casts its object arguments, and a wrong runtime type throws
		// InvalidCastException; NoInlining keeps every helper as its own call frame. This one
		// passes a StringBuilder, the card component and the form part to the card helper, which
		// appends initialization code into the builder.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AppendCardInitializationCode(object a, object b, object c)
		{
			CardComponentGeneratorHelper.AppendInitializationCode((StringBuilder)a, (ICardComponent)b, (FormDesignerPart)c);
		}

		// A null step passes the cast but throws NullReferenceException on the Title read; the
		// title comes back boxed as object.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetStepTitle(object a)
		{
			return ((WizardStepNode) a).Title;
		}

		// A null argument casts to a null string and is handed to StringHelper.DelimitText as is.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object DelimitText(object a)
		{
			return StringHelper.DelimitText((string) a);
		}

		// string.Concat treats null parts as empty, so ("a", null, "b", "c") yields "abc".
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ConcatFour(object a, object b, object c, object d)
		{
			return string.Concat((string) a, (string) b, (string) c, (string) d);
		}

		// Null elements count as empty, so ["x", null, "y"] gives "xy"; a null array makes
		// string.Concat throw ArgumentNullException.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ConcatAll(object a)
		{
			return string.Concat((string[]) a);
		}

		// Reads the step's WebComponent reference without checking it, so the caller must handle a
		// step that has none.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetStepWebComponent(object a)
		{
			return ((WizardStepNode) a).WebComponent;
		}

		// Returns the knowledge-base object's qualified name, boxed as object.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetQualifiedName(object a)
		{
			return ((KBObject) a).QualifiedName;
		}

		// The first argument is the composite format and the other three fill {0} to {2}; for
		// example ("{0}.{1}({2})", "A", "B", "C") gives "A.B(C)". A {3} placeholder throws
		// FormatException, and a null format throws ArgumentNullException.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object FormatThree(object a, object b, object c, object d)
		{
			return string.Format((string) a, b, c, d);
		}

		// The WebFormNode writes the wizard SDT load code straight into the given builder, so what
		// it writes depends on where the builder currently stands.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AppendWizardSdtLoad(object a, object b)
		{
			((WebFormNode) a).AppendWizardSDTLoad((StringBuilder) b);
		}

		// Appends code that refreshes grids related to the wizard, using the same builder-append
		// pattern as the SDT load helper.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AppendRelatedGridRefresh(object a, object b)
		{
			((WebFormNode) a).AppendRelatedGridRefreshInWizard((StringBuilder) b);
		}

		// Returns the step's HasCondition flag as a plain bool, so the caller gets no boxed value
		// to unwrap.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool StepHasCondition(object a)
		{
			return ((WizardStepNode) a).HasCondition;
		}

		// The step's check-condition mode comes back as the typed enum, which lets callers switch
		// on it directly.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static WizardStepNode.StepCheckConditionEnum GetStepCheckCondition(object a)
		{
			return ((WizardStepNode) a).CheckCondition;
		}

		// Resolves an event name on any designer node from a method id string.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetNodeEventNameFromId(object a, object b)
		{
			return ((BaseDesignerNode) a).GetEventNameFromId((string) b);
		}

		// Reads InternalId from a MethodDefAttribute like those declared on this class, such as
		// the key in the first argument of each MethodDef.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetMethodInternalId(object a)
		{
			return ((MethodDefAttribute) a).InternalId;
		}

		// Returns whatever the card helper generates for the toggle subroutine of the given card
		// component and form part.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GenerateCardToggleSubroutineCode(object a, object b)
		{
			return CardComponentGeneratorHelper.GenerateToggleSubroutineCode((ICardComponent) a, (FormDesignerPart) b);
		}

		// Returns the card helper's generated title click event for the component and form part.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GenerateCardTitleClickEvent(object a, object b)
		{
			return CardComponentGeneratorHelper.GenerateTitleClickEvent((ICardComponent) a, (FormDesignerPart) b);
		}

		// Exposes the parts collection of a knowledge-base object, so callers can then reach a
		// SourcePart through GetSourcePartSource.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetObjectParts(object a)
		{
			return ((KBObject) a).Parts;
		}

		// Reads the source text of a SourcePart.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetSourcePartSource(object a)
		{
			return ((SourcePart) a).Source;
		}

		// Reads the source of a MethodCode.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetMethodCodeSource(object a)
		{
			return ((MethodCode) a).Source;
		}

		// Together with GetWebPanelDesignerGridLayout, this reaches the form's grid layout in two
		// casts: WebFormNode to LayoutObject, then LayoutObject to grid layout.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetResponsiveLayoutObject(object a)
		{
			return ((WebFormNode) a).ResponsiveLayoutObject;
		}

		// Returns the model the designer node belongs to.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetNodeModel(object a)
		{
			return ((BaseDesignerNode) a).Model;
		}

		// Takes the LayoutObject produced by GetResponsiveLayoutObject and returns its
		// WebPanelDesignerGridLayout.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetWebPanelDesignerGridLayout(object a)
		{
			return ((LayoutObject) a).WebPanelDesignerGridLayout;
		}

		// The second argument is the pattern, and the evaluator is called once per match, with its
		// return value replacing that match; for example, pattern "\d" on "a1b2" with an evaluator
		// returning "#" gives "a#b#". Null input, pattern or evaluator throws
		// ArgumentNullException.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object RegexReplace(object a, object b, object c)
		{
			return Regex.Replace((string) a, (string) b, (MatchEvaluator) c);
		}
	}
}
