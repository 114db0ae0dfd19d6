/// <summary>
/// Reward and item ranges of one collection difficulty (upper bounds exclusive).
/// </summary>
public class CollectionDifficultyConfiguration
{
    public int MoneyLowerRange { get; private set; }
    public int MoneyUpperRange { get; private set; }
    public int DestinationsLowerRange { get; private set; }
    public int DestinationsUpperRange { get; private set; }
    /// <summary>Milliseconds added per item.</summary>
    public int TimePerDestination { get; private set; }
}
