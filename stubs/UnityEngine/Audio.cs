// Stand-in for Unity's UnityEngine.Audio namespace: the code imports it but uses none of its types. A namespace
// with no type in it does not reach the referencing project, hence the internal marker.
namespace UnityEngine.Audio
{
    internal sealed class NamespaceMarker
    {
    }
}
