// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest and its upload and download handlers: real HTTP through
// System.Net.Http. The request runs outside the frames; the next frame waits for it and completes it on the main thread.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	/// <summary>
	/// SendWebRequest starts the HTTP exchange as a task whose result is the action that sets the
	/// outcome, and hands both to Engine.AddPending. That action fills responseCode and the
	/// download handler, then completes the operation. A status of 400 or above becomes
	/// ProtocolError, and any exception becomes ConnectionError. Unlike Unity, there is no
	/// DataProcessingError and no error text.
	/// </summary>
	public class UnityWebRequest
	{
		public enum Result { InProgress, Success, ConnectionError, ProtocolError }

		static readonly HttpClient s_Client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
		readonly Dictionary<string, string> m_RequestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		UnityWebRequestAsyncOperation m_Operation;
		public UnityWebRequest(string url, string method) : this(url, method, null, null) { }
		public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
		{
			this.url = url;
			this.method = method;
			this.downloadHandler = downloadHandler;
			this.uploadHandler = uploadHandler;
		}

		public string url { get; set; }
		public string method { get; set; }
		public UploadHandler uploadHandler { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		public Result result { get; private set; }
		public bool isNetworkError { get { return result == Result.ConnectionError; } }
		public long responseCode { get; private set; }

		public void SetRequestHeader(string name, string value) { m_RequestHeaders[name] = value; }

		/// <summary>Starts the request; the operation completes on a later frame.</summary>
		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			if (m_Operation != null)
				throw new InvalidOperationException("UnityWebRequest has already been sent; its field cannot be reused");
			m_Operation = new UnityWebRequestAsyncOperation(this);
			result = Result.InProgress;
			Task<Action> task = Run();
			Engine.AddPending(task, () => task.Result());
			return m_Operation;
		}

		/// <summary>Does the HTTP exchange off the main thread; returns what sets the outcome, for the main thread to run.</summary>
		async Task<Action> Run()
		{
			try
			{
				var message = new HttpRequestMessage(new HttpMethod(method), url);
				if (uploadHandler != null)
					message.Content = new ByteArrayContent(uploadHandler.data ?? new byte[0]);
				foreach (var header in m_RequestHeaders)
					if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value))
						message.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value);
				using (HttpResponseMessage response = await s_Client.SendAsync(message).ConfigureAwait(false))
				{
					byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					int code = (int)response.StatusCode;
					return () =>
					{
						responseCode = code;
						downloadHandler?.Receive(body);
						End(code < 400 ? Result.Success : Result.ProtocolError);
					};
				}
			}
			catch (Exception)
			{
				return () => End(Result.ConnectionError);
			}
		}
		void End(Result outcome)
		{
			result = outcome;
			m_Operation.Complete();
		}
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }
		public UnityWebRequest webRequest { get; }
	}

	public abstract class UploadHandler
	{
		public byte[] data { get; protected set; }
	}

	public sealed class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data) { this.data = data; }
	}

	public abstract class DownloadHandler
	{
		byte[] m_Data;
		public string text { get { return m_Data == null ? null : Encoding.UTF8.GetString(m_Data); } }
		internal void Receive(byte[] body) { m_Data = body; }
	}

	public sealed class DownloadHandlerBuffer : DownloadHandler { }
}
