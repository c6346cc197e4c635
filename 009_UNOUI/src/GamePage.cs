// SKELETON (to be replaced by the UNO page work): exists so that App compiles.
using System.Collections.Generic;
using BoardGames;
using BoardGames.UI;

namespace UNO.UI
{
	public class GamePage : GamePageImpl<Logic.Logic, HandView>
	{
		protected override void AddTurnAnimation(ITurn turn, ICollection<IAnimation> animations)
		{
		}
	}
}
