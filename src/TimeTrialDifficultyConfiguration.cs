/// <summary>
/// Reward range of one time trial difficulty (upper bound exclusive).
/// </summary>
public class TimeTrialDifficultyConfiguration
{
    public int MoneyLowerRange { get; private set; }
    public int MoneyUpperRange { get; private set; }
}
