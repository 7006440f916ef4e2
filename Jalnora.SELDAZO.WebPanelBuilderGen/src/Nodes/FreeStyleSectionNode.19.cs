/*
 * A designer node for a free-style section that sits under a grid node. It holds paging settings
 * and per-screen-size column counts in the node's property bag through GetPropertyValue and
 * SetPropertyValue. GetDefaultValue and IsVisibleProperty resolve defaults and visibility for
 * these properties, and pass the paging ones to ContentPagePropertiesBasicFunctions.
 * InferGridContentFromAttributes builds one attributes child node and fills it with one child per
 * candidate. The kind of each child depends on what the parent grid is bound to: an SDT,
 * attributes, or a transaction or data provider.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Udm.Framework;
using LanviRa.Utils;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(Icons), InternalNameVisible = false)]
    public class FreeStyleSectionNode : BaseDesignerNode, IGetCommands, IContentPageProperties, INodeGetDefaultValue, INodeIsVisibleProperty
    {
        /// <summary>
        /// Page's default and visibility go through GetDefaultValue and IsVisibleProperty below,
        /// which hand them to ContentPagePropertiesBasicFunctions; PagingMode, ScrollBar and
        /// PageOptions take the same path.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("")]
        [Description("Rows Per Page")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        public int Page
        {
            get { return GetPropertyValue<int>("Page"); }
            set { SetPropertyValue("Page", value); }
        }

        [BaseDesignerNodeVisibleResolver("Page")]
        [BaseDesignerNodeDefaultValueResolver("")]
        [NodePropertyDefinition]
        public PagingMode PagingMode
        {
            get { return GetPropertyValue<PagingMode>("PagingMode"); }
            set { SetPropertyValue("PagingMode", value); }
        }

        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("PagingMode")]
        [NodePropertyDefinition]
        public ScrollBar ScrollBar
        {
            get { return GetPropertyValue<ScrollBar>("ScrollBar"); }
            set { SetPropertyValue("ScrollBar", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Page:PagingMode")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string PageOptions
        {
            get { return GetPropertyValue<string>("PageOptions"); }
            set { SetPropertyValue("PageOptions", value); }
        }

        /// <summary>
        /// Columns is the base count: GetDefaultValue gives its current value as the default of
        /// each of the four size-specific counts.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(1)]
        [NodePropertyDefinition]
        public int Columns
        {
            get { return GetPropertyValue<int>("Columns"); }
            set { SetPropertyValue("Columns", value); }
        }

        /// <summary>
        /// The four size-specific counts are visible only when the root form uses the Bootstrap
        /// generator, as decided in IsVisibleProperty.
        /// </summary>
        [Category("Appearance")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        public int ColumnsExtraSmall
        {
            get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
            set { SetPropertyValue("ColumnsExtraSmall", value); }
        }

        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        [NodePropertyDefinition]
        public int ColumnsSmall
        {
            get { return GetPropertyValue<int>("ColumnsSmall"); }
            set { SetPropertyValue("ColumnsSmall", value); }
        }

        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Appearance")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        public int ColumnsMedium
        {
            get { return GetPropertyValue<int>("ColumnsMedium"); }
            set { SetPropertyValue("ColumnsMedium", value); }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        public int ColumnsLarge
        {
            get { return GetPropertyValue<int>("ColumnsLarge"); }
            set { SetPropertyValue("ColumnsLarge", value); }
        }

        /// <summary>
        /// Returns null when the parent is not a BaseGridNode. AddAttribute reads this result's
        /// members directly, so it requires a grid parent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BaseGridNode GetParentBaseGridNode()
        {
            return Parent as BaseGridNode;
        }


		/// <summary>
		/// Each enumeration creates new command instances, lazily and always in this order.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromDataProvider();
			yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddSDT();
			yield return new CommandAddMultipleSelection();
		}
		
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Column counts are resolved here, paging properties are delegated, and any other name
            // gets no default.
            switch (propertyName)
            {
                case "ColumnsExtraSmall":
                case "ColumnsSmall":
                case "ColumnsMedium":
                case "ColumnsLarge":
                    // The default is read when it is requested, so it follows later edits to
                    // Columns. For example, with Columns at 3, an unset ColumnsMedium defaults to
                    // 3. The boxed int is never null, so this case returns true.
                    value = GetPropertyValue<int>("Columns");
                    break;

                case "ScrollBar":
                case "PageOptions":
                case "PagingMode":
                case "Page":
                    // The delegate's result is returned as is and skips the null check at the end.
                    return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
                default:
                    value = null;
                    break;
            }

            // True only when a default was found; unknown names give null and false.
            return value != null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "ColumnsExtraSmall":
                case "ColumnsSmall":
                case "ColumnsMedium":
                case "ColumnsLarge":

                    // The root form's generator setting decides whether the responsive counts are
                    // shown at all.
                    WebFormNode root = FormDesignerPart.RootElement as WebFormNode;
                    return root.WebFormGenerator == WebFormGenerators_Enum.Bootstrap;
                    
                case "ScrollBar":
                case "Page":
                case "PagingMode":
                case "PageOptions":
                    return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);

                default:
                    // Every property with a visibility resolver must have a case here; any other
                    // name throws rather than defaulting to visible.
                    throw new WebPanelDesignerException(
                        string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
        internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            // A null or empty list adds nothing, not even an empty attributes node.
            if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
                // The attributes node is attached to this section first, then filled with one
                // entry per candidate in list order.
                AttributesNode atts = new AttributesNode(this, this.FormDesignerPart);
                AddNewChild(atts);

                foreach (AbstractAttribute att in candidateAttributes)
                {
                    AddAttribute(att, atts, useAttributes);
                }
            }
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
        private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
        {
            SDTVariableNode sdtVariable;
            VariableNode variable;
            AttributeNode attribute;

            // Priority is fixed: an SDT-bound grid wins regardless of useAttributes, then
            // useAttributes, then plain variables.
            if (GetParentBaseGridNode().GridSDT != null)
            {
                // Each SDT variable points at the grid's SDT and copies the candidate's field, so
                // every entry refers to one member of the same structure.
                sdtVariable = new SDTVariableNode(atts, atts.FormDesignerPart);
                sdtVariable.SDT = GetParentBaseGridNode().GridSDT;
                sdtVariable.CandidateInternalName = att.CandidateInternalName;
                sdtVariable.Field = att.Field;
                atts.AddNewChild(sdtVariable);
            }
            else if (useAttributes)
            {
                // In attribute mode, a candidate not based on an attribute is skipped and yields
                // no child at all.
                if (att.BasedOn.BasedOn == BasedOnType.Attribute)
                {
                    attribute = new AttributeNode(atts, atts.FormDesignerPart);
                    attribute.CandidateInternalName = att.CandidateInternalName;
                    // The attribute is referenced by the key of the object the candidate is based
                    // on.
                    attribute.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                    attribute.Visible = att.VisibleDefault;
                    atts.AddNewChild(attribute);
                }
            }
            else
            {
                // Without an SDT or attribute mode, each candidate becomes a variable that keeps
                // the candidate's BasedOn and default visibility.
                variable = new VariableNode(atts, atts.FormDesignerPart);
                variable.CandidateInternalName = att.CandidateInternalName;
                variable.BasedOn = att.BasedOn;
                variable.Visible = att.VisibleDefault;

                // The two load flags are independent; a grid with both a transaction and a data
                // provider sets both.
                if (GetParentBaseGridNode().BaseTrn != null)
                {
                    variable.LoadFromAttribute = true;
                }

                if (GetParentBaseGridNode().DataProvider != null)
                {
                    variable.LoadFromDataProvider = true;
                }

                atts.AddNewChild(variable);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            // Fixed help page identifier for this node type.
            return 20120;
        }

        #region IContentPageProperties Members

        /// <summary>
        /// Explicit implementation that exposes the base node's FormDesignerPart through the
        /// IContentPageProperties interface.
        /// </summary>
        FormDesignerPart IContentPageProperties.FormDesignerPart
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return base.FormDesignerPart; }
        }

        #endregion
    }
}
