// Stands in for the Unity engine, which cannot run here: only the members that src/ calls, and what
// the engine's part (example/, tests/) needs to drive and read them.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public class MonoBehaviour {
}

public class GameObject {
    public string name;
    public bool activeSelf = true;
    public GameObject(string name) { this.name = name; }
    public void SetActive(bool value) { activeSelf = value; }
}

public class Transform {
    public Vector3 localScale = new Vector3(1f, 1f, 1f);
}

public struct Vector3 {
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }

    // Moves from a to b by t, with t clamped to 0..1 so it never overshoots.
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) {
        t = Mathf.Clamp(t, 0f, 1f);
        return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
    }
}

public static class Mathf {
    public static float Max(float a, float b) { return Math.Max(a, b); }
    public static float Clamp(float value, float min, float max) { return Math.Clamp(value, min, max); }
    public static float Sqrt(float f) { return MathF.Sqrt(f); }
}

public static class Time {
    // set by the engine's part before each frame
    public static float deltaTime;
}

public enum KeyCode { C, Escape }

public static class Input {
    // the keys pressed in this frame, set by the engine's part
    public static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
    public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
}

public static class Application {
    // the engine's loop stops once this is set
    public static bool quitCalled;
    public static void Quit() { quitCalled = true; }
}

public static class Debug {
    public static void Log(object message) { Console.WriteLine(message); }
}
