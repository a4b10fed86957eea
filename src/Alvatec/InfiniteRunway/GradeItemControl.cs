/*
 * Draws one grade rule row. Render calls UpdateValues, draws the base grid, then adds two
 * half-transparent white vertical lines; RuleIndex can only be written from outside.
 */
using Alvatec.InfiniteRunway.Cloud;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.Assets;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway  
{
	public class GradeItemControl : Grid
	{
		private TextBlock nameTextBlock;
		private TextBlock currentValueTextBlock;
		private TextBlock requiredValueTextBlock;
		private RectangleShape backgroundRectangle;

		private int ruleIndex;
		public int RuleIndex { 
			set { ruleIndex = value; } 
		}

		private void UpdateValues() {


		}

		public override void Render(RenderingContext context)
		{
			UpdateValues ();
			base.Render(context);
			// Positions come from integer division of the height: with Height 100, 100/3+1 = 34
			// and 100*2/3+1 = 67.
			context.DrawVerticalLine(Bounds.Height/3+1, 1, new Color(255, 255, 255, 127));
			context.DrawVerticalLine(Bounds.Height*2/3+1, 1, new Color(255, 255, 255, 127));
		}

		private void SetColor(TextBlock titleTextBlock, bool pass, bool qualifiedForLevel, int currentGradeLevel, int levelID) {

		}

		public GradeItemControl()
		{

		}
	}
}
