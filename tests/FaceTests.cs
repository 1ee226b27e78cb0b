/*
 * Tests the Face component over a real loopback TCP connection. Each test builds a Face with
 * eleven named face objects and plays the server side. It calls Face's private Start and Update
 * through reflection with a fixed frame time. StartFace opens most tests: it listens, starts the
 * face, accepts its connection and runs frames until Socket reports connected. Messages go out as
 * newline-ended UTF-8 lines, and assertions poll by running frames until the expected state
 * appears or time runs out.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

// Drives the real Face as the engine does; Socket is static, so each test resets what it changes.
public class FaceTests : IDisposable {
    /// <summary>
    /// StartFace succeeds only if Face connects to this loopback port.
    /// </summary>
    TcpListener server = new TcpListener(IPAddress.Loopback, 12333);
    Face face = new Face { maxAudio = new Transform(), audioMeter = new Transform(), faceObjects = new GameObject[11] };

    public FaceTests() {
        // The flag is static, so a connection left by an earlier test would otherwise make
        // StartFace pass at once.
        Socket.IsConnected = false;
        // A fixed frame time keeps frame results the same however long each real frame takes.
        Time.deltaTime = 1f / 60f;
        for (int i = 0; i < 11; i++) {
            face.faceObjects[i] = new GameObject(((FaceType)i).ToString());
        }
    }

    public void Dispose() {
        // Stopping frees the port for the next test.
        server.Stop();
        Input.keysDown.Clear();
        Application.quitCalled = false;
    }

    void Call(string method) {
        typeof(Face).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(face, null);
    }

    // Runs frames until done, for ms milliseconds at most.
    bool Run(Func<bool> done, int ms = 2000) {
        int end = Environment.TickCount + ms;
        // The final done() call makes a timeout return false, and passing () => false simply runs
        // frames for ms.
        while (!done() && Environment.TickCount < end) {
            Call("Update");
            Thread.Sleep(16);
        }
        return done();
    }

    TcpClient Accept() {
        Task<TcpClient> accept = server.AcceptTcpClientAsync();
        // A false Wait fails the test after two seconds instead of hanging, and ReceiveTimeout
        // does the same for later reads.
        Assert.True(accept.Wait(2000));
        accept.Result.ReceiveTimeout = 2000;
        return accept.Result;
    }

    NetworkStream StartFace() {
        server.Start();
        Call("Start");
        // Start must hide every face before any message arrives.
        Assert.DoesNotContain(face.faceObjects, o => o.activeSelf);
        NetworkStream stream = Accept().GetStream();
        Assert.True(Run(() => Socket.IsConnected));
        return stream;
    }

    void Send(NetworkStream link, string message) {
        link.Write(Encoding.UTF8.GetBytes(message + "\n"));
    }

    [Fact]
    public void StartHidesFacesAndConnects() {
        StartFace();
    }

    [Fact]
    public void WithoutServerFramesGoOnShowingIdle() {
        Call("Start");
        Run(() => false, 300);
        Assert.False(Socket.IsConnected);
        Assert.True(face.faceObjects[0].activeSelf);
    }

    [Fact]
    public void FaceMessageShowsThatFaceOnly() {
        NetworkStream link = StartFace();
        Send(link, "Face 2");
        Assert.True(Run(() => face.faceObjects[2].activeSelf));
        Assert.Single(face.faceObjects, o => o.activeSelf);
        // a level message while another face is up changes nothing
        Send(link, "50 100");
        Run(() => false, 300);
        // The meter keeps its starting scale of 1.
        Assert.Equal(1f, face.audioMeter.localScale.x);
        // joined messages each count, and a message in two parts is read whole
        Send(link, "Face 3\nFace 4");
        Assert.True(Run(() => face.faceObjects[4].activeSelf));
        // Half a line with no newline, then frames, then the rest checks that a split line is
        // joined.
        link.Write("Fa"u8);
        Run(() => false, 100);
        Send(link, "ce 5");
        Assert.True(Run(() => face.faceObjects[5].activeSelf));
        // Index 42 lies past the eleven faces, and the test expects every face to be hidden.
        Send(link, "Face 42");
        Assert.True(Run(() => !Array.Exists(face.faceObjects, o => o.activeSelf)));
    }

    [Fact]
    public void LevelScalesMeterWhileRecording() {
        NetworkStream link = StartFace();
        face.maxAudio.localScale = new Vector3(4f, 4f, 4f);
        Send(link, "Face 10");
        Assert.True(Run(() => face.faceObjects[10].activeSelf));
        Send(link, "50 100");
        // With maxAudio at scale 4, the test expects 2 here and 5.6 after "500 100", to three
        // decimals.
        Assert.True(Run(() => face.audioMeter.localScale.x != 1f));
        Assert.Equal(2f, face.audioMeter.localScale.x, 3);
        Send(link, "500 100");
        Assert.True(Run(() => face.audioMeter.localScale.x != 2f));
        Assert.Equal(5.6f, face.audioMeter.localScale.x, 3);
    }

    [Fact]
    public void KeyCReconnectsAndEscapeQuits() {
        StartFace();
        // This simulates a dropped link, so pressing C for one frame must make Face connect again
        // and the second Accept succeed.
        Socket.IsConnected = false;
        Input.keysDown.Add(KeyCode.C);
        Call("Update");
        Input.keysDown.Clear();
        Accept();
        Assert.True(Run(() => Socket.IsConnected));
        Input.keysDown.Add(KeyCode.Escape);
        Call("Update");
        Assert.True(Application.quitCalled);
    }

    [Fact]
    public async Task SendMessageReachesServer() {
        NetworkStream link = StartFace();
        await Socket.SendMessage("hello");
        byte[] bytes = new byte[5];
        link.ReadExactly(bytes);
        Assert.Equal("hello", Encoding.UTF8.GetString(bytes));
    }
}
