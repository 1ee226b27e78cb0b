using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

public static class Socket {
    private static NetworkStream _stream;
    public static bool IsConnected = false;
    public static async Task Connect() {
            // Create a TCP client
            TcpClient client = new TcpClient();

            // Connect the client to the server
            await client.ConnectAsync("localhost", 12333);
            Debug.Log("Connected to the server.");

            // Get the stream for communication
            _stream = client.GetStream();
            IsConnected = true;
            

            
    }

        // Read the server response using the same stream
    public static async Task ReceiveResponse(Action<string> callback) {
           
            using (MemoryStream memoryStream = new MemoryStream()) {
                byte[] buffer = new byte[1024];
                int bytesRead;

                // Reading stops once no more bytes are waiting, so one callback may hold part of a
                // message or several messages joined.
                while ((bytesRead = await _stream.ReadAsync(buffer, 0, buffer.Length)) > 0) {
                    memoryStream.Write(buffer, 0, bytesRead);
                    // DataAvailable only reports bytes already received; a sender pause inside a
                    // message ends this read early.
                    if (!_stream.DataAvailable)
                        break;
                }
                // Convert the bytes into a string
                string response = Encoding.UTF8.GetString(memoryStream.ToArray());

                callback(response);
            }
    }

    public static async Task SendMessage(string message){
         // Send a message to the server
            byte[] messageBytes = Encoding.UTF8.GetBytes(message);
            await _stream.WriteAsync(messageBytes, 0, messageBytes.Length);
    }
}
