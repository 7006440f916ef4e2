/*
 * Rebuilds an SD panel's pattern instance from the designer node tree and tracks which generated
 * variables, events and controls are new, kept or removed since the last save. On save, variables
 * are compared with the previous list first. Control collection is then switched on around layout
 * generation, so that control-name lookups record renamed and new controls. Event generation then
 * uses those control results. Variables, events, rules and layout are packed into one detail XML
 * element, deserialized into the pattern instance, and validated.
 * UpdateInformationOfGeneratedItems stores the latest names on the root node for the next
 * comparison, and Source renders the tree as indented text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Packages.Patterns.Objects;
using GarmeLin.WorkWithDevices.EventoHandlers;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using GarmeLin.WorkWithDevices.Properties;
using GarmeLin.WorkWithDevices.Types;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;

using LanviRa.Utils.GenericArguments;
using LanviRa.Utils.GenericArguments.Helpers;
using LanviRa.Utils.Helpers;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    [KBObjectPartDescriptor("FormDesigner", @"Artech.SELDAZO.ObjectDesigner.Resources, Folder",
                            Description = "Designer")]
    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
        /// <summary>
        /// Step order matters: variables, then collecting controls around layout generation, then
        /// events, which need the control results filled in by EndCollectControls. Throws
        /// ValidationException when the rebuilt object fails validation.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void OnSaveSDPanel(object part, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables,
                                                            out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
        {
            // Filled by GenerateEvents; its fragments, in order, form the events text written into
            // the detail element.
            BaseCollection<CodeFragment> codeFragments;

            // The code assumes the owning object is an SDPanel, since pattern is used unchecked
            // below.
            var pattern = ((FormDesignerPart)part).KBObject as SDPanel;
            Generator.Generator.GenerateVariablesForSDPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
            VariablesPart variables = pattern.Parts.Get<VariablesPart>();

            // The event names saved by the previous generation are read before GenerateEvents
            // updates them through the ref parameter.
            lastEvents = ((BaseDesignerRootNode)((FormDesignerPart)part).RootElement).LastGeneratedEvents();

            ((FormDesignerPart)part).StartCollectControls();
            // While collection is on, each call to BeforeReturnGetControlNameFromId during layout
            // generation records the control as renamed or new.
            string layout = ((ISDRootLayoutGenerator)((FormDesignerPart)part).RootElement).GenerateLayout();
            ((FormDesignerPart)part).EndCollectControls();

            // _sameControls and _deleteControls are only complete after EndCollectControls, so
            // this call must follow it.
            var baseCollectionCodeFragment = new VirtualEventsPart(((FormDesignerPart)part).KBObject).GetCodeFragments();
            Generator.Generator.GenerateEvents(part, baseCollectionCodeFragment, sameVariables, deleteVariables, ((FormDesignerPart)part)._sameControls,
                                       ((FormDesignerPart)part)._deleteControls,
                                       out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out codeFragments);

            // Subscribers may rewrite only methods marked Internal; the body they put in args
            // replaces the generated body.
            if (((FormDesignerPart)part).PublicEvents != null)
            {
                foreach (var fragment in codeFragments)
                {
                    if (fragment is MethodCode)
                    {
                        MethodCode method = fragment as MethodCode;
                        if (method.Attribute != null &&
                            method.Attribute.Visibility == MethodVisibilityType_Enum.Internal)
                        {
                            UserMethodCustomizationArgs args = new UserMethodCustomizationArgs(
                                                                    method.Signature, method.Name,
                                                                    method.Node, method.Attribute);

                            ((FormDesignerPart)part).PublicEvents(part, args);
                            method.Body = args.Body;
                        }
                    }
                }
            }

            var sb = new StringBuilder();
            foreach (var fragment in codeFragments)
                sb.Append(fragment.ToString());

            string variablesStr = VariableTransformation.ToXml<KMString>(variables);
            // Conditions are always written empty for SD panels.
            string conditions = "";

            // Variables, events, conditions and rules hold markup or code text, so they are
            // escaped to sit inside attribute values. The layout is appended unescaped as the
            // element's child markup.
            StringBuilder validationSB = new StringBuilder();
            validationSB.Append("<detail variables=\"");
            validationSB.Append(SecurityElement.Escape(variablesStr));
            validationSB.Append("\" events=\"");
            validationSB.Append(SecurityElement.Escape(sb.ToString()));
            validationSB.Append("\" conditions=\"");
            validationSB.Append(SecurityElement.Escape(conditions));
            validationSB.Append("\" rules=\"");
            validationSB.Append(SecurityElement.Escape(pattern.Parts.Get<VirtualRulesPart>().Source));
            validationSB.Append("\">");
            validationSB.Append(layout);
            validationSB.Append("</detail>");

            XmlDocument detailDoc = new XmlDocument();
            detailDoc.LoadXml(validationSB.ToString());
            // The instance content comes from this detail element, and the object is then flagged
            // as changed.
            pattern.PatternPart.Instance.Deserialize(detailDoc.DocumentElement, SerializationFormat.Xml);
            ((FormDesignerPart)part).KBObject.SetDirty();

            // When the panel is open in an editor, only the first VirtualLayoutPart document part
            // is marked dirty so the editor shows the layout as changed.
            if (UIServices.DocumentManager != null && UIServices.DocumentManager.IsOpenDocument(pattern, out IGxDocument document))
            {
                foreach (IGxDocumentPart documentPart in document.GetDocumentParts())
                {
                    if (documentPart.Part is VirtualLayoutPart)
                    {
                        documentPart.Dirty = true;
                        break;
                    }
                }
            }

            // On failure the per-save control collections are cleared before throwing, so the
            // messages gathered in om reach the caller.
            OutputMessages om = new OutputMessages();
            if (!((FormDesignerPart)part).KBObject.Validate(om))
            {
                ((FormDesignerPart)part).ReleaseCollectControls();
                throw new ValidationException(string.Format(Properties.Resources.SDPanelValidationError, ((FormDesignerPart)part).KBObject.Name), om);
            }
        }

        /// <summary>
        /// Call after a successful save. The name lists stored on the root become the baseline that
        /// the next save compares against.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateInformationOfGeneratedItems(List<string> lastVariables, List<string> lastEvents)
        {
            foreach (BaseDesignerNode node in GetNodesCollection(true))
                node.UpdatePropertiesUsedInGenerator();

            RootElement.SetLastGeneratedVariables(lastVariables);
            RootElement.SetLastGeneratedEvents(lastEvents);
            RootElement.SetLastGeneratedControls(_lastControls);
        }

        /// <summary>
        /// Only the per-save collections are dropped; _lastControls keeps whatever
        /// EndCollectControls last assigned to it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReleaseCollectControls()
        {
            _newLastControls = null;
            _newControls = null;
            _deleteControls = null;
            _sameControls = null;
        }

        /// <summary>
        /// Names still in _lastControls were not matched during generation, so they count as
        /// deleted. Example: previous {a,b}, a renamed to a2 and c added gives same {a→a2}, new
        /// {c}, deleted {b}, and the new last list {a2,c}.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EndCollectControls()
        {
            _insideWebFormGenerator = false;
            _deleteControls.AddRange(_lastControls);
            _lastControls = _newLastControls;
        }

        /// <summary>
        /// True only between StartCollectControls and EndCollectControls.
        /// </summary>
        private bool RuningFormGenerator
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _insideWebFormGenerator; }
        }

        /// <summary>
        /// Depth-first preorder walk with an explicit stack. Children are pushed in reverse so they
        /// pop in their original order. Everything goes on one line, with entries separated by ';'
        /// and no line breaks.
        /// </summary>
        public string Source
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                StringBuilder builder = new StringBuilder();
                Stack<(int nTabs, BaseDesignerNode node)> stack = new Stack<(int nTabs, BaseDesignerNode node)>();
                (int nTabs, BaseDesignerNode node) current;
                if (_RootNode != null)
                    stack.Push((0, (BaseDesignerNode)_RootNode));

                int tabs; string blanks, blanks2;
                while (stack.Count > 0)
                {
                    current = stack.Pop();
                    // Each depth level is indented by three spaces.
                    tabs = 3;
                    if (current.nTabs > 0)
                    {
                        // A node at depth 2 gets a header of three spaces, then "-->" and its
                        // context, and its properties are indented six spaces. The root has no
                        // header.
                        blanks2 = new string(' ', (current.nTabs - 1) * tabs);
                        string dashs = new string('-', tabs - 1);
                        builder.Append(string.Concat(blanks2, dashs, ">", current.node.Context, ";"));
                    }
                    blanks = new string(' ', current.nTabs * tabs);
                    foreach (Property property in current.node.Properties.Properties)
                    {
                        // Internal and empty-valued properties are left out; the rest print as
                        // display name = value.
                        if ((InternalProperties.Contains(property.Descriptor.Id)))
                            continue;
                        if (property.IsEmptyValue)
                            continue;
                        string value = current.node.Properties.GetPropertyDescriptor(property.Descriptor.Id).DisplayName;
                        builder.Append(string.Concat(blanks, value, " = ", current.node.Properties.GetPropertyValueString(property.Descriptor.Id), ";"));
                    }
                    // The raised depth is given to every child pushed below.
                    current.nTabs++;
                    foreach (BaseDesignerNode child in System.Linq.Enumerable.Reverse<BaseDesignerNode>(current.node.Children))
                        stack.Push((current.nTabs, child));
                }

                return builder.ToString();
            }
            // Source is read-only in practice, because setting it always throws.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Must run before layout generation. It resets the per-save collections and loads the
        /// previous control names from the root node as the list to match against.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartCollectControls()
        {
            _newControls = new BaseCollection<string>();
            _deleteControls = new BaseCollection<string>();
            _sameControls = new Dictionary<string, string>();
            _insideWebFormGenerator = true;
            _newLastControls = new List<string>();
            _lastControls = RootElement.LastGeneratedControls();
        }

        /// <summary>
        /// Records a control only while the generator is running and only when its definition is
        /// specific. A name found in the previous list is moved into _sameControls and removed, so
        /// leftovers become deletions. If the same oldName arrives a second time, it is treated as
        /// new.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode, ControlDefAttribute controlDefAtt, string newName, string oldName)
        {
            if (RuningFormGenerator)
            {
                if (controlDefAtt.SpecificDefinition != ControlSpecificDefinition.None)
                {
                    if (_lastControls.Contains(oldName))
                    {
                        _sameControls[oldName] = newName;
                        _lastControls.Remove(oldName);
                    }
                    else
                        _newControls.Add(newName);
                    _newLastControls.Add(newName);
                }
            }
        }
    }
}
