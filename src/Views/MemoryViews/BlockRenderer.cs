/*
 * Declares what a renderer supplies for a block: drawing it over an address range, a full text
 * description, and its actions.
 */
using System.Collections.Generic;
using System.Drawing;
using GVM.Blocks;
using GVM.Actions;

namespace GVM.Views.MemoryViews
{
	public interface BlockRenderer
	{
		void Render(Graphics g, Block block, int firstAddress, int lastAddress, int x, int firstY, int width, bool dark);

		string FullInfo(Block block);

		List<BlockAction> Actions(Block block);
	}
}
