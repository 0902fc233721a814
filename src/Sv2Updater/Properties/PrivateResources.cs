using System.Drawing;
using Matrox;

namespace Sv2Updater.Properties
{
    /// <summary>
    /// The images that the forms' designer code sets on their controls (embedded files in
    /// Properties/Images).
    /// </summary>
    internal static class PrivateResources
    {
        internal static Image arrow_down => (Image)MatroxCommon.GetResourceObject("arrow_down");

        internal static Image Stop => (Image)MatroxCommon.GetResourceObject("Stop");

        internal static Image QuestionMark => (Image)MatroxCommon.GetResourceObject("QuestionMark");
    }
}
