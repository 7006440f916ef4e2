/*
 * Defines the contract for commands shown on designer nodes, each with an image, text and
 * category, and a provider interface that returns a set of such commands.
 */
using System.Collections.Generic;
using System.Drawing;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.ObjectDesigner.Commands
{
	public interface IBaseDesignerNodeCommand
	{
		Image Image
		{
			get;
		}

		string Text
		{
			get;
		}

		string Category
		{
			get;
		}

		void Exec(BaseDesignerNode node, CommandData cmdData);

		/// <summary>
		/// Status is passed by ref, so an implementation reports the command's state for the given
		/// node by assigning to it.
		/// </summary>
		void Query(BaseDesignerNode node, CommandData cmdData, ref CommandStatus status);
	}

	public interface IGetCommands
	{
		IEnumerable<IBaseDesignerNodeCommand> GetCommands();
	}
}
