/*
 * Builds a collection SDT from a grid's multirow variables, saves it and links it to a
 * multiple-selection designer node. Exec takes the node's child grid and passes it to
 * GenerateSDTFromGrid, which creates the SDT in the grid's model and module, adds one item per
 * variable and picks a name not already taken. Exec then stores a reference to the saved SDT on
 * the node. Query leaves the command enabled for every node.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Udm.Framework;
using LanviRa.Resources;
using System.Drawing;
using System.Linq;
using Image = System.Drawing.Image;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Commands
{
    public class CommandGenerateDataSDT : IBaseDesignerNodeCommand
    {
        public Image Image => LanviRa.Resources.UI.Icons.SDT.ToBitmap();

		public string Text => "Generate MultiSelection SDT";

		public string Category => string.Empty;

		public void Exec(BaseDesignerNode node, CommandData cmdData)
		{
			// An `as` cast, so a node that is not a MultipleSelectionNode yields null here and
			// fails at the assignment below.
			MultipleSelectionNode multisel = node as MultipleSelectionNode;
			var internalSdt = GenerateSDTFromGrid(node.GetChildByType<BaseGridNode>());
			multisel.SDT = new KBObjectReference(internalSdt);
		}

		internal static Artech.Genexus.Common.Objects.SDT GenerateSDTFromGrid(object gridNode)
		{
			// The direct cast throws InvalidCastException if the argument is not a BaseGridNode.
			BaseGridNode grid = (BaseGridNode)gridNode;
			KBModel model = grid.FormDesignerPart.Model;
			Artech.Genexus.Common.Objects.SDT sdt = new Artech.Genexus.Common.Objects.SDT(model);
			sdt.SDTStructure.Root = new Artech.Genexus.Common.Parts.SDT.SDTLevel(sdt.SDTStructure);
			((Artech.Genexus.Common.Parts.SDT.SDTLevel)sdt.SDTStructure.Root).IsCollection = true;
			// Only VariableNode entries become items, each named after the variable and based on
			// its BasedOn object.
			foreach (VariableNode sdtVariable in grid.GetMultirowSDTVariables().OfType<VariableNode>())
			{
				Artech.Genexus.Common.Parts.SDT.SDTItem completeItem = new Artech.Genexus.Common.Parts.SDT.SDTItem(sdt.SDTStructure);
				completeItem.Name = sdtVariable.InternalName;
				completeItem.BasedOn = new Artech.Genexus.Common.Parts.SDT.BasedOnReference(sdtVariable.BasedOn.ObjKey);
				((Artech.Genexus.Common.Parts.SDT.SDTLevel)sdt.SDTStructure.Root).AddItem(completeItem);
			}
			string tempName = string.Format("{0}SDT", grid.InternalName);
			string currName = tempName;
			Module module = grid.FormDesignerPart.KBObject.Module;
			int j = 1;
			// The suffix is added to the base name each time, not stacked: grid "Orders" tries
			// "OrdersSDT", then "OrdersSDT1", then "OrdersSDT2".
			while (model.Objects.Get(Artech.Architecture.Common.Descriptors.KBObjectDescriptor.Get<Artech.Genexus.Common.Objects.SDT>().Namespace, new QualifiedName(module, currName)) != null)
			{
				currName = string.Format("{0}{1}", tempName, j++);
			}
			sdt.Name = currName;
			sdt.Module = module;
			// The panel's parent is copied only when it is a Folder.
			if (grid.FormDesignerPart.KBObject.Parent is Folder)
			{
				sdt.Parent = grid.FormDesignerPart.KBObject.Parent;
			}
			sdt.Save();
			return sdt;
        }

        public void Query(BaseDesignerNode node, CommandData cmdData, ref CommandStatus status)
        {
            // Enabled unconditionally.
            status.Enable(true);
        }
	}
}
