/// <summary>
/// Odds and wager ranges of one wager race difficulty.
/// </summary>
public class WagerRaceDifficultyConfiguration
{
    public float OddsMultiplierLowerRange { get; private set; }
    public float OddsMultiplierUpperRange { get; private set; }
    public int MinWagerCap { get; private set; }
    public int MaxWagerCap { get; private set; }
}
