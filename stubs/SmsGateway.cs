// Stand-in for the HTTP SMS gateway, an outside paid service that can't be had here. It keeps one
// account and delivers an SMS by printing it. Arguments: [user] [password] [credits].
using System;
using System.Net;
using System.Text;
using System.Threading;

namespace SmsGateway
{
	public class Gateway
	{
		public int Credits;
		string user, password;
		HttpListener listener = new HttpListener();

		public Gateway(int Port, string User = "demo", string Password = "secret", int Credits = 100)
		{
			user = User;
			password = Password;
			this.Credits = Credits;
			listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
			listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		static void Main(string[] args)
		{
			new Gateway(8085, args.Length > 0 ? args[0] : "demo", args.Length > 1 ? args[1] : "secret", args.Length > 2 ? int.Parse(args[2]) : 100);
			Console.WriteLine("SMS gateway listening on http://127.0.0.1:8085/");
			Thread.Sleep(Timeout.Infinite);
		}

		void Serve()
		{
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				var query = context.Request.QueryString;
				string path = context.Request.Url.AbsolutePath, reply;
				int status = 200;
				lock (this)
				{
					if (query["user"] != user || query["pass"] != password) { status = 401; reply = "Wrong login"; }
					else if (path == "/balance") reply = "Credits left: " + Credits;
					else if (path != "/send") { status = 404; reply = "Not found"; }
					else if (string.IsNullOrEmpty(query["to"]) || string.IsNullOrEmpty(query["text"])) { status = 400; reply = "Number and text are needed"; }
					else if (Credits == 0) { status = 402; reply = "No credit left"; }
					else
					{
						Credits--;
						Console.WriteLine("SMS from " + query["from"] + " to " + query["to"] + ": " + query["text"]);
						reply = "Sent to " + query["to"] + ", credits left: " + Credits;
					}
				}
				context.Response.StatusCode = status;
				byte[] body = Encoding.UTF8.GetBytes(reply);
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
		}
	}
}
