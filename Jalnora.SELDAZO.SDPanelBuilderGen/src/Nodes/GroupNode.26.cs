/*
 * Defines the designer node for a group section that holds other sections or controls, with
 * appearance settings stored in the node's property bag under each property's name. The designer
 * asks it for property defaults, property visibility, the add commands it offers and its help
 * page. The layout generator calls GetLayout, which writes a begin-group fragment, then an inner
 * table for the group's contents, then an end-group fragment.
 */
using Jalnora.SELDAZO.ObjectDesigner.Commands;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
    using LanviRa.Resources;
    using System.Collections.Generic;
    using System.Text;
    using System.Xml;
    using SELDAZO = Jalnora.SELDAZO.ObjectDesigner;
    using Commands = Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
    using System;
    using Artech.Common.Properties;
    using System.ComponentModel;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
  using Jalnora.SELDAZO.ObjectDesigner.Generator;

    /// <summary>
    /// Group section. Contains other sections or controls
    /// </summary>
    [ControlDef("Group", ControlType_Enum.Attribute, ControlVisibilityType_Enum.Visible, "Group_{InternalName}", false)]
    [ControlDef("GroupInternalTable", ControlType_Enum.Attribute, ControlVisibilityType_Enum.Visible, "GroupTable_{InternalName}", false)]
    [NodeDefinition("Group",
    false,
    "LanviRa.Resources.Icons, Group",
    typeof(Icons),
    InternalNameVisible = true,
    InternalNameDescription = "ControlName",
    CaptionProperties = "InternalName")]
    public class GroupNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells, IGetCommands
  {
    public override string InternalCaption
    {
      // Returns InternalName when it is neither null nor empty, otherwise the base caption; the
      // nested ternary and negation reduce to a plain !IsNullOrEmpty test.
      get => (!(string.IsNullOrEmpty(InternalName) ? true : false) ? (string)InternalName : base.InternalCaption);
    }

    [NodePropertyDefinition]
    [Category("Appearance")]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.DefaultResolver(typeof(Jalnora.Genexus.Common.Resolvers.ControlClassDefaultResolver))]
    [DefaultValue("")]
    [BaseClassType(BaseClassTypesEnum.DefaultControl)]
    public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Class
    {
      get { return GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ClassType>("Class"); }
      set { SetPropertyValue("Class", value); }
    }

    [NodePropertyDefinition]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("InternalName")]
    public string Title
    {
      get { return GetPropertyValue<string>("Title"); }
      set { SetPropertyValue("Title", value); }
    }

    [NodePropertyDefinition]
    [Category("Appearance")]
    [DefaultValue(InvisibleModeEnum.KeepSpace)]
    public InvisibleModeEnum InvisibleMode
    {
      get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
      set { SetPropertyValue("InvisibleMode", value); }
    }

    [NodePropertyDefinition]
    [DefaultValue(true)]
    public bool AutoGrow
    {
      get { return GetPropertyValue<bool>("AutoGrow"); }
      set { SetPropertyValue("AutoGrow", value); }
    }

    [NodePropertyDefinition]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
    public Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
    {
      get { return GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes>("ResponsiveSizes"); }
      set { SetPropertyValue("ResponsiveSizes", value); }
    }

    public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
    {
      if (propertyName == "Caption")
      {
        // Reads InternalName from the supplied bag rather than from this node, then inserts a
        // space wherever a lowercase letter is followed by an uppercase one, so "CustomerName"
        // becomes "Customer Name".
        value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
        return true;
      }
      else if (propertyName == "ResponsiveSizes")
      {
        // The ResponsiveSizes default is computed by the helper from this node; returning true
        // tells the caller that value should be used.
        value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
        return true;
      }

      // Any other property name yields null and false, meaning this node supplies no default for
      // it.
      value = null;
      return false;
    }

    public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
    {
      // Every property is reported visible, whatever its name or the bag's contents.
      return true;
    }

    public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
    {
      // Yields six add commands lazily in this fixed order, creating new command instances on each
      // enumeration.
      yield return new Commands.CommandAddGridFromTransaction();
      yield return new Commands.CommandAddGridFromDataProvider();
      yield return new Commands.CommandAddGridFromSDT();
      yield return new Commands.CommandAddAttributesFromTransaction();
      yield return new Commands.CommandAddAttributesFromSDT();
      yield return new Commands.CommandAddAttributesFromDataProvider();
    }

    public string GetLayout(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, XmlNode layoutRoot)
    {
      StringBuilder layout = new StringBuilder();

      // Both flags are fixed to true, so BeginGroup always receives a visible, enabled group, and
      // only InvisibleMode varies how hiding is handled.
      bool visible = true;
      bool enabled = true;

      // The control names are built from the ids "Group" and "GroupInternalTable", which match the
      // two ControlDef attributes on the class; the order begin, table, end keeps the table nested
      // inside the group.
      layout.Append(SDLayoutHelper.BeginGroup(GetControlNameFromId("Group"), Title, AutoGrow, Class, visible, InvisibleMode, enabled));
      // The table is built for the requested layout size from ResponsiveSizes and this node's
      // children, with the final argument passed as null.
      layout.Append(SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("GroupInternalTable"), null));
      layout.Append(SDLayoutHelper.EndGroup());

      return layout.ToString();
    }

    public string[][] GetRowsCells()
    {
      // Row and cell names come entirely from the shared helper, applied to this node.
      return SDLayoutHelper.GetRowsCells(this);
    }

    public override int GetHelpPageId()
    {
      return 19922;
    }
  }
}
