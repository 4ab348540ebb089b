namespace de.lorvetor.belvatra.modules.position
{
    /// <summary>
    /// available positioning methods
    /// </summary>
    public enum PositioningMethod
    {
        /// <summary>
        /// Value zero, so an unset PositioningMethod defaults to GPS.
        /// </summary>
        GPS = 0,
        File = 1
    }
}
