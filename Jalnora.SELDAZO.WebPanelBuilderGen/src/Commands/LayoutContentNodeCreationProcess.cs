/*
 * Creates layout content for a web form node through a dialog. Resources are checked first, and an
 * outdated version returns null. Otherwise the user picks a layout in the attributes render
 * dialog. The chosen layout is then turned into the new structure from data structures, with no KB
 * object.
 */
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Udm.Framework;
using LanviRa.Resources;

#nullable disable
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Commands;

public class LayoutContentNodeCreationProcess : ICustomNodeCreationProcess
{
  public BaseDesignerNode Exec(BaseDesignerNode node)
  {
    // The web form generator is read before the version result is checked. This cast needs the
    // form's root element to be a WebFormNode.
    bool resourcesUpToDate = CommandHelpers.CheckResourcesVersion(node.FormDesignerPart.Model);
    WebFormGenerators_Enum webFormGenerator = (node.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator;
    if (!resourcesUpToDate)
      return (BaseDesignerNode) null;
    // Both flags stay false here, so neither attributes nor standard variables are generated with
    // the layout.
    bool generateAttributes = false;
    bool includeStandardVariables = false;
    DynamicLayoutDefinition layoutDefinition = (DynamicLayoutDefinition) null;
    SelectAttributesRenderDialog attributesRenderDialog = new SelectAttributesRenderDialog(node.FormDesignerPart.Model, webFormGenerator, "ROOT_NODE", false);
    attributesRenderDialog.ShowDialog();
    // Any dialog result other than OK, such as a cancel, returns null, and no node is created.
    if (attributesRenderDialog.DialogResult != DialogResult.OK)
      return (BaseDesignerNode) null;
    layoutDefinition = attributesRenderDialog.SelectedLayout;
    return AttributesAdditionActionHelper.GenerateAttributesStructure(node, Datasource_Enum.Data_Structures, (KBObject) null, generateAttributes, includeStandardVariables, layoutDefinition);
  }
}
