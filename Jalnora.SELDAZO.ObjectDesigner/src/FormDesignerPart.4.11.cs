/*
 * Regenerates a pattern-based SD panel from the designer tree and also renders that tree as
 * indented text. OnSaveSDPanel diffs variables and events against the names recorded on the
 * previous run, collects control names while the root element builds its class definition, and
 * optionally passes each visible method through eh. It then packs variables, events, rules and the
 * class definition into one detail XML element and deserializes that into the pattern instance.
 * Control tracking needs StartCollectControls, then name lookups that reach
 * BeforeReturnGetControlNameFromId, then EndCollectControls. UpdateInformationOfGeneratedItems
 * writes the resulting name lists back onto the root element for the next diff.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Text;
using System.Xml;
using System.Xml.XPath;

using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Services;

using Artech.Packages.Patterns.Objects;

using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Common.Diagnostics;

using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Utils;

using Artech.Udm.Framework.References;

using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

using System.Runtime.InteropServices;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Artech.Common.Helpers.Structure;
using System.Linq;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common.Utils.UI;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6"), KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
        #region GENERATE

        /// <summary>
        /// The out collections are filled by the generator calls below. lastVariables and
        /// lastEvents carry the previously generated names in and the updated ones out, so the next
        /// save can tell kept, new and deleted items apart.
        /// </summary>
        private static void OnSaveSDPanel(object part, ref List<string> lastVariables,
            out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables,
            out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
        {
            FormDesignerPart designerPart = (FormDesignerPart)part;
            SDPanel sdp = designerPart.KBObject as SDPanel;
            Generator.Generator.GenerateVariablesForSDPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
            VariablesPart variablesPart = sdp.Parts.Get<VariablesPart>();
            // The previous event names are read before generation because GenerateEvents takes
            // lastEvents by ref and compares against it.
            lastEvents = designerPart.RootElement.LastGeneratedEvents();

            // Collection must be open while GetClassDefinition runs, because control name lookups
            // made during it are recorded. It must be closed before GenerateEvents, which reads
            // _sameControls and _deleteControls.
            designerPart.StartCollectControls();
            string classdef = ((ISDRootLayoutGenerator)designerPart.RootElement).GetClassDefinition();
            designerPart.EndCollectControls();

            BaseCollection<CodeFragment> eventFragments;
            Generator.Generator.GenerateEvents(part, new VirtualEventsPart(designerPart.KBObject).Source, sameVariables, deleteVariables,
                designerPart._sameControls, designerPart._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out eventFragments);

            if (designerPart.eh != null)
            {
                foreach (CodeFragment codeFragment in eventFragments)
                {
                    if (!(codeFragment is MethodCode)) { continue; }
                    MethodCode method = (MethodCode)codeFragment;
                    if (method.MethodDef == null) { continue; }
                    // Only fragments that are MethodCode with a non-null, Visible MethodDef are
                    // passed to eh.
                    if (method.MethodDef.Visibility == MethodVisibilityType_Enum.Visible)
                    {
                        UserMethodCustomizationEventArgs e = new UserMethodCustomizationEventArgs
                        (method.Name, method.Comments, method.GetReturnType(), method.MethodDef);
                        designerPart.eh(part, e);
                        // The return type is read back from e after the call, so any value eh
                        // stores in e.ReturnType replaces the method's return type.
                        method.SetReturnType(e.ReturnType);
                    }
                }
            }

            // Fragments are serialized after the customization loop, so changed return types
            // appear in the events text.
            StringBuilder sb = new StringBuilder();
            foreach (CodeFragment codeFragment in eventFragments)
            {
                sb.AppendLine(((object)codeFragment).ToString());
            }

            string detailVariables = Jalnora.Genexus.Common.VariableTransformation.ToXml<KMString>(variablesPart);
            // The conditions attribute is always written, but always empty.
            string detailConditions = "";
            string detailEvents = Jalnora.SELDAZO.Common.VariableTransformation.ToString(sb.ToString());
            string detailRules = sdp.Parts.Get<VirtualRulesPart>().Source;

            StringBuilder stringBuilder = new StringBuilder();
            // Attribute values go through SecurityElement.Escape so quotes, ampersands and angle
            // brackets in code cannot break the markup. classdef is appended unescaped as inner
            // content, so it must itself be well-formed XML or LoadXml throws.
            stringBuilder.Append("<detail variables=\"");
            stringBuilder.Append(SecurityElement.Escape(detailVariables));
            stringBuilder.Append("\" events=\"");
            stringBuilder.Append(SecurityElement.Escape(detailEvents));
            stringBuilder.Append("\" conditions=\"");
            stringBuilder.Append(SecurityElement.Escape(detailConditions));
            stringBuilder.Append("\" rules=\"");
            stringBuilder.Append(SecurityElement.Escape(detailRules));
            stringBuilder.Append("\">");
            stringBuilder.Append(classdef);
            stringBuilder.Append("</detail>");

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(stringBuilder.ToString());

            Serializer.Deserialize(sdp.PatternPart.Instance, doc.DocumentElement, SerializationFormat.Xml);
            designerPart.KBObject.SetDirty();

            IGxDocument document;
            // Only when a UI exists and the panel is open is the first VirtualLayoutPart document
            // part flagged as modified; the loop stops after that one.
            if (UIServices.IsUIAvailable && Services.Get<IDocumentManagerService>().IsOpenDocument(sdp, out document))
            {
                foreach (IGxDocumentPart documentPart in document.GetDocumentParts())
                {
                    if (!(documentPart.Part is VirtualLayoutPart)) { continue; }
                    documentPart.Modified = true;
                    break;
                }
            }

            OutputMessages messages = new OutputMessages();
            // On success the method returns with the collection fields still set. On failure it
            // clears them and throws a ValidationException that carries the validation messages.
            if (designerPart.KBObject.Validate(messages))
            {
                return;
            }
            designerPart.ReleaseCollectControls();
            throw new ValidationException(string.Format(Resources.SDPanelValidationError, designerPart.KBObject.Name), messages);
        }
        #endregion
        #region GENERATE - SAME VARIABLES AND METHODS

        /// <summary>
        /// Call after OnSaveSDPanel. At that point _lastControls holds the names collected during
        /// the run, because EndCollectControls swapped it in. Every node refreshes its generator
        /// properties before the lists are stored.
        /// </summary>
        public void UpdateInformationOfGeneratedItems(List<string> lastVariables, List<string> lastEvents)
        {
            foreach (BaseDesignerNode node in GetNodesCollection(true))
            {
                node.UpdatePropertiesUsedInGenerator();
            }

            RootElement.SetLastGeneratedVariables(lastVariables);
            RootElement.SetLastGeneratedEvents(lastEvents);
            RootElement.SetLastGeneratedControls(this._lastControls);

        }
        #endregion
        #region GENERATE - SAME CONTROLS

        /// <summary>
        /// Resets all tracking collections and snapshots the control names saved by the previous
        /// generation.
        /// </summary>
        private void StartCollectControls()
        {
            _insideWebFormGenerator = true;
            _newControls = new BaseCollection<string>();
            _deleteControls = new BaseCollection<string>();
            _sameControls = new Dictionary<string, string>();
            _lastControls = RootElement.LastGeneratedControls();
            _newLastControls = new List<string>();
        }
        private void ReleaseCollectControls()
        {
            _newControls = null; _sameControls = null; _newLastControls = null; _deleteControls = null;
        }
        /// <summary>
        /// Names still left in _lastControls were never matched during the run, so they become
        /// deletions. Example: last [a, b], the run renames a to a2 and adds c; then same is {a:
        /// a2}, new is [c], delete is [b], and _lastControls becomes [a2, c].
        /// </summary>
        private void EndCollectControls()
        {
            _deleteControls.AddRange(_lastControls);
            _insideWebFormGenerator = false;
            _lastControls = _newLastControls;
        }
        bool RuningFormGenerator
        {
            get { return _insideWebFormGenerator; }
        }
        internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode, ControlDefAttribute controlDefAtt, string newName, string oldName)
        {
            // Outside generation, and for controls whose UserDefinedControl is 0, lookups are not
            // tracked.
            if (!RuningFormGenerator) { return; }

            if (controlDefAtt.UserDefinedControl == 0) { return; }

            // Removing the matched old name keeps it out of the deletions computed in
            // EndCollectControls. A second lookup with the same oldName is therefore counted as
            // new.
            if (_lastControls.Contains(oldName))
            {
                _sameControls[oldName] = newName;
                _lastControls.Remove(oldName);
            }
            else
            {
                _newControls.Add(newName);
            }
            _newLastControls.Add(newName);
        }
        #endregion
        #region ISource

        /// <summary>
        /// Walks the tree depth-first in preorder with an explicit stack and emits one "name =
        /// value;" line per property. Properties listed in InternalProperties and those still at
        /// their default are skipped. Returns an empty string when there is no root.
        /// </summary>
        public string Source
        {
            get
            {
                int tabulator = 3;
                StringBuilder sb = new StringBuilder();
                Stack<(int level, BaseDesignerNode node)> nodes = new Stack<(int level, BaseDesignerNode node)>();
                if (this._RootNode != null)
                {
                    nodes.Push((0, (BaseDesignerNode)this._RootNode));
                }

                while (nodes.Count > 0) 
                {
                    (int level, BaseDesignerNode node) = nodes.Pop();
                    // The root has no header line. With tabulator 3, a level-1 node prints
                    // "-->Name;" with no indent and its properties at 3 spaces. A level-2 node
                    // prints "   -->Name;" and its properties at 6 spaces.
                    if (level > 0)
                    {
                        string tabEquals = new string(' ', (level - 1) * tabulator);
                        string tabMinus = new string('-', tabulator - 1);
                        sb.AppendLine(tabEquals + tabMinus + ">" + node.Name + ";");
                    }
                    string _tab = new string(' ', level * tabulator);

                    string value;
                    foreach (Property property in node.Properties.Properties)
                    {
                        string name;
                        if (this.InternalProperties.Contains(property.Name))
                        {
                            continue;
                        }
                        if (property.IsDefault)
                        {
                            continue;
                        }
                        name = node.Properties[property.Name].Name;
                        value = node.Properties.GetPropertyValueString(property.Name);
                        sb.AppendLine(_tab + name + " = " + value + ";");
                    }
                    level += 1;

                    // Children are pushed in reverse so that they pop, and print, in their
                    // original order.
                    foreach (BaseDesignerNode child in Enumerable.Reverse<BaseDesignerNode>(node.Nodes))
                    {
                        nodes.Push((level, child));
                    }
                }

                return sb.ToString();
            }

            // The text is derived from the tree only, so assigning Source is rejected.
            set => throw new NotSupportedException();
        }
        #endregion
    }
}
