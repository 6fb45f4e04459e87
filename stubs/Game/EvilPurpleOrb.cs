// Stand-in for the orb's 3D effect, which is not in this code: it keeps whether it is visible and
// whether its particles run; the drawing is a renderer's work.
using UnityEngine;

public class EvilPurpleOrb : MonoBehaviour
{
    private bool _isVisible;
    private bool _isParticleEffectRunning;

    public void SetVisible(bool inIsVisible)
    {
        _isVisible = inIsVisible;
    }

    public void StartParticleEffect()
    {
        _isParticleEffectRunning = true;
    }
}
