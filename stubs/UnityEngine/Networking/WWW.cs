// Stand-in for the Unity engine (UnityEngine): WWW and WWWForm. Not the engine; written for this project's
// scripts. A real request runs in the background (GET, or POST of the form as urlencoded fields);
// file:// URLs read the file. A coroutine that yields the WWW waits until it is done.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => m_fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));

        /// <summary>The fields as application/x-www-form-urlencoded bytes.</summary>
        public byte[] data
        {
            get
            {
                var sb = new StringBuilder();
                foreach (var f in m_fields)
                {
                    if (sb.Length > 0) sb.Append('&');
                    sb.Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value));
                }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }
    }

    public class WWW : CustomYieldInstruction
    {
        readonly WebJob m_job = new WebJob();
        readonly string m_url;

        public WWW(string url) { m_url = url; m_job.Start(url, "GET", null, null); }
        public WWW(string url, WWWForm form) { m_url = url; m_job.Start(url, "POST", form.data, "application/x-www-form-urlencoded"); }

        public override bool keepWaiting => !isDone;
        public bool isDone => m_job.done;

        /// <summary>Null while running and when fine; the reason when the request failed or answered 4xx/5xx.</summary>
        public string error
        {
            get
            {
                if (!isDone) return null;
                string e = m_job.error;
                return e != null && e.StartsWith("HTTP/1.1 ", StringComparison.Ordinal) ? e.Substring(9) : e;
            }
        }
        public byte[] bytes => isDone && m_job.body != null ? m_job.body : new byte[0];
        public string text
        {
            get
            {
                byte[] b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }

        /// <summary>A new texture with the size (and PNG pixels) of the downloaded image.</summary>
        public Texture2D texture { get { var t = new Texture2D(2, 2); LoadImageIntoTexture(t); return t; } }
        public void LoadImageIntoTexture(Texture2D tex) { if (tex != null) tex.LoadImage(bytes); }

        /// <summary>A blank clip named after the file (no sound is decoded; its length is 0, i.e. unknown).</summary>
        public AudioClip GetAudioClip()
        {
            if (!isDone) return null;
            string file = m_url;
            int q = file.IndexOfAny(new[] { '?', '#' });
            if (q >= 0) file = file.Substring(0, q);
            file = Uri.UnescapeDataString(file.Substring(file.LastIndexOf('/') + 1));
            int dot = file.LastIndexOf('.');
            return AudioClip.Create(dot > 0 ? file.Substring(0, dot) : file, 0, 2, 44100, false);
        }

        public void Dispose() { }
    }
}
