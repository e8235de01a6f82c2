namespace SmartKeyPad.Model
{
    /// <summary>
    /// Direction of a simulated value ramp.
    /// </summary>
    public enum SimulationDirection
    {
        Up,
        WaitUp,
        Down,
        WaitDown
    }
}
