using UnityEngine;
using UnityEngine.Tilemaps;

public class BuildingController : MonoBehaviour
{
    /// <summary>
    /// Finds the road building at this object's exact position, then the mission spawned at that
    /// building's key. Returns null when none matches.
    /// </summary>
    public Mission GetMission()
    {
        Vector3Int cellPos = GameManager.Instance.BuildingsTilemap.WorldToCell(this.gameObject.transform.position);

        foreach(var kvp in BuildingsManager.Instance.RoadBuildings)
        {
            BuildingsManager.BuildingTileInfo dataRef = kvp.Value;

            if(dataRef.IsOccupied)
            {
                if(dataRef.BuildingGameObject != null) //This should always be true, since it's a lot easier to think that way.
                {
                    // Exact Vector3 equality: positions must be identical, not just close.
                    if (dataRef.BuildingGameObject.transform.position == this.gameObject.transform.position) //Match. It's a very inefficient method.
                    {
                        foreach(var kvp2 in MissionsManager.Instance.GeneratedMissions)
                        {
                            if(kvp2.Value.MissionSpawnPosition == kvp.Key)
                            {
                                return kvp2.Value;
                            }
                        }
                    }
                }
            }
        }

        return null;
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        // Input.GetKeyDown is true only in the frame of the press, so the press must land while
        // the player stays in the trigger.
        if (GameManager.Instance.GameState == Constants.GameState.Playing) //In case the game is paused
        {
            if (Input.GetKeyDown(Constants.InteractKeyCode)) //Interacted
            {
                if(collision.name == Constants.PlayerCarObjectName) //Only for the player.
                {
                    Mission missionRef = GetMission();

                    if(missionRef != null)
                    {
                        MissionsManager.Instance.ShowMission(missionRef);
                    }
                }
            }
        }
    }
}
