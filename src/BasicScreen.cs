using TenEyes;

namespace PRIBEVIA
{
    /// <summary>
    /// Static screen with the basics of signing; all its content is in the scene.
    /// </summary>
    public class BasicScreen : ScreenBase
    {
    }
}
