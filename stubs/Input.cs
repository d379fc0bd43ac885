// Stand-in for Unity's Input System package and scene management (not Unity itself). The host
// presses controls for one frame and registers how each build index is laid out.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public class ButtonControl
    {
        static readonly List<ButtonControl> pressed = new List<ButtonControl>();

        public bool wasPressedThisFrame { get; private set; }

        /// <summary>Host: the control goes down in the coming frame.</summary>
        public void Press()
        {
            wasPressedThisFrame = true;
            pressed.Add(this);
        }

        internal static void Release()
        {
            foreach (var control in pressed) control.wasPressedThisFrame = false;
            pressed.Clear();
        }
    }

    public class Vector2Control
    {
        Vector2 value;
        public Vector2 ReadValue() => value;
        /// <summary>Host: where the control now stands.</summary>
        public void Set(Vector2 newValue) => value = newValue;
    }

    public class Keyboard
    {
        public static Keyboard current { get; } = new Keyboard();
        public ButtonControl spaceKey { get; } = new ButtonControl();
        public ButtonControl digit1Key { get; } = new ButtonControl();
        public ButtonControl digit2Key { get; } = new ButtonControl();
        public ButtonControl rKey { get; } = new ButtonControl();
    }

    public class Mouse
    {
        public static Mouse current { get; } = new Mouse();
        public ButtonControl leftButton { get; } = new ButtonControl();
        public ButtonControl rightButton { get; } = new ButtonControl();
        public Vector2Control position { get; } = new Vector2Control();
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<int, Action> layouts = new Dictionary<int, Action>();
        static Scene active = new Scene { buildIndex = -1 };
        static int? pending;

        /// <summary>Host: how the scene of a build index is laid out.</summary>
        public static void Register(int buildIndex, Action layout) => layouts[buildIndex] = layout;

        public static Scene GetActiveScene() => active;

        /// <summary>Loads at the end of the frame; an index with no scene is an error and loads nothing.</summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            if (layouts.ContainsKey(sceneBuildIndex)) pending = sceneBuildIndex;
            else Console.WriteLine($"error: no scene with build index {sceneBuildIndex} to load");
        }

        internal static void FinishLoad()
        {
            if (pending is not int index) return;
            pending = null;
            Engine.DestroyAll();
            active = new Scene { buildIndex = index };
            layouts[index]();
        }
    }
}
