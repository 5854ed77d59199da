using System.Collections.Generic;
using UnityEngine;

public class MapSettings : MonoBehaviour
{
	public int Id;

	public int UpdateTime = 50;

	public int RoundTime = 300;

	public int MaxKills = 120;

	public Vector[] RespawnPoints;

	public Vector2 Size = new Vector2(50f, 50f);

	public Transform RedTeamRespawnPoint;

	public Transform BlueTeamRespawnPoint;

	public List<Transform> waypoints;

	public Vector2[][] generatedWaypoints;

	public MapSettings(Dictionary<string, object> data)
	{
		// RespawnPoints must be an array of dictionaries with X and Y; float.Parse follows the
		// current culture.
		Dictionary<string, object>[] item = (Dictionary<string, object>[])data["RespawnPoints"];
		Vector[] vectorArray = new Vector[(int)item.Length];
		for (int i = 0; i < (int)item.Length; i++)
		{
			vectorArray[i] = new Vector(float.Parse(item[i]["X"].ToString()), float.Parse(item[i]["Y"].ToString()));
		}
		// Only Id, MaxKills and RoundTime come from data; UpdateTime and Size keep their defaults.
		this.Id = int.Parse(data["Id"].ToString());
		this.MaxKills = int.Parse(data["MaxKills"].ToString());
		this.RoundTime = int.Parse(data["RoundTime"].ToString());
		this.RespawnPoints = vectorArray;
	}

	/// <summary>
	/// Index 0 is the red team and index 1 is blue, each as X/Y floats from the world position.
	/// </summary>
	public Dictionary<string, object>[] GetTeamRespawnPoint()
	{
		// This check only logs, and the method carries on.
		if (!this.RedTeamRespawnPoint || !this.BlueTeamRespawnPoint)
		{
			Debug.Log("Error: Respawn point not set");
		}
		Dictionary<string, object>[] strs = new Dictionary<string, object>[] { new Dictionary<string, object>(), new Dictionary<string, object>() };
		Dictionary<string, object> item = strs[0];
		string str = "X";
		Vector3 position = this.RedTeamRespawnPoint.position;
		item[str] = position.x;
		Dictionary<string, object> strs1 = strs[0];
		string str1 = "Y";
		Vector3 position1 = this.RedTeamRespawnPoint.position;
		strs1[str1] = position1.y;
		Dictionary<string, object> item1 = strs[1];
		string str2 = "X";
		Vector3 position2 = this.BlueTeamRespawnPoint.position;
		item1[str2] = position2.x;
		Dictionary<string, object> strs2 = strs[1];
		string str3 = "Y";
		Vector3 position3 = this.BlueTeamRespawnPoint.position;
		strs2[str3] = position3.y;
		return strs;
	}

	/// <summary>
	/// Size as X/Y floats, 50 by 50 unless changed.
	/// </summary>
	public Dictionary<string, object> GetMapSize()
	{
		return new Dictionary<string, object>()
		{
			{ "X", this.Size.x },
			{ "Y", this.Size.y }
		};
	}

	public void Init()
	{
		// With no respawn points, the two team points become the fallback, red first; Z is
		// dropped.
		if ((int)this.RespawnPoints.Length == 0)
		{
			Vector3 redTeamRespawnPoint = this.RedTeamRespawnPoint.position;
			float single = redTeamRespawnPoint.x;
			Vector3 position = this.RedTeamRespawnPoint.position;
			Vector vector = new Vector(single, position.y);
			Vector3 blueTeamRespawnPoint = this.BlueTeamRespawnPoint.position;
			float single1 = blueTeamRespawnPoint.x;
			Vector3 position1 = this.BlueTeamRespawnPoint.position;
			this.RespawnPoints = new Vector[] { vector, new Vector(single1, position1.y) };
		}
		// There is one entry per waypoint, in list order. Each holds the BoxCollider2D offsets on
		// that object, which are local to it and not world positions.
		this.generatedWaypoints = new Vector2[this.waypoints.Count][];
		for (int i = 0; i < this.waypoints.Count; i++)
		{
			BoxCollider2D[] components = this.waypoints[i].GetComponents<BoxCollider2D>();
			Vector2[] vector2 = new Vector2[(int)components.Length];
			for (int j = 0; j < (int)components.Length; j++)
			{
				vector2[j] = components[j].offset;
			}
			this.generatedWaypoints[i] = vector2;
		}
	}
}
