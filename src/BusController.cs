/*
 * Declares three controller kinds and a static holder of four leaderboard identifier string
 * constants.
 */
using UnityEngine;

public enum ControllerTypes { PLAYER, AI_BUS, AI_CAR };

public static class GPGSIds {
	public const string
	leaderboard_miting_mod = "LEADERBOARD_ID_MITING_MOD",
	leaderboard_gereki_mod = "LEADERBOARD_ID_GEREKI_MOD",
	leaderboard_kolay_mod = "LEADERBOARD_ID_KOLAY_MOD",
	leaderboard_yar_mod = "LEADERBOARD_ID_YAR_MOD"
	;
}
