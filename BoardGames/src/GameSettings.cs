/*
 * Game description exchanged with the server: the players, the status, the current round and the
 * player id that acts as AI controller.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BoardGames
{
	public class GameSettings
	{
		public class Player
		{
			public int ID;
			public string Name;
			public bool AI;
		}

		public GameSettings(int id)
		{
			ID = id;
			Status = GameStatus.Waiting;
		}

		public static Random Rnd = new Random();

		public void ShufflePlayers()
		{
			Players.Shuffle();
		}

		public bool IsFinished()
		{
			// Broken, Canceled and Completed count as finished; Waiting does not.
			return Status == GameStatus.Broken || Status == GameStatus.Canceled || Status == GameStatus.Completed;
		}

		public Player PlayerWithId(int id)
		{
			return Players.FirstOrDefault(player => player.ID == id);
		}

		public Player PlayerWithName(string name)
		{
			// The name match ignores case.
			return Players.FirstOrDefault(player => player.Name.ToLower().Equals(name.ToLower()));
		}

		/// <summary>
		/// Returns the list positions of the non-AI players, not their IDs.
		/// </summary>
		public List<int> HumanPlayers()
		{
			var result = new List<int>();
			for (var i = 0; i < Players.Count; i++)
				if (!Players[i].AI)
					result.Add(i);

			return result;
		}

		public int ID;
		public List<Player> Players = new List<Player>();
		public GameStatus Status;
		public string FinishUserName;
		public DateTime StartDate;

		public int? CurrentRoundID;
		public int? AIControllerID;
	}
}
