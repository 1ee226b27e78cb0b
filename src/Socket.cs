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
            try {
                await client.ConnectAsync("localhost", 12333);
            } catch (SocketException e) {
                Debug.Log("Could not connect to the server: " + e.Message);
                client.Dispose();
                return;
            }
            Debug.Log("Connected to the server.");

            // Close the previous stream, which ends its read
            _stream?.Close();
            // Get the stream for communication
            _stream = client.GetStream();
            IsConnected = true;
            

            
    }

        // Read the server response using the same stream
    public static async Task ReceiveResponse(Action<string> callback) {
           
            using (MemoryStream memoryStream = new MemoryStream()) {
                byte[] buffer = new byte[1024];
                int bytesRead;

                // A message ends with a newline: reading stops once no more bytes are waiting and
                // the last message is whole, and each message gets its own callback.
                while ((bytesRead = await _stream.ReadAsync(buffer, 0, buffer.Length)) > 0) {
                    memoryStream.Write(buffer, 0, bytesRead);
                    if (!_stream.DataAvailable && buffer[bytesRead - 1] == '\n')
                        break;
                }
                // no bytes: the server closed the connection
                if (bytesRead == 0)
                    IsConnected = false;
                // Convert the bytes into a string
                string response = Encoding.UTF8.GetString(memoryStream.ToArray());

                foreach (string message in response.Split('\n', StringSplitOptions.RemoveEmptyEntries))
                    callback(message);
            }
    }

    public static async Task SendMessage(string message){
         // Send a message to the server
            byte[] messageBytes = Encoding.UTF8.GetBytes(message);
            await _stream.WriteAsync(messageBytes, 0, messageBytes.Length);
    }
}
