/// <summary>
/// Pairs a success flag with a text payload, and the json property parses that text again on every
/// read.
/// </summary>
public class ServerResult {
    public bool state;
    public string info;
    public ServerResult(bool _state = false, string _info = "") {
        state = _state;
        info = _info;
    }
    public JSONObject json {
        get {
            JSONObject jObj = new JSONObject(info);
            return jObj;
        }
    }
}
