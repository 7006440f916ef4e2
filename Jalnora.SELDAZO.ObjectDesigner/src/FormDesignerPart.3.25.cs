/*
 * Regenerates a mobile panel from its designer tree and saves it. OnSaveSDPanel diffs variables
 * against those from the previous generation, builds the layout and event code, wraps everything
 * in a detail XML element, loads that into the panel's pattern instance, then saves and validates
 * the object. Control names are tracked across generations by shared fields. StartCollectControls
 * initializes them, BeforeReturnGetControlNameFromId sorts each name as new or kept while the
 * layout is generated, and EndCollectControls turns the leftover old names into deletions. Source
 * renders the node tree as indented text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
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
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Packages.Patterns.Objects;
using GarmeLin.WorkWithDevices.Parts;
using GarmeLin.WorkWithDevices.Objects;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    [KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
    [System.Runtime.InteropServices.Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]

    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
        /// <summary>
        /// Expects part to be a FormDesignerPart whose KBObject is an SDPanel. The steps must stay
        /// in this order: event generation reads _sameControls and _deleteControls, and those are
        /// only filled between StartCollectControls and EndCollectControls, around layout
        /// generation.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void OnSaveSDPanel(object part, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
        {
            BaseCollection<CodeFragment> fragments;
            SDPanel panel = ((KBObjectPart)part).KBObject as SDPanel;

            Generator.Generator.GenerateVariablesForSDPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);

            VariablesPart variablesPart = panel.Variables;

            // Read before GenerateEvents, which takes lastEvents by ref.
            lastEvents = ((BaseDesignerRootNode)((FormDesignerPart)part).RootElement).LastGeneratedEvents();

            ((FormDesignerPart)part).StartCollectControls();

            // The layout must be built inside the collect window. BeforeReturnGetControlNameFromId
            // records control names only while _insideWebFormGenerator is true.
            string rootLayoutGenerator = ((ISDRootLayoutGenerator)((FormDesignerPart)part).RootElement).GenerateLayoutRoot();

            ((FormDesignerPart)part).EndCollectControls();

            Generator.Generator.GenerateEvents(part, new VirtualEventsPart(((FormDesignerPart)part).KBObject).Source, sameVariables, deleteVariables, ((FormDesignerPart)part)._sameControls, ((FormDesignerPart)part)._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out fragments);

            // Only fragments that are MethodCode with a public MethodDef reach the customization
            // callback. Each such method's code is replaced by whatever the callback leaves in
            // args.Code.
            if (((FormDesignerPart)part).UserMethodCustomization != null)
            {
                foreach (CodeFragment fragment in fragments)
                {
                    MethodCode method = fragment as MethodCode;
                    if (method != null && method.MethodDef != null && method.MethodDef.Visibility == MethodVisibilityType_Enum.Public)
                    {
                        UserMethodCustomizationArgs args = new UserMethodCustomizationArgs(method.Name, method.Code, method.MethodNode, method.MethodDef);
                        ((FormDesignerPart)part).UserMethodCustomization.Invoke(part, args);
                        method.Code = args.Code;
                    }
                }
            }

            StringBuilder aux = new StringBuilder();
            foreach (CodeFragment fragment in fragments)
            {
                aux.AppendLine(fragment.ToString());
            }

            string variables = Jalnora.Genexus.Common.VariableTransformation.ToXml<KMString>(variablesPart);
            // The conditions attribute is always written empty.
            string conditions = "";

            StringBuilder sb = new StringBuilder();

            // Variables, events, conditions and rules are escaped so quotes and angle brackets
            // cannot break the attribute values. The layout string is appended unescaped as
            // element content, so it must itself be well-formed XML or LoadXml throws.
            sb.Append("<detail variables=\"");
            sb.Append(SecurityElement.Escape(variables));
            sb.Append("\" events=\"");
            sb.Append(SecurityElement.Escape(aux.ToString().TrimStart()));
            sb.Append("\" conditions=\"");
            sb.Append(SecurityElement.Escape(conditions));
            sb.Append("\" rules=\"");
            sb.Append(SecurityElement.Escape(panel.Parts.Get<VirtualRulesPart>().Source));
            sb.Append("\">");
            sb.Append(rootLayoutGenerator);
            sb.Append("</detail>");

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(sb.ToString());

            // The generated detail replaces the pattern instance content before the object is
            // saved.
            panel.PatternPart.Instance.Deserialize(doc.OuterXml, SerializationFormat.OuterXml);

            ((FormDesignerPart)part).KBObject.Save();

            IGxDocument document;
            // If the panel is open in the UI, only the first VirtualLayoutPart view is flagged for
            // refresh, so it picks up the new layout.
            if (UIServices.IsInitialized && UIServices.DocumentManager.IsOpenDocument(panel, out document))
            {
                foreach (IGxDocumentPart documentPart in document.GetDocumentParts())
                {
                    if (documentPart.Part is VirtualLayoutPart)
                    {
                        documentPart.NeedsRefresh = true;
                        break;
                    }
                }
            }

            OutputMessages messages = new OutputMessages();

            // Validation runs after the save. On failure the control collections are cleared
            // before throwing. On success they are left in place.
            if (!((FormDesignerPart)part).KBObject.Validate(messages))
            {
                ((FormDesignerPart)part).ReleaseCollectControls();
                throw new ValidationException(string.Format(Resources.ValidationEncounteredErrors, ((FormDesignerPart)part).KBObject.Name), messages);
            }
        }

        /// <summary>
        /// Stores the names produced by this generation on the root node, so the next save diffs
        /// against them. Call it after EndCollectControls, when _lastControls already holds the new
        /// control list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateInformationOfGeneratedItems(List<string> lastVariables, List<string> lastEvents)
        {
            foreach (BaseDesignerNode node in GetNodesCollection(fromBD: true))
            {
                node.UpdatePropertiesUsedInGenerator();
            }

            RootElement.SetLastGeneratedVariables(lastVariables);
            RootElement.SetLastGeneratedEvents(lastEvents);
            RootElement.SetLastGeneratedControls(_lastControls);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void ReleaseCollectControls()
        {
            // Leaves _lastControls and _insideWebFormGenerator unchanged.
            _newControls = null;
            _deleteControls = null;
            _sameControls = null;

            _newLastControls = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void EndCollectControls()
        {
            _insideWebFormGenerator = false;
            // By now every name matched during generation has been removed from _lastControls.
            // What remains are controls that no longer exist, so they become deletions.
            _deleteControls.AddRange(_lastControls);

            // Example: last = [A, B]. During generation, A is renamed to A2 and C is added. The
            // result is _sameControls[A] = A2, _newControls = [C], deletions = [B], and
            // _lastControls becomes [A2, C].
            this._lastControls = this._newLastControls;
        }

        bool RuningFormGenerator
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._insideWebFormGenerator;
            }
        }

        public string Source
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Walks the tree depth-first with an explicit stack instead of recursion. Children
                // are pushed in reverse order so they pop in their original order.
                int INDENT = 3;
                StringBuilder sb = new StringBuilder();
                Stack<(int Indent, BaseDesignerNode Node)> stack = new Stack<(int Indent, BaseDesignerNode Node)>();

                if (_RootNode != null)
                {
                    stack.Push((0, _RootNode));

                    do
                    {
                        (int Indent, BaseDesignerNode Node) data = stack.Pop();

                        // The root (indent 0) prints no header line. A node at indent 1 prints
                        // "-->Name;" with no leading spaces and its properties after 3 spaces. At
                        // indent 2 the header gets 3 spaces and the properties get 6.
                        if (data.Indent > 0)
                        {
                            string closeSpaces = new string(' ', (data.Indent - 1) * INDENT);
                            string marker = new string('-', INDENT - 1);
                            sb.AppendLine(closeSpaces + marker + ">" + data.Node.Name + ";");
                        }

                        string initSpaces = new string(' ', data.Indent * INDENT);

                        foreach (Property property in data.Node.Properties.Properties)
                        {
                            // Only non-default properties are printed, and names listed in
                            // InternalProperties are skipped.
                            if (!property.IsDefault && !InternalProperties.Contains(property.Name))
                            {
                                string pName = data.Node.Properties.GetPropertyDescriptor(property.Name).DisplayName;
                                string pValue = data.Node.Properties.GetPropertyValueString(property.Name);

                                sb.AppendLine(initSpaces + pName + " = " + pValue + ";");
                            }
                        }

                        // Increments the popped tuple's copy, which becomes the depth given to
                        // this node's children.
                        data.Indent++;

                        foreach (BaseDesignerNode nd in data.Node.Children.Reverse())
                        {
                            stack.Push((data.Indent, nd));
                        }

                    } while (stack.Count > 0);
                }

                return sb.ToString();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // The text is derived from the tree, so assigning it is rejected.
                throw new NotSupportedException();
            }
        }

        #region Manual methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        void StartCollectControls()
        {
            // Fresh collections are created on every generation. _insideWebFormGenerator switches
            // on the recording done in BeforeReturnGetControlNameFromId.
            _deleteControls = new BaseCollection<string>();
            _newControls = new BaseCollection<string>();
            _sameControls = new Dictionary<string, string>();
            _insideWebFormGenerator = true;
            _lastControls = RootElement.LastGeneratedControls();
            _newLastControls = new List<string>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void BeforeReturnGetControlNameFromId(UDM.BaseDesignerNode baseDesignerNode, ControlDefAttribute controlDefAtt, string newName, string oldName)
        {
            if (RuningFormGenerator)
            {
                // Controls whose ExtraGeneration is Facets are left out of the new, same and last
                // tracking entirely.
                if (controlDefAtt.ExtraGeneration != (DesignerGenerateCode.Enum)DesignerGenerateCode.Enum.Facets)
                {
                    // A name missing from the previous list is new. A match records the old-to-new
                    // mapping and is removed from _lastControls, so EndCollectControls does not
                    // treat it as deleted.
                    if (!_lastControls.Contains(oldName))
                        _newControls.Add(newName);
                    else
                    {
                        _sameControls[oldName] = newName;
                        _lastControls.Remove(oldName);
                    }
                    _newLastControls.Add(newName);
                }
            }
        }
        #endregion
    }
}
