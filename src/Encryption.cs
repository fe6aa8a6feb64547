using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Turns text into a scrambled, URL-safe string and back. Used for every PlayerPrefs key and value
/// (SecuredPlayerPrefs) and for the data sent to and read from the server (DBManager).
/// The result is deterministic: the same text always gives the same string, because an encrypted
/// key is looked up again later. So there is no random IV or salt.
/// Format: base64url (no padding) of AES-CBC over [4-byte check | UTF-8 text]. The check lets
/// Decrypt tell its own output from anything else.
/// </summary>
public static class Encryption
{
    private const string PASSPHRASE = "campaign/prefs-and-server/2018";
    private const int CHECK_LENGTH = 4;

    private static readonly byte[] key;
    private static readonly byte[] iv;
    private static readonly byte[] checkKey;
    private static readonly Aes aes;
    private static readonly object aesLock = new object();

    static Encryption()
    {
        byte[] _hash = SHA256.HashData(Encoding.UTF8.GetBytes(PASSPHRASE));
        key = _hash;
        iv = new byte[16];
        Array.Copy(SHA256.HashData(Encoding.UTF8.GetBytes(PASSPHRASE + "/iv")), iv, 16);
        checkKey = SHA256.HashData(Encoding.UTF8.GetBytes(PASSPHRASE + "/check"));
        aes = Aes.Create();
        aes.Key = key;
    }

    /// <summary>
    /// Empty (or null) text gives an empty string.
    /// </summary>
    public static string Encrypt(string _text)
    {
        if (string.IsNullOrEmpty(_text))
            return string.Empty;

        byte[] _plain = Encoding.UTF8.GetBytes(_text);
        byte[] _data = new byte[CHECK_LENGTH + _plain.Length];
        Array.Copy(checkOf(_plain), _data, CHECK_LENGTH);
        Array.Copy(_plain, 0, _data, CHECK_LENGTH, _plain.Length);

        byte[] _cipher;
        lock (aesLock)
        {
            _cipher = aes.EncryptCbc(_data, iv, PaddingMode.PKCS7);
        }
        return toBase64Url(_cipher);
    }

    /// <summary>
    /// Never throws: an empty string, or anything that Encrypt did not make, gives an empty string.
    /// </summary>
    public static string Decrypt(string _text)
    {
        if (string.IsNullOrEmpty(_text))
            return string.Empty;

        try
        {
            byte[] _cipher = fromBase64Url(_text.Trim());
            if (_cipher == null || _cipher.Length == 0 || _cipher.Length % 16 != 0)
                return string.Empty;

            byte[] _data;
            lock (aesLock)
            {
                _data = aes.DecryptCbc(_cipher, iv, PaddingMode.PKCS7);
            }
            if (_data.Length < CHECK_LENGTH)
                return string.Empty;

            byte[] _plain = new byte[_data.Length - CHECK_LENGTH];
            Array.Copy(_data, CHECK_LENGTH, _plain, 0, _plain.Length);
            byte[] _check = checkOf(_plain);
            for (int i = 0; i < CHECK_LENGTH; i++)
            {
                if (_check[i] != _data[i])
                    return string.Empty;
            }
            return Encoding.UTF8.GetString(_plain);
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }

    private static byte[] checkOf(byte[] _plain)
    {
        return HMACSHA256.HashData(checkKey, _plain);
    }

    private static string toBase64Url(byte[] _bytes)
    {
        return Convert.ToBase64String(_bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }

    private static byte[] fromBase64Url(string _text)
    {
        StringBuilder _sb = new StringBuilder(_text.Length + 3);
        for (int i = 0; i < _text.Length; i++)
        {
            char c = _text[i];
            if (c == '-') c = '+';
            else if (c == '_') c = '/';
            else if (!((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9')))
                return null;
            _sb.Append(c);
        }
        switch (_sb.Length % 4)
        {
            case 1: return null;
            case 2: _sb.Append("=="); break;
            case 3: _sb.Append('='); break;
        }
        return Convert.FromBase64String(_sb.ToString());
    }
}
