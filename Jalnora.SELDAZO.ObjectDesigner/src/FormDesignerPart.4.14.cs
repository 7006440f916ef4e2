/*
 * Regenerates an SD panel's variables, events and control-property code when it is saved, and
 * tracks which dynamic controls survive from the last generation, are new, or were removed.
 * StartCollectControls loads the previous control names and raises a flag. While that flag is set,
 * BeforeReturnGetControlNameFromId sorts each dynamic control name it receives. EndCollectControls
 * turns the unmatched names into deletions and swaps in the new list, which
 * UpdateInformationOfGeneratedItems later stores on the root node. Source flattens the node tree
 * and its properties into indented text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;

using Jalnora.Common.Diagnostics;
using Jalnora.Common.Collections;
using Jalnora.Common.Properties;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Reflection;

using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Packages.Patterns.Objects;

using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	#region Attributes
	[System.Runtime.InteropServices.Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	[KBObjectPartDescriptor("FormDesigner", "Jalnora.SELDAZO.ObjectDesigner.Resources, Folder",
        Description = "Designer")]
	#endregion

	/// <summary>
    /// Object designer part of form object
	/// </summary>
	public partial class FormDesignerPart: KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{				
#region OnSaveSDPanel
		/// <summary>
		/// The part argument is cast to KBObjectPart and FormDesignerPart throughout, so it must be
		/// a FormDesignerPart whose KBObject is an SDPanel. The variable and event diffs come back
		/// through the out parameters, and lastVariables and lastEvents are updated by reference.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void OnSaveSDPanel(object part, ref List<String> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables,
            out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
            VirtualEventsPart virtualEvents = new VirtualEventsPart((KBObject)((KBObjectPart)part).KBObject);
            SDPanel sdpControl = ((KBObjectPart)part).KBObject as SDPanel;
            Generator.Generator.GenerateVariablesForSDPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
            VariablesPart vp = (VariablesPart)sdpControl.Parts.Get<Jalnora.Genexus.Common.Parts.VariablesPart>();
            lastEvents = ((BaseDesignerRootNode)((FormDesignerPart)part).RootElement).LastGeneratedEvents();
                        
            BaseCollection<CodeFragment> objectCode;
            StringBuilder methodStringBuilder;
            string setPropertiesMethod;
            string variablesString;

            ((FormDesignerPart)part).StartCollectControls();
            // The property code has to be generated between StartCollectControls and
            // EndCollectControls, because that is when control names are sorted into same, new and
            // deleted. GenerateEvents below reads _sameControls and _deleteControls, so it has to
            // run after EndCollectControls has completed the deleted list.
            setPropertiesMethod = ((ISDRootLayoutGenerator)((FormDesignerPart)part).RootElement).GetSetPropertiesOfControlsCode();
            ((FormDesignerPart)part).EndCollectControls();
            Generator.Generator.GenerateEvents(part, virtualEvents, sameVariables, deleteVariables, ((FormDesignerPart)part)._sameControls, ((FormDesignerPart)part)._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out objectCode);

            // dw is an optional customization hook. Only method fragments whose MethodDefAttribute
            // is Extended are passed to it, and each one's code is replaced with whatever the
            // handler leaves in cea.NewCode.
            if (((FormDesignerPart)part).dw != null)
            {
                foreach (CodeFragment item in objectCode)
                {
                    if (item is MethodCode)
                    {
                        MethodDefAttribute att = ((MethodCode)item).MethodDefAttribute;
                        if ((att != null) && (att.MethodType == MethodVisibilityType_Enum.Extended))
                        {
                            UserMethodCustomizationArgs cea = new UserMethodCustomizationArgs(((MethodCode)item).MethodType, ((MethodCode)item).Name, ((MethodCode)item).Node, ((MethodCode)item).MethodDefAttribute);
                            ((FormDesignerPart)part).dw(part, cea);

                            ((MethodCode)item).SetMethodCode(cea.NewCode);
                        }
                    }
                }
            }

            methodStringBuilder = new StringBuilder();

            // The fragments are concatenated in generation order, with no separator beyond what
            // each ToString produces.
            foreach (CodeFragment method in objectCode)
                methodStringBuilder.Append(method.ToString());

            variablesString = VariableTransformation.ToXml<KMString>(vp);
            string callBaseMethod = "";
            StringBuilder builder = new StringBuilder();
            // Each attribute value is escaped with KMStringToSDKString, but setPropertiesMethod is
            // inserted as raw child markup. It must therefore be well-formed XML, or LoadXml below
            // throws an XmlException.
            builder.Append("<detail variables=\"");
            builder.Append(Generator.Generator.KMStringToSDKString(variablesString));
            builder.Append("\" events=\"");
            builder.Append(Generator.Generator.KMStringToSDKString(methodStringBuilder.ToString()));
            builder.Append("\" conditions=\"");
            builder.Append(Generator.Generator.KMStringToSDKString(callBaseMethod));
            builder.Append("\" rules=\"");
            builder.Append(Generator.Generator.KMStringToSDKString(sdpControl.Parts.Get<VirtualRulesPart>().Source));
            builder.Append("\">");
            builder.Append(setPropertiesMethod);
            builder.Append("</detail>");

            XmlDocument xorigDoc = new XmlDocument();
            xorigDoc.LoadXml(builder.ToString());
            setControlGuidAndNames(sdpControl, xorigDoc.DocumentElement);
            if (sdpControl != null)
            {
                IGxDocument document;
                // If the panel is open in an editor, only the first VirtualLayoutPart view is
                // refreshed, so it shows the regenerated layout.
                if (Services.Get<IDocumentManagerService>().IsOpenDocument(sdpControl, out document))
                {
                    foreach (IGxDocumentPart part2 in document.GetDocumentParts())
                    {
                        if (part2.Part is VirtualLayoutPart)
                        {
                            part2.Refresh(true);
                            break;
                        }
                    }
                }
            }
            OutputMessages messages = new OutputMessages();
            // On success the method returns without releasing the collected control lists, so
            // _lastControls is still available to UpdateInformationOfGeneratedItems. On failure
            // the lists are released and the error messages travel with the exception, although
            // the out parameters have already been assigned.
            if (((KBObjectPart)part).KBObject.Validate(messages))
                return;

            ((FormDesignerPart)part).ReleaseCollectControls();
            throw new ValidationException(GxObjectDesignerResources.GetString("SaveFormOrSDPanel_InvalidProperties")
                + sdpControl.Name, messages);              
		}
#endregion

#region UpdateInformationOfGeneratedItems
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void UpdateInformationOfGeneratedItems(List<string> lastVariables, List<string> lastEvents)
        {            
            // Every node from GetNodesCollection(true) refreshes its generator-related properties
            // before the generation history is written back.
            foreach (BaseDesignerNode node in GetNodesCollection(true))
                node.UpdatePropertiesUsedInGenerator();

            RootElement.SetLastGeneratedVariables(lastVariables);
            RootElement.SetLastGeneratedEvents(lastEvents);
            // _lastControls now holds the list that EndCollectControls swapped in, meaning the
            // dynamic control names produced by this generation.
            RootElement.SetLastGeneratedControls(_lastControls);            
        }
#endregion

#region ReleaseCollectControls
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void ReleaseCollectControls()
		{
			// Dropping the lists ends the collection cycle. A later cycle has to call
			// StartCollectControls again before any of them are used.
			_newLastControls	= null;
			_sameControls		= null;
            _newControls = null;
            _deleteControls		= null;
		}
#endregion

#region End&Start CollectControls
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void EndCollectControls()
		{
			// Clearing the flag first stops any later name lookups from being recorded.
			_insideWebFormGenerator	= false;
			// Any name still in _lastControls was never matched during generation, so it counts as
			// deleted. For example, with last {A,B}, A renamed to A2 and a new control C: same
			// {A→A2}, new {C}, and B is left behind and deleted. The last list then becomes
			// {A2,C}.
			_deleteControls.AddRange(_lastControls);
			_lastControls	= _newLastControls;
		}
        /// <summary>
        /// True only between StartCollectControls and EndCollectControls.
        /// </summary>
        bool RuningFormGenerator
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _insideWebFormGenerator ;}
        }
        #endregion

#region Source
        /// <summary>
        /// Walks the tree depth-first with an explicit stack, pairing each node with its depth.
        /// Everything is appended with ';' separators and no line breaks. A node at depth d&gt;0
        /// writes (d-1)*3 spaces, then "--&gt;", its name and ';'. Its properties follow, indented
        /// d*3 spaces. For example, a depth-2 child yields "   --&gt;Name;" and then "      Desc =
        /// value;". The root writes no header, only its properties.
        /// </summary>
        public string Source
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                int lNumSpaceOfIndent = 3;
                StringBuilder bld = new StringBuilder();
                Stack<ValueTuple<int, BaseDesignerNode>> treeNodeStack = new Stack<ValueTuple<int, BaseDesignerNode>>();
                ValueTuple<int, BaseDesignerNode> current;

                if (_RootNode != null)
                {
                    treeNodeStack.Push(new ValueTuple<int, BaseDesignerNode>(0, (BaseDesignerNode)_RootNode));
                }
                while (treeNodeStack.Count > 0)
                {
                    current = treeNodeStack.Pop();

                    string lBlankLine = "";

                    if (current.Item1 > 0)
                    {
                        string lParentBlankLine = new string(' ', (current.Item1 - 1) * lNumSpaceOfIndent);
                        string lProperty = new string('-', lNumSpaceOfIndent - 1);
                        bld.Append(lParentBlankLine + lProperty + ">" + current.Item2.Name + ";");
                    }

                    lBlankLine = new string(' ', current.Item1 * lNumSpaceOfIndent);

                    foreach (Property property in current.Item2.Properties)
                    {
                        // Properties listed in InternalProperties are left out of the text.
                        if (InternalProperties.Contains(property.Name))
                            continue;

                        string val = "";
                        string sval = "";
                        val = (string)((PropertiesObject)current.Item2).Properties[property.Name].Value;
                        sval = (string)((PropertiesObject)current.Item2).Properties[property.Name].ShortDescription;
                        bld.Append(lBlankLine + sval + " = " + val + ";");

                    }

                    // Item1 is incremented on the popped copy, so its children are pushed one
                    // level deeper.
                    current.Item1++;

                    IEnumerator<BaseDesignerNode> lChildrenEnumerator;

                    // The children are pushed in reverse so that they pop, and appear in the text,
                    // in their original order.
                    lChildrenEnumerator = current.Item2.Nodes.Reverse().GetEnumerator();
                    while (lChildrenEnumerator.MoveNext())
                    {
                        treeNodeStack.Push(new ValueTuple<int, BaseDesignerNode>(current.Item1, lChildrenEnumerator.Current));
                    }
                }
                return bld.ToString();
            }
        }
        #endregion

        #region StartCollectControls
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void StartCollectControls()
        {
            // The previous generation's names come from the root node. Matches are removed from
            // _lastControls as they occur, so whatever is left is treated as deleted at the end.
            _newLastControls	= new List<string>();
            _lastControls		= RootElement.LastGeneratedControls();
            _sameControls		= new Dictionary<string, string>();
            _newControls = new BaseCollection<string>();
            _deleteControls     = new BaseCollection<string>();
            _insideWebFormGenerator = true;
        }
        #endregion

        #region BeforeReturnGetControlNameFromId
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode, ControlDefAttribute controlDefAtt, string newName, string oldName)
        {
            // Names are recorded only while generation is running, and only for controls whose
            // IsDynamic is non-zero. If the same oldName arrives twice, the second arrival no
            // longer finds it in _lastControls and is counted as new. Every recorded name, new or
            // kept, is added to _newLastControls.
            if (RuningFormGenerator)
            {
                if (controlDefAtt.IsDynamic != 0)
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
        #endregion
    }
}
