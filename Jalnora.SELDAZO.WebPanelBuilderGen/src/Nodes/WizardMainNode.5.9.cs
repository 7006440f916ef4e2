/*
 * Defines the design-time wizard node for a web panel builder. Its class attributes declare the
 * controls, variables and methods tied to each wizard instance. This part also supplies the node's
 * context-menu commands and a set of static helpers that take and return plain object values. Each
 * helper casts its arguments, then forwards them to the card-component code generator, reads one
 * property from a KB object, source part, method code, layout object or node, or runs
 * Regex.Replace. GetCommands is an iterator, so the node state it checks is read only when a
 * caller enumerates the result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Framework.Commands;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Framework.Commands;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.Attributes;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Architecture.UI.Framework;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Expressions;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Expressions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Controls;
using Jalnora.SELDAZO.ObjectDesigner.Dialogs;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using LanviRa.Resources;
using Jalnora.Common;
using Jalnora.Common.Collections;
using Jalnora.Common.Properties;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Model;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.Common.Log;
using System.Drawing;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each definition's last string is a name pattern in which {InternalName} is replaced per
    // node. For example, with InternalName Wizard1, the Next control becomes Next_Wizard1 and the
    // Next event becomes 'Next(Wizard1)'. GlobalWizardNext and U_GlobalWizardNext have no
    // placeholder, so every wizard on a form maps to the same GlobalEvents.SELDAZO_WizardNext and
    // 'U_WizardNext' names. The five Visible methods all get U_-prefixed names, and the rest are
    // Internal. Two controls are declared as tables and the remaining controls as plain controls.
    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
    [ControlDef("Icon", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "Icon_{InternalName}", true)]
    [MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "TextBlock_Title_{InternalName}.Click", true)]
    [MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "CollapsibleImage_{InternalName}.Click", true)]
    [ControlDef("CollapsibleImageContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "CollapsibleImageContainer_{InternalName}", true)]
    [ControlDef("CollapsibleImage", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "CollapsibleImage_{InternalName}", true)]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.Internal, "IncreaseStep_{InternalName}", true)]
    [ControlDef("TitleContainerTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "TitleContainerTable_{InternalName}", true)]
    [ControlDef("TitleCell", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "TitleCell_Title_{InternalName}", true)]
    [ControlDef("Previous", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "Previous_{InternalName}", true)]
    [ControlDef("Finish", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "Finish_{InternalName}", true)]
    [ControlDef("WizardStepComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "StepComponent_{InternalName}", true)]
    [ControlDef("Description", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "Description_{InternalName}", true)]
    [ControlDef("Cancel", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "Cancel_{InternalName}", true)]
    [ControlDef("Next", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "Next_{InternalName}", true)]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.Internal, "WizardSDT_{InternalName}", true)]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.Internal, "IsValid_{InternalName}", true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Internal, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.Internal, "TableMainWizard_{InternalName}", true)]
    [VariableDef("WizardStep", VariableVisibilityType_Enum.Internal, "WizardStep_{InternalName}", true)]
    [VariableDef("StepNumber", VariableVisibilityType_Enum.Internal, "StepNumber_{InternalName}", true)]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.Internal, "Index_{InternalName}", true)]
    [VariableDef("Step", VariableVisibilityType_Enum.Internal, "Step_{InternalName}", true)]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Internal, "IsWizardStepAvailable_{InternalName}", true)]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.Internal, "IsFinish_{InternalName}", true)]
    [ControlDef("TitleTextblock", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "TextBlock_Title_{InternalName}", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Internal, "WizardData_{InternalName}", true)]
    [VariableDef("Steps", VariableVisibilityType_Enum.Internal, "Steps_{InternalName}", true)]
    [ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "SELDAZOWizardStepsUC_{InternalName}", true)]
    [MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'Finish({InternalName})'", true)]
    [MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'Previous({InternalName})'", true)]
    [MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'Next({InternalName})'", true)]
    [MethodDef("DoNext", MethodType_Enum.Form, MethodVisibilityType_Enum.Internal, "'DoNext({InternalName})'", true)]
    [MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'Cancel({InternalName})'", true)]
    [MethodDef("DoPrevious", MethodType_Enum.Form, MethodVisibilityType_Enum.Internal, "'DoPrevious({InternalName})'", true)]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.Form, MethodVisibilityType_Enum.Visible, "'U_InitializeWizardSDT({InternalName})'", true)]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Form, MethodVisibilityType_Enum.Visible, "'U_BeforeComplete({InternalName})'", true)]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.Form, MethodVisibilityType_Enum.Internal, "'LoadConditionalStepController({InternalName})'", true)]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.Form, MethodVisibilityType_Enum.Visible, "'U_AfterComplete({InternalName})'", true)]
    [MethodDef("LoadStep", MethodType_Enum.Form, MethodVisibilityType_Enum.Internal, "'LoadStep({InternalName})'", true)]
    [MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "GlobalEvents.SELDAZO_WizardNext", true)]
    [MethodDef("ToggleSubroutine", MethodType_Enum.Form, MethodVisibilityType_Enum.Internal, "'ToggleCollapsibleSection({InternalName})'", true)]
    [MethodDef("UserLoadStep", MethodType_Enum.Form, MethodVisibilityType_Enum.Visible, "'U_LoadStep({InternalName})'", true)]
    [MethodDef("GoToStep", MethodType_Enum.Form, MethodVisibilityType_Enum.Internal, "'GoToStep({InternalName})'", true)]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.Form, MethodVisibilityType_Enum.Visible, "'U_WizardNext'", true)]
    public partial class WizardMainNode : BaseDesignerNode, IVariablesGenerator, IMethodsGenerator, IGetCommands, INodeIsVisibleProperty, IAbstractWebFormGenerator, INodeGetDefaultValue, IDynamicMethodsGenerator, ICardComponent
    {
        // Builds the command list lazily, in a fixed order: step creation first, then the optional
        // panel and SDT openers, then the attribute-source commands. Conditions are checked during
        // enumeration, so a second enumeration after the node changes can yield a different set.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Step creation has no condition and is always the first command offered.
            yield return new CommandCreateWizardStep();

            // This is offered only while an after-complete panel is assigned; with none, the
            // command is skipped rather than shown disabled.
            if (AfterCompletePanel != null)
                yield return new CommandOpenAfterCompletePanel();

            // Likewise, the SDT opener appears only when an SDT is set.
            if (SDT != null)
                yield return new CommandOpenWizardSDT();

            // Only the first AttributesNode child found by type matters here; its mere presence
            // decides the branch below.
            AttributesNode attributesNode = GetChildByType<AttributesNode>();
            // The three attribute-source commands are offered only when the node has no attributes
            // child yet. Once one exists, none of them is listed, so attributes cannot be added
            // from a second source through these commands.
            if (attributesNode == null)
            {
                yield return new CommandAddAttributesFromTransaction();

                yield return new CommandAddAttributesFromDataProvider();

                yield return new CommandAddAttributesFromSDT();
            }
        }
        // NoInlining keeps each of these helpers a separate method at runtime. Arguments arrive as
        // object, and a wrong type makes the cast throw InvalidCastException before any work is
        // done.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object InvokeGenerateToggleSubroutineCode(object a, object b)
        {
            // Argument a must implement ICardComponent and b must be a FormDesignerPart; the
            // helper's return value is passed back unchanged as object.
            return CardComponentGeneratorHelper.GenerateToggleSubroutineCode((ICardComponent)a, (FormDesignerPart)b);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object InvokeGenerateTitleClickEvent(object a, object b)
        {
            // Same casting contract as the toggle-subroutine helper, but it produces the title
            // click event instead.
            return CardComponentGeneratorHelper.GenerateTitleClickEvent((ICardComponent)a, (FormDesignerPart)b);
        }
        // A null argument casts successfully and then fails with NullReferenceException at the
        // property read, which holds for every getter below.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetObjectParts(object a)
        {
            // Returns the object's Parts as object, so callers must cast it back to use it.
            return ((KBObject)a).Parts;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSourcePartSource(object a)
        {
            // Reads Source from a SourcePart. Callers passing a MethodCode must use
            // GetMethodCodeSource, because the cast here is to SourcePart only.
            return ((SourcePart)a).Source;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetMethodCodeSource(object a)
        {
            // Counterpart of GetSourcePartSource for MethodCode instances.
            return ((MethodCode)a).Source;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetResponsiveLayoutObject(object a)
        {
            // Argument a must be a WebFormNode; its ResponsiveLayoutObject is returned as object.
            return ((WebFormNode)a).ResponsiveLayoutObject;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetNodeModel(object a)
        {
            // Accepts any BaseDesignerNode, including this node type, and returns its Model.
            return ((BaseDesignerNode)a).Model;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetWebPanelDesignerGridLayout(object a)
        {
            // Often chained with GetResponsiveLayoutObject: that getter's result is a suitable
            // argument here when it is a LayoutObject.
            return ((LayoutObject)a).WebPanelDesignerGridLayout;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object RegexReplace(object a, object b, object c)
        {
            // a is the input string, b the pattern and c a MatchEvaluator that computes each
            // replacement. Regex.Replace throws ArgumentNullException for a null input, pattern or
            // evaluator, and ArgumentException for an invalid pattern.
            return Regex.Replace((string)a, (string)b, (MatchEvaluator)c);
        }
    }
}
