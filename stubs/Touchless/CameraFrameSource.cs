// Stand-in for Touchless.Vision (Touchless.Vision.Camera): a minimal replacement, not the real library.

namespace Touchless.Vision.Camera
{
    /// <summary>
    /// A camera frame source; only the type is provided.
    /// </summary>
    public class CameraFrameSource
    {
    }
}
