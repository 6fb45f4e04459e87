// Replaces the tools library the scripts import: its Utils.
using UnityEngine;

namespace TelrivanTools
{
    public static class Utils
    {
        public delegate void GenericVoidDelegate();

        /// <summary>
        /// Eases in and out from 0 to 1.
        /// </summary>
        public static AnimationCurve CurveSmoothStep
        {
            get { return new AnimationCurve(new Keyframe(0f, 0f, 0f, 0f), new Keyframe(1f, 1f, 0f, 0f)); }
        }

        /// <summary>
        /// Starts fast and eases out from 0 to 1.
        /// </summary>
        public static AnimationCurve CurveInverseExponential
        {
            get { return new AnimationCurve(new Keyframe(0f, 0f, 2f, 2f), new Keyframe(1f, 1f, 0f, 0f)); }
        }

        /// <summary>
        /// Rises from 0 past 1, then settles back on 1 at the end.
        /// </summary>
        public static AnimationCurve CurveBobber
        {
            get { return new AnimationCurve(new Keyframe(0f, 0f, 0f, 0f), new Keyframe(0.7f, 1.1f, 0f, 0f), new Keyframe(1f, 1f, 0f, 0f)); }
        }

        /// <summary>
        /// The height that keeps the screen's aspect at the given design width.
        /// </summary>
        public static float GetDesignHeightFromDesignWidth(float inDesignWidth)
        {
            return inDesignWidth * Screen.height / Screen.width;
        }
    }
}
