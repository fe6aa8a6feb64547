// Stand-in for the NativeShare plugin (share sheet of the phone). Not the plugin; written for this
// project's scripts. Nothing is shown: Share() records the files, subject and text in
// NativeShare.Shared (cleared on Engine.Reset).
using System.Collections.Generic;
using UnityEngine;

public class NativeShare
{
    // Stand-in only: every share asked for, in order.
    public static readonly List<NativeShare> Shared = new List<NativeShare>();
    static NativeShare() { Engine.OnReset += Shared.Clear; }

    public readonly List<string> files = new List<string>();
    public string subject = "", text = "";

    public NativeShare AddFile(string filePath) { files.Add(filePath); return this; }
    public NativeShare SetSubject(string subject) { this.subject = subject; return this; }
    public NativeShare SetText(string text) { this.text = text; return this; }
    public void Share() => Shared.Add(this);
}
