// Does the Unity engine's part: builds the face objects, calls Start once and Update about 60 times
// a second, presses for one frame the key that a typed line names, and prints what it would draw.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using UnityEngine;

Face face = new Face { maxAudio = new Transform(), audioMeter = new Transform(), faceObjects = new GameObject[11] };
for (int i = 0; i < 11; i++) {
    face.faceObjects[i] = new GameObject(((FaceType)i).ToString());
}
BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
typeof(Face).GetMethod("Start", flags).Invoke(face, null);
MethodInfo update = typeof(Face).GetMethod("Update", flags);

// lines typed on the console, read beside the frames
ConcurrentQueue<string> typed = new ConcurrentQueue<string>();
new Thread(() => { string line; while ((line = Console.ReadLine()) != null) typed.Enqueue(line.Trim()); }) { IsBackground = true }.Start();

string screen = "";
Stopwatch clock = Stopwatch.StartNew();
while (!Application.quitCalled) {
    Time.deltaTime = (float)clock.Elapsed.TotalSeconds;
    clock.Restart();
    Input.keysDown.Clear();
    if (typed.TryDequeue(out string key) && Enum.IsDefined(typeof(KeyCode), key)) {
        Input.keysDown.Add(Enum.Parse<KeyCode>(key));
    }
    update.Invoke(face, null);

    GameObject shown = Array.Find(face.faceObjects, o => o.activeSelf);
    string now = $"face: {shown?.name ?? "none"}, meter: {face.audioMeter.localScale.x:0.00}";
    if (now != screen) {
        Console.WriteLine(screen = now);
    }
    Thread.Sleep(16);
}
