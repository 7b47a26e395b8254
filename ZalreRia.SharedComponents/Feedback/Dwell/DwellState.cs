namespace ZalreRia.SharedComponents.Feedback.Dwell
{
    /// <summary>
    /// How far a dwell has come: none, under way, or complete.
    /// </summary>
    public enum DwellState
    {
        NoDwell,
        PartlyDwell,
        FullDwell
    }
}
