// Stand-in for the game's leaderboard server: keeps the posted score and replay in memory, per board and player,
// and completes the request on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public class CloudSocial {
	public class PostRequest {
		public string board, playerID, playerName, replay;
		public long score;
		public bool success;
		public string error;
		public event Action onCompleted;

		internal void Complete() {
			success = true;
			if (onCompleted != null) {
				onCompleted();
			}
		}
	}

	public static readonly Dictionary<string, PostRequest> scores = new Dictionary<string, PostRequest>();

	public static PostRequest PostScore(string board, string playerID, string playerName, long score, bool ascending, string replay) {
		PostRequest request = new PostRequest { board = board, playerID = playerID, playerName = playerName, score = score, replay = replay };
		Engine.Post(() => {
			scores[board + "/" + playerID] = request;
			request.Complete();
		});
		return request;
	}
}
