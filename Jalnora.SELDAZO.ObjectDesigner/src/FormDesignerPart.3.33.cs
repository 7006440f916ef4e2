/*
 * Saves a panel's designer tree into the panel's pattern instance, and renders the same tree as
 * indented text. OnSaveSDPanel generates the variables, then builds the layout from the root
 * element. While the layout is built, BeforeReturnGetControlNameFromId sorts each control name
 * into kept, new or leftover lists held in the part's collection fields. After that come the
 * events, which may be rewritten by the _onAnyMethod handler; all of it is packed into a detail
 * element and loaded into the pattern instance. StartCollectControls must run before the layout is
 * generated and EndCollectControls after it, because the name comparison only happens while the
 * flag they toggle is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Schema;

using Jalnora.SELDAZO.ObjectDesigner.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interfaces;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

using Artech.Common.Properties;
using Artech.Common.Services;
using Artech.Common.IO;
using Artech.Common.Util;
using Artech.Common.Util.Xml;
using Artech.Common.Helpers.Structure;
using Artech.Common.Orm;
using Artech.Common.Serialization;
using Artech.Common.Diagnostics;
using Artech.Common.Collections;

using Artech.Udm.Framework;

using Artech.Architecture.UI.Framework.UI;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Packages;
using Artech.Architecture.UI.Framework.Editors;
using Artech.Architecture.UI.Framework.Objects;

using Artech.Packages.Patterns.Objects;

using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using GarmeLin.WorkWithDevices.Actions;

using Artech.Genexus.Common.Parts;
using Artech.Genexus.Resources;
using Artech.Genexus.Common;

using Artech.Common.Framework.Commands;

using TI=Jalnora.SELDAZO.ObjectDesigner.Resources.Images;
using T=Jalnora.SELDAZO.ObjectDesigner.Resources.FormDesignerPartResources;

using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common;

using Artech.Architecture.Language;
using Artech.Architecture.Language.Collections;
using Artech.Architecture.Language.Words;
using Artech.Architecture.Language.Management;
using Artech.Architecture.Language.Services;
using Artech.Architecture.Language.Common.Words;
using Artech.Architecture.Language.Parsing;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    [KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]

    public partial class FormDesignerPart :
        KBObjectPart,
        IXPathNavigable,
        IOptionalPart, ISource
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void OnSaveSDPanel(
            object part,
            ref List<string> lastVariables,
            out BaseCollection<FormVariable> newVariables,
            out BaseCollection<FormVariable> deleteVariables,
            out BaseCollection<FormVariable> sameVariables,
            out BaseCollection<MethodCode> newMethods,
            out BaseCollection<MethodCode> deleteMethods,
            out BaseCollection<ReplaceMethod> sameMethods,
            out List<String> lastEvents)
        {
            BaseCollection<CodeFragment> codes;
            SDPanel webPanel = ((FormDesignerPart)part).KBObject as SDPanel;
            VariablesPart variablesPart;
            string variables;
            string conditions;
            string layout;

            StringBuilder eventsStr;

            // lastVariables is passed by ref, and the same and deleted variable sets produced here
            // are passed on to the event generator below.
            Generator.Generator.GenerateVariablesForSDPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);

            variablesPart = (VariablesPart)webPanel.Parts.Get<VariablesPart>();

            // The previously generated event names are read from the root before any generation
            // and are handed by ref to GenerateEvents.
            lastEvents = ((BaseDesignerRootNode)((FormDesignerPart)part).RootElement).LastGeneratedEvents();

            ((FormDesignerPart)part).StartCollectControls();

            // The layout must be generated between StartCollectControls and EndCollectControls;
            // only inside that window are control names compared against the last generated
            // controls.
            ISDRootLayoutGenerator layoutGenerator = (ISDRootLayoutGenerator)((FormDesignerPart)part).RootElement;

            layout = layoutGenerator.GenerateLayout();

            ((FormDesignerPart)part).EndCollectControls();

            // The control lists filled during layout generation are passed in here, so event code
            // can take account of renamed and deleted controls.
            Generator.Generator.GenerateEvents(part, new VirtualEventsPart(((FormDesignerPart)part).KBObject).Source, sameVariables, deleteVariables,
                                ((FormDesignerPart)part)._sameControls, ((FormDesignerPart)part)._deleteControls,
                                out newMethods, out deleteMethods, out sameMethods, ref lastEvents,
                                out codes);

            // When a handler is attached, it sees every method fragment that has a MethodDef with
            // public visibility. After each call, the fragment's definition is replaced with
            // args.NewMethodDefinition.
            if (((FormDesignerPart)part)._onAnyMethod != null)
            {
                MethodCode method;

                foreach (CodeFragment frag in codes)
                {
                    if (frag is MethodCode &&
                        (method = (MethodCode)frag).MethodDef != null &&
                        method.MethodDef.Visibility == MethodVisibilityType_Enum.Public)
                    {
                        UserMethodCustomizationArgs args = new UserMethodCustomizationArgs(method.Name,
                            method.Definition, method.MethodNode, method.MethodDef);

                        ((FormDesignerPart)part)._onAnyMethod(part, args);

                        method.Definition = args.NewMethodDefinition;

                    }
                }
            }

            // Every fragment is written on its own line, including any method definitions the
            // handler changed.
            eventsStr = new StringBuilder();

            foreach (CodeFragment frag in codes)
                eventsStr.AppendLine(frag.ToString());

            variables = VariableTransformation.ToXml<KMString>(variablesPart);

            conditions = "";

            StringBuilder sb = new StringBuilder();

            // Each attribute value is encoded with XmlHelper.EncodeLitteral so it fits inside the
            // quotes. The layout is appended unencoded as child markup, so it must be well-formed
            // or LoadXml below throws.
            sb.Append("<detail variables=\"");

            sb.Append(XmlHelper.EncodeLitteral(variables));

            sb.Append("\" events=\"");

            sb.Append(XmlHelper.EncodeLitteral(FormatEvents(eventsStr.ToString())));

            sb.Append("\" conditions=\"");

            sb.Append(XmlHelper.EncodeLitteral(conditions));

            sb.Append("\" rules=\"");

            sb.Append(XmlHelper.EncodeLitteral(webPanel.Parts.Get<VirtualRulesPart>().Source));

            sb.Append("\">");

            sb.Append(layout);

            sb.Append("</detail>");

            XmlDocument docAux = new XmlDocument();
            docAux.LoadXml(sb.ToString());

            // The pattern instance is reloaded from the assembled detail element, and the object
            // is then marked dirty.
            webPanel.PatternPart.PatternInstance.LoadFrom(docAux.DocumentElement, SerializationFormat.InformationModelReal);

            ((FormDesignerPart)part).KBObject.SetDirty();

            IGxDocument document;

            // The refresh happens only when UI services are initialized and the panel is open in
            // an editor. It covers only the first VirtualLayoutPart found, because of the break.
            if (UIServices.IsInitialized &&
                UIServices.DocumentManager.IsOpenDocument(webPanel, out document))
            {
                foreach (IGxDocumentPart docPart in document.GetDocumentParts())
                {
                    if (docPart.Part is VirtualLayoutPart)
                    {
                        docPart.Refresh(true);
                        break;
                    }
                }
            }

            OutputMessages message = new OutputMessages();

            // If validation fails, the collection fields are cleared and a ValidationException
            // carrying the object's name and the collected messages is thrown.
            if (!((FormDesignerPart)part).KBObject.Validate(message))
            {
                ((FormDesignerPart)part).ReleaseCollectControls();

                throw new ValidationException(string.Format(T.ObjectHasValidationErrors, ((FormDesignerPart)part).KBObject.Name),
                    message);
            }
        }

        /// <summary>
        /// Each node in the tree refreshes the properties it exposes to the generator, and then the
        /// variable, event and control name lists are stored on the root. _lastControls is used
        /// here as EndCollectControls left it, that is, the names reported during the most recent
        /// layout generation.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateInformationOfGeneratedItems(List<string> lastVariables, List<string> lastEvents)
        {
            foreach (BaseDesignerNode node in this.GetNodesCollection(true))
            {
                node.UpdatePropertiesUsedInGenerator();
            }

            RootElement.SetLastGeneratedVariables(lastVariables);
            RootElement.SetLastGeneratedEvents(lastEvents);
            RootElement.SetLastGeneratedControls(_lastControls);
        }

        
        /// <summary>
        /// All collection lists are set to null. Any later use of them before StartCollectControls
        /// runs again would dereference null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReleaseCollectControls()
        {
            _sameControls = null;
            _deleteControls = null;
            _newControls = null;
            _newLastControls = null;
        }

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
        /// Renders the tree in depth-first pre-order, indenting 3 spaces per level. A child node is
        /// introduced by a line such as "--&gt;Tag;", indented one level less than its own
        /// properties. Properties that are default, or whose names are in InternalProperties, are
        /// skipped; the rest print as "DisplayName = value;". Example: the root's properties are
        /// not indented, and a child prints "--&gt;Tag;" followed by its properties indented 3
        /// spaces.
        /// </summary>
        public string Source
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                Stack<(int, BaseDesignerNode)> stackNodes;
                (int, BaseDesignerNode) node;
                int step = 3;

                string tabs;
                string parentTabs;
                string arrow;

                StringBuilder nodeDefinition;

                nodeDefinition = new StringBuilder();
                stackNodes = new Stack<(int, BaseDesignerNode)>();

                // With no root node the stack stays empty and an empty string is returned.
                if (_RootNode != null)
                {
                    stackNodes.Push((0, (BaseDesignerNode)_RootNode));
                }

                while (stackNodes.Count > 0)
                {
                    node = stackNodes.Pop();

                    if (node.Item1 > 0)
                    {
                        parentTabs = new string(' ', (node.Item1 - 1) * step);
                        arrow = new string('-', step - 1);

                        nodeDefinition.AppendLine(parentTabs + arrow + ">" + node.Item2.Tag + ";");
                    }

                    tabs = new string(' ', node.Item1 * step);

                    PropertiesObject propertyObj = node.Item2.PropertiesObject;

                    foreach (Jalnora.Common.Properties.Property prop in propertyObj.Properties)
                    {
                        if (prop.IsDefault || InternalProperties.Contains(prop.Name))
                            continue;

                        string name = propertyObj.GetPropertyDescriptor(prop.Name).DisplayName;
                        string value = propertyObj.GetPropertyValueString(prop.Name);

                        nodeDefinition.AppendLine(tabs + name + " = " + value + ";");
                    }

                    // This increments the popped tuple's copy, giving the depth that its children
                    // will carry.
                    node.Item1++;

                    // Children are pushed in reverse, so they are popped, and therefore printed,
                    // in their original order.
                    foreach (BaseDesignerNode childNode in node.Item2.GetAllChilds().Reverse<BaseDesignerNode>())
                    {
                        stackNodes.Push((node.Item1, childNode));
                    }
                }

                return nodeDefinition.ToString();

            }
        }
        
        /// <summary>
        /// Each call creates fresh collection lists and takes _lastControls from the root's stored
        /// list of last generated control names.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartCollectControls()
        {
            _sameControls = new Dictionary<string, string>();
            _newControls = new BaseCollection<string>();
            _deleteControls = new BaseCollection<string>();
            _lastControls = RootElement.LastGeneratedControls();
            _newLastControls = new List<string>();
            _insideWebFormGenerator = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode,
                                                       ControlDefAttribute controlDefAtt,
                                                       string newName, string oldName)
        {
            // Screen controls and calls made outside layout generation are ignored.
            if (RuningFormGenerator && controlDefAtt.ControlType != ControlType.Screen)
            {
                // A name found among the last generated controls is recorded as kept under its new
                // name and removed, so it is not counted as deleted later. Any other name is
                // recorded as new. Either way the new name joins the list that becomes the next
                // set of last generated controls.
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
        }
    }
}
