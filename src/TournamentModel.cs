/*
 * Describes a tournament by id, player count, username and avatar arrays, and its games. Each game
 * has player ints, avatar sprites, a winner and a timer.
 */
using UnityEngine;

public class TournamentModel
{
	public TournamentModel()
	{
	}

	public int tounament_id
	{
		get;
		set;
	}

	public int player_count
	{
		get;
		set;
	}

	public string[] usernames
	{
		get;
		set;
	}

	public string[] avatars
	{
		get;
		set;
	}

	public TournamentGameModel[] games
	{
		get;
		set;
	}
}

public class TournamentGameModel
{
	public TournamentGameModel()
	{
	}

	public int[] players
	{
		get;
		set;
	}

	public Sprite[] avatars
	{
		get;
		set;
	}

	public int winner
	{
		get;
		set;
	}

	public int timer
	{
		get;
		set;
	}
}
