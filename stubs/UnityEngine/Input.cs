// Stand-in for UnityEngine.Input: keys and mouse buttons pressed and released by the host (StandIn.Engine.Press/Release), the mouse position, no touches.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began
    }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        internal static Vector3 mousePositionValue;
        internal static float scrollWheel;
        internal static float horizontal;
        internal static float vertical;

        public static bool GetKey(KeyCode key)
        {
            return held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return up.Contains(key);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return down.Contains(KeyCode.Mouse0 + button);
        }

        // "Horizontal" and "Vertical" follow the arrow keys, smoothed as Unity's default axes are; "Mouse ScrollWheel" is this frame's wheel movement.
        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Horizontal":
                    return horizontal;
                case "Vertical":
                    return vertical;
                case "Mouse ScrollWheel":
                    return scrollWheel;
            }
            throw new ArgumentException("Input Axis " + axisName + " is not setup.");
        }

        internal static void UpdateAxes(float deltaTime)
        {
            // Only the arrow keys drive these axes here; Unity's default Horizontal and Vertical
            // axes also take the A/D and W/S keys and a joystick.
            horizontal = Smooth(horizontal, (held.Contains(KeyCode.RightArrow) ? 1f : 0f) - (held.Contains(KeyCode.LeftArrow) ? 1f : 0f), deltaTime);
            vertical = Smooth(vertical, (held.Contains(KeyCode.UpArrow) ? 1f : 0f) - (held.Contains(KeyCode.DownArrow) ? 1f : 0f), deltaTime);
        }

        // Unity's default keyboard axes: sensitivity and gravity 3 units a second, snapping to 0 when the direction turns.
        private static float Smooth(float value, float target, float deltaTime)
        {
            if (target != 0f && value * target < 0f)
            {
                value = 0f;
            }
            float step = 3f * deltaTime;
            return target > value ? Math.Min(target, value + step) : Math.Max(target, value - step);
        }

        public static bool anyKeyDown
        {
            get { return down.Count > 0; }
        }

        public static Vector3 mousePosition
        {
            get { return mousePositionValue; }
        }

        public static int touchCount
        {
            // Always 0 here, so no index passed to GetTouch is valid; Unity counts the current
            // touches on touch devices.
            get { return 0; }
        }

        public static Touch GetTouch(int index)
        {
            throw new ArgumentOutOfRangeException(nameof(index), "Index out of bounds.");
        }
    }
}
