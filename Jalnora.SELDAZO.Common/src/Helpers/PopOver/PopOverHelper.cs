/*
 * Builds GeneXus code and abstract layout markup for popovers attached to controls. Popover
 * generators form a tree: each has direct popover nodes and may have sub-generators. A generator
 * takes part only when it has at least one direct node. The layout, initialization code and events
 * are produced for a generator and its direct sub-generators, while variable definition recurses
 * further. At runtime the generated code adds one item per node to a shared collection variable
 * and clears it on grid refresh. The ActivateComponent event loads the selected URL into the web
 * component, and the ClearComponent event replaces it with a placeholder.
 */
using Artech.Architecture.Common.Objects;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Artech.Genexus.Common.Helpers;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.Helpers.PopOver
{
    public static class PopOverHelper
    {
        /// <summary>
        /// The in-grid security condition replaces the plain one when insideGrid is set, even if it
        /// is empty, and the plain one is not used as a fallback. The security condition goes
        /// first: "&amp;CanView" and "&amp;Id &gt; 0" give "&amp;CanView and &amp;Id &gt; 0". If
        /// both are empty the result is null, which callers treat as "no If wrapper".
        /// </summary>
        public static string GetPopOverFullCondition(IPopOverNode popOverNode, bool insideGrid)
        {
            string securityCondition = popOverNode.GetSecurityPlainCondition();

            if (insideGrid)
            {
                securityCondition = popOverNode.GetSecurityInGridCondition();
            }

            if(!string.IsNullOrEmpty(popOverNode.GetCondition()) && !string.IsNullOrEmpty(securityCondition))
                return securityCondition + " and " + popOverNode.GetCondition();
            else if (!string.IsNullOrEmpty(popOverNode.GetCondition()))
                return popOverNode.GetCondition();
            else if (!string.IsNullOrEmpty(securityCondition))
                return securityCondition;
            
            return null;
        }

        /// <summary>
        /// Each transaction node gets its own item variable, named from the item name plus the
        /// index; item PopOverItem with index 2 gives PopOverItem2. The call passes
        /// insideTransaction true, so no Url assignment is emitted.
        /// </summary>
        public static void AttachPopOverSDTTransaction(StringBuilder sb, IPopOverNode popOverNode, IPopOverGenerator popOverGenerator, int index)
        {
            AttachPopOverSDT(sb, popOverNode, popOverGenerator, false, true, popOverGenerator.PopOverControlsSDTITem + index.ToString().TrimEnd());
        }

        
        /// <summary>
        /// If and EndIf are both driven by the same fullCondition, so they are emitted as a pair or
        /// not at all. Each call creates a fresh item, binds it to the control's InternalName and
        /// adds it to the collection.
        /// </summary>
        static void AttachPopOverSDT(StringBuilder sb, IPopOverNode popOverNode, IPopOverGenerator popOverGenerator, bool insideGrid, bool insideTransaction, string sdtItemName)
        {
            string fullCondition = GetPopOverFullCondition(popOverNode, insideGrid);

            if (!string.IsNullOrEmpty(fullCondition))
                sb.AppendLine("If " + fullCondition);

            sb.AppendLine("&" + sdtItemName + " = new()");
            sb.AppendLine("&" + sdtItemName + ".AttachedControl = " + popOverNode.GetControl() + ".InternalName");

            if (!insideTransaction)
                sb.AppendLine("&" + popOverGenerator.PopOverControlsSDTITem + ".Url = " + popOverNode.GetUrl());

            sb.AppendLine("&" + popOverGenerator.PopOverControlsSDT + ".Add(&" + sdtItemName + ")");

            if (!string.IsNullOrEmpty(fullCondition))
                sb.AppendLine("EndIf");
        }

        /// <summary>
        /// Outside transactions one item variable is reused for every node; this works because each
        /// attach reassigns it with new() before adding it to the collection.
        /// </summary>
        public static void AttachPopOverSDT(StringBuilder sb, IPopOverNode popOverNode, IPopOverGenerator popOverGenerator, bool insideGrid)
        {
            AttachPopOverSDT(sb, popOverNode, popOverGenerator, insideGrid, false, popOverGenerator.PopOverControlsSDTITem);
        }
          
        /// <summary>
        /// The collection, item and selected-URL variables are defined only for generators with
        /// direct nodes. Recursion into sub-generators continues only while
        /// ShouldGeneratePopOverControls holds for the current generator, so deeper levels are
        /// reached only through qualifying parents.
        /// </summary>
        public static void DefineAllVariablesForPopOver(IDictionary<string, string> varDefinitions, IPopOverGenerator popOverGenerator)
        {
            if(ShouldGeneratePlainPopOversControls(popOverGenerator))
            {
                VariableDefinitionHelper.AddVariable(varDefinitions, popOverGenerator.PopOverControlsSDT, Artech.Genexus.Common.Helpers.Variables.Sdt(popOverGenerator.PopOverControlsSDT, "K2BPopOver"));
                VariableDefinitionHelper.AddVariable(varDefinitions, popOverGenerator.PopOverControlsSDTITem, Artech.Genexus.Common.Helpers.Variables.Sdt(popOverGenerator.PopOverControlsSDTITem, "K2BPopOver.K2BPopOverItem"));
                VariableDefinitionHelper.AddVariable(varDefinitions, popOverGenerator.PopOverSelectedUrl, Artech.Genexus.Common.Helpers.Variables.BasedOnDomain(popOverGenerator.PopOverSelectedUrl, "GeneXus.Url"));
            }

            if (ShouldGeneratePopOverControls(popOverGenerator) && popOverGenerator.GetPopOverGenerators() != null)
            {
                foreach (IPopOverGenerator subPopOver in popOverGenerator.GetPopOverGenerators())
                {
                    DefineAllVariablesForPopOver(varDefinitions, subPopOver);
                }
            }
        }

        /// <summary>
        /// A null or empty sequence of direct nodes means nothing is generated for this generator;
        /// Count() enumerates the whole sequence.
        /// </summary>
        public static bool ShouldGeneratePlainPopOversControls(IPopOverGenerator popOverGenerator)
        {
            IEnumerable<IPopOverNode> elements = popOverGenerator.GetPopOverDirectElements();
            if (elements == null)
                return false;

            return elements.Count() > 0;
        }

        /// <summary>
        /// True when this generator is a root with direct nodes, or when any direct sub-generator
        /// has direct nodes. A generator that has a parent and its own nodes, but no qualifying
        /// sub-generators, returns false.
        /// </summary>
        public static bool ShouldGeneratePopOverControls(IPopOverGenerator popOverGenerator)
        {
            bool result = ShouldGeneratePlainPopOversControls(popOverGenerator) && !popOverGenerator.HasParent;

            if (result)
                return result;

            if (popOverGenerator.GetPopOverGenerators() != null)
            {
                return popOverGenerator.GetPopOverGenerators().Any(currentPopOver => ShouldGeneratePlainPopOversControls(currentPopOver));
            }
            return false;
        }

        /// <summary>
        /// Points the popover control at its section through the section's InternalName. Outside
        /// transactions the section also starts hidden.
        /// </summary>
        public static void AppendPopOverComponentInitialization(StringBuilder sb, IPopOverGenerator popOverGenerator, bool insideTransaction)
        {
            sb.AppendLine(popOverGenerator.PopOverUCName + ".ComponentContainerControlName = " + popOverGenerator.PopOverSectionName + ".InternalName");

            if (!insideTransaction)
            {
                AppendHidePopOverComponent(sb, popOverGenerator);
            }
        }

        public static void AppendHidePopOverComponent(StringBuilder sb, IPopOverGenerator popOverGenerator)
        {
            sb.AppendLine(popOverGenerator.PopOverSectionName + ".Visible = False");
        }

        /// <summary>
        /// Clears the collection so that items attached on the previous load are not added a second
        /// time.
        /// </summary>
        public static void AppendPopOverGridRefresh(StringBuilder sb, IPopOverGenerator popOverGenerator)
        {
            if (ShouldGeneratePlainPopOversControls(popOverGenerator))
                sb.AppendLine("&" + popOverGenerator.PopOverControlsSDT + ".Clear()");
        }

        public static void AppendPopOverTransactionPlainCode(StringBuilder sb, IPopOverGenerator popOverGenerator)
        {
            AppendPopOverPlainCode(sb, popOverGenerator, false, true);
        }

        /// <summary>
        /// Only a root generator initializes itself here; each qualifying sub-generator is
        /// initialized in the second loop, but its nodes are not attached by this method. In
        /// transaction mode the index starts at 1 and grows once per node, giving each node a
        /// distinct item variable.
        /// </summary>
        private static void AppendPopOverPlainCode(StringBuilder sb, IPopOverGenerator popOverGenerator, bool insideGrid, bool insideTransaction)
        {
            if (ShouldGeneratePlainPopOversControls(popOverGenerator))
            {
                if(!popOverGenerator.HasParent)
                    AppendPopOverComponentInitialization(sb, popOverGenerator, insideTransaction);

                int index = 1;

                foreach (IPopOverNode node in popOverGenerator.GetPopOverDirectElements())
                {
                    if (!insideTransaction) 
                        AttachPopOverSDT(sb, node, popOverGenerator, insideGrid);
                    else
                    {
                        AttachPopOverSDTTransaction(sb, node, popOverGenerator, index);
                        index++;
                    }
                }
            }

            if (popOverGenerator.GetPopOverGenerators() != null)
            {
                foreach (IPopOverGenerator subPopOver in popOverGenerator.GetPopOverGenerators())
                {
                    if (ShouldGeneratePlainPopOversControls(subPopOver))
                        AppendPopOverComponentInitialization(sb, subPopOver, insideTransaction);
                }
            }
        }
        
        public static void AppendPopOverPlainCode(StringBuilder sb, IPopOverGenerator popOverGenerator, bool insideGrid)
        {
            AppendPopOverPlainCode(sb, popOverGenerator, insideGrid, false);
        }

        /// <summary>
        /// Emits two section items: one holds the popover user control bound to the collection and
        /// selected-URL variables, and the other holds a section, named after the generator, that
        /// wraps the web component. This section is the container that
        /// AppendPopOverComponentInitialization links and hides.
        /// </summary>
        public static void GetAbstractPopOverPlainControls(StringBuilder sb, IPopOverGenerator popOverGenerator, Artech.Architecture.Common.Objects.KBModel model)
        {
            sb.Append(WebLayoutHelper.BeginSectionItem());
            Dictionary<string, object> properties = new Dictionary<string,object>();
            properties["PopOverControls"] = "&" + popOverGenerator.PopOverControlsSDT;
            properties["PopOverSelectedUrl"] = "&" + popOverGenerator.PopOverSelectedUrl;
                
            sb.Append(WebLayoutHelper.UserControl(model, popOverGenerator.PopOverUCName, "K2BPopOver", properties));
            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.BeginSectionItem());
            sb.Append(WebLayoutHelper.BeginSection(popOverGenerator.PopOverSectionName, "K2BT_PopOverContainer"));
            sb.Append(WebLayoutHelper.BeginSectionItem());
            sb.Append(WebLayoutHelper.WebComponent(popOverGenerator.PopOverWebComponentName, null));
            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.EndSection());
            sb.Append(WebLayoutHelper.EndSectionItem());
        }

        /// <summary>
        /// Mirrors AppendPopOverPlainCode: the root gets controls only when it has no parent, and
        /// each direct sub-generator gets them when it has nodes. The result is an empty string
        /// when none qualify.
        /// </summary>
        public static string GetAbstractPopOverControls(IPopOverGenerator popOverGenerator, Artech.Architecture.Common.Objects.KBModel model)
        {
            StringBuilder sb = new StringBuilder();

            if (ShouldGeneratePlainPopOversControls(popOverGenerator) && !popOverGenerator.HasParent)
            {
                GetAbstractPopOverPlainControls(sb, popOverGenerator, model);
            }

            if (popOverGenerator.GetPopOverGenerators() != null)
            {
                foreach (IPopOverGenerator subPopOver in popOverGenerator.GetPopOverGenerators())
                {
                    if (ShouldGeneratePlainPopOversControls(subPopOver))
                        GetAbstractPopOverPlainControls(sb, subPopOver, model); 
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Emits nothing for generators without direct nodes, which matches the cases where no
        /// popover control is laid out.
        /// </summary>
        public static void GeneratePopOverActivateComponentEvent(StringBuilder sb, IPopOverGenerator popOverGenerator)
        {
            if (!ShouldGeneratePlainPopOversControls(popOverGenerator))
                return;

            sb.AppendLine("Event " + popOverGenerator.PopOverUCName + ".ActivateComponent");
            sb.Append(GeneratePopOverActivateComponent(popOverGenerator));
            sb.AppendLine("EndEvent");
        }

        /// <summary>
        /// Covers the generator and its direct sub-generators only. Each event method repeats the
        /// direct-node check, so a generator that does not qualify adds no text.
        /// </summary>
        public static void GenerateAllPopOverEvents(StringBuilder sb, IPopOverGenerator popOverGenerator)
        {
            GeneratePopOverActivateComponentEvent(sb, popOverGenerator);
            GeneratePopOverClearComponentEvent(sb, popOverGenerator);

            if (popOverGenerator.GetPopOverGenerators() != null)
            {
                foreach (IPopOverGenerator subPopOver in popOverGenerator.GetPopOverGenerators())
                {
                    GeneratePopOverActivateComponentEvent(sb, subPopOver);
                    GeneratePopOverClearComponentEvent(sb, subPopOver);
                }
            }
        }

        public static void GeneratePopOverClearComponentEvent(StringBuilder sb, IPopOverGenerator popOverGenerator)
        {
            if (!ShouldGeneratePlainPopOversControls(popOverGenerator))
                return;

            sb.AppendLine("Event " + popOverGenerator.PopOverUCName + ".ClearComponent");
            sb.Append(GeneratePopOverClearComponent(popOverGenerator));
            sb.AppendLine("EndEvent");
        }

        /// <summary>
        /// Returns null when the generator has no direct nodes; StringBuilder.Append ignores a null
        /// string, so the event callers then add nothing.
        /// </summary>
        public static string GeneratePopOverActivateComponent(this IPopOverGenerator popOverGenerator)
        {
            if (ShouldGeneratePlainPopOversControls(popOverGenerator))
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(popOverGenerator.PopOverWebComponentName + ".Object = CreateFromUrl(&" + popOverGenerator.PopOverSelectedUrl + ")");
                return sb.ToString();
            }

            return null;
        }

        public static string GeneratePopOverClearComponent(this IPopOverGenerator popOverGenerator)
        {
            if (ShouldGeneratePlainPopOversControls(popOverGenerator))
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(popOverGenerator.PopOverWebComponentName + ".Object = LanviRaComponentPlaceHolder.Create()");
                return sb.ToString();
            }

            return null;
        }

    }
}
