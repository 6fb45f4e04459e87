// Replaces the tools library the scripts import: its Utils.
using UnityEngine;

namespace TelrivanTools
{
    public static class Utils
    {
        public delegate void GenericVoidDelegate();

        /// <summary>
        /// The height that keeps the screen's aspect at the given design width.
        /// </summary>
        public static float GetDesignHeightFromDesignWidth(float inDesignWidth)
        {
            return inDesignWidth * Screen.height / Screen.width;
        }
    }
}
