/// <summary>
/// Unit animation scripts override Stop; this base version does nothing.
/// </summary>
public class UnitAnimationScript : UnityEngine.MonoBehaviour
{
    public virtual void Stop()
    {
    }
}
