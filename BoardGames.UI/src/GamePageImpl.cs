/*
 * Typed base for game pages: it hides the base page's logic and hand-view accessors behind
 * versions cast to the game's own logic and hand-view types, and creates hand views of that type.
 */
namespace BoardGames.UI
{
    public abstract class GamePageImpl<LogicClass, HandViewClass>: GamePage where LogicClass : IRoundLogic where HandViewClass: HandView, new()
    {
        protected new LogicClass Logic { get => (LogicClass)base.Logic; }
        protected new HandViewClass HandViewByID(int id) => (HandViewClass)base.HandViewByID(id);
        protected new HandViewClass HumanPlayerHandView { get => (HandViewClass)base.HumanPlayerHandView; }
        protected new HandViewClass CurrentHandView { get => (HandViewClass)base.CurrentHandView; }

        protected override HandView CreateHandView() => new HandViewClass();
    }
}
