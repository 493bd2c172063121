// Stand-in for DOTween (DG.Tweening): only the getter/setter delegate types that tolua's
// DelegateFactory names. Declaring DG.Tweening.Core also makes the DG.Tweening namespace exist
// for the files that import it.
namespace DG.Tweening.Core
{
    public delegate T DOGetter<T>();

    public delegate void DOSetter<T>(T pNewValue);
}
