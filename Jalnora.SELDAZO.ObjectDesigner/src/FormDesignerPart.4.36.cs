/*
 * Saves a FormDesignerPart's designer tree into its SDPanel and tracks which generated controls
 * were kept, renamed, added or dropped since the last save. OnSaveSDPanel drives the flow: it
 * computes variable differences, wraps layout generation in StartCollectControls and
 * EndCollectControls so BeforeReturnGetControlNameFromId can sort each control name, then passes
 * the results to event generation. The generated variables, events, rules and layout are packed
 * into one detail XML element and deserialized into the panel's pattern element. The
 * control-tracking fields are shared state between these calls, and
 * UpdateInformationOfGeneratedItems stores the final lists on the root element for the next
 * comparison. Source renders the node tree as indented text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Packages.Patterns.Objects;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    [KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, Jalnora.Architecture.Common.Objects.ISource
    {
        /// <summary>
        /// Writes the designer's content into the SDPanel; the out collections hold the variable
        /// and method differences found by the generators, and lastVariables and lastEvents are
        /// passed by ref into those generators.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void OnSaveSDPanel(object part,
            ref List<string> lastVariables,
            out BaseCollection<FormVariable> newVariables,
            out BaseCollection<FormVariable> deleteVariables,
            out BaseCollection<FormVariable> sameVariables,
            out BaseCollection<MethodCode> newMethods,
            out BaseCollection<MethodCode> deleteMethods,
            out BaseCollection<ReplaceMethod> sameMethods,
            out List<string> lastEvents)
        {
            BaseCollection<CodeFragment> definition;
            SDPanel sdPanel = (part as FormDesignerPart).KBObject as SDPanel;
            string variablesXml, conditionsXml, layoutXml;
            StringBuilder detailsXml;
            XmlDocument variablesDocument;

            Generator.Generator.GenerateVariablesForSDPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
            VariablesPart variablesPart = sdPanel.Parts.Get<VariablesPart>();
            // Events recorded by the previous save, which GenerateEvents receives by ref to
            // compare against.
            lastEvents = (part as FormDesignerPart).RootElement.LastGeneratedEvents();
            (part as FormDesignerPart).StartCollectControls();
            // Layout generation must run between Start and End so that each control name it
            // resolves goes through BeforeReturnGetControlNameFromId; End then settles the delete
            // list that GenerateEvents reads below.
            layoutXml = ((ISDRootLayoutGenerator)(part as FormDesignerPart).RootElement).GenerateLayout();
            (part as FormDesignerPart).EndCollectControls();
            Generator.Generator.GenerateEvents(part,
                                               new VirtualEventsPart((part as FormDesignerPart).KBObject),
                                               sameVariables, deleteVariables,
                                               (part as FormDesignerPart)._sameControls, (part as FormDesignerPart)._deleteControls,
                                               out newMethods, out deleteMethods, out sameMethods, ref lastEvents,
                                               out definition);

            // Lets a subscriber rewrite the body of each user method before it is stored;
            // fragments with no definition attribute or another visibility type are kept as
            // generated.
            if ((part as FormDesignerPart).OnUserMethodCustomization != null)
            {
                foreach (MethodCode methodCode in from CodeFragment s in definition
                                                  where s is MethodCode
                                                  select s as MethodCode)
                {
                    if (methodCode.DefAttribute == null)
                        continue;
                    if (methodCode.DefAttribute.Type != MethodVisibilityType_Enum.UserMethod)
                        continue;
                    UserMethodCustomizationArgs userMethodCustomizationArgs = new UserMethodCustomizationArgs(
                        methodCode.ClassName, methodCode.HashId, methodCode.Method,
                        methodCode.DefAttribute as MethodDefAttribute);
                    (part as FormDesignerPart).OnUserMethodCustomization.Invoke(part, userMethodCustomizationArgs);
                    // The handler's change to the args' Method is copied back, so ToString below
                    // emits the rewritten body.
                    methodCode.Method = userMethodCustomizationArgs.Method;
                }
            }

            StringBuilder detailsXmlBuilder = new StringBuilder();
            // One fragment per line; the trailing newline is removed by TrimEnd before escaping.
            foreach (CodeFragment codeFragment in definition)
                detailsXmlBuilder.AppendLine(codeFragment.ToString());
            variablesXml = VariableTransformation.ToXml<KMString>(variablesPart);
            // No conditions are generated, so that attribute is written empty.
            conditionsXml = "";

            detailsXml = new StringBuilder();
            // Each text value is escaped because it goes inside a double-quoted attribute; the
            // layout is appended unescaped as child content, so it must itself be well-formed XML
            // or LoadXml throws.
            detailsXml.Append("<detail variables=\"");
            detailsXml.Append(SecurityElement.Escape(variablesXml));
            detailsXml.Append("\" events=\"");
            detailsXml.Append(SecurityElement.Escape(detailsXmlBuilder.ToString().TrimEnd()));
            detailsXml.Append("\" conditions=\"");
            detailsXml.Append(SecurityElement.Escape(conditionsXml));
            detailsXml.Append("\" rules=\"");
            detailsXml.Append(SecurityElement.Escape(sdPanel.Parts.Get<VirtualRulesPart>().Source));
            detailsXml.Append("\">");
            detailsXml.Append(layoutXml);
            detailsXml.Append("</detail>");
            variablesDocument = new XmlDocument();
            variablesDocument.LoadXml(detailsXml.ToString());
            // Replaces the panel element's content with the detail element built above.
            sdPanel.PatternPart.PanelElement.Deserialize(variablesDocument.DocumentElement, SerializationFormat.Xml);
            (part as FormDesignerPart).KBObject.SetDirty();

            // If the panel is open in the editor, marks its first layout document part dirty so
            // the editor picks up the change; without UI services this step is skipped.
            if (UIServices.IsInitialized && UIServices.DocumentManager.IsOpenDocument(sdPanel, out IGxDocument document))
            {
                foreach (IGxDocumentPart documentPart in document.GetDocumentParts())
                {
                    if (documentPart.Part is VirtualLayoutPart)
                    {
                        documentPart.IsDirty = true;
                        break;
                    }
                }
            }

            OutputMessages messages = new OutputMessages();
            // A valid panel returns here with the collected control lists still in place; an
            // invalid one clears them and throws with the validation messages.
            if ((part as FormDesignerPart).KBObject.Validate(messages))
                return;
            (part as FormDesignerPart).ReleaseCollectControls();
            throw new ValidationException(String.Format("The panel {0} is not valid.", (part as FormDesignerPart).KBObject.Name), messages);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateInformationOfGeneratedItems(List<string> lastVariables,
            List<string> lastEvents)
        {
            // Each node refreshes its generator-related properties first, then the three lists are
            // stored on the root so the next save compares against them; _lastControls is the list
            // set by EndCollectControls.
            foreach (BaseDesignerNode node in GetNodesCollection(true))
                node.UpdatePropertiesUsedInGenerator();

            RootElement.SetLastGeneratedVariables(lastVariables);
            RootElement.SetLastGeneratedEvents(lastEvents);
            RootElement.SetLastGeneratedControls(_lastControls);
        }
        /// <summary>
        /// Control-name bookkeeping for one save: _lastControls starts as the previous save's names
        /// and loses each name matched again, _newLastControls gathers every name produced now,
        /// _newControls only the unmatched ones, _sameControls maps old names to new, and
        /// _deleteControls receives the leftovers.
        /// </summary>
        BaseCollection<string> _newControls;
        BaseCollection<string> _deleteControls;
        Dictionary<string, string> _sameControls;
        List<string> _lastControls;
        List<string> _newLastControls;
        /// <summary>
        /// True only between StartCollectControls and EndCollectControls.
        /// </summary>
        bool _insideWebFormGenerator;
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReleaseCollectControls()
        {
            // Drops the per-save collections; OnSaveSDPanel calls this only on its validation
            // failure path.
            _newLastControls = null;
            _newControls = null;
            _deleteControls = null;
            _sameControls = null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EndCollectControls()
        {
            _insideWebFormGenerator = false;
            // Any name still left in _lastControls was not produced again and is marked for
            // deletion. For example, with last names A and B, if the layout resolves A as A2 and
            // adds a new C, then A maps to A2, C is new, B goes to delete and the last list
            // becomes A2, C.
            _deleteControls.AddRange(_lastControls);
            _lastControls = _newLastControls;
        }
        bool RuningFormGenerator
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _insideWebFormGenerator; }
        }
        public string Source
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                int indentSpaces = 3;
                StringBuilder detailsXml = new StringBuilder();
                string indent, name, value;
                // Depth-first walk using an explicit stack of (depth, node) pairs; children are
                // pushed in reverse so they pop in their original order.
                Stack<(int, BaseDesignerNode)> stack = new Stack<(int, BaseDesignerNode)>();
                (int, BaseDesignerNode) level;
                if (_RootNode != null)
                {
                    stack.Push((0, _RootNode));
                    while(stack.Count>0)
                    {
                        level = stack.Pop();
                        // Each non-root node gets a header line. With 3-space steps, a depth-1
                        // node prints -->Name; and a depth-2 node prints three spaces then
                        // -->Name;. The root gets no header.
                        if (level.Item1 > 0)
                            detailsXml.AppendLine(new string(' ', (level.Item1 - 1) * indentSpaces) + new string('-', indentSpaces - 1) + ">" + level.Item2.Name + ";");
                        // Properties are indented by depth times 3 spaces, so the root's have no
                        // indent and a depth-1 node's have three.
                        indent = new string(' ', level.Item1 * indentSpaces);

                        foreach (Property Datum in level.Item2.Element.Properties)
                        {
                            // Only non-default properties not in InternalProperties are listed,
                            // each under its descriptor's display name.
                            if (Datum.IsDefault) continue;
                            if (InternalProperties.Contains(Datum.Name)) continue;
                            name = level.Item2.Element.GetPropertyDescriptor(Datum.Name).DisplayName;
                            value = level.Item2.Element.GetPropertyValueString(Datum.Name);
                            detailsXml.AppendLine(indent + name + " = " + value + ";");
                        }
                        // This increments the popped copy, so each child is pushed one level
                        // deeper.
                        level.Item1++;
                        foreach (BaseDesignerNode child in level.Item2.GetChildren().Reverse())
                        {
                            stack.Push((level.Item1, child));
                        }
                    }
                }
                // Returns an empty string when there is no root node.
                return detailsXml.ToString();
            }
            // The text is read-only; assigning it throws NotSupportedException.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { throw new NotSupportedException(); }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartCollectControls()
        {
            _insideWebFormGenerator = true;
            // Loads the names stored by the previous save; the other collections start empty for
            // this run.
            _lastControls = RootElement.LastGeneratedControls();
            _newControls = new BaseCollection<string>();
            _newLastControls = new List<string>();
            _deleteControls = new BaseCollection<string>();
            _sameControls = new Dictionary<string, string>();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode, ControlDefAttribute controlDefAtt, string newName,
                                                       string oldName)
        {
            // Nothing is recorded outside a collecting run or for definitions of type None.
            if (!RuningFormGenerator)
                return;
            if (controlDefAtt.Type == TypeOfControl.None)
                return;
            // A name seen last time is recorded under its new name and removed from _lastControls,
            // so EndCollectControls does not delete it; Remove drops only one occurrence.
            if (_lastControls.Contains(oldName))
            {
                _newLastControls.Add(newName);
                _sameControls[oldName] = newName;
                _lastControls.Remove(oldName);
            }
            else
            {
                _newControls.Add(newName);
                _newLastControls.Add(newName);
            }
        }
    }
}
