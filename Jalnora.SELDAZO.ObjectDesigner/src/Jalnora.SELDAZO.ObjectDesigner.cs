/*
 * Saves a designer tree into a panel's pattern instance and tracks which generated control names
 * are kept, added or dropped between regenerations. OnSaveSDPanel first generates variables, then
 * opens a collection window with StartCollectControls, reads the root layout value, and closes the
 * window with EndCollectControls. The kept and dropped control collections then feed event
 * generation. The results are packed into one detail XML element, loaded into the pattern instance
 * and validated. UpdateInformationOfGeneratedItems stores the variable, event and control lists on
 * the root element, and Source renders the node tree as indented read-only text.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Packages.Patterns.Objects;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Xml;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    /// <summary>
    /// FormDesigner   
    /// </summary>
    
    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    
    [KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
    public partial class FormDesignerPart : KBObjectPart, System.Xml.XPath.IXPathNavigable, IOptionalPart, ISource
    {
        #region SaveSDPanel
        #region OnSaveSDPanel
        /// <summary>
        /// The part argument must be a FormDesignerPart or the cast throws. The out parameters
        /// return the variable and method differences from generation, and lastVariables and
        /// lastEvents carry the previously generated names in and the updated ones out.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void OnSaveSDPanel(object part, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
        {
            FormDesignerPart designerPart = (FormDesignerPart)part;
            SDPanel panel = designerPart.KBObject as SDPanel;

            // Generar variables de SDPanel
            Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.GenerateVariablesForSDPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
            Jalnora.Genexus.Common.Parts.VariablesPart variables = (Jalnora.Genexus.Common.Parts.VariablesPart)panel.Variables;
            // The previously generated event names are read before GenerateEvents, which receives
            // and may update them by ref.
            lastEvents = designerPart.RootElement.LastGeneratedEvents();

            // The control layout is read between StartCollectControls and EndCollectControls so
            // names reported in that window land in fresh collections. EndCollectControls must
            // also run before GenerateEvents, because it moves unmatched old controls into
            // _deleteControls, which GenerateEvents consumes together with _sameControls.
            designerPart.StartCollectControls();
            string detailLayout = (string)((ISDRootLayoutGenerator)designerPart.RootElement).Value;
            designerPart.EndCollectControls();

            BaseCollection<CodeFragment> events;
            Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.GenerateEvents(part, new VirtualEventsPart(designerPart.KBObject), sameVariables, deleteVariables, designerPart._sameControls, designerPart._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out events);
            // Only user-defined methods go to the customization handler, which may replace a
            // method's code through cEvent.Code. The returned code is written back before the
            // events are concatenated.
            if (designerPart.UserMethodCustomization != null)
            {
                foreach (object fragment in events)
                {
                    MethodCode method = fragment as MethodCode;
                    if ((method == null) || (method.MethodDef == null) || (method.MethodDef.MethodVisibility != MethodVisibilityType_Enum.UserDefined))
                        continue;
                    UserMethodCustomizationEventArgs cEvent = new UserMethodCustomizationEventArgs(method.MethodName, method.Code, method.MethodNode, method.MethodDef);
                    designerPart.UserMethodCustomization(part, cEvent);
                    method.Code = cEvent.Code;
                }
            }

            // Each fragment's text goes on its own line; the trailing newline is trimmed when the
            // text is placed in the events attribute.
            StringBuilder sb = new StringBuilder();
            foreach (CodeFragment cFrag in events)
            {
                sb.AppendLine(cFrag.ToString());
            }
            String var = Jalnora.Genexus.Common.VariableTransformation.ToXml<KMString>(variables);
            // No conditions are produced here, so the conditions attribute is always empty.
            string conditions = "";

            // Variables, events, conditions and rules become escaped attributes of one detail
            // element, so quotes, ampersands and angle brackets in code cannot break the
            // attribute. For example, events text a < b is stored as a &lt; b. The layout is
            // appended unescaped as the element's content, so it must already be well-formed XML.
            StringBuilder detailLayoutStringBuilder = new StringBuilder();
            detailLayoutStringBuilder.Append("<detail variables=\"");
            detailLayoutStringBuilder.Append(SecurityElement.Escape(var));
            detailLayoutStringBuilder.Append("\" events=\"");
            detailLayoutStringBuilder.Append(SecurityElement.Escape(sb.ToString().Trim()));
            detailLayoutStringBuilder.Append("\" conditions=\"");
            detailLayoutStringBuilder.Append(SecurityElement.Escape(conditions));
            detailLayoutStringBuilder.Append("\" rules=\"");
            detailLayoutStringBuilder.Append(SecurityElement.Escape(panel.Parts.Get<VirtualRulesPart>().Source));
            detailLayoutStringBuilder.Append("\">");
            detailLayoutStringBuilder.Append(detailLayout);
            detailLayoutStringBuilder.Append("</detail>");

            // Intento parsear el detalle.
            XmlDocument doc = new XmlDocument();
            // LoadXml throws if the assembled text is not well-formed, and in that case nothing
            // reaches the pattern instance.
            doc.LoadXml(detailLayoutStringBuilder.ToString());
            panel.PatternPart.Instance.LoadFrom(doc.DocumentElement, SerializationFormat.Full);
            OnEndSerialize(designerPart.KBObject);

            // The open editor is refreshed only in interactive sessions. If the panel is open, the
            // first layout document part found is passed to OnBeginSerialize and the loop stops
            // there.
            if (System.Environment.UserInteractive)
            {
                IGxDocument document;
                if (UIServices.DocumentManager.IsOpenDocument(panel, out document))
                {
                    foreach (IGxDocumentPart documentPart in document.GetDocumentParts())
                    {
                        if (documentPart.Part is VirtualLayoutPart)
                        {
                            OnBeginSerialize(documentPart, true);
                            break;
                        }
                    }
                }
            }

            // If validation fails, the control collections are cleared before the
            // ValidationException is thrown with the collected messages. On success they stay
            // populated.
            OutputMessages messages = new OutputMessages();
            if (!designerPart.KBObject.Validate(messages))
            {
                designerPart.ReleaseCollectControls();
                throw new ValidationException(string.Format(Messages.CannotSerializeLayout, designerPart.KBObject.Name), messages);
            }
        }
        #endregion OnSaveSDPanel
        #endregion SaveSDPanel

        #region Internals
        /// <summary>
        /// Each node refreshes its generator-related properties, and then the three name lists are
        /// stored on the root element. After EndCollectControls, _lastControls holds the names
        /// recorded in the latest collection window.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateInformationOfGeneratedItems(
            List<string> lastVariables,
            List<string> lastEvents
            )
        {
            foreach (BaseDesignerNode node in GetNodesCollection(true))
            {
                node.UpdatePropertiesUsedInGenerator();
            }
            RootElement.SetLastGeneratedVariables(lastVariables);
            RootElement.SetLastGeneratedEvents(lastEvents);
            RootElement.SetLastGeneratedControls(_lastControls);
        }

        /// <summary>
        /// Drops the per-run collections but keeps _lastControls, which still holds the last
        /// recorded names.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReleaseCollectControls()
        {
            _newControls = null;
            _deleteControls = null;
            _sameControls = null;
            _newLastControls = null;
        }

        /// <summary>
        /// Any name still left in _lastControls was never matched during the run, so it is treated
        /// as deleted. Example: with last names [A, B] and a run reporting A under its old name
        /// plus a new C, _sameControls becomes {A: A} and _newControls becomes [C]. After this
        /// method, _deleteControls is [B] and _lastControls is [A, C].
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EndCollectControls()
        {
            _insideWebFormGenerator = false;
            _deleteControls.AddRange(_lastControls);
            _lastControls = _newLastControls;
        }

        private bool RuningFormGenerator
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _insideWebFormGenerator; }
        }

        #endregion

        #region ISource
        public string Source
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // This is an iterative depth-first walk that renders each node's header followed
                // by its non-default properties. Children are pushed in reverse so they pop in
                // their original order. The result is an empty string when there is no root node.
                StringBuilder sb;
                Stack<ValueTuple<int, BaseDesignerNode>> stack;
                int increment;
                String tab;
                String tab2;
                String branch;
                increment = 3;
                sb = new StringBuilder();
                stack = new Stack<ValueTuple<int, BaseDesignerNode>>();
                if (_RootNode != null)
                {
                    stack.Push(new ValueTuple<int, BaseDesignerNode>(0, (BaseDesignerNode)_RootNode));
                }
                while (stack.Count > 0)
                {
                    ValueTuple<int, BaseDesignerNode> nodeLevel;
                    nodeLevel = stack.Pop();
                    // The root gets no header line. A node at level n gets (n-1)*3 spaces, then
                    // "-->", then its name and a semicolon. Its properties are indented n*3
                    // spaces, so a level-2 node's header has 3 spaces and its properties have 6.
                    if (nodeLevel.Item1 > 0)
                    {
                        tab2 = new string(' ', (nodeLevel.Item1 - 1) * increment);
                        branch = new string('-', increment - 1);
                        sb.AppendLine(tab2 + branch + ">" + nodeLevel.Item2.Name + ";");
                    }
                    tab = new string(' ', nodeLevel.Item1 * increment);
                    PropertiesObject properties = (PropertiesObject)nodeLevel.Item2.Properties;
                    // Serialize properties
                    foreach (Property property in properties.Properties)
                    {
                        // Properties still at their default value and names listed in
                        // InternalProperties are left out. Each remaining property is written with
                        // its display name.
                        if (property.IsDefault || InternalProperties.Contains(property.Name))
                            continue;
                        string name = properties.GetPropertyDescriptor(property.Name).DisplayName;
                        string value = properties.GetPropertyValueString(property.Name);
                        sb.AppendLine(tab + name + " = " + value + ";");
                    }
                    foreach (BaseDesignerNode child in ((IEnumerable<BaseDesignerNode>)nodeLevel.Item2.Nodes).Reverse())
                    {
                        stack.Push(new ValueTuple<int, BaseDesignerNode>(nodeLevel.Item1 + 1, child));
                    }
                }
                return sb.ToString();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Source is read-only; assigning it always throws.
                throw new NotSupportedException();
            }
        }
        #endregion

        #region Behavior when regenerate
        /// <summary>
        /// Opens the collection window. Names matched this run are checked against the control list
        /// previously stored on the root element.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartCollectControls()
        {
            _insideWebFormGenerator = true;
            _newControls = new BaseCollection<string>();
            _deleteControls = new BaseCollection<string>();
            _sameControls = new Dictionary<string, string>();
            _lastControls = RootElement.LastGeneratedControls();
            _newLastControls = new List<string>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode, ControlDefAttribute controlDefAtt, String newName, String oldName)
        {
            // Names are recorded only inside the collection window, and only for controls whose
            // KeepName is nonzero.
            if (!RuningFormGenerator)
                return;
            if (controlDefAtt.KeepName == 0)
                return;
            // A matched old name is mapped to its new name and removed from _lastControls so
            // EndCollectControls does not delete it. A second report with the same old name no
            // longer matches, so its new name is counted as new.
            if (_lastControls.Contains(oldName))
            {
                _sameControls[oldName] = newName;
                _lastControls.Remove(oldName);
            }
            else
            {
                _newControls.Add(newName);
            }
            // Every tracked name, kept or new, becomes part of the next stored control list.
            _newLastControls.Add(newName);
        }
        #endregion Behavior when regenerate
    }
}
