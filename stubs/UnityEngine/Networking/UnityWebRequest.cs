// Stand-in for the Unity engine (UnityEngine.Networking): UnityWebRequest and its download handlers.
// Not the engine; written for this project's scripts. A real request runs in the background after
// SendWebRequest (file:// URLs read the file); DownloadHandlerFile writes a successful body to its file.
// Abort, or Dispose, stops a running request: nothing more is written.
namespace UnityEngine.Networking
{
    public class DownloadHandlerFile
    {
        internal readonly string m_path;
        public DownloadHandlerFile(string path) { m_path = path; }
    }

    public class UnityWebRequest
    {
        WebJob m_job;

        public string url;
        public string method;
        public DownloadHandlerFile downloadHandler;

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public void SendWebRequest()
        {
            m_job = new WebJob();
            if (downloadHandler != null) m_job.savePath = downloadHandler.m_path;
            m_job.Start(url, method, null, null);
        }

        public bool isDone => m_job != null && m_job.done;
        public float downloadProgress => m_job == null ? -1f : m_job.downloadProgress;
        public string error => isDone ? m_job.error : null;
        public bool isNetworkError => isDone && m_job.networkError;
        public bool isHttpError => isDone && m_job.httpError;

        public void Abort() { m_job?.Abort(); }
        public void Dispose() { Abort(); }
    }
}
