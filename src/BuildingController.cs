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
        foreach(var roadBuilding in BuildingsManager.Instance.RoadBuildings)
        {
            BuildingsManager.BuildingTileInfo dataRef = roadBuilding.Value;

            if(dataRef.IsOccupied)
            {
                if(dataRef.BuildingGameObject != null) //This should always be true, since it's a lot easier to think that way.
                {
                    // Exact Vector3 equality: positions must be identical, not just close.
                    if (dataRef.BuildingGameObject.transform.position == this.gameObject.transform.position) //Match. It's a very inefficient method.
                    {
                        foreach(var generatedMission in MissionsManager.Instance.GeneratedMissions)
                        {
                            if(generatedMission.Value.MissionSpawnPosition == roadBuilding.Key)
                            {
                                return generatedMission.Value;
                            }
                        }
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Whether the player stayed in the trigger in the last physics step. A frame may run no step or several.
    /// </summary>
    private bool _IsPlayerInTrigger;

    private void FixedUpdate()
    {
        _IsPlayerInTrigger = false;
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        _IsPlayerInTrigger |= collision.name == Constants.PlayerCarObjectName;
    }

    private void Update()
    {
        // Input.GetKeyDown is true only in the frame of the press, so it is read here, once a
        // frame, while the player stays in the trigger.
        if (GameManager.Instance.GameState == Constants.GameState.Playing) //In case the game is paused
        {
            if (Input.GetKeyDown(Constants.InteractKeyCode)) //Interacted
            {
                if(_IsPlayerInTrigger) //Only for the player.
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
