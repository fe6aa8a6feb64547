// Stand-in for the Unity engine (UnityEngine.Networking): UnityWebRequest and its download handlers.
// Not the engine; written for this project's scripts. A real request runs in the background after
// SendWebRequest (file:// URLs read the file); DownloadHandlerFile writes a successful body to its file.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal WebJob m_job;
        public bool isDone => m_job != null && m_job.done;
        public virtual byte[] data => m_job != null && m_job.done ? m_job.body ?? new byte[0] : null;
        public virtual string text { get { byte[] b = data; return b != null ? Encoding.UTF8.GetString(b) : null; } }
        public void Dispose() { }
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class DownloadHandlerFile : DownloadHandler
    {
        internal readonly string m_path;
        public DownloadHandlerFile(string path) { m_path = path; }
        public bool removeFileOnAbort;
        public override byte[] data => throw new NotSupportedException("DownloadHandlerFile keeps the body in its file");
        public override string text => throw new NotSupportedException("DownloadHandlerFile keeps the body in its file");
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
        public override bool isDone { get { if (!m_isDone && webRequest.isDone) Complete(); return m_isDone; } }
        public override float progress => webRequest.downloadProgress;
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET", kHttpVerbPOST = "POST";
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        WebJob m_job;
        byte[] m_upload;
        string m_uploadType;
        readonly List<KeyValuePair<string, string>> m_headers = new List<KeyValuePair<string, string>>();

        public string url;
        public string method = "GET";
        public DownloadHandler downloadHandler;
        public int timeout;

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET) { downloadHandler = new DownloadHandlerBuffer() };
        public static UnityWebRequest Post(string uri, WWWForm form) =>
            new UnityWebRequest(uri, kHttpVerbPOST) { downloadHandler = new DownloadHandlerBuffer(), m_upload = form?.data, m_uploadType = "application/x-www-form-urlencoded" };

        public void SetRequestHeader(string name, string value) => m_headers.Add(new KeyValuePair<string, string>(name, value));

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_job == null)
            {
                m_job = new WebJob();
                if (downloadHandler is DownloadHandlerFile f) m_job.savePath = f.m_path;
                if (downloadHandler != null) downloadHandler.m_job = m_job;
                m_job.Start(url, method, m_upload, m_uploadType, m_headers);
            }
            return new UnityWebRequestAsyncOperation { webRequest = this };
        }

        public bool isDone => m_job != null && m_job.done;
        public float downloadProgress => m_job == null ? -1f : m_job.downloadProgress;
        public float uploadProgress => m_job == null ? -1f : m_job.uploadProgress;
        public ulong downloadedBytes => m_job == null ? 0 : m_job.receivedBytes;
        public long responseCode => isDone ? m_job.responseCode : 0;
        public string error => isDone ? m_job.error : null;
        public bool isNetworkError => isDone && m_job.networkError;
        public bool isHttpError => isDone && m_job.httpError;
        public Result result => !isDone ? Result.InProgress : m_job.networkError ? Result.ConnectionError : m_job.httpError ? Result.ProtocolError : Result.Success;

        public void Dispose() { }
    }
}
