using TenEyes;

namespace PRIBEVIA
{
    /// <summary>
    /// Static screen with information about the app; all its content is in the scene.
    /// </summary>
    public class InformationScreen : ScreenBase
    {
    }
}
