// Stand-in for the Unity engine (UnityEngine): the engine's static services and the inspector
// attributes that the ARDanceSDK scripts name. The values are settable, where Unity's are the engine's.
using System;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor, WindowsEditor, LinuxPlayer, Android }

    public static class Application
    {
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
    }

    public static class Time
    {
        /// <summary>One frame at 60 frames a second.</summary>
        public static float deltaTime { get; set; } = 1f / 60f;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public static class Random { }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    public class SerializeFieldAttribute : Attribute { }

    public class HideInInspectorAttribute : Attribute { }

    public class RequireComponentAttribute : Attribute
    {
        public RequireComponentAttribute(Type type) { }
    }
}
