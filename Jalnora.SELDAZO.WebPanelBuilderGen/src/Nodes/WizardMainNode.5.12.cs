/*
 * Generates the text of the wizard's event and subroutine bodies for a web panel designer node,
 * and tells the designer which commands, variables and dynamic sections the node contributes.
 * GetMethods registers MethodCode entries whose delegates build most bodies only when they are
 * asked for. The conditional-step controller and the U_GlobalWizardNext body are instead built at
 * once and captured. The generated bodies share variables named by suffixing InternalName (Step_,
 * WizardStep_, StepNumber_, IsValid_, Index_), and the name read from the
 * LoadConditionalStepControler method definition links the navigation code to the controller sub.
 * The loading and saving code moves values between panel variables and the WizardData and
 * WizardDataSDT structures, with separate paths for collections, object attributes and plain
 * values.
 */
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.WizardGen;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using System.Drawing;
using System.ComponentModel;
using Jalnora.SELDAZO.Common.ComponentModel;
using Artech.Udm.Framework;
using System.Text.RegularExpressions;
using GxClasses.Helpers;
using Artech.Genexus.Common.Parts;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{

    // Each MethodDef, ControlDef and VariableDef attribute declares a slot by internal id, with a
    // name pattern that contains {InternalName}. The code below builds the same names by appending
    // InternalName by hand, for example "Step_" + InternalName, so a pattern and its concatenation
    // must be changed together. Note that some internal ids differ from their produced names:
    // IsValidWizard maps to IsValid_{InternalName}, AuxIndex to Index_{InternalName} and IsFinish
    // stays IsFinish_{InternalName}. A node named W1 therefore gets Step_W1 and Index_W1.
    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main",
    typeof(LanviRa.Resources.Icons),
    InternalNameVisible = false, InternalNameDescription = "Wizard")]

    [MethodDefAttribute("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Always, "TextBlock_Title_{InternalName}.Click", true)]
    [ControlDef("TitleTextblock", ControlType_Enum.Text, ControlVisibilityType_Enum.Always, "TextBlock_Title_{InternalName}", true)]
    [MethodDefAttribute("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Always, "CollapsibleImage_{InternalName}.Click", true)]

    [MethodDefAttribute("GoToStep", MethodType_Enum.SubRT, MethodVisibilityType_Enum.Always, "'GoToStep({InternalName})'", true)]
    [MethodDefAttribute("UserAfterCompleteSub", MethodType_Enum.SubRT, MethodVisibilityType_Enum.UserControlled, "'U_AfterComplete({InternalName})'", true)]
    [MethodDefAttribute("ToggleSubroutine", MethodType_Enum.SubRT, MethodVisibilityType_Enum.Always, "'ToggleCollapsibleSection({InternalName})'", true)]

    [MethodDefAttribute("LoadStep", MethodType_Enum.SubRT, MethodVisibilityType_Enum.Always, "'LoadStep({InternalName})'", true)]
    [MethodDefAttribute("UserLoadStep", MethodType_Enum.SubRT, MethodVisibilityType_Enum.UserControlled, "'U_LoadStep({InternalName})'", true)]
    [MethodDefAttribute("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Always, "GlobalEvents.K2B_WizardNext", true)]
    [MethodDefAttribute("InitializeWizardSDT", MethodType_Enum.SubRT, MethodVisibilityType_Enum.UserControlled, "'U_InitializeWizardSDT({InternalName})'", true)]
    [MethodDefAttribute("LoadConditionalStepControler", MethodType_Enum.SubRT, MethodVisibilityType_Enum.Always, "'LoadConditionalStepController({InternalName})'", true)]
    [MethodDefAttribute("U_GlobalWizardNext", MethodType_Enum.SubRT, MethodVisibilityType_Enum.UserControlled, "'U_WizardNext'", true)]
    [MethodDefAttribute("UserBeforeCompleteWizard", MethodType_Enum.SubRT, MethodVisibilityType_Enum.UserControlled, "'U_BeforeComplete({InternalName})'", true)]

    [MethodDefAttribute("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Always, "'Finish({InternalName})'", true)]
    [MethodDefAttribute("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Always, "'Cancel({InternalName})'", true)]
    [MethodDefAttribute("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Always, "'Previous({InternalName})'", true)]
    [MethodDefAttribute("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Always, "'Next({InternalName})'", true)]
    [MethodDefAttribute("DoNext", MethodType_Enum.SubRT, MethodVisibilityType_Enum.Always, "'DoNext({InternalName})'", true)]
    [MethodDefAttribute("DoPrevious", MethodType_Enum.SubRT, MethodVisibilityType_Enum.Always, "'DoPrevious({InternalName})'", true)]

    [VariableDef("Steps", VariableVisibilityType_Enum.Never, "Steps_{InternalName}", true)]
    [VariableDef("Step", VariableVisibilityType_Enum.Never, "Step_{InternalName}", true)]
    [VariableDef("WizardStep", VariableVisibilityType_Enum.Never, "WizardStep_{InternalName}", true)]
    [VariableDef("StepNumber", VariableVisibilityType_Enum.Never, "StepNumber_{InternalName}", true)]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.Never, "WizardSDT_{InternalName}", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Never, "WizardData_{InternalName}", true)]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Never, "IsWizardStepAvailable_{InternalName}", true)]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.Never, "IncreaseStep_{InternalName}", true)]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.Never, "IsValid_{InternalName}", true)]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.Never, "IsFinish_{InternalName}", true)]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.Never, "Index_{InternalName}", true)]


    [ControlDef("TitleCell", ControlType_Enum.Text, ControlVisibilityType_Enum.Always, "TitleCell_Title_{InternalName}", true)]
    [ControlDef("TitleContainerTable", ControlType_Enum.Text, ControlVisibilityType_Enum.Always, "TitleContainerTable_{InternalName}", true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [ControlDef("TableMainWizard", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "TableMainWizard_{InternalName}", true)]
    [ControlDef("CollapsibleImageContainer", ControlType_Enum.Text, ControlVisibilityType_Enum.Always, "CollapsibleImageContainer_{InternalName}", true)]
    [ControlDef("CollapsibleImage", ControlType_Enum.Text, ControlVisibilityType_Enum.Always, "CollapsibleImage_{InternalName}", true)]
    [ControlDef("K2BWizardStepsUC", ControlType_Enum.Text, ControlVisibilityType_Enum.Always, "K2BWizardStepsUC_{InternalName}", true)]
    [ControlDef("WizardStepComponent", ControlType_Enum.Text, ControlVisibilityType_Enum.Always, "StepComponent_{InternalName}", true)]
    [ControlDef("Description", ControlType_Enum.Text, ControlVisibilityType_Enum.Always, "Description_{InternalName}", true)]
    [ControlDef("Previous", ControlType_Enum.Text, ControlVisibilityType_Enum.Always, "Previous_{InternalName}", true)]
    [ControlDef("Next", ControlType_Enum.Text, ControlVisibilityType_Enum.Always, "Next_{InternalName}", true)]
    [ControlDef("Cancel", ControlType_Enum.Text, ControlVisibilityType_Enum.Always, "Cancel_{InternalName}", true)]
    [ControlDef("Finish", ControlType_Enum.Text, ControlVisibilityType_Enum.Always, "Finish_{InternalName}", true)]
    [ControlDef("Icon", ControlType_Enum.Text, ControlVisibilityType_Enum.Always, "Icon_{InternalName}", true)]
    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
    {
        // Designer commands are produced lazily, so each enumeration checks the node's current
        // state again. Creating a wizard step is offered first and unconditionally; the other
        // commands depend on which related objects or children exist at that moment.
        public IEnumerable<IBaseDesignerNodeCommand> Commands
        {
            get
            {
                yield return new CommandCreateWizardStep();
                if (this.AfterCompletePanel != null)
                {
                    yield return new CommandOpenAfterCompletePanel();
                }
                if (this.SDT != null)
                {
                    yield return new CommandOpenWizardSDT();
                }
                // The three attribute-import commands are offered only while the node has no
                // AttributesNode child, so they disappear from the list as soon as one has been
                // added.
                if (this.GetChildByType<AttributesNode>() == null)
                {
                    yield return new CommandAddAttributesFromTransaction();
                    yield return new CommandAddAttributesFromDataProvider();
                    yield return new CommandAddAttributesFromSDT();
                }
            }
        }


        #region IAbstractWebFormGenerator Members

        // Web form generation adds only this node's ResponsiveLayoutObject to the reference list,
        // through WebFormNode.AddReference; nothing is written to the tree element.
        void IAbstractWebFormGenerator.Generate(ItemTreeWebElement treeWebElement, List<IKBObject> reference)
        {
            WebFormNode.AddReference(reference, this.ResponsiveLayoutObject);
        }

        #endregion

        #region IVariablesGenerator Members

        // A lazy iterator over every WebFormNode child of the model that has a layout object with
        // non-empty grid XML. It rewrites condition-helper text in a copy of that XML through a
        // chain of regex replacements. If the result still contains BUSCONDITION_SIGN, it yields
        // int FormVariables for the web form. Variables are yielded per web form, so two
        // qualifying forms each produce their own set.
        IEnumerable<FormVariable> IVariablesGenerator.GetVariables()
        {
            // string.Join places the whitespace pattern between the pieces. The result is optional
            // blanks, a capture, blanks, the condition sign, blanks and a second capture, so the
            // sign is found with or without spacing around it.
            string strPatternConditionMethod = string.Join("[ \\t]*", "", "(.*)", "", WebComponentConstants.BUSCONDITION_SIGN, "(.*)");
            // The joined pattern is wrapped into one that matches a quoted value. The value may
            // begin with "&" and whitespace, followed by the K2BControlConditionHelper
            // alternative, a rest of call, and an escaped quoted argument that holds the sign
            // pattern.
            strPatternConditionMethod = @"""&?[ \t]*(K2BControlConditionHelper|_$)(.*),\""(" + strPatternConditionMethod + @".*)\""";

            var webFormChilds = this.Model.GetChildren<WebFormNode>();
            foreach (var webFormChild in webFormChilds)
            {
                WebFormNode webFormNode = webFormChild as WebFormNode;
                if (webFormNode.ResponsiveLayoutObject != null)
                {
                    string gridXmlCode = webFormNode.ResponsiveLayoutObject.WebPanelDesignerGridLayout;
                    if (!string.IsNullOrEmpty(gridXmlCode))
                    {
                        // Every match of the quoted condition pattern is replaced by an empty
                        // string. Only the copy is edited; gridXmlCode itself stays intact and is
                        // parsed again further down.
                        string conditionMethodReplaced = Regex.Replace(gridXmlCode, strPatternConditionMethod, delegate (Match match)
                        {
                            return string.Empty;
                        });

                        // Here string.Join takes its first argument as the separator placed
                        // between the remaining pieces. Before insertion the sign has its dots
                        // removed and its parentheses escaped, so it is matched literally in these
                        // two patterns.
                        string strPatternConditionMethodCall = string.Join(@"(((K2BControlConditionHelper|_)\.Is[A-Z0-9]*)\()(.*)(, *{0}", @"""", WebComponentConstants.BUSCONDITION_SIGN.Replace(".", "").Replace("(", "\\(").Replace(")", "\\)"), @""",)");
                        string gridPattern = string.Join(@"{0}", @"<Variable Name=""", WebComponentConstants.BUSCONDITION_SIGN.Replace(".", "").Replace("(", "\\(").Replace(")", "\\)"), @""" Condition=""") + @"={0}<Condition ";

                        conditionMethodReplaced = Regex.Replace(conditionMethodReplaced, strPatternConditionMethodCall, delegate (Match match)
                        {
                            // Each call match is rebuilt from capture group 2 and capture group 6
                            // followed by an opening parenthesis; the other groups and the sign
                            // argument are dropped from the text.
                            string newString = string.Format("{0}{1}(", match.Groups[2].Value, match.Groups[6].Value);
                            return newString;
                        });

                        // Every "this." prefix is removed from the rewritten text before the final
                        // sign check.
                        conditionMethodReplaced = Regex.Replace(conditionMethodReplaced, @"this\.", delegate (Match match)
                        {
                            return "";
                        });

                        conditionMethodReplaced = Regex.Replace(conditionMethodReplaced, gridPattern, delegate (Match match)
                        {
                            string condition = match.Value;
                            return condition;
                        });

                        // This is a plain substring test on the rewritten text, not a regex.
                        // Variables are produced only when a sign occurrence survives the
                        // replacements above.
                        if (conditionMethodReplaced.Contains(WebComponentConstants.BUSCONDITION_SIGN))
                        {
                            // Every data-provider variable whose type text is exactly "Boolean"
                            // yields an int form variable whose name is formatted by
                            // KBNameHelper.FormatAsVariableName.
                            Dictionary<string, string> variableDic = this.GetVariablesFromDataProvider();
                            foreach (var element in variableDic)
                            {
                                if (element.Value == "Boolean")
                                {
                                    string attName = KBNameHelper.FormatAsVariableName(element.Key);
                                    yield return new FormVariable(webFormNode, attName, "int");
                                }
                            }

                            // The condition attributes are read from the original grid XML, not
                            // from the rewritten copy. A null result or a null dictionary yields
                            // nothing more.
                            WebPanelPatternConditionAttributes wpConditions = WebComponentConditions.TransferAttPatternFromWallGridLayout(gridXmlCode, webFormNode, true);
                            if (wpConditions != null)
                            {
                                Dictionary<string, List<string>> conditionAttributes = wpConditions.ConditionAttributes;
                                if (conditionAttributes != null)
                                {
                                    foreach (var key in conditionAttributes.Keys)
                                    {
                                        // The variable name is "L" plus the key without its first
                                        // character; for example, key "XTotal" becomes "LTotal"
                                        // before formatting. A key must have at least one
                                        // character, because Substring(1) on an empty string
                                        // throws.
                                        string attName = KBNameHelper.FormatAsVariableName("L"+key.Substring(1));
                                        yield return new FormVariable(webFormNode, attName, "int");
                                        // The break stops after the first key in the dictionary's
                                        // enumeration order, so at most one such variable is
                                        // yielded per web form.
                                        break;
                                    }
                                }

                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region IMethodsGenerator Members

        // The explicit interface member forwards to the public GetMethods, so both routes return
        // the same freshly built list.
        IEnumerable<MethodCode> IMethodsGenerator.GetMethods()
        {
            return GetMethods();
        }

        #endregion

        #region INodeIsVisibleProperty Members

        // Hidden from property grids by Browsable(false), and always reports false whatever the
        // node's state.
        [Browsable(false)]
        public bool IsVisible
        {
            get
            {
                return false;
            }
        }

        #endregion

        // Builds a new list on every call. Most entries wrap delegates that build their body only
        // when invoked. The conditional-controller text and the U_GlobalWizardNext text are built
        // during this call and captured. The call also changes the DefaultMethodCondition method
        // definition of every conditional step, making it always visible and its internal id
        // immutable, and updating its definition info.
        public List<MethodCode> GetMethods()
        {
            List<MethodCode> listMethod = new List<MethodCode>();

            #region GlobalWizardNext

            listMethod.Add(new MethodCode(new MethodCodeParameter("GlobalWizardNext", MethodType_Enum.Event),
                delegate (object[] parms)
                {
                    // parms[0] must be a string id; the cast throws for any other type, and the
                    // returned text is the event name resolved for that id.
                    return this.GetEventNameFromId((string)parms[0]);
                }));
            #endregion

            #region LoadWizard
            listMethod.Add(new MethodCode(new MethodCodeParameter("LoadWizard"), delegate (object[] parms)
            {
                return ToggleControls();
            }));
            #endregion

            #region Conditionals

            // The controller sub's name comes from the LoadConditionalStepControler definition.
            // ToggleControls, DoNext, DoPrevious, GoToStep and the U_GlobalWizardNext body read it
            // the same way, so every generated call refers to the sub built here. A null value
            // makes ToString throw.
            string methodName = this.GetMethodDefAttributeByInternalId("LoadConditionalStepControler").GetValue(MethodDefAttribute.PropertyName).ToString();

            StringBuilder conditionStepsExportCode = new StringBuilder();

            // This text goes after EndSub: the model's Source with every $WIZARDMAINNODECALL$
            // placeholder replaced by the controller name, followed by two fixed call lines.
            StringBuilder gemerateConditionalMethods = new StringBuilder();
            gemerateConditionalMethods.AppendLine("");
            gemerateConditionalMethods.AppendLine(this.Model.Source.Replace("$WIZARDMAINNODECALL$", methodName));
            gemerateConditionalMethods.AppendLine("");
            gemerateConditionalMethods.AppendLine("ToggleSubroutine.h: *.h");
            gemerateConditionalMethods.AppendLine("Loadwizard.h: *.h");

            // The controller body opens with a Sub header that uses the controller name in quotes,
            // followed by a marker comment block that must stay intact in the generated text.
            StringBuilder gemerateConditional = new StringBuilder();
            gemerateConditional.AppendLine("");
            gemerateConditional.AppendLine(string.Format(@"Sub '{0}'", methodName));
            gemerateConditional.AppendLine("	/*Do not modifiy or delete this comment" + System.Environment.NewLine + "	Conditional steps methods start" + System.Environment.NewLine + "	Add this code in a method described with the [MethodDescription(MethodType_Enum.ClassConstructor)] attribute.*/");

            // The call section starts with a U_BeforeStart line. It is passed by reference to the
            // helper for each step, which can extend it before it is appended after the per-step
            // text.
            string gemerateConditionalMethodsCallCode = (@"U_BeforeStart.h: *.h" + System.Environment.NewLine);

            // Only steps with HasCondition take part. The query is deferred, so it is evaluated
            // again both by the foreach and by the count check further down.
            IEnumerable<WizardStepNode> listWizardStepNode = (this.GetChildrenByType<WizardStepNode>().Where(w => w.HasCondition));
            foreach (WizardStepNode stepNode in listWizardStepNode)
            {
                // For the default check, the step's ConditionName is used as the id. Otherwise the
                // user-chosen method's InternalName is used.
                string methodId = stepNode.CheckCondition == WizardStepNode.StepCheckConditionEnum.DefaultMethod ? stepNode.ConditionName : stepNode.Method.InternalName; //method name or user key to do the condition

                // Either a comma-separated list of condition variables or
                // WebComponentConstants.NULL_ATTRIBUTE when the step has none; see
                // GetAttributesListBussinesCondition.
                string variableAttributes = this.GetAttributesListBussinesCondition(stepNode);


                // The DefaultMethodCondition definition is looked up on the step's runtime type
                // and adjusted before its info is updated. Its visibility becomes Always and its
                // internal id becomes immutable.
                MethodDefAttribute attr = stepNode.GetType().GetMethodDefAttributeByInternalId("DefaultMethodCondition");
                StringBuilder sb = new StringBuilder();
                attr.InternalIdMutable = false;
                attr.Visibility = MethodVisibilityType_Enum.Always;
                sb.AppendLine("[MethodDescription(MethodType_Enum.SubRT)]");
                // Example source shown to the user. For a step named S2 with variables "A,B" it
                // reads "public virtual Boolean DefaultMethodCondition_S2(A,B)", with a body that
                // returns true.
                sb.AppendLine(string.Format("public virtual Boolean DefaultMethodCondition_{0}({1})", stepNode.InternalName, variableAttributes));
                sb.AppendLine("{");
                sb.AppendLine("  return true;");
                sb.AppendLine("}");

                // The info text is methodId followed by " Example:" and the example source. It is
                // used only when no parsed method matches.
                StringBuilder attrName = new StringBuilder();
                attrName.Append(methodId + " Example:");
                attrName.Append(sb.ToString());
                // The delegate parses the designer part each time it runs. If a node method's name
                // equals buildParametersNames(part, methodId), the bare methodId is returned as
                // the definition info; otherwise the info with the example is returned.
                updateMethodDefinitionInfo(attr, delegate ()
                {
                    DesignerPart part = this.GetPart<DesignerPart>(true);
                    CodeParser parser = new CodeParser(part);
                    if (parser.NodeMethods.FirstOrDefault(mtd => mtd.MethodName == buildParametersNames(part, methodId)) != null)
                    {
                        return methodId;
                    }
                    else
                        return attrName.ToString();
                });
                updateMethodDefinitionBool(attr, false);

                // The declaration and the code fragment are both built with the wizardStepBCFormat
                // ordering and a Boolean return type, then handed to the helper together with the
                // names computed above.
                string methodCode = stepNode.GetMethodDeclaration(orderAttribute: MethodDefAttribute.wizardStepBCFormat, methodValue: methodId, returnType: "Boolean");

                string conditionCode = stepNode.GetMethodCodeFragment(orderAttribute: MethodDefAttribute.wizardStepBCFormat, methodValue: methodId).Source;

                // The helper receives listMethod and three builders by reference, so it can
                // register more methods and extend both the controller body and its call section
                // for this step.
                CardComponentGeneratorHelper.GenerateConditionalStepControler(this, stepNode, listMethod, ref conditionStepsExportCode, methodName, variableAttributes, methodId, methodCode, conditionCode, ref gemerateConditional, ref gemerateConditionalMethodsCallCode);
            }

            // The end marker is appended even when no step has a condition, but the text is used
            // only inside the branch below.
            gemerateConditional.AppendLine("   /* End of conditional steps methods*/");

            // With no conditional steps, no LoadConditionalStepControler body is registered here
            // and the assembled text is discarded. With at least one, the call section, EndSub and
            // the trailing methods are appended in that order.
            if (listWizardStepNode.ToList().Count > 0)
            {
                gemerateConditional.Append(gemerateConditionalMethodsCallCode);
                gemerateConditional.Append("EndSub");
                gemerateConditional.Append(gemerateConditionalMethods);

                // The delegate returns the builder's text at call time. The builder is not changed
                // again by this method after registration.
                listMethod.Add(new MethodCode(new MethodCodeParameter("LoadConditionalStepControler", MethodType_Enum.SubRT),
                delegate (object[] parms)
                {
                    return gemerateConditional.ToString();
                }));
            }

            #endregion

            #region ToggleSubroutine
            listMethod.Add(new MethodCode(new MethodCodeParameter("ToggleSubroutine", MethodType_Enum.SubRT), delegate (object[] parms)
            {
                return Helpers.CardComponentGeneratorHelper.GenerateToggleSubroutineCode(this, GetPart<FormDesignerPart>());
            }));
            #endregion

            #region TitleClick
            listMethod.Add(new MethodCode(new MethodCodeParameter("TitleClick", MethodType_Enum.Event), delegate (object[] parms)
            {
                return Helpers.CardComponentGeneratorHelper.GenerateTitleClickEvent(this, GetPart<FormDesignerPart>());
            }));
            #endregion

            #region GoToStep
            // Passes this node as the sender, so the sender's and this node's InternalName are the
            // same in the generated GoToStep text.
            listMethod.Add(new MethodCode(new MethodCodeParameter("GoToStep", MethodType_Enum.SubRT),
               delegate (object[] parms)
               {
                   return this.GenerateGoToStepMethod(this, parms[0]);
               }));
            #endregion

            #region U_GlobalWizardNext

            // The U_GlobalWizardNext body is built now from the names the variable definitions
            // hold at this moment. Renaming a variable afterwards does not change this captured
            // text until GetMethods runs again.
            StringBuilder wizardNextCode = new StringBuilder();
            // When the Step variable name is non-empty, it is wrapped in '#' marks; for example,
            // Step_W1 and StepNumber_W1 give "if #Step_W1# > StepNumber_W1". A null definition
            // value would make ToString throw.
            wizardNextCode.AppendLine($"if {(string.IsNullOrEmpty(this.GetVariableDefAttributeByInternalId("Step").GetValue(VariableDefAttribute.PropertyVariableName).ToString()) ? "" : "#")}{this.GetVariableDefAttributeByInternalId("Step").GetValue(VariableDefAttribute.PropertyVariableName)}# > {this.GetVariableDefAttributeByInternalId("StepNumber").GetValue(VariableDefAttribute.PropertyVariableName)}");
            // A step past StepNumber is pulled back to StepNumber + 1 and copied into the IsValid
            // variable. Otherwise the step just advances by one.
            wizardNextCode.AppendLine($"   &{this.GetVariableDefAttributeByInternalId("Step").GetValue(VariableDefAttribute.PropertyVariableName)} = {this.GetVariableDefAttributeByInternalId("StepNumber").GetValue(VariableDefAttribute.PropertyVariableName)} + 1");
            wizardNextCode.AppendLine($"   &{this.GetVariableDefAttributeByInternalId("IsValidWizard").GetValue(VariableDefAttribute.PropertyVariableName)} = &{this.GetVariableDefAttributeByInternalId("Step").GetValue(VariableDefAttribute.PropertyVariableName)}");
            wizardNextCode.AppendLine("else");
            wizardNextCode.AppendLine($"   &{this.GetVariableDefAttributeByInternalId("Step").GetValue(VariableDefAttribute.PropertyVariableName)} = &{this.GetVariableDefAttributeByInternalId("Step").GetValue(VariableDefAttribute.PropertyVariableName)} + 1");
            wizardNextCode.AppendLine("endif");
            string controllerMethodName = this.GetMethodDefAttributeByInternalId("LoadConditionalStepControler").GetValue(MethodDefAttribute.PropertyName).ToString();
            // The branch runs when the controller call is false. It clamps Step down to the
            // IsValid value, and when WizardStep is 0 it also resets Step and emits the
            // $WIZARDGOTOSTEP$ placeholder text.
            wizardNextCode.AppendLine($"if !{controllerMethodName}");
            wizardNextCode.AppendLine($"   if &{this.GetVariableDefAttributeByInternalId("IsValidWizard").GetValue(VariableDefAttribute.PropertyVariableName)} < &{this.GetVariableDefAttributeByInternalId("Step").GetValue(VariableDefAttribute.PropertyVariableName)}");
            wizardNextCode.AppendLine($"     &{this.GetVariableDefAttributeByInternalId("Step").GetValue(VariableDefAttribute.PropertyVariableName)} = &{this.GetVariableDefAttributeByInternalId("IsValidWizard").GetValue(VariableDefAttribute.PropertyVariableName)}");
            wizardNextCode.AppendLine("   endif");
            wizardNextCode.AppendLine("   if &WizardStep = 0");
            wizardNextCode.AppendLine($"    &{this.GetVariableDefAttributeByInternalId("Step").GetValue(VariableDefAttribute.PropertyVariableName)} = &{this.GetVariableDefAttributeByInternalId("IsValidWizard").GetValue(VariableDefAttribute.PropertyVariableName)}");
            wizardNextCode.AppendLine("    $WIZARDGOTOSTEP$");
            wizardNextCode.AppendLine("   endif");
            wizardNextCode.AppendLine("endif");
            // IsValid is raised to Step whenever Step is larger, so it holds the furthest step
            // reached; for example, Step 3 and IsValid 2 leave IsValid at 3.
            wizardNextCode.AppendLine($"if &{this.GetVariableDefAttributeByInternalId("Step").GetValue(VariableDefAttribute.PropertyVariableName)} > &{this.GetVariableDefAttributeByInternalId("IsValidWizard").GetValue(VariableDefAttribute.PropertyVariableName)}");
            wizardNextCode.AppendLine($"  &{this.GetVariableDefAttributeByInternalId("IsValidWizard").GetValue(VariableDefAttribute.PropertyVariableName)} = &{this.GetVariableDefAttributeByInternalId("Step").GetValue(VariableDefAttribute.PropertyVariableName)}");
            wizardNextCode.AppendLine("endif");

            // Commit is emitted only when the first WebComponentStateProperty found is in the
            // Runtime state. The lookup assumes such a property exists, since FirstOrDefault
            // followed by .Value has nothing to read otherwise.
            if (this.Categories.GetPropertiesByType<WebComponentStateProperty>().FirstOrDefault().Value == WebComponentState.Runtime)
            {
                wizardNextCode.AppendLine("Commit");
            }

            listMethod.Add(new MethodCode(new MethodCodeParameter("U_GlobalWizardNext", MethodType_Enum.SubRT),
              delegate (object[] parms)
              {
                  return wizardNextCode.ToString();
              }));

            #endregion

            #region DoNext

            listMethod.Add(new MethodCode(new MethodCodeParameter("DoNext", MethodType_Enum.SubRT),
              delegate (object[] parms)
              {
                  return generateDoNextCode();
              }));
            #endregion

            #region DoPrevious

            listMethod.Add(new MethodCode(new MethodCodeParameter("DoPrevious", MethodType_Enum.SubRT),
              delegate (object[] parms)
              {
                  return generateDoPreviousCode();
              }));
            #endregion

            #region Next
            // The Next event body is only the text K2B_WizardNext, and the Previous event body is
            // only DoPrevious.
            listMethod.Add(new MethodCode(new MethodCodeParameter("Next", MethodType_Enum.Event),
              delegate (object[] parms)
              {
                  StringBuilder call = new StringBuilder();
                  call.Append($"K2B_WizardNext");

                  return call.ToString();
              }));


            #endregion

            #region Previous
            listMethod.Add(new MethodCode(new MethodCodeParameter("Previous", MethodType_Enum.Event),
              delegate (object[] parms)
              {
                  StringBuilder call = new StringBuilder();
                  call.Append($"DoPrevious");

                  return call.ToString();
              }));

            #endregion

            #region Finish
            // The Finish body sets IsFinish and, inside the if, runs U_BeforeComplete and then
            // U_AfterComplete. Cancel and Commit follow after endif, so they are emitted
            // unconditionally.
            listMethod.Add(new MethodCode(new MethodCodeParameter("Finish", MethodType_Enum.Event),
              delegate (object[] parms)
              {
                  StringBuilder call = new StringBuilder();
                  call.AppendLine($"IsFinish = True");
                  call.AppendLine($"if IsFinish");
                  // The WizardContentManager.CheckIfHasChanged line is added only when the first
                  // WebComponentStateProperty holds the Design state.
                  if (this.Categories.GetPropertiesByType<WebComponentStateProperty>().FirstOrDefault().Value == WebComponentState.Design)
                     call.Append($"   WizardContentManager.CheckIfHasChanged" + System.Environment.NewLine);
                  call.AppendLine($"   U_BeforeComplete");
                  call.AppendLine($"   U_AfterComplete");
                  call.AppendLine($"endif");
                  call.AppendLine($"Cancel");
                  call.AppendLine($"Commit");

                  return call.ToString();
              }));


            #endregion

            #region U_BeforeComplete

            listMethod.Add(new MethodCode(new MethodCodeParameter("UserBeforeCompleteWizard", MethodType_Enum.SubRT),
              delegate (object[] parms)
              {
                  return "//Declare Wizard variables and initialize them." + System.Environment.NewLine + "//&Wizard_SomeVariable = WizardData.Property(\"Wizard_SomeVariable\")";
              }));
            #endregion

            #region U_InitializeWizardSDT

            listMethod.Add(new MethodCode(new MethodCodeParameter("UserBeforeCompleteWizard", MethodType_Enum.SubRT),
              delegate (object[] parms)
              {
                  return "//Before setting all the SDT attributes to their initial values implement your code here.";
              }));

            #region LoadStep

            // The LoadStep and InitializeWizardSDT bodies are built by generateLoadStepCode and
            // generateLoadSDTCode each time they are requested, so they reflect the node's current
            // children.
            listMethod.Add(new MethodCode(new MethodCodeParameter("LoadStep", MethodType_Enum.SubRT),
              delegate (object[] parms)
              {
                  return generateLoadStepCode();
              }));

            #endregion

            #region U_LoadStep

            listMethod.Add(new MethodCode(new MethodCodeParameter("UserLoadStep", MethodType_Enum.SubRT),
              delegate (object[] parms)
              {
                  return "//Add custom code to load the attribute values" + System.Environment.NewLine + "//&attr1 = WizardDataSDT.attr1" + System.Environment.NewLine + "//&attr2 = WizardDataSD.attr2";
              }));

            #endregion

            #region UserAssignToSDT
            listMethod.Add(new MethodCode(new MethodCodeParameter("UserAssignToSDT", MethodType_Enum.SubRT),
            delegate (object[] parms)
            {
                return $"//Wizard method for assigning data to the WizardData SDT." + System.Environment.NewLine + "//&WizardDataSDT.attr1 = &attr1" + System.Environment.NewLine + "//&WizardDataSDT.attr2 = &attr2";
            }));
            #endregion

            #region LoadSDT

            listMethod.Add(new MethodCode(new MethodCodeParameter("InitializeWizardSDT", MethodType_Enum.SubRT),
              delegate (object[] parms)
              {
                  return generateLoadSDTCode();
              }));

            #endregion

            #region AssignToSDT

            // The AssignToSDT body is built by generateAssignToSDTCode, which wraps all its output
            // in a single validation if block.
            listMethod.Add(new MethodCode(new MethodCodeParameter("AssignToSDT", MethodType_Enum.SubRT),
              delegate (object[] parms)
              {
                  return generateAssignToSDTCode();
              }));
            #endregion

            #region UserBeforeStart

            listMethod.Add(new MethodCode(new MethodCodeParameter("UserBeforeStart", MethodType_Enum.SubRT),
              delegate (object[] parms)
              {
                  return "// Write your code here.";
              }));

            #endregion

            #region UserAfter
            listMethod.Add(new MethodCode(new MethodCodeParameter("UserAfterCompleteSub", MethodType_Enum.SubRT),
                delegate (object[] parms)
                {
                    return "//This code will be executed when the workflow has finished successfully (SDT is valid)" + System.Environment.NewLine + "//Example: " + System.Environment.NewLine + "//&attribute = WizardData.Property(\"SomeVariable\")";
                }));
            #endregion

            #endregion

            return listMethod;
        }

        // Builds the LoadWizard body in a fixed order. It sets the initializing flag, restores the
        // step variables from WizardData, calls the controller, emits one condition block per
        // step, adds the after-complete calls, emits the step loop, and finally adds the toggle
        // and refresh calls. Any exception is reported and whatever text was built up to that
        // point is still returned.
        private string ToggleControls()
        {
            StringBuilder builder = new StringBuilder();

            try
            {
                builder.AppendLine("// Set the panel to initializing");
                builder.AppendLine("K2BInitState.IsInitializing = 1");

                builder.AppendLine("// Load steps");
                // IsValid starts at 1, WizardStep is read from the WizardData "WizardStep"
                // property, Step copies it, and Index starts at 1 before the user SDT
                // initialisation sub runs.
                builder.AppendLine("IsValid_" + this.InternalName + " = 1");
                builder.AppendLine("WizardStep_" + this.InternalName + " = WizardData.Property(\"WizardStep\")");
                builder.AppendLine("Step_" + this.InternalName + " = WizardStep_" + this.InternalName);
                builder.AppendLine("&Index_" + this.InternalName + " = 1");
                builder.AppendLine("U_InitializeWizardSDT_" + this.InternalName);

                string conditionStepsMethod = this.GetMethodDefAttributeByInternalId("LoadConditionalStepControler").GetValue(MethodDefAttribute.PropertyName).ToString();
                // When the controller call is false, Step is reset to the stored WizardStep.
                builder.AppendLine($"if !{conditionStepsMethod}");
                builder.AppendLine("   &Step_" + this.InternalName + " = &WizardStep_" + this.InternalName);
                builder.AppendLine("endif");

                builder.AppendLine("StepNumber_" + this.InternalName + " = 0");
                // StepNumber starts at 0, so the availability expression starts as 0 <=
                // WizardStep; for example, it is true when WizardStep is 2.
                builder.AppendLine("IsWizardStepAvailable_" + this.InternalName + " =  StepNumber_" + this.InternalName + " <= WizardStep_" + this.InternalName);

                // The per-step block is emitted only when Steps is non-null and holds at least one
                // step. With no steps, the output goes straight to the after-complete and loop
                // sections.
                if (this.Steps != null && this.Steps.Count > 0)
                {
                    builder.AppendLine("// Load step data");

                    builder.AppendLine("U_LoadStep_" + this.InternalName);

                    builder.AppendLine("U_LoadStep_" + this.InternalName + ".h: *.h");

                    builder.AppendLine("// Refresh the multicolumns");

                    builder.AppendLine("&CardIndex = 0");
                    builder.AppendLine($"for Index = 1 to &CardIndex");
                    builder.AppendLine($"   &CardIndex = &CardIndex + 1");
                    builder.AppendLine($"   &WebCardIndex = &CardIndex - 1");
                    builder.AppendLine($"   &GridCardIndex = &CardIndex - 1");
                    builder.AppendLine($"endfor");

                    builder.AppendLine("// Execute step conditions");

                    foreach (WizardStepNode wizardStepNode in this.Steps)
                    {
                        #region Conditional
                        
                        // Used only to decide whether the block starts with "if ". The default
                        // check uses ConditionName; otherwise the step's MethodName is used.
                        string methodName = wizardStepNode.CheckCondition == WizardStepNode.StepCheckConditionEnum.DefaultMethod ? wizardStepNode.ConditionName : wizardStepNode.MethodName;

                        // The layout is parsed only for steps without a related grid, and in that
                        // case the grid argument passed is null. Steps with a related grid get a
                        // null result.
                        WebPanelPatternConditionAttributes wpConditions = wizardStepNode.RelatedGrid != null ? null : WebComponentConditions.TransferAttPatternFromWallGridLayout(wizardStepNode.ResponsiveLayoutObject.WebPanelDesignerGridLayout, wizardStepNode.RelatedGrid as WebComponentNode, true);

                        #endregion

                        // This is the same variable list that GetMethods passes to the conditional
                        // controller, so the call arguments here match that helper's signatures.
                        string variableAttributes = this.GetAttributesListBussinesCondition(wizardStepNode);

                        bool flyLevel = wizardStepNode.BussinessConditionLevel == BussinessConditionLevelEnum.Always;
                        bool flyCheckCondMethod = wizardStepNode.CheckCondition == WizardStepNode.StepCheckConditionEnum.DefaultMethod;
                        bool notDefinedAttributes = variableAttributes == WebComponentConstants.NULL_ATTRIBUTE;

                        StringBuilder sb = new StringBuilder();
                        // The builder starts with "if " only when methodName is non-empty. The
                        // branches below then append the condition text after it.
                        sb.Append(string.IsNullOrEmpty(methodName) ? "" : "if ");

                        #region Always level
                        // For a step whose business condition level is Always, the prefix is
                        // cleared and no condition text is added, so the step contributes only a
                        // blank line.
                        if (flyLevel)
                        {
                            sb.Clear();
                        }

                        #endregion

                        #region Default check comp
                        else if (flyCheckCondMethod)
                        {
                            // With no extended attributes, the default condition method is called
                            // with either empty parentheses or the variable list. This is followed
                            // by the step's Condition_ test; for example, step S1 with "A,B" gives
                            // "if DefaultMethodCondition_S1(A,B)" and then "if Condition_S1".
                            if (wizardStepNode.AttributesExtended.Count == 0)
                            {
                                sb.Append("DefaultMethodCondition_" + wizardStepNode.InternalName);
                                if (notDefinedAttributes)
                                {
                                    sb.AppendLine("()");

                                    sb.AppendLine("if Condition_" + wizardStepNode.InternalName);
                                    sb.AppendLine("  Condition_Step.h: *.h");
                                }
                                else
                                {
                                    sb.AppendLine("(" + variableAttributes + ")");

                                    sb.AppendLine("if Condition_" + wizardStepNode.InternalName);
                                    sb.AppendLine("  Condition_Step.h: *.h");
                                }
                            }
                            else
                            {
                                // An extra "if " is added only when TransferMetadata.GetDependency
                                // reports a link between the parsed conditions and the step's
                                // extended attributes.
                                if (TransferMetadata.GetDependency(wpConditions, wizardStepNode.AttributesExtended))
                                    sb.Append("if ");

                                // The name tested against 0 comes from one of two places. With a
                                // related grid, it is the first node attribute whose
                                // WebPanelFullName property equals the grid's full name. Otherwise
                                // it is the first extended attribute also present by name in the
                                // step's layout. A missing match makes .Name throw, which the
                                // outer catch reports.
                                sb.Append(wizardStepNode.RelatedGrid != null ? this.Attributes.Filter(att => wizardStepNode.RelatedGrid.WebPanelFullName == att.Property("WebPanelFullName").Value).FirstOrDefault().Name : wizardStepNode.AttributesExtended.Filter(att => wizardStepNode.ResponsiveLayoutObject.Attributes.FirstOrDefault(att2 => att2 != null && att2.Name == att.Name) != null).FirstOrDefault().Name);

                                sb.Append(" > 0" + System.Environment.NewLine);
                                sb.Append("[");

                                if (TransferMetadata.GetDependency(wpConditions, wizardStepNode.AttributesExtended))
                                    sb.Append("if ");

                                // The bracketed branch calls the default condition with the fixed
                                // Multiconditions argument, followed by an empty Else[] branch and
                                // the Condition_ test.
                                sb.AppendLine("DefaultMethodCondition_" + wizardStepNode.InternalName + "(Multiconditions.E1LEVELDESCRIPTION1)]");
                                sb.AppendLine("Else[]");
                                sb.AppendLine("Endif");
                                sb.AppendLine("if Condition_" + wizardStepNode.InternalName);
                                sb.AppendLine("   Condition_Step.h: *.h");
                                sb.AppendLine("Endif");
                            }
                        }
                        #endregion

                        #region User creation check comp
                        else
                        {
                            // For a user-created check, the chosen method's InternalName is called
                            // with empty parentheses or the variable list. The Condition_ test
                            // follows, as in the default case.
                            sb.Append(wizardStepNode.Method.InternalName);
                            if (notDefinedAttributes)
                                sb.AppendLine("()");
                            else
                                sb.AppendLine("(" + variableAttributes + ")");

                            sb.AppendLine("if Condition_" + wizardStepNode.InternalName);
                            sb.AppendLine("  Condition_Step.h: *.h");
                        }
                        #endregion

                        builder.AppendLine(sb.ToString());
                    }
                }

                // The after-complete calls are added only when an AfterCompletePanel is set.
                if (this.AfterCompletePanel != null)
                {
                    builder.AppendLine("    U_AfterComplete_" + this.InternalName);
                    builder.AppendLine("   U_AfterComplete_" + this.InternalName + ".h: *.h");
                }

                // StepNumber and Index are reset here, after the per-step code, because the step
                // loop below counts from fresh values.
                builder.AppendLine("// Assign steps and loop through steps");
                builder.AppendLine("StepNumber_" + this.InternalName + " = 0");
                builder.AppendLine("Index_" + this.InternalName + " = 1");

                // The loop runs WizardStep_ itself from 1 to its own value plus one. Inside, the
                // Index check guards the body line and the reset of the initializing flag, so that
                // reset is emitted only within the if.
                builder.AppendLine("for WizardStep_" + this.InternalName + " = 1 to WizardStep_" + this.InternalName + " +1");

                builder.AppendLine("if Index_" + this.InternalName + " <= CardIndex");
                builder.AppendLine("   .h: *.h");

                builder.AppendLine("// Set the panel to initializing");
                builder.AppendLine("K2BInitState.IsInitializing = 0");

                builder.AppendLine("endif");

                builder.AppendLine("endfor");

                //Tab navigation 
                builder.AppendLine("ToggleSubroutine.h: *.h");
                //After toggle subroutine execution the step might change because of conditional steps
                //so must refresh this methods
                builder.AppendLine("U_InitializeWizardSDT.h:*.h");
                builder.AppendLine("U_LoadStep.h:*.h");
            }
            catch (System.Exception e)
            {
                // The exception is recorded against this node's type, and the text built before
                // the failure is still returned as the LoadWizard body.
                ErrorNotificationsHelper.AddException(e, this.GetType());
            }

            return builder.ToString();
        }

        // Returns the comma-separated local variable names for a step's condition attributes, or
        // NULL_ATTRIBUTE when there are none. Callers compare the result with that constant to
        // choose between empty parentheses and an argument list. Steps with a related grid always
        // get NULL_ATTRIBUTE, because their conditions are not parsed.
        public string GetAttributesListBussinesCondition(WizardStepNode wizardStepNode)
        {
            bool syncComp = wizardStepNode.SynchronizeWithConditionalComp;

            StringBuilder sb = new StringBuilder();

            // The parse runs only for steps without a related grid. SynchronizeWithConditionalComp
            // is passed on to decide which keys KeyAndDictInWebpanelPatternAttributes puts into
            // the list.
            WebPanelPatternConditionAttributes wpConditions = wizardStepNode.RelatedGrid != null ? null : WebComponentConditions.TransferAttPatternFromWallGridLayout(wizardStepNode.ResponsiveLayoutObject.WebPanelDesignerGridLayout, wizardStepNode.RelatedGrid as WebComponentNode, true);
            if (wpConditions != null)
            {
                List<string> list = new List<string>();
                WebComponentConditions.KeyAndDictInWebpanelPatternAttributes(wpConditions, ref list, syncComp);
                foreach (var key in list)
                {
                    // Each key loses its first character and is looked up as "Variable_" plus the
                    // rest; the first character of the returned name is then dropped as well. The
                    // comma is added only once the builder is non-empty, so keys "XA" and "XB"
                    // give names joined as "a,b" without a leading comma.
                    sb.Append(string.Format("{0}{1}", sb.Length == 0 ? "" : ",", this.GetLocalVariableForFormVariable("Variable_" + key.Substring(1), "", out bool isGrid).Substring(1)));
                }
            }

            // An empty list becomes the NULL_ATTRIBUTE sentinel, never an empty string.
            if (sb.Length == 0)
            {
                sb.Append(WebComponentConstants.NULL_ATTRIBUTE);
            }

            return sb.ToString();
        }


        #region IDynamicMethodsCollector Members

        IEnumerable<DynamicMethodSection> IDynamicMethodsGenerator.GetMethodSections()
        {
            return GetMethodSections();
        }

        // Declares the dynamic sections in a fixed order, LoadWizard first and LoadStep second.
        private IEnumerable<DynamicMethodSection> GetMethodSections()
        {
            yield return DynamicMethodSection.LoadWizard;
            yield return DynamicMethodSection.LoadStep;
        }
        #endregion


        // Builds the LoadStep body as an If/ElseIf on Step against WizardStep. When they are
        // equal, WizardData is reloaded and every step's variables are restored inside a Do Case
        // block. When Step is ahead, the AuxIndex counter is stepped back and values are restored
        // through a second pass over the children. Auxiliary transaction nodes take part in both
        // passes, but only the first pass positions them explicitly.
        private string generateLoadStepCode()
        {
            StringBuilder builder = new StringBuilder();

            // Check if this is valid for data editing
            builder.AppendLine("If Step_" + this.InternalName + " = WizardStep_" + this.InternalName);
            // WizardData is refetched by WizardInstanceId before any value is read, so the restore
            // uses the stored data, not values left over from an earlier step.
            builder.AppendLine("&WizardData = WizardContentManager.GetWizardData(WizardInstanceId)");

            List<IBaseDesignerNode> stepsList = this.GetChildrenByType<WizardStepNode>().ToList<IBaseDesignerNode>();

            if (this.GetChildByType<AuxiliarTransaction1Node>() != null)
            {
                // The auxiliary nodes are placed second and third when enough steps exist. For
                // steps [S1,S2,S3] the list becomes [S1,A1,A2,S2,S3]. With no steps, Min keeps the
                // index in range and gives [A1,A2].
                stepsList.Insert(System.Math.Min(1, stepsList.Count), this.GetChildByType<AuxiliarTransaction1Node>());
            }
            if (this.GetChildByType<AuxiliarTransaction2Node>() != null)
            {
                stepsList.Insert(System.Math.Min(2, stepsList.Count), this.GetChildByType<AuxiliarTransaction2Node>());
            }


            foreach (IBaseDesignerNode step in stepsList)
            {

                string attribute;
                // For a wizard step, the target is the data-provider variable whose key equals the
                // qualified name of the step's first attribute. With no match the default pair has
                // a null key, so the target is just "&". An empty attribute list makes
                // FirstOrDefault return null and the property access throw.
                if (step is WizardStepNode)
                    attribute = "&" + this.GetVariablesFromDataProvider().Where(variable => variable.Key == step.Attributes.FirstOrDefault().Property(KBQualifiedName.PropertyName).Value.ToString()).FirstOrDefault().Key;
                else
                    attribute = "&" + this.GetVariableFromAttribute(step.Attributes.FirstOrDefault(), false, false);

                // Special case: check if it is a work with attribute
                if (attribute == "&" + this.Attributes.FirstOrDefault().Name && base.Model.GetType() == typeof(WizardSDT))
                    builder.AppendLine(attribute + " = WizardDataSDT.Property(\"" + attribute.Substring(1) + "\")");
                else
                {
                    builder.AppendLine("Do Case");

                    foreach (AttributeNode att in step.Attributes)
                    {
                        // Key attributes are skipped for auxiliary transaction nodes but kept for
                        // wizard steps.
                        if (!(step is WizardStepNode) && att.IsKeyAttribute)
                            continue;

                        string attName = att.Name;
                        if (step is WizardStepNode)
                        {
                            attName = base.FindAttribute(att.QualifiedName).Name;
                        }

                        // The member name is chosen in three ways. For a wizard step with an
                        // AttributesNode child and an object attribute, it is that child's
                        // NameInDataProvider. Without an AttributesNode child, it is the attribute
                        // name itself. Otherwise it is the attribute's NameInTransaction.
                        string attributeDataProvider = (step is WizardStepNode && this.GetChildByType<AttributesNode>() != null && this.FindAttribute(att.QualifiedName).IsObjectAttribute) ?
                            this.GetChildByType<AttributesNode>().GetChildByType<AttributeNode>(att.QualifiedName).NameInDataProvider :
                            this.GetChildByType<AttributesNode>() == null ? attName : att.NameInTransaction;

                        string attributeIndex = base.GetVariableDefAttributeByInternalId("AuxIndex").GetValue(VariableDefAttribute.PropertyVariableName).ToString();

                        // A collection is first copied into &GXV_Var<n> under a Case that advances
                        // the AuxIndex variable. It is then copied element by element in a For
                        // loop. With IndexForGeneration 3, the case reads "Case 3 = Index_W1",
                        // AndOperator, "Index_W1 < 11", so only slots below 11 match.
                        if (att.IsCollection)
                        {
                            builder.AppendLine("Case " + att.IndexForGeneration + " = " + attributeIndex + " " + this.AndOperator + " " + attributeIndex + " < 11");
                            builder.AppendLine("&GXV_Var" + att.IndexForGeneration + " = &" + attName);
                            builder.AppendLine("&" + attributeIndex + " = " + attributeIndex + "+ 1");
                            builder.AppendLine("endcase");

                            builder.AppendLine("For i = 1 To &GXV_Var" + att.IndexForGeneration + ".Count");
                            builder.AppendLine(attribute + "." + attributeDataProvider + "[i] = WizardData.Property(\"" + attName + "\")." + attributeDataProvider + "[i]");
                            builder.AppendLine("EndFor");
                        }
                        else if (step is WizardStepNode && (att.IsObjectAttribute ||
                                attributeDataProvider != attName &&
                                    (!(this.FindAttribute(att.QualifiedName).Attribute.Type.TypeId == Attribute.TypeClassType || this.FindAttribute(att.QualifiedName).Attribute.Type.TypeId == Attribute.TypeSdtType && att.Role == AttributeRole.ParametersSDT))))
                        {
                            // This branch covers wizard steps whose attribute is an object
                            // attribute, or whose member name differs from the attribute name
                            // without being class-typed or an SDT in the ParametersSDT role. Those
                            // are restored member by member; every other attribute is assigned as
                            // a whole value.
                            builder.AppendLine("Case (&" + attName + " = WizardData.Property(\"" + attName + "\")." + attributeDataProvider + ")");
                            builder.AppendLine(attribute + "." + attributeDataProvider + " = WizardData.Property(\"" + attName + "\")." + attributeDataProvider + "");
                            builder.AppendLine("endcase");
                        }
                        else
                        {
                            builder.AppendLine("Case (&" + attName + " = WizardData.Property(\"" + attName + "\"))");
                            builder.AppendLine(attribute + " = WizardData.Property(\"" + attName + "\")");
                            builder.AppendLine("EndCase");
                        }
                    }
                    // Only wizard steps with a related grid add their extended grid attributes.
                    // Read-only ones are skipped, because nothing is restored into them.
                    if (step is WizardStepNode && ((WizardStepNode)step).RelatedGrid != null)
                    {
                        foreach (AttributeNode att in ((WizardStepNode)step).AttributesExtendedGrid)
                        {
                            if (att.IsReadOnly)
                                continue;

                            string attName = att.Name;
                            string attributeDataProvider = (this.GetChildByType<AttributesNode>() != null && this.FindAttribute(att.QualifiedName).IsObjectAttribute) ?
                                this.GetChildByType<AttributesNode>().GetChildByType<AttributeNode>(att.QualifiedName).NameInDataProvider :
                                this.GetChildByType<AttributesNode>() == null ? attName : att.NameInTransaction;

                            string attributeIndex = base.GetVariableDefAttributeByInternalId("AuxIndex").GetValue(VariableDefAttribute.PropertyVariableName).ToString();

                            if (att.IsCollection)
                            {
                                builder.AppendLine("Case " + att.IndexForGeneration + " = " + attributeIndex + " " + this.AndOperator + " " + attributeIndex + " < 11");
                                builder.AppendLine("&GXV_Var" + att.IndexForGeneration + " = &" + attName);
                                builder.AppendLine("&" + attributeIndex + " = " + attributeIndex + "+ 1");
                                builder.AppendLine("endcase");

                                builder.AppendLine("For i = 1 To &GXV_Var" + att.IndexForGeneration + ".Count");
                                builder.AppendLine(attribute + "." + attributeDataProvider + "[i] = WizardData.Property(\"" + attName + "\")." + attributeDataProvider + "[i]");
                                builder.AppendLine("EndFor");
                            }
                            else if ((
                                    (att.IsObjectAttribute ||
                                    attributeDataProvider != attName && !(this.FindAttribute(att.QualifiedName).Attribute.Type.TypeId == Attribute.TypeClassType || this.FindAttribute(att.QualifiedName).Attribute.Type.TypeId == Attribute.TypeSdtType))
                                )
                             &&
                            !(this.FindAttribute(att.QualifiedName).Attribute.Type.TypeId == Attribute.TypeSdtType && att.Role == AttributeRole.ParametersSDT)
                            )
                            {
                                builder.AppendLine("Case (&" + attName + " = WizardData.Property(\"" + attName + "\")." + attributeDataProvider + ")");
                                builder.AppendLine(attribute + "." + attributeDataProvider + " = WizardData.Property(\"" + attName + "\")." + attributeDataProvider + "");
                                builder.AppendLine("endcase");
                            }
                            else
                            {
                                builder.AppendLine("Case (&" + attName + " = WizardData.Property(\"" + attName + "\"))");
                                builder.AppendLine(attribute + " = WizardData.Property(\"" + attName + "\")");
                                builder.AppendLine("EndCase");
                            }
                        }
                    }

                    // Auxiliary nodes get a placeholder built from their first key attribute's
                    // name. A node without a key attribute makes .Name throw.
                    if (step is AuxiliarTransaction1Node || step is AuxiliarTransaction2Node)
                    {
                        builder.AppendLine("$AFTWLD_GET_" + step.Attributes.Filter(att => att.IsKeyAttribute).FirstOrDefault().Name + "$");
                    }

                    builder.AppendLine("EndCase");
                }
                // The level assignment is emitted outside the Do Case branch, so it also follows
                // the single-assignment special case.
                if (step is WizardStepNode && step.GetChildByType<LevelNode>() != null)
                {
                    builder.AppendLine($"&Level{(step as WizardStepNode).RelatedLevel} = WebData.Property(\"{(step as WizardStepNode).RelatedLevel}\")");
                }
            }

            builder.AppendLine("ElseIf Step_" + this.InternalName + " > WizardStep_" + this.InternalName);
            // This branch runs when the user is ahead of the stored step. The local copies record
            // the Step-vs-WizardStep comparison and the current Step before WizardData is
            // reloaded.
            builder.AppendLine("&GXV_Step_Local" + this.InternalName + " = Step_" + this.InternalName + ">= WizardStep_" + this.InternalName);
            builder.AppendLine("&GXV_WizardStep_Local" + this.InternalName + "=Step_" + this.InternalName);
            builder.AppendLine("&WizardData = WizardContentManager.GetWizardData(WizardInstanceId)");

            if (this.GetVariableDefAttributeByInternalId("AuxIndex") != null)
            {
                // The AuxIndex counter is moved back by one before the do case that copies values
                // between node attributes and the GXV_Var slots.
                builder.AppendLine($"&{this.GetVariableDefAttributeByInternalId("AuxIndex").GetValue(VariableDefAttribute.PropertyVariableName)} = &{this.GetVariableDefAttributeByInternalId("AuxIndex").GetValue(VariableDefAttribute.PropertyVariableName)}-1");
                builder.AppendLine($"do case");
                AttributesNode nodeAttributes = this.GetChildByType<AttributesNode>();

                try
                {
                    // A missing AttributesNode child makes this loop throw. The exception is
                    // reported and the closing endcase is still appended after the catch, so the
                    // output stays balanced.
                    foreach (AttributeNode atrib in nodeAttributes.Attributes)
                    {
                        if (atrib.IsKeyAttribute)
                            continue;

                        // Attributes taken from SDT properties are matched by Name; all others are
                        // matched by NameInTransaction.
                        string attName = (atrib is AttributeFromSDTPropertyNode) ? atrib.Name : atrib.NameInTransaction;

                        foreach (AttributeNode wAtrib in this.Attributes)
                        {
                            string attRef = wAtrib.Name;

                            // For object attributes, the reference gains ".NameInDataProvider", so
                            // "Customer" with member "Id" is compared as "Customer.Id".
                            if (this.GetChildByType<AttributesNode>() != null && this.FindAttribute(wAtrib.QualifiedName).IsObjectAttribute)
                                attRef += "." + wAtrib.NameInDataProvider;

                            if (attRef == attName)
                            {
                                if (wAtrib.IsCollection || atrib.IsCollection
                                    )
                                {
                                    // The case condition and its assignments sit on one line,
                                    // separated by DOUBLE_SPACE. If the node attribute is a
                                    // collection, it is filled from its GXV_Var slot. Otherwise
                                    // the slot is filled from the node attribute and then copied
                                    // into the matched name. Either way the AuxIndex counter is
                                    // incremented.
                                    builder.AppendLine("case " + wAtrib.IndexForGeneration + $" = &{this.GetVariableDefAttributeByInternalId("AuxIndex").GetValue(VariableDefAttribute.PropertyVariableName)} and &{this.GetVariableDefAttributeByInternalId("AuxIndex").GetValue(VariableDefAttribute.PropertyVariableName)} < 11" + KBNameHelper.DOUBLE_SPACE + (wAtrib.IsCollection ?
                                        "&" + wAtrib.Name + " = &GXV_Var" + wAtrib.IndexForGeneration + KBNameHelper.DOUBLE_SPACE + "&" + this.GetVariableDefAttributeByInternalId("AuxIndex").GetValue(VariableDefAttribute.PropertyVariableName) + "= &" + this.GetVariableDefAttributeByInternalId("AuxIndex").GetValue(VariableDefAttribute.PropertyVariableName) + " + 1" :
                                        "&GXV_Var" + atrib.IndexForGeneration + " = &" + wAtrib.Name + KBNameHelper.DOUBLE_SPACE + "&" + attName + " = &GXV_Var" + atrib.IndexForGeneration + KBNameHelper.DOUBLE_SPACE + "&" + this.GetVariableDefAttributeByInternalId("AuxIndex").GetValue(VariableDefAttribute.PropertyVariableName) + "= &" + this.GetVariableDefAttributeByInternalId("AuxIndex").GetValue(VariableDefAttribute.PropertyVariableName) + " + 1"));
                                    builder.AppendLine("endcase");
                                }
                                else
                                {
                                    // Object attributes are assigned from the matched name. Other
                                    // attributes are assigned to themselves, and the counter still
                                    // advances.
                                    builder.AppendLine("case" + KBNameHelper.DOUBLE_SPACE + (wAtrib.IsObjectAttribute ? "&" + wAtrib.Name + "= &" + attName : "&" + wAtrib.Name + "= &" + wAtrib.Name) + KBNameHelper.DOUBLE_SPACE + "&" + this.GetVariableDefAttributeByInternalId("AuxIndex").GetValue(VariableDefAttribute.PropertyVariableName) + "= &" + this.GetVariableDefAttributeByInternalId("AuxIndex").GetValue(VariableDefAttribute.PropertyVariableName) + " + 1");
                                    builder.AppendLine("endcase");
                                }
                                // Only the first node attribute whose reference matches is used
                                // for each source attribute.
                                break;
                            }
                        }
                    }
                }
                catch (System.Exception e) { ErrorNotificationsHelper.AddException(e, this.GetType()); }
                builder.AppendLine("endcase");

                // The second pass takes steps and auxiliary nodes in child order, without the
                // repositioning done in the first branch, and builds targets without a leading
                // "&".
                foreach (IBaseDesignerNode step in this.GetChildrenByTypes<IBaseDesignerNode>(typeof(WizardStepNode), typeof(AuxiliarTransaction1Node), typeof(AuxiliarTransaction2Node)))
                {

                    string attribute;
                    if (step is WizardStepNode)
                        attribute = "" + this.GetVariablesFromDataProvider().Where(variable => variable.Key == step.Attributes.FirstOrDefault().Property(KBQualifiedName.PropertyName).Value.ToString()).FirstOrDefault().Key;
                    else
                        attribute = "" + this.GetVariableFromAttribute(step.Attributes.FirstOrDefault(), false, false);
                    builder.AppendLine("Do Case");

                    foreach (AttributeNode att in step.Attributes)
                    {
                        if (!(step is WizardStepNode) && att.IsKeyAttribute)
                            continue;

                        string attName;
                        // For auxiliary nodes, the name here is NameInTransaction, where the first
                        // pass used Name.
                        if (step is WizardStepNode)
                        {
                            attName = base.FindAttribute(att.QualifiedName).Name;
                        }
                        else
                            attName = att.NameInTransaction;
                        string attributeDataProvider = (step is WizardStepNode && this.GetChildByType<AttributesNode>() != null && this.FindAttribute(att.QualifiedName).IsObjectAttribute) ?
                            this.GetChildByType<AttributesNode>().GetChildByType<AttributeNode>(att.QualifiedName).NameInDataProvider :
                            this.GetChildByType<AttributesNode>() == null ? attName : att.NameInTransaction;

                        string attributeIndex = base.GetVariableDefAttributeByInternalId("AuxIndex").GetValue(VariableDefAttribute.PropertyVariableName).ToString();
                        if (att.IsCollection)
                        {
                            builder.AppendLine("Case " + att.IndexForGeneration + " = " + attributeIndex + " " + this.AndOperator + " " + attributeIndex + " < 11");
                            builder.AppendLine("&GXV_Var" + att.IndexForGeneration + " = &" + attName);
                            builder.AppendLine("&" + attributeIndex + " = " + attributeIndex + "+ 1");
                            builder.AppendLine("endcase");

                            builder.AppendLine("For i = 1 To &GXV_Var" + att.IndexForGeneration + ".Count");
                            builder.AppendLine(attribute + "." + attributeDataProvider + "[i] = WizardData.Property(\"" + attName + "\")." + attributeDataProvider + "[i]");
                            builder.AppendLine("EndFor");
                        }
                        else if (step is WizardStepNode && (att.IsObjectAttribute ||
                                attributeDataProvider != attName &&
                                    (!(this.FindAttribute(att.QualifiedName).Attribute.Type.TypeId == Attribute.TypeClassType || this.FindAttribute(att.QualifiedName).Attribute.Type.TypeId == Attribute.TypeSdtType && att.Role == AttributeRole.ParametersSDT))))
                        {
                            builder.AppendLine("Case (&" + attName + " = WizardData.Property(\"" + attName + "\")." + attributeDataProvider + ")");
                            builder.AppendLine(attribute + "." + attributeDataProvider + " = WizardData.Property(\"" + attName + "\")." + attributeDataProvider + "");
                            builder.AppendLine("endcase");
                        }
                        else
                        {
                            builder.AppendLine("Case (&" + attName + " = WizardData.Property(\"" + attName + "\"))");
                            builder.AppendLine(attribute + " = WizardData.Property(\"" + attName + "\")");
                            builder.AppendLine("EndCase");

                        }
                    }
                    if (step is WizardStepNode && ((WizardStepNode)step).RelatedGrid != null)
                    {
                        foreach (AttributeNode att in ((WizardStepNode)step).AttributesExtendedGrid)
                        {
                            if (att.IsReadOnly)
                                continue;

                            string attName = att.Name;
                            string attributeDataProvider = (this.GetChildByType<AttributesNode>() != null && this.FindAttribute(att.QualifiedName).IsObjectAttribute) ?
                                this.GetChildByType<AttributesNode>().GetChildByType<AttributeNode>(att.QualifiedName).NameInDataProvider :
                                this.GetChildByType<AttributesNode>() == null ? attName : att.NameInTransaction;

                            string attributeIndex = base.GetVariableDefAttributeByInternalId("AuxIndex").GetValue(VariableDefAttribute.PropertyVariableName).ToString();

                            if (att.IsCollection)
                            {
                                builder.AppendLine("Case " + att.IndexForGeneration + " = " + attributeIndex + " " + this.AndOperator + " " + attributeIndex + " < 11");
                                builder.AppendLine("&GXV_Var" + att.IndexForGeneration + " = &" + attName);
                                builder.AppendLine("&" + attributeIndex + " = " + attributeIndex + "+ 1");
                                builder.AppendLine("endcase");

                                builder.AppendLine("For i = 1 To &GXV_Var" + att.IndexForGeneration + ".Count");
                                builder.AppendLine(attribute + "." + attributeDataProvider + "[i] = WizardData.Property(\"" + attName + "\")." + attributeDataProvider + "[i]");
                                builder.AppendLine("EndFor");
                            }
                            else if ((
                                    (att.IsObjectAttribute ||
                                    attributeDataProvider != attName && this.FindAttribute(att.QualifiedName).Attribute.Type.TypeId != Attribute.TypeClassType && !(this.FindAttribute(att.QualifiedName).Attribute.Type.TypeId == Attribute.TypeSdtType && att.Role == AttributeRole.ParametersSDT)
                                    )
                                )
                            )
                            {
                                // The grid condition in this pass groups the class-type and
                                // ParametersSDT checks with the name-difference test only. An
                                // object attribute therefore always takes the member-wise path
                                // here.
                                builder.AppendLine("Case (&" + attName + " = WizardData.Property(\"" + attName + "\")." + attributeDataProvider + ")");
                                builder.AppendLine(attribute + "." + attributeDataProvider + " = WizardData.Property(\"" + attName + "\")." + attributeDataProvider + "");
                                builder.AppendLine("endcase");
                            }
                            else
                            {
                                builder.AppendLine("Case (&" + attName + " = WizardData.Property(\"" + attName + "\"))");
                                builder.AppendLine(attribute + " = WizardData.Property(\"" + attName + "\")");
                                builder.AppendLine("EndCase");
                            }
                        }
                    }

                    if (step is AuxiliarTransaction1Node || step is AuxiliarTransaction2Node)
                    {
                        builder.AppendLine("$AFTWLD_GET_" + step.Attributes.Filter(att => att.IsKeyAttribute).FirstOrDefault().Name + "$");
                    }

                    builder.AppendLine("EndCase");

                    if (step is WizardStepNode && step.GetChildByType<LevelNode>() != null)
                    {
                        builder.AppendLine($"&Level{(step as WizardStepNode).RelatedLevel} = WebData.Property(\"{(step as WizardStepNode).RelatedLevel}\")");
                    }
                }
            }

            // Closes the If/ElseIf opened at the top. When Step is below WizardStep, no branch
            // applies and nothing is restored.
            builder.AppendLine("EndIf");

            return builder.ToString();
        }

        // Builds the InitializeWizardSDT body. It runs the user hook, pulls attributes from other
        // wizards, loads the SDT definition and copies panel variables into &WizardDataSDT, then
        // appends the calls to other wizards' loaders last.
        private string generateLoadSDTCode()
        {
            StringBuilder builder = new StringBuilder();

            builder.AppendLine("U_InitializeWizardSDT_" + this.InternalName);

            //Retrieve attributes from others wizards 
            WebFormNode.GetAttributesFromOtherWizards(workingPanel, this, builder);

            builder.AppendLine("WizardContentManager.FindWizardDataSDTDefinition(WizardInstanceId)");
            builder.AppendLine("&WizardDataSDT.Load()");

            // The plain copy branch is used only when there is no wizard SDT name and no
            // WizardTransactionName attribute. This branch is outside any try, so a missing
            // AttributesNode child makes the exception propagate to the caller.
            if (string.IsNullOrEmpty(WizardSDTName) && this.FindAttribute("WizardTransactionName") == null)
            {
                foreach (AttributeNode attr in this.GetChildByType<AttributesNode>().Attributes)
                    builder.AppendLine("&WizardDataSDT." + attr.NameInDataProvider + " = &" + attr.Name);
            }
            else
            {
                try
                {
                    foreach (AttributeNode att in this.Attributes)
                    {
                        // The attribute whose name equals the IsValid variable name, for example
                        // IsValid_W1, is excluded from the copy.
                        if (this.GetVariableDefAttributeByInternalId("IsValidWizard") != null && this.GetVariableDefAttributeByInternalId("IsValidWizard").GetValue(VariableDefAttribute.PropertyVariableName).ToString() == att.Name)
                            continue;

                        string attributeDataProvider = (this.GetChildByType<AttributesNode>() != null && this.FindAttribute(att.QualifiedName).IsObjectAttribute) ?
                            this.GetChildByType<AttributesNode>().GetChildByType<AttributeNode>(att.QualifiedName).NameInDataProvider :
                            this.GetChildByType<AttributesNode>() == null ? att.Name : att.NameInTransaction;

                        // Collections are copied in a For over Index_ plus InternalName, indexing
                        // the source variable by that loop counter.
                        if (att.IsCollection)
                        {
                            builder.AppendLine("For Index_" + this.InternalName + " = 1 to &" + att.Name + ".Count");
                            builder.AppendLine("&WizardDataSDT." + attributeDataProvider + " = &" + att.Name + "." + attributeDataProvider + "[Index_" + this.InternalName + "]");
                            builder.AppendLine("EndFor");
                        }
                        else if (this.FindAttribute(att.QualifiedName).Attribute.Type.TypeId == Attribute.TypeClassType && (att.IsObjectAttribute || attributeDataProvider != att.Name) && att.IsCollection == false)
                        {

                            builder.AppendLine("&WizardDataSDT." + attributeDataProvider + " = &" + att.Name + "." + attributeDataProvider + "");
                        }
                        else
                        {
                            builder.AppendLine("&WizardDataSDT." + attributeDataProvider + " = &" + att.Name + "");
                        }
                    }
                }
                catch (System.Exception e) { ErrorNotificationsHelper.AddException(e, this.GetType()); }

                // The second copy covers AttributesNode attributes sourced from attributes or from
                // base-table work-with data, and uses NameInDataProvider when no object mapping
                // applies.
                if (this.GetChildByType<AttributesNode>() != null)
                {
                    foreach (AttributeNode att in this.GetChildByType<AttributesNode>().Attributes.Where(att => att.SourceType == AttributeSourceType.Attribute || (att.SourceType == AttributeSourceType.WorkWith && att.SourceLevel == AttributeSourceLevelType.BaseTable)))
                    {
                        string attributeDataProvider = (this.GetChildByType<AttributesNode>() != null && this.FindAttribute(att.QualifiedName).IsObjectAttribute) ?
                            this.GetChildByType<AttributesNode>().GetChildByType<AttributeNode>(att.QualifiedName).NameInDataProvider :
                            this.GetChildByType<AttributesNode>() == null ? att.Name : att.NameInDataProvider;

                        if (att.IsCollection)
                        {
                            builder.AppendLine("For Index_" + this.InternalName + " = 1 to &" + att.Name + ".Count");
                            builder.AppendLine("&WizardDataSDT." + attributeDataProvider + " = &" + att.Name + "." + attributeDataProvider + "[Index_" + this.InternalName + "]");
                            builder.AppendLine("EndFor");
                        }
                        else if (this.FindAttribute(att.QualifiedName).Attribute.Type.TypeId == Attribute.TypeClassType || this.FindAttribute(att.QualifiedName).Attribute.Type.TypeId == Attribute.TypeSdtType)
                        {
                            // Class-typed or SDT-typed attributes produce a line only when their
                            // GeneXus type is NCHAR or NLONGVARCHAR; for other types nothing is
                            // emitted.
                            if (this.FindAttribute(att.QualifiedName).Attribute.Type.Type == GX_AttributeType.GX_NCHAR ||
                                this.FindAttribute(att.QualifiedName).Attribute.Type.Type == GX_AttributeType.GX_NLONGVARCHAR)
                            {
                                builder.AppendLine("&WizardDataSDT." + attributeDataProvider + " = &" + att.Name + "." + attributeDataProvider + "");
                            }
                        }

                        else
                        {
                            builder.AppendLine("&WizardDataSDT." + attributeDataProvider + " = &" + att.Name + "");
                        }


                    }
                }
            }
            // The other wizards' loader calls are appended last, after all SDT assignments.
            GenerateOtherWizardLoadersCalls(builder);

            return builder.ToString();
        }

        // Builds the AssignToSDT body inside a single "if" on the validation-key variable being
        // greater than 1. It loads the SDT or falls back to WizardData, restores key attributes
        // first, and then, for each remaining attribute, updates the SDT value and its validity
        // flag when the panel value differs from the stored one.
        private string generateAssignToSDTCode()
        {
            StringBuilder builder = new StringBuilder();

            // The guard variable is the data-provider key whose value is WIZARD_VALIDATION_KEY.
            // With no match the default pair's null key leaves the condition as "if & > 1".
            builder.AppendLine("if &" + this.GetVariablesFromDataProvider().Where(variable => variable.Value == WizardStructure.WIZARD_VALIDATION_KEY).FirstOrDefault().Key + " > 1 ");
            builder.AppendLine("WizardContentManager.FindWizardDataSDTDefinition(WizardInstanceId)");
            // When loading the SDT definition fails, the SDT is replaced by the current wizard
            // data.
            builder.AppendLine("if NOT WizardDataSDT.Load()");
            builder.AppendLine("&WizardDataSDT = WizardContentManager.GetWizardData(WizardInstanceId)");
            builder.AppendLine("endif");

            List<string> withedAttrs = new List<string>();

            if (this.GetChildByType<AttributesNode>() != null)
            {
                foreach (AttributeNode att in this.GetChildByType<AttributesNode>().Attributes)
                {
                    if (!att.IsKeyAttribute)
                        continue;

                    // Key attributes are read from WizardData and remembered in withedAttrs, so
                    // the main loop does not emit them a second time.
                    builder.AppendLine("&" + att.Name + " = WizardData.Property(\"" + att.Name + "\")");
                    withedAttrs.Add(base.FindAttribute(att.QualifiedName).Name);
                }
            }
            else
            {
                // Without an AttributesNode child, a WorkWithDevices flag line is emitted in place
                // of the key restores.
                builder.AppendLine("&WorkWithDevices = 1");
            }

            // A failure in this loop is reported, and the code continues with the AttributesNode
            // pass and the closing endif.
            try
            {
                foreach (AttributeNode att in this.Attributes)
                {
                    if (this.GetVariableDefAttributeByInternalId("IsValidWizard") != null && this.GetVariableDefAttributeByInternalId("IsValidWizard").GetValue(VariableDefAttribute.PropertyVariableName).ToString() == att.Name)
                        continue;

                    // Key attributes are skipped here only when there is no AttributesNode child;
                    // with one, they were already handled and are filtered by withedAttrs.
                    if (att.IsKeyAttribute && this.GetChildByType<AttributesNode>() == null)
                        continue;

                    // The variable and the stored-value expressions start from the resolved
                    // attribute name. For example, "Customer" with provider member "Id" gives
                    // "&Customer.Id" and "&WizardData.Property(\"Customer\").Id".
                    string postemp1 = "&" + this.FindAttribute(att.QualifiedName).Name;
                    string postemp2 = "&WizardData.Property(\"" + this.FindAttribute(att.QualifiedName).Name + "\")";
                    if (this.GetChildByType<AttributesNode>() != null && this.FindAttribute(att.QualifiedName).IsObjectAttribute)
                    {
                        postemp1 += "." + this.GetChildByType<AttributesNode>().GetChildByType<AttributeNode>(att.QualifiedName).NameInDataProvider;
                        postemp2 += "." + this.GetChildByType<AttributesNode>().GetChildByType<AttributeNode>(att.QualifiedName).NameInDataProvider;
                    }
                    string temp1 = postemp1;
                    string temp2 = postemp2;

                    bool isRelatedAttribute = false;
                    // The property value is cast directly to bool, so a missing or non-boolean
                    // value throws and is caught by the surrounding try.
                    bool isObjectAttribute = (bool)att.GetPropertyValue("IsObjectAttribute");


                    // Attributes already restored as keys are skipped.
                    if (withedAttrs.IndexOf(base.FindAttribute(att.QualifiedName).Name) != -1)
                        continue;

                    if (this.GetChildByType<AttributesNode>() != null)
                    {
                        foreach (AttributeNode xatt in this.GetChildByType<AttributesNode>().Attributes)
                        {
                            if (xatt.SourceType == AttributeSourceType.WorkWith)
                            {
                                // Every work-with attribute source is cast with "as", so a node
                                // that is not a WorkWithAttributeNode gives null and the next
                                // access throws.
                                WorkWithNode.WorkWithAttributeNode wAtt = (xatt as WorkWithNode.WorkWithAttributeNode);

                                // Non-related attributes, and any class-typed target attribute,
                                // are skipped.
                                if (!wAtt.IsRelatedAttribute || base.FindAttribute(att.QualifiedName).Attribute.Type.TypeId == Attribute.TypeClassType)
                                    continue;

                                // The match requires that the first related transaction be the
                                // parent of the target attribute. Later matches overwrite the
                                // expressions set by earlier ones, because the loop does not stop.
                                if (wAtt.RelatedContext.RelatedTransaction.Select(rel => rel.Transaction).FirstOrDefault().QualifiedName == base.FindAttribute(att.QualifiedName).Attribute.KBParent.QualifiedName)
                                {
                                    string postemp = "&" + wAtt.NameInDataProvider;
                                    string postemp3 = "&WizardData.Property(\"" + wAtt.NameInDataProvider + "\")";

                                    temp1 = postemp1 + postemp;
                                    temp2 = postemp2 + postemp3;

                                    if (xatt.IsObjectAttribute && xatt.Value != null)
                                        temp1 += "." + xatt.Value;

                                    if (xatt.IsCollection)
                                        temp1 += "[1]";

                                    if (xatt.IsObjectAttribute && xatt.NameInTransaction != null)
                                        temp2 += "." + xatt.NameInTransaction;

                                    // When the foreign key is not an object attribute, the
                                    // compared value becomes the bare attribute name without "&"
                                    // or member suffix.
                                    if (!wAtt.ForeignKeyAttribute.IsObjectAttribute)
                                        temp1 = base.FindAttribute(att.QualifiedName).Name;

                                    isRelatedAttribute = true;
                                }
                            }
                        }
                    }

                    if (isRelatedAttribute)
                    {
                        // The validity flag is computed with iif. When the panel value differs
                        // from the stored one, it takes the validation-key variable; otherwise it
                        // keeps the is-valid key.
                        builder.AppendLine("&WizardDataSDT." + this.GetVariablesFromDataProvider().Where(variable => variable.Value == WizardStructure.WIZARD_IS_VALID_KEY).FirstOrDefault().Key + " = iif(" + temp1 + " <> WizardDataSDT.Property(\"" + temp2 + "\")," + this.GetVariablesFromDataProvider().Where(variable => variable.Value == WizardStructure.WIZARD_VALIDATION_KEY).FirstOrDefault().Key + "," + this.GetVariablesFromDataProvider().Where(variable => variable.Value == WizardStructure.WIZARD_IS_VALID_KEY).FirstOrDefault().Key + ")");
                        // Substring(1) drops the leading "&", so "&WizardData.Property(\"X\")" is
                        // appended after "&WizardDataSDT." as "WizardData.Property(\"X\")".
                        builder.AppendLine("&WizardDataSDT." + temp2.Substring(1) + " = " + temp1);
                    }
                    else
                    {
                        string warning = "";
                        System.Int32 messageType = -1;
                        System.Boolean existsMessage = false;
                        // Messages are looked up only when the attribute's internal name
                        // references messages. Otherwise messageType stays -1 and no Case wrapper
                        // is added.
                        if (KBNameHelper.HasMessagesReference(att.InternalName))
                        {
                            existsMessage = WizardValidationHelper.GetWarningAndMessageTypeFromAttribute(att, out warning, out messageType);
                        }

                        CodeParser codeParser = new CodeParser(base.FormPart);

                        // The form code counts as assigning the attribute when one parsed variable
                        // name equals the compared expression exactly, including any member
                        // suffix.
                        bool isAssigned = codeParser.GetVariableNames(false, PseudoVariables).FirstOrDefault(kv => kv == $"{temp1}") != null;



                        // An error-type message on an attribute the form does not assign wraps its
                        // update in a Case built from the attribute's logical expression. The
                        // validity flag is set first, and the matching EndCase is emitted further
                        // down.
                        if (messageType == WizardValidationHelper.ERROR && !isAssigned)
                        {
                            builder.AppendLine("Case (" + generateLogicalExpressionFromAttribute(att, null) + ")");

                            builder.AppendLine("&WizardDataSDT." + this.GetVariablesFromDataProvider().Where(variable => variable.Value == WizardStructure.WIZARD_IS_VALID_KEY).FirstOrDefault().Key + " = " + this.GetVariablesFromDataProvider().Where(variable => variable.Value == WizardStructure.WIZARD_VALIDATION_KEY).FirstOrDefault().Key + "");
                        }

                        if (isObjectAttribute)
                        {
                            string attname = this.GetChildByType<AttributesNode>().GetChildByType<AttributeNode>(att.QualifiedName).NameInDataProvider;
                            // Non-class object attributes are compared and copied by member.
                            // Class-typed ones compare the whole value but still assign the
                            // member.
                            if (this.FindAttribute(att.QualifiedName).Attribute.Type.TypeId != Attribute.TypeClassType)
                            {
                                builder.AppendLine("if " + temp1 + "." + attname + " <> " + temp2 + ".Property(\"" + attname + "\") ");
                                builder.AppendLine("	&WizardDataSDT." + this.GetVariablesFromDataProvider().Where(variable => variable.Value == WizardStructure.WIZARD_IS_VALID_KEY).FirstOrDefault().Key + " = iif(" + temp1 + " <> WizardDataSDT.Property(\"" + temp2 + "\")," + this.GetVariablesFromDataProvider().Where(variable => variable.Value == WizardStructure.WIZARD_VALIDATION_KEY).FirstOrDefault().Key + "," + this.GetVariablesFromDataProvider().Where(variable => variable.Value == WizardStructure.WIZARD_IS_VALID_KEY).FirstOrDefault().Key + ")");


                                builder.AppendLine("&WizardDataSDT." + temp2.Substring(1) + "." + attname + " = " + temp1 + "." + attname + "");
                                builder.AppendLine("endif");
                            }
                            else
                            {
                                builder.AppendLine("if " + temp1 + " <> " + temp2 + ".Property(\"" + attname + "\") ");
                                builder.AppendLine("	&WizardDataSDT." + this.GetVariablesFromDataProvider().Where(variable => variable.Value == WizardStructure.WIZARD_IS_VALID_KEY).FirstOrDefault().Key + " = iif(" + temp1 + " <> WizardDataSDT.Property(\"" + temp2 + "\")," + this.GetVariablesFromDataProvider().Where(variable => variable.Value == WizardStructure.WIZARD_VALIDATION_KEY).FirstOrDefault().Key + "," + this.GetVariablesFromDataProvider().Where(variable => variable.Value == WizardStructure.WIZARD_IS_VALID_KEY).FirstOrDefault().Key + ")");


                                builder.AppendLine("&WizardDataSDT." + temp2.Substring(1) + "." + attname + " = " + temp1 + "." + attname + "");
                                builder.AppendLine("endif");

                            }
                        }
                        else
                        {
                            // Plain values are compared as a whole, and both the validity flag and
                            // the SDT value are updated only inside the if.
                            builder.AppendLine("if " + temp1 + " <> " + temp2 + " ");
                            builder.AppendLine("	&WizardDataSDT." + this.GetVariablesFromDataProvider().Where(variable => variable.Value == WizardStructure.WIZARD_IS_VALID_KEY).FirstOrDefault().Key + " = iif(" + temp1 + " <> WizardDataSDT.Property(\"" + temp2 + "\")," + this.GetVariablesFromDataProvider().Where(variable => variable.Value == WizardStructure.WIZARD_VALIDATION_KEY).FirstOrDefault().Key + "," + this.GetVariablesFromDataProvider().Where(variable => variable.Value == WizardStructure.WIZARD_IS_VALID_KEY).FirstOrDefault().Key + ")");

                            builder.AppendLine("&WizardDataSDT." + temp2.Substring(1) + " = " + temp1);
                            builder.AppendLine("endif");
                        }

                        // Closes the Case opened for an unassigned error-type attribute, under the
                        // same condition, so the blocks stay paired.
                        if (messageType == WizardValidationHelper.ERROR && !isAssigned)
                            builder.AppendLine("EndCase");
                    }

                }
            }
            catch (System.Exception e) { ErrorNotificationsHelper.AddException(e, this.GetType()); }

            // The second pass covers AttributesNode attributes sourced from attributes or from
            // base-table work-with data. It builds its expressions from the attribute's own name.
            if (this.GetChildByType<AttributesNode>() != null)
            {
                foreach (AttributeNode att in this.GetChildByType<AttributesNode>().Attributes.Where(att => att.SourceType == AttributeSourceType.Attribute || (att.SourceType == AttributeSourceType.WorkWith && att.SourceLevel == AttributeSourceLevelType.BaseTable)))
                {
                    string temp1 = "&" + att.Name;
                    string temp2 = "&WizardData.Property(\"" + att.Name + "\")";
                    bool isRelatedAttribute = false;
                    bool isObjectAttribute = (bool)att.GetPropertyValue("IsObjectAttribute");
                    if (isObjectAttribute)
                    {
                        string attname = this.GetChildByType<AttributesNode>().GetChildByType<AttributeNode>(att.QualifiedName).NameInDataProvider;
                        temp1 += "." + attname;
                        temp2 += "." + attname;
                    }

                    // Every related node attribute whose first related transaction is the source
                    // attribute's parent replaces the expressions, so the last match wins.
                    foreach (AttributeNode wAtt in this.Attributes)
                    {
                        if (wAtt.IsRelatedAttribute)
                        {
                            if (wAtt.RelatedContext.RelatedTransaction.Select(rel => rel.Transaction).FirstOrDefault().QualifiedName == att.KBParent.QualifiedName)
                            {
                                string temp = wAtt.Name;
                                string temp3 = wAtt.Name;
                                if ((bool)wAtt.GetPropertyValue("IsObjectAttribute"))
                                {
                                    temp += "." + this.GetChildByType<AttributesNode>().GetChildByType<AttributeNode>(wAtt.QualifiedName).NameInDataProvider;
                                    temp3 += "." + this.GetChildByType<AttributesNode>().GetChildByType<AttributeNode>(wAtt.QualifiedName).NameInDataProvider;
                                }
                                temp1 = "&" + temp;
                                temp2 = "&WizardData.Property(\"" + temp3 + "\")";

                                if (wAtt.IsRelatedAttribute && (bool)wAtt.GetPropertyValue("IsObjectAttribute") && wAtt.Value != null)
                                    temp1 += "." + wAtt.Value;
                                if (wAtt.IsCollection == true)
                                    temp1 += "[1]";

                                if ((bool)wAtt.GetPropertyValue("IsObjectAttribute") && wAtt.NameInTransaction != null)
                                    temp2 += "." + wAtt.NameInTransaction;

                                // As in the first pass, a foreign key that is not an object
                                // attribute makes the compared value a bare name.
                                if (!wAtt.ForeignKeyAttribute.IsObjectAttribute)
                                    temp1 = base.FindAttribute(wAtt.QualifiedName).Name;

                                isRelatedAttribute = true;
                            }
                        }
                    }

                    if (isRelatedAttribute)
                    {
                        builder.AppendLine("&WizardDataSDT." + this.GetVariablesFromDataProvider().Where(variable => variable.Value == WizardStructure.WIZARD_IS_VALID_KEY).FirstOrDefault().Key + " = iif(" + temp1 + " <> WizardDataSDT.Property(\"" + temp2 + "\")," + this.GetVariablesFromDataProvider().Where(variable => variable.Value == WizardStructure.WIZARD_VALIDATION_KEY).FirstOrDefault().Key + "," + this.GetVariablesFromDataProvider().Where(variable => variable.Value == WizardStructure.WIZARD_IS_VALID_KEY).FirstOrDefault().Key + ")");

                        builder.AppendLine("&WizardDataSDT." + temp2.Substring(1) + " = " + temp1);
                    }
                    else
                    {
                        if (isObjectAttribute)
                        {
                            string attname = this.GetChildByType<AttributesNode>().GetChildByType<AttributeNode>(att.QualifiedName).NameInDataProvider;
                            if (this.FindAttribute(att.QualifiedName).Attribute.Type.TypeId != Attribute.TypeClassType)
                            {
                                builder.AppendLine("if " + temp1 + "." + attname + " <> " + temp2 + ".Property(\"" + attname + "\") ");


                                builder.AppendLine("	&WizardDataSDT." + this.GetVariablesFromDataProvider().Where(variable => variable.Value == WizardStructure.WIZARD_IS_VALID_KEY).FirstOrDefault().Key + " = iif(" + temp1 + " <> WizardDataSDT.Property(\"" + temp2 + "\")," + this.GetVariablesFromDataProvider().Where(variable => variable.Value == WizardStructure.WIZARD_VALIDATION_KEY).FirstOrDefault().Key + "," + this.GetVariablesFromDataProvider().Where(variable => variable.Value == WizardStructure.WIZARD_IS_VALID_KEY).FirstOrDefault().Key + ")");

                                builder.AppendLine("&WizardDataSDT." + temp2.Substring(1) + "." + attname + " = " + temp1 + "." + attname + "");
                                builder.AppendLine("endif");
                            }
                            else
                            {
                                builder.AppendLine("if " + temp1 + " <> " + temp2 + ".Property(\"" + attname + "\") ");

                                builder.AppendLine("	&WizardDataSDT." + this.GetVariablesFromDataProvider().Where(variable => variable.Value == WizardStructure.WIZARD_IS_VALID_KEY).FirstOrDefault().Key + " = iif(" + temp1 + " <> WizardDataSDT.Property(\"" + temp2 + "\")," + this.GetVariablesFromDataProvider().Where(variable => variable.Value == WizardStructure.WIZARD_VALIDATION_KEY).FirstOrDefault().Key + "," + this.GetVariablesFromDataProvider().Where(variable => variable.Value == WizardStructure.WIZARD_IS_VALID_KEY).FirstOrDefault().Key + ")");

                                builder.AppendLine("&WizardDataSDT." + temp2.Substring(1) + "." + attname + " = " + temp1 + "." + attname + "");
                                builder.AppendLine("endif");
                            }
                        }
                        else
                        {
                            builder.AppendLine("if " + temp1 + " <> " + temp2 + " ");

                            builder.AppendLine("	&WizardDataSDT." + this.GetVariablesFromDataProvider().Where(variable => variable.Value == WizardStructure.WIZARD_IS_VALID_KEY).FirstOrDefault().Key + " = iif(" + temp1 + " <> WizardDataSDT.Property(\"" + temp2 + "\")," + this.GetVariablesFromDataProvider().Where(variable => variable.Value == WizardStructure.WIZARD_VALIDATION_KEY).FirstOrDefault().Key + "," + this.GetVariablesFromDataProvider().Where(variable => variable.Value == WizardStructure.WIZARD_IS_VALID_KEY).FirstOrDefault().Key + ")");

                            builder.AppendLine("&WizardDataSDT." + temp2.Substring(1) + " = " + temp1);
                            builder.AppendLine("endif");
                        }
                    }
                }

            }
            // Closes the validation-key if opened at the top of this body.
            builder.AppendLine("endif");

            return builder.ToString();
        }

        // Builds the DoPrevious body. Step is decremented only when it is above 1, and the
        // controller is called.
        private string generateDoPreviousCode()
        {
            StringBuilder builder = new StringBuilder();

            builder.AppendLine("if Step_" + this.InternalName + " > 1");
            builder.AppendLine("	&Step_" + this.InternalName + " = Step_" + this.InternalName + " - 1");

            string conditionalStepsMethod = this.GetMethodDefAttributeByInternalId("LoadConditionalStepControler").GetValue(MethodDefAttribute.PropertyName).ToString();
            builder.AppendLine($"if !{conditionalStepsMethod}");
            builder.AppendLine("endif");
            // An unavailable step invokes the Previous event again, and the Previous event body
            // registered in GetMethods is DoPrevious, so the step keeps moving back while
            // unavailable. The outer "Step > 1" guard stops it at step 1.
            builder.AppendLine("if !IsWizardStepAvailable_" + this.InternalName);
            builder.AppendLine("	" + this.GetMethodDefAttributeByInternalId("Previous").GetValue(MethodDefAttribute.PropertyName));
            builder.AppendLine("	!");
            builder.AppendLine("endif");
            builder.AppendLine("endif");

            return builder.ToString();
        }

        /// <summary>
        /// Generates the do next contract code based on the variables definded and attributes
        /// </summary>
        /// <returns></returns>
        private string generateDoNextCode()
        {
            // Mirrors DoPrevious. The upper bound comes from Steps.Count at generation time, so
            // with four steps the guard reads "if Step_W1 < 4". A null Steps throws here.
            StringBuilder builder = new StringBuilder();

            builder.AppendLine("if Step_" + this.InternalName + " < " + this.Steps.Count);
            builder.AppendLine("	&Step_" + this.InternalName + " = Step_" + this.InternalName + " + 1");

            string conditionalStepsMethod = this.GetMethodDefAttributeByInternalId("LoadConditionalStepControler").GetValue(MethodDefAttribute.PropertyName).ToString();
            builder.AppendLine($"if { conditionalStepsMethod }");
            builder.AppendLine("endif");
            // An unavailable step invokes the Next event again, so the generated code keeps
            // advancing until it reaches an available step.
            builder.AppendLine("if !IsWizardStepAvailable_" + this.InternalName);
            builder.AppendLine("	" + this.GetMethodDefAttributeByInternalId("Next").GetValue(MethodDefAttribute.PropertyName));
            builder.AppendLine("	!");
            builder.AppendLine("endif");
            builder.AppendLine("endif");

            return builder.ToString();
        }

        /// <summary>
        /// Generates the GoToStep method code.
        /// </summary>
        /// <returns>GoToStep code</returns>
        public string GenerateGoToStepMethod(IBaseDesignerNode sender, object parameter)
        {
            // The first branch uses the sender's InternalName and the else branch uses this
            // node's. GetMethods passes this node, so the two match there. The parameter argument
            // is not read.
            StringBuilder builder = new StringBuilder();

            // Jumping is allowed only back to or at the stored step. WizardStep, IsValid and Step
            // are then set to StepNumber, and the data is reloaded.
            builder.AppendLine("if StepNumber_" + sender.InternalName + " <= WizardStep_" + sender.InternalName);
            builder.AppendLine("	&WizardStep_" + sender.InternalName + " = StepNumber_" + sender.InternalName);
            builder.AppendLine("	&IsValid_" + sender.InternalName + " = StepNumber_" + sender.InternalName);
            builder.AppendLine("	&Step_" + sender.InternalName + " = StepNumber_" + sender.InternalName);
            builder.AppendLine("	&WizardData = WizardContentManager.GetWizardData(WizardInstanceId)");
            // The "&" prefix is added only when the AuxIndex definition holds a non-null name, and
            // the counter is reset to 0 for the reload.
            string assign = (this.GetVariableDefAttributeByInternalId("AuxIndex").GetValue(VariableDefAttribute.PropertyVariableName) == null) ? "" : "&";
            builder.AppendLine("	" + assign + this.GetVariableDefAttributeByInternalId("AuxIndex").GetValue(VariableDefAttribute.PropertyVariableName) + " = 0");

            // The chosen step is written back into WizardData and saved through UpdateWizardData
            // before LoadStep runs, so a later load restores the same position.
            builder.AppendLine("	&WizardData.Property(\"WizardStep\") = &WizardStep_" + this.InternalName);
            builder.AppendLine("	WizardContentManager.UpdateWizardData(WizardInstanceId, &WizardData)");
            builder.AppendLine("	" + this.GetMethodDefAttributeByInternalId("LoadStep").GetValue(MethodDefAttribute.PropertyName));
            // A jump forward past the stored step keeps the current values, resets Step to
            // WizardStep when the controller call is false, commits, and then runs the
            // U_GlobalWizardNext sub.
            builder.AppendLine("else");
            builder.AppendLine("	&Step_" + this.InternalName + " = &Step_" + this.InternalName + "");
            builder.AppendLine("	&IsValid_" + this.InternalName + " = &IsValid_" + this.InternalName + "");
            builder.AppendLine("	&WizardStep_" + this.InternalName + " = &WizardStep_" + this.InternalName + "");

            string conditionalStepsMethod = this.GetMethodDefAttributeByInternalId("LoadConditionalStepControler").GetValue(MethodDefAttribute.PropertyName).ToString();
            builder.AppendLine($"if !{conditionalStepsMethod}");
            builder.AppendLine("	&Step_" + this.InternalName + " = &WizardStep_" + this.InternalName + "");
            builder.AppendLine("endif");
            builder.AppendLine("	Commit");
            builder.AppendLine("	" + this.GetMethodDefAttributeByInternalId("U_GlobalWizardNext").GetValue(MethodDefAttribute.PropertyName));

            builder.AppendLine("endif");
            return builder.ToString();
        }

    }
}
