/// <summary>
/// Time settings of one mission difficulty.
/// </summary>
public class MissionsTimeDifficultyConfiguration
{
    /// <summary>Milliseconds per node of the path to the destination.</summary>
    public int BaseRoadTime { get; private set; }
    public float SpeedTimeRatio { get; private set; }
}
