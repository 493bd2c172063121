/*
 * Callback type: given a bundle name, it returns a path string.
 */
namespace XAsset
{
    public delegate string OverrideDataPathDelegate(string bundleName);
}
