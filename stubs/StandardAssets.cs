// Stand-in for Unity's Standard Assets: CrossPlatformInput's button input, Utility.SmoothFollow and
// the Vehicles.Car namespace. Only what src/ calls.
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput {
    public static class CrossPlatformInputManager {
        static readonly Dictionary<string, int> downFrame = new Dictionary<string, int>();

        /// <summary>A tap, as an on-screen button makes it: the button reads down for the next frame only.</summary>
        public static void SetButtonDown(string name) { downFrame[name] = Time.frameCount + 1; }
        public static bool GetButtonDown(string name) { return downFrame.TryGetValue(name, out int f) && f == Time.frameCount; }
    }
}

namespace UnityStandardAssets.Utility {
    /// <summary>The walking camera; CarEnterAnimation only switches it on and off.</summary>
    public class SmoothFollow : MonoBehaviour { }
}

namespace UnityStandardAssets.Vehicles.Car {
    // CarEnterAnimation names this namespace and uses nothing from it.
    internal static class NamespaceHolder { }
}
