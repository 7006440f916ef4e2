/*
 * Describes a tab as a designer node. It stores a title, a selected image, an unselected image and
 * responsive sizes in the node's property bag, supplies default values for some of them, and
 * offers commands that add grids and attributes. It also renders itself into layout XML. GetLayout
 * copies a TabPage template item from the given layout root, stamps this tab's control names,
 * caption, images and fresh ids onto the copy, and fills its first child with the table generated
 * for the requested layout size.
 */
using System;using System.Collections.Generic;using System.Text.RegularExpressions;using System.Xml;using Jalnora.Architecture.Common.Objects;using Jalnora.Common.Properties;using Jalnora.Genexus.Common;using Jalnora.Genexus.Common.CustomTypes;using Jalnora.Genexus.Common.Objects;using Jalnora.SELDAZO.ObjectDesigner.Commands;using Jalnora.SELDAZO.ObjectDesigner.Generator;using Jalnora.SELDAZO.ObjectDesigner.Interop;using Jalnora.SELDAZO.ObjectDesigner.UDM;using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

using LanviRa.Resources;
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
[NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof (Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName:Title")]
[ControlDef("TabInnerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.AppearsOnWindowsDevelopment, "TabInnerTable_{InternalName}", false)]
[ControlDef("Tab", ControlType_Enum.Table, ControlVisibilityType_Enum.AppearsOnWindowsDevelopment, "Tab_{InternalName}", false)]
public class TabNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator
, INodeGetDefaultValue, IGetCommands

{
/// <summary>
/// The caption falls back in order: Title if non-empty, then InternalName, then the base caption.
/// </summary>
override public string InternalCaption {get
{return !string.IsNullOrEmpty(Title)?Title:(!string.IsNullOrEmpty(InternalName)?(string)InternalName:(string)(base.InternalCaption));}}
[NodePropertyDefinition]
[BaseDesignerNodeDefaultValueResolver("InternalName")]
public string Title {get
{return this.GetPropertyValue<string>("Title");}set
{this.SetPropertyValue("Title", value);}}
[KBObjectReferenceSettings(typeof (Jalnora.Genexus.Common.Objects.Image))]
[NodePropertyDefinition]
public KBObjectReference Image {get
{return this.GetPropertyValue<KBObjectReference>("Image");}set
{this.SetPropertyValue("Image", value);}}
[KBObjectReferenceSettings(typeof (Jalnora.Genexus.Common.Objects.Image))]
[NodePropertyDefinition]
public KBObjectReference UnselectedImage {get
{return this.GetPropertyValue<KBObjectReference>("UnselectedImage");}set
{this.SetPropertyValue("UnselectedImage", value);}}
[NodePropertyDefinition]
[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
[BaseDesignerNodeVisibleResolver("OnParentChange")]
public ResponsiveSizes ResponsiveSizes {get
{return this.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");}set
{this.SetPropertyValue("ResponsiveSizes", value);}}
/// <summary>
/// Only ResponsiveSizes and Title get defaults. The method reports success exactly when a non-null
/// value was produced, so any other property name returns false.
/// </summary>
public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
{
if (propertyName == "ResponsiveSizes")
{
value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
}
else
if (propertyName == "Title")
{
// Inserts a space wherever a lowercase letter is followed by an uppercase one. For example,
// "GeneralInfo" becomes "General Info". Runs of capitals are not split, so "ABCTab" stays
// unchanged.
value = Regex.Replace((string)properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
}
else
{
value = null;
}
return value != null;
}
/// <summary>
/// Every property of this node is visible, whatever its name.
/// </summary>
public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
{
return true;
}
/// <summary>
/// An iterator, so each enumeration yields six freshly created command instances.
/// </summary>
public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
{
yield return (IBaseDesignerNodeCommand)new CommandAddGridFromTransaction();
yield return (IBaseDesignerNodeCommand)new CommandAddGridFromDataProvider();
yield return (IBaseDesignerNodeCommand)new CommandAddGridFromSDT();
yield return (IBaseDesignerNodeCommand)new CommandAddAttributesFromTransaction();
yield return (IBaseDesignerNodeCommand)new CommandAddAttributesFromSDT();
yield return (IBaseDesignerNodeCommand)new CommandAddAttributesFromDataProvider();
}
public string GetLayout(LayoutSize s, XmlNode layoutRoot)
{
// The "//" prefix searches the whole layout document and takes the first item whose
// itemControlName is "TabPage".
XmlNode template = layoutRoot.SelectSingleNode("//item[@itemControlName=\"TabPage\"]");
if (template != null)
{
// Clone is deep, so edits go to a copy and the template inside layoutRoot stays intact for the
// next tab.
template = template.Clone();
// Each call assigns new GUIDs, so two tabs rendered from the same template never share an id.
SDLayoutHelper.SetProperty(template, "id", Guid.NewGuid());
SDLayoutHelper.SetProperty(template, "itemControlName", this.GetControlNameFromId("Tab"));
SDLayoutHelper.SetProperty(template, "caption", Title);
SDLayoutHelper.SetProperty(template, "enabled", true);
SDLayoutHelper.SetProperty(template, "visible", true);
SDLayoutHelper.SetProperty(template, "image", Image);
SDLayoutHelper.SetProperty(template, "unselectedImage", UnselectedImage);
// The template's first child is treated as the page's inner table. A page without any child cannot
// be filled, hence the exception.
XmlNode pageInnerTable = (XmlNode)(template.FirstChild);
if (pageInnerTable == null)
 {
 throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControlTables);
}
SDLayoutHelper.SetProperty(pageInnerTable, "controlName", this.GetControlNameFromId("TabInnerTable"));
SDLayoutHelper.SetProperty(pageInnerTable, "id", Guid.NewGuid());
// Whatever the template's inner table held is replaced with the table content generated for size s
// from this node's ResponsiveSizes.
pageInnerTable.InnerXml = (string)SDLayoutHelper.GetTableContentForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, null);
// Returns the whole page item, including the filled inner table, as an XML string.
return (string)(template.OuterXml);
}
else
 {
 throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControls);
}}
public override int GetHelpPageId()
{
return 19978;
}

}
}
