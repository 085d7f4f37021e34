// Stand-in for WPF's PresentationCore at run time under Mono, which has no WPF. The ID3 tag
// editor's interface names BitmapImage in a signature, so without this type Mono can't load the
// editor at all and no tags are written. Only the type is here: decoding images is WPF's and isn't
// rebuilt. The libraries still compile against the real reference assemblies.
namespace System.Windows.Media.Imaging
{
    public class BitmapImage
    {
    }
}
