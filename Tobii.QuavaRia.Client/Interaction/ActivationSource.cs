namespace Tobii.QuavaRia.Client.Interaction
{
    /// <summary>
    /// What activated a region.
    /// </summary>
    public enum ActivationSource
    {
        Server
    }
}
