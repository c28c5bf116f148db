// Stand-in for Nice Vibrations (MoreMountains.NiceVibrations): there is no device to vibrate here, so a haptic call
// prints what it asks for.
using UnityEngine;

namespace MoreMountains.NiceVibrations
{
    public enum HapticTypes { None }

    public static class MMVibrationManager
    {
        public static void ContinuousHaptic(float intensity, float sharpness, float duration, HapticTypes fallbackOldiOS = HapticTypes.None) =>
            Debug.Log("[Haptic] continuous: intensity " + intensity + ", sharpness " + sharpness + ", " + duration + " s");
    }
}
