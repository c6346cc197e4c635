namespace Queens.Logic
{
	public enum CardSuit
	{
		Number,
		King,
		Queen,
		Dragon,
		Jester,
		SleepingPotion,
		Wand,
		Knight
	}

	/// <summary>
	/// Null must stay 0 for the FirstOrDefault checks. V1..V10 sit at 1..10, so values of number
	/// cards match their enum value.
	/// </summary>
	public enum CardValue //The order is sacred!
	{
		Null = 0,

		V1, //Same as CardValue ArrayIndex+1
		V2,
		V3,
		V4,
		V5,
		V6,
		V7,
		V8,
		V9,
		V10,

		Dragon,
		Jester,
		SleepingPotion,
		Wand,

		//Kings
		Chess,
		ChewingGum, //Жвачка
		Cookies,
		Fire,
		Hat,
		Puzzle,
		TieDye, //Какаха
		Turtle,

		//Knights
		BlackKnight,
		BlueKnight,
		GreenKnight,
		RedKnight,

		//Queens
		Cake,
		Cat,
		Dog,
		Heart,
		LadyBug, //Божа Коровка
		Moon,
		Pancake,
		Peacock,
		Rainbow,
		Rose,
		SeaStar, //Морская Звезда
		Sunflower,

		Empty
	}
}
