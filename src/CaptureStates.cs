/*
 * Kinds of capture request a frame can hold; NotCapturing means none is pending.
 */
namespace HomeShot
{
    internal enum CaptureStates
    {
        NormalCapture,
        DebugCapture,
        CaptureWithData,
        NotCapturing
    }
}
