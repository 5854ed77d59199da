/*
 * A Unity component that holds one map's settings. The constructor fills it from a parsed
 * dictionary. GetTeamRespawnPoint and GetMapSize export values as dictionaries keyed "X" and "Y".
 * Init must run once the waypoints and team transforms are assigned.
 */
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
		// Each respawn entry needs "X" and "Y" values whose text parses as a float. UpdateTime and
		// Size keep their field defaults.
		Dictionary<string, object>[] points = (Dictionary<string, object>[])data["RespawnPoints"];
		Vector[] parsedPoints = new Vector[points.Length];
		for (int i = 0; i < points.Length; i++)
		{
			parsedPoints[i] = new Vector(float.Parse(points[i]["X"].ToString()), float.Parse(points[i]["Y"].ToString()));
		}
		this.Id = int.Parse(data["Id"].ToString());
		this.MaxKills = int.Parse(data["MaxKills"].ToString());
		this.RoundTime = int.Parse(data["RoundTime"].ToString());
		this.RespawnPoints = parsedPoints;
	}

	public Dictionary<string, object>[] GetTeamRespawnPoint()
	{
		// A missing transform is only logged. The method does not return here, so it goes on to
		// read both positions.
		if (!this.RedTeamRespawnPoint || !this.BlueTeamRespawnPoint)
		{
			Debug.Log("Error: Respawn point not set");
		}
		// Index 0 holds the red team's point and index 1 holds the blue team's point.
		Dictionary<string, object>[] points = new Dictionary<string, object>[] { new Dictionary<string, object>(), new Dictionary<string, object>() };
		points[0]["X"] = this.RedTeamRespawnPoint.position.x;
		points[0]["Y"] = this.RedTeamRespawnPoint.position.y;
		points[1]["X"] = this.BlueTeamRespawnPoint.position.x;
		points[1]["Y"] = this.BlueTeamRespawnPoint.position.y;
		return points;
	}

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
		// With no configured points, the red and blue team positions become the only two respawn
		// points, and their z is dropped.
		if (this.RespawnPoints.Length == 0)
		{
			this.RespawnPoints = new Vector[] { new Vector(this.RedTeamRespawnPoint.position), new Vector(this.BlueTeamRespawnPoint.position) };
		}
		// Entry i lists the local offsets of the BoxCollider2D components on waypoint i, in
		// GetComponents order. They are not world positions.
		this.generatedWaypoints = new Vector2[this.waypoints.Count][];
		for (int i = 0; i < this.waypoints.Count; i++)
		{
			BoxCollider2D[] components = this.waypoints[i].GetComponents<BoxCollider2D>();
			Vector2[] offsets = new Vector2[components.Length];
			for (int j = 0; j < components.Length; j++)
			{
				offsets[j] = components[j].offset;
			}
			this.generatedWaypoints[i] = offsets;
		}
	}
}
