// Stand-in for the Surface SDK's SurfaceButton: a plain WPF Button under the SDK's XML namespace,
// so the plug-in's view compiles.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/surface/2008", "Microsoft.Surface.Presentation.Controls")]

namespace Microsoft.Surface.Presentation.Controls
{
    using System.Windows.Controls;

    public class SurfaceButton : Button
    {
    }
}
