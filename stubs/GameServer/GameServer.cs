// Stand-in for the game's server behind https://api.studio.example (not here): answers register and unlock posts.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

/// <summary>
/// Listens on 127.0.0.1: POST /game/user/create answers {"success":true,"id":N} with a new id
/// each time, POST /game/unlock/create answers {"success":true}, anything else 404. Each request
/// is printed on one line.
/// </summary>
public class GameServer
{
    private HttpListener listener;
    private Thread thread;
    private int lastUserId;

    public void Start(int port)
    {
        listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        thread = new Thread(Serve) { IsBackground = true };
        thread.Start();
    }

    public void Stop()
    {
        listener.Close();
        thread.Join();
    }

    private void Serve()
    {
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = listener.GetContext();
            }
            catch (Exception)
            {
                return;
            }
            HttpListenerRequest request = context.Request;
            string body;
            using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            Console.WriteLine(request.HttpMethod + " " + request.Url.AbsolutePath + " " + body);
            Console.Out.Flush();

            string answer = null;
            if (request.HttpMethod == "POST" && request.Url.AbsolutePath == "/game/user/create")
            {
                answer = "{\"success\":true,\"id\":" + ++lastUserId + "}";
            }
            else if (request.HttpMethod == "POST" && request.Url.AbsolutePath == "/game/unlock/create")
            {
                answer = "{\"success\":true}";
            }
            HttpListenerResponse response = context.Response;
            response.StatusCode = answer == null ? 404 : 200;
            byte[] bytes = Encoding.UTF8.GetBytes(answer ?? "");
            response.ContentType = "application/json";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }
    }
}
