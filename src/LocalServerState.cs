/*
 * Holds the shared room state: spawn targets, rewards, users indexed by id, the per-tick entries,
 * spawns and shoots that Sync clears, and items kept until picked up.
 */
using System.Collections.Generic;

public class LocalServerState
{
    public int aidSpawnCount = 1;
    public int moneySpawnCount = 2;

    public int aidPickReward = 100;
    public int moneyPickReward = 500;

    public int moneyOnRoundStart = 2000;


	public List<LocalServerPlayer> users = new List<LocalServerPlayer>();
	public List<LocalServerPlayer> entries = new List<LocalServerPlayer>();
	public List<LocalServerPlayer> spawns = new List<LocalServerPlayer>();
	public List<LocalServerShoot> shoots = new List<LocalServerShoot>();
	public List<LocalServerItem> items = new List<LocalServerItem>();
}
