// Stand-in for the Windows API Code Pack's GlassWindow: the Windows desktop compositor is the
// host here, and this stand-in composes no glass, so the windows take their plain background.
using System.Windows;

namespace Microsoft.WindowsAPICodePack.Shell
{
    public class GlassWindow : Window
    {
        public bool AeroGlassCompositionEnabled
        {
            get { return false; }
        }

        public void SetAeroGlassTransparency()
        {
        }
    }
}
