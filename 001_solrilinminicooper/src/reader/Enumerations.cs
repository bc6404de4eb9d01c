/*
 * Declares the reader device kinds and lifecycle states, plus a parameterless callback signature
 * for reader-change notifications.
 */
namespace solrilin.minicooper.reader
{
    public enum DeviceType
    {
        unknown		= 0,
        bluetooth	= 1,
        serial		= 2,
        pcmcia		= 3,
        network     = 4
    }

    public enum DeviceState
    {
        unknown		= 0,
        starting	= 1,
        started		= 2,
        active      = 3,
        stopped		= 4
    }

    public delegate void ReaderChangedHandler();
}
