namespace solrilin.minicooper.util
{
    /// <summary>
    /// Sound slots; play() uses SUCCESS, the beep.
    /// </summary>
    public enum SoundType
    {
        SUCCESS = 5
    }
}
