/*
 * The constructor starts a background thread that connects and reads until the stream ends, an
 * error occurs or Stop clears running. Stop also closes the client so a blocked read fails, then
 * joins the thread unless Stop is called from that thread, as from inside the callback.
 */
using UnityEngine;
using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>
/// Reads skeleton frames from the skeleton server on a background thread and hands each
/// NUL-delimited message to the callback from that thread.
/// </summary>
public class KinectTcpClient {

	TcpClient client = new TcpClient();
	Thread thread;
	volatile bool running = true;

	public KinectTcpClient(string ip, int port, Kinect.SkeletonFeedCallback callback)
	{
		thread = new Thread(() => Read(ip, port, callback));
		thread.IsBackground = true;
		thread.Start();
	}

	void Read(string ip, int port, Kinect.SkeletonFeedCallback callback)
	{
		try
		{
			client.Connect(ip, port);
			NetworkStream stream = client.GetStream();
			Decoder decoder = Encoding.UTF8.GetDecoder();
			byte[] bytes = new byte[8192];
			char[] chars = new char[8192];
			StringBuilder message = new StringBuilder();
			int n;
			while (running && (n = stream.Read(bytes, 0, bytes.Length)) > 0)
			{
				// The decoder keeps a UTF-8 character that is split across two reads, and message
				// carries a partial message over to the next read.
				int count = decoder.GetChars(bytes, 0, n, chars, 0);
				for (int i = 0; i < count && running; i++)
				{
					if (chars[i] == Kinect.messageDelimiter)
					{
						callback(message.ToString());
						message.Length = 0;
					}
					else
						message.Append(chars[i]);
				}
			}
		}
		catch (System.Exception e)
		{
			// After Stop closes the client, the failing read is expected, so it is not logged.
			if (running)
				Debug.Log("Kinect connection to " + ip + ":" + port + ": " + e.Message);
		}
		client.Close();
	}

	public void Stop()
	{
		running = false;
		client.Close();
		if (thread != Thread.CurrentThread)
			thread.Join();
	}
}
