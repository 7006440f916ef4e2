/*
 * Regenerates a panel's stored designer definition when it is saved. Variables are diffed first.
 * Control names are then collected while the layout XML is generated, and events are generated
 * from those diffs. A registered handler may rewrite public methods. Everything is packed into one
 * detail XML element, deserialized into the pattern instance, and the object is then validated.
 * StartCollectControls, BeforeReturnGetControlNameFromId and EndCollectControls share the control
 * collections and the running flag, so they must run in that order around GenerateWebForm. Source
 * renders the designer node tree as indented text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Xml;
using System.Xml.XPath;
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
    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    [KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void OnSaveSDPanel(object part, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables,
                                           out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
        {
            BaseCollection<CodeFragment> codeOutlineMethods;

            // The part is assumed to be a FormDesignerPart whose KBObject is an SDPanel; otherwise
            // sdpanel is null and the Variables access below fails.
            SDPanel sdpanel = ((FormDesignerPart)part).KBObject as SDPanel;

            // lastVariables is passed by reference, so the caller's list may be updated along with
            // the new, same and deleted variable sets.
            Generator.Generator.GenerateVariablesForSDPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);

            VariablesPart variable = sdpanel.Variables;

            // The previously generated events are read before generation and passed by reference
            // to GenerateEvents, which compares against them.
            lastEvents = ((FormDesignerPart)part).RootElement.LastGeneratedEvents();

            ((FormDesignerPart)part).StartCollectControls();
            // Start and End must bracket GenerateWebForm: control names are recorded only while
            // the running flag is set, and End turns unmatched previous names into deletions.
            // GenerateEvents below relies on _sameControls and _deleteControls being filled by
            // then.
            String generatedOuterXml = ((ISDRootLayoutGenerator)((FormDesignerPart)part).RootElement).GenerateWebForm();
            ((FormDesignerPart)part).EndCollectControls();

            Generator.Generator.GenerateEvents(part, new VirtualEventsPart(((FormDesignerPart)part).KBObject), sameVariables, deleteVariables, ((FormDesignerPart)part)._sameControls, ((FormDesignerPart)part)._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out codeOutlineMethods);

            if (((FormDesignerPart)part).eh != null)
            {
                // The handler is offered only method fragments that have a definition attribute
                // with PUBLIC visibility; every other fragment keeps its generated code.
                foreach (CodeFragment fragment in codeOutlineMethods)
                {
                    MethodCode methodCode = fragment as MethodCode;
                    if (methodCode == null || methodCode.Def_Attribute == null)
                        continue;

                    if (methodCode.Def_Attribute.Visibility != MethodVisibilityType_Enum.PUBLIC)
                        continue;

                    UserMethodCustomizationEventArgs arg = new UserMethodCustomizationEventArgs(methodCode.Owner, methodCode.Name, methodCode.Node as IMethodNode, methodCode.Def_Attribute);
                    ((FormDesignerPart)part).eh(part, arg);
                    // The handler's result replaces the method code only when the handler sets
                    // Code; otherwise the generated code is kept.
                    if (!string.IsNullOrEmpty(arg.Code))
                        methodCode.Code = arg.Code;
                }
            }

            StringBuilder sbEvents = new StringBuilder();
            // Each fragment, customized or not, becomes one line, and the joined text is trimmed
            // before it is stored.
            foreach (CodeFragment block in codeOutlineMethods)
            {
                sbEvents.AppendLine(block.ToString());
            }

            string _sdpanel = VariableTransformation.ToXml<KMString>(variable);
            string conditions = "";

            StringBuilder sb = new StringBuilder();
            // Attribute values go through SecurityElement.Escape so quotes, ampersands and angle
            // brackets cannot break the attribute. generatedOuterXml is inserted unescaped as
            // child content, so it must itself be well-formed or LoadXml throws.
            sb.Append("<detail variables=\"");
            sb.Append(SecurityElement.Escape(_sdpanel));
            sb.Append("\" events=\"");
            sb.Append(SecurityElement.Escape(sbEvents.ToString().Trim()));
            sb.Append("\" conditions=\"");
            sb.Append(SecurityElement.Escape(conditions));
            sb.Append("\" rules=\"");
            sb.Append(SecurityElement.Escape(sdpanel.Parts.Get<VirtualRulesPart>().Source));
            sb.Append("\">");
            sb.Append(generatedOuterXml);
            sb.Append("</detail>");

            XmlDocument designerDoc = new XmlDocument();
            designerDoc.LoadXml(sb.ToString());

            // The detail element built above is what the pattern instance reads back as its new
            // state.
            sdpanel.PatternPart.Instance.Deserialize(designerDoc.DocumentElement, SerializationFormat.Xml);

            TryReset(((FormDesignerPart)part).KBObject);

            // Se marca activa la parte de layout del documento abierto
            IGxDocument document;
            // The first layout part of the open document is activated, only when a UI exists and
            // the panel is open; break stops at that first match.
            if (UIServices.IsUIAvailable && UIServices.DocumentManager.IsOpenDocument(sdpanel, out document))
            {
                foreach (IGxDocumentPart docPart in document.GetDocumentParts())
                {
                    if (docPart.Part is VirtualLayoutPart)
                    {
                        docPart.Active = true;
                        break;
                    }
                }
            }

            OutputMessages validationMessages = new OutputMessages();

            // On validation failure the collected control lists are released before throwing; on
            // success they are left in place.
            if (!((FormDesignerPart)part).KBObject.Validate(validationMessages))
            {
                ((FormDesignerPart)part).ReleaseCollectControls();
                throw new ValidationException(string.Format(ObjectDesigner.Resources.DesignerErrorInFormWidget, ((FormDesignerPart)part).KBObject.Name), validationMessages);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void UpdateInformationOfGeneratedItems(List<string> lastVariables, List<string> lastEvents)
        {
            foreach (BaseDesignerNode node in GetNodesCollection(true))
                node.UpdatePropertiesUsedInGenerator();

            RootElement.SetLastGeneratedVariables(lastVariables);
            RootElement.SetLastGeneratedEvents(lastEvents);
            RootElement.SetLastGeneratedControls(_lastControls);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ReleaseCollectControls()
        {
            _sameControls = null;
            _deleteControls = null;
            _newControls = null;
            _newLastControls = null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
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
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _insideWebFormGenerator; }
        }

        /// <summary>
        /// Depth-first, pre-order dump using an explicit stack of (depth, node) pairs instead of
        /// recursion.
        /// </summary>
        public string Source
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                const int SPACE = 3;
                StringBuilder sb = new StringBuilder();
                Stack<(int, BaseDesignerNode)> stack = new Stack<(int, BaseDesignerNode)>();
                if (_RootNode != null)
                    stack.Push((0, (BaseDesignerNode)_RootNode));

                while (stack.Count > 0)
                {
                    (int, BaseDesignerNode) node = stack.Pop();

                    // The root at depth 0 gets no header line. A node at depth d gets (d-1)*3
                    // spaces, "--", ">" and its name; at depth 2 that is three spaces then
                    // "-->Name;".
                    if (node.Item1 > 0)
                    {
                        string signoPadre = new string(' ', (node.Item1 - 1) * SPACE);
                        string cadenaPuntos = new string('-', SPACE - 1);

                        sb.AppendLine(string.Format("{0}{1}>{2};", signoPadre, cadenaPuntos, node.Item2.ToString()));
                    }

                    // Properties are indented d*3 spaces; default values and names in
                    // InternalProperties are omitted.
                    string signo = new string(' ', node.Item1 * SPACE);

                    foreach (Property property in node.Item2.Properties.Properties)
                    {
                        string valor;
                        string desc;

                        if (property.IsDefault)
                            continue;

                        if (!InternalProperties.Contains(property.Name))
                        {
                            desc = node.Item2.Properties.GetPropertyDescriptor(property.Name).DisplayName;
                            valor = node.Item2.Properties.GetPropertyValueString(property.Name);

                            sb.AppendLine(string.Format("{0}{1} = {2};", signo, desc, valor));
                        }
                    }

                    // This increments only the popped tuple copy, giving each child its parent's
                    // depth plus one.
                    node.Item1++;

                    // Children are pushed in reverse so they pop, and print, in their original
                    // order.
                    foreach (BaseDesignerNode child in Enumerable.Reverse(node.Item2.Childs))
                    {
                        stack.Push((node.Item1, child));
                    }
                }

                return sb.ToString();
            }

            // Source is read-only; assigning it throws NotSupportedException.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { throw new NotSupportedException(); }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void StartCollectControls()
        {
            _insideWebFormGenerator = true;

            _sameControls = new Dictionary<string, string>();
            _deleteControls = new BaseCollection<string>();
            _newControls = new BaseCollection<string>();
            _newLastControls = new List<string>();
            _lastControls = RootElement.LastGeneratedControls();
        }
        
        /// <summary>
        /// Acts only while generation is running and the control is not Virtual. A known oldName
        /// records the rename and is removed from the previous list, so it is not deleted later;
        /// otherwise newName counts as new. A repeated oldName is no longer found, so it is treated
        /// as new. newName always joins the next previous-controls list.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode, ControlDefAttribute controlDefAtt, string newName, string oldName)
        {
            if (RuningFormGenerator && controlDefAtt != ControlDefAttribute.Virtual)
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
