using System.Windows.Media;
using System.Windows.Media.Animation;

namespace x.common.WPF.Animation
{
    /// <summary>
    /// Zentrale Einstellung, ob Animationen benutzt werden, und die gemeinsame Easing-Funktion.
    /// </summary>
    public class AnimationManager
    {
        public static AnimationManager Instance { get; } = new AnimationManager();

        public static readonly IEasingFunction SineEase = new SineEase { EasingMode = EasingMode.EaseInOut };

        /// <summary>
        /// Ohne Hardware-Rendering (Remote-Sitzung, Software-Rendering) wird nicht animiert.
        /// </summary>
        public bool IsUsingAnimations { get; set; } = (RenderCapability.Tier >> 16) > 0;
    }
}
