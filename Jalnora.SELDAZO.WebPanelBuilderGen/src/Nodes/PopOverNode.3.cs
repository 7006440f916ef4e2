/*
 * Attaches a popover to a variable, SDT variable or attribute parent node, and supplies the
 * control name, link expression and display condition that the popover interface asks for. Each
 * property is read and written through the base node's property bag under a string key, so a
 * getter and its setter must use the same key. Validation runs two checks in order: the node must
 * not sit in a grid that is itself inside another grid, and the referenced object must be a web
 * panel whose WEB_COMP property is "Yes". The node also offers a single designer command,
 * CommandOpenPopOverPanel.
 */
#region Dependencies
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Common.Framework.Definition;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Entities;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Error;
using Artech.Genexus.Common;
using Artech.Common.Diagnostics;
using System.Windows.Forms;
using Artech.Data.Common;
using Artech.Common.Factory;
using Artech.Data.Common.Extensions;
using Artech.GXplorer.Services;
using Artech.Common.Framework.Query;
using Artech.Common.Helpers.Structure;
using Artech.Common.Framework.Ancestor;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Utils;
using Artech.Common.Collections;
using Artech.Common.Properties.Structure;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Artech.Genexus.Common.CustomTypes;
using Artech.GXplorer.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
#endregion
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("PopOver", false, "LanviRa.Resources.Icons, PopOver", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    public class PopOverNode : BaseDesignerNode, IPopOverNode, IGetCommands
    {
        #region Properties
        /// <summary>
        /// The reference can only point to a WebPanel and is required; CheckPopOverWebComponent
        /// also checks that the panel it resolves to is marked as a web component.
        /// </summary>
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.WebPanel))]
        [NodePropertyDefinition(NotNull = true)]
        public KBObjectReference WebComponent
        {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<KBObjectReference>("WebComponent"); }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("WebComponent", value); }
        }

        [NodePropertyDefinition]
        public string Condition
        {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("Condition"); }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Condition", value); }
        }

        /// <summary>
        /// Data holds one argument per line; GetUrl joins these lines with commas to build the Link
        /// call.
        /// </summary>
        [NodePropertyDefinition]
        public ObjectParametersType Arguments
        {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<ObjectParametersType>("Arguments"); }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Arguments", value); }
        }
		#endregion

		#region Interface implementations

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetControl()
        {
            // Chooses by the parent's runtime type: only a plain variable gets the "&" prefix, an
            // SDT variable's control name is returned as it is, and an attribute gives its name in
            // the model. Any other parent throws, so a popover under an unsupported node fails as
            // soon as its control is requested.
            switch (Parent)
            {
                case VariableNode ancestorVariable:
                    return "&" + ancestorVariable.GetVariableNameFromId("Variable");
                case SDTVariableNode sdtAncestorVariable:
                    return sdtAncestorVariable.GetControlNameFromId("Variable");
                case AttributeNode attributeAncestorVariable:
                    return attributeAncestorVariable.Attribute.GetName(Model);
                default:
                    throw new NotImplementedException("Popover parent node type not supported");
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetUrl()
        {
            string argumentsString="";
            if (Arguments != null && Arguments.Data != null)
            {
                // Splits on Environment.NewLine and joins with commas, so Data holding the two
                // lines "&A" and "&B" becomes "&A,&B".
                argumentsString = String.Join(",", Arguments.Data.Split(new string[] { System.Environment.NewLine }, StringSplitOptions.None)).TrimEnd(System.Environment.NewLine.ToCharArray());
            }
            else
            {
                argumentsString = String.Empty;
            }
            // Produces the panel's fully qualified name followed by ".Link(" plus the joined
            // arguments and ")", for example with no arguments the call ends in ".Link()".
            return "" + WebComponent.GetFullQualifiedName(FormDesignerPart.Model) + ".Link(" + argumentsString + ")";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetCondition()
        {
            return Condition;
        }

        /// <summary>
        /// Returning null means this node supplies no security condition for use inside a grid.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetSecurityInGridCondition()
        {
            return null;
        }

        /// <summary>
        /// Returning null means this node supplies no security condition outside a grid either.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetSecurityPlainCondition()
        {
            return null;
        }
        #endregion

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override bool InternalValidateData(OutputMessages output)
        {            
            // The && short-circuits, so if the nesting check fails the web component check is
            // skipped and only one error is reported.
            return CheckNotMultiLevel(output) &&
                   CheckPopOverWebComponent(output);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool CheckNotMultiLevel(OutputMessages output)
        {
            // A popover directly inside one grid is allowed, but the node is rejected when that
            // grid itself has a grid ancestor.
            BaseGridNode gridNode = GetParent<BaseGridNode>();
            if (gridNode != null && gridNode.GetParent<BaseGridNode>() != null)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.PopOverMultiLevelNotSupported, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool CheckPopOverWebComponent(OutputMessages output)
        {
            // The null-conditional and the "as" cast send a missing reference and a reference to a
            // non-WebPanel object to the same PopOverPanelNull error.
            Jalnora.Genexus.Common.Objects.WebPanel webPanel = WebComponent?.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.WebPanel;
            if (webPanel == null)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.PopOverPanelNull, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }
            else if (webPanel.GetPropertyValue<string>("WEB_COMP") != "Yes")
            {
                output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.PopOverNotWebComponent, webPanel.QualifiedName.ToString()), MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Only one command is yielded, and a new instance is created each time the sequence is
            // enumerated.
            yield return new CommandOpenPopOverPanel();
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            // A fixed help page identifier is returned for every node of this type.
            return 21604;
        }
    }
}
