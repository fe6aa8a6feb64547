/*
 * Renders each of three cameras into a texture, writes it as a PNG, and places it in slot
 * NEW_PARTY_BUS of the matching PrefabsCache array. The three save methods share the private
 * render step. The static getters read the same files back through load and fill the same slots.
 * Every path reads Common.selectedGameMode when it is accessed, so an image saved under one mode
 * is only found again under that mode.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// Renders the custom party's (bus 11) logo, bus texture and flag, each seen by its own camera in
/// the SelectBus scene, and saves them as PNG files under Application.persistentDataPath, one set
/// per game mode like PartyCreator's prefs. The images go to slot 11 of PrefabsCache's
/// partyLogoSprites, busTextures and partyFlags, where the game reads them; the getters load them
/// back there on a later start (null when the file is missing).
/// </summary>
public class CameraSaver : MonoBehaviour
{
    public Camera logoCamera;
    public Camera busCamera;
    public Camera flagCamera;

    /// <summary>
    /// Evaluated on every access: with selectedGameMode 2 this gives persistentDataPath +
    /// "/partyLogo_2.png".
    /// </summary>
    static string logoPath { get { return Application.persistentDataPath + "/partyLogo_" + Common.selectedGameMode + ".png"; } }
    static string busPath { get { return Application.persistentDataPath + "/partyBus_" + Common.selectedGameMode + ".png"; } }
    static string flagPath { get { return Application.persistentDataPath + "/partyFlag_" + Common.selectedGameMode + ".png"; } }

    //

    public void savePngToDocuments()
    {
        Texture2D _tex = render(logoCamera, 256, 256);
        File.WriteAllBytes(logoPath, _tex.EncodeToPNG());
        setLogo(_tex);
    }

    public void saveBusTexToDocuments()
    {
        Texture2D _tex = render(busCamera, 512, 512);
        File.WriteAllBytes(busPath, _tex.EncodeToPNG());
        setBusTexture(_tex);
    }

    public void saveFlagToDocuments()
    {
        Texture2D _tex = render(flagCamera, 512, 256);
        File.WriteAllBytes(flagPath, _tex.EncodeToPNG());
        setFlag(_tex);
    }

    private Texture2D render(Camera _camera, int _width, int _height)
    {
        // The 24 is the depth-buffer bit count; the size matches the Texture2D below so ReadPixels
        // copies the full frame.
        RenderTexture _rt = new RenderTexture(_width, _height, 24);
        _camera.targetTexture = _rt;
        _camera.Render();

        // ReadPixels copies from the active render texture, so this must be set before reading and
        // cleared afterwards, or later rendering and reads would still use _rt.
        RenderTexture.active = _rt;
        Texture2D _tex = new Texture2D(_width, _height, TextureFormat.RGBA32, false);
        _tex.ReadPixels(new Rect(0, 0, _width, _height), 0, 0);
        _tex.Apply();

        RenderTexture.active = null;
        _camera.targetTexture = null;
        // Frees the render texture; the pixels survive in _tex, which Apply has already uploaded.
        _rt.Release();
        return _tex;
    }

    //

    public static Texture2D getBusTexture()
    {
        // A missing or unreadable file returns null and leaves the PrefabsCache slot as it was.
        Texture2D _tex = load(busPath);
        if (_tex != null)
        {
            setBusTexture(_tex);
        }
        return _tex;
    }

    public static Sprite getLogoSprite()
    {
        Texture2D _tex = load(logoPath);
        if (_tex == null)
        {
            return null;
        }
        return setLogo(_tex);
    }

    public static Texture2D getFlagTexture()
    {
        Texture2D _tex = load(flagPath);
        if (_tex != null)
        {
            setFlag(_tex);
        }
        return _tex;
    }

    private static Texture2D load(string _path)
    {
        if (!File.Exists(_path))
        {
            return null;
        }
        // The 2x2 size is temporary; LoadImage resizes the texture to the PNG's own dimensions.
        Texture2D _tex = new Texture2D(2, 2, TextureFormat.RGBA32, false);
        if (!_tex.LoadImage(File.ReadAllBytes(_path)))
        {
            return null;
        }
        return _tex;
    }

    //

    private static void setBusTexture(Texture2D _tex)
    {
        // Index 11 needs at least 12 entries; a shorter array is left untouched instead of
        // throwing.
        if (PrefabsCache.instance.busTextures.Length > Data.NEW_PARTY_BUS)
        {
            PrefabsCache.instance.busTextures[Data.NEW_PARTY_BUS] = _tex;
        }
    }

    private static Sprite setLogo(Texture2D _tex)
    {
        // The sprite covers the whole texture with a centred pivot. It is returned even when the
        // array is too short to hold it.
        Sprite _sprite = Sprite.Create(_tex, new Rect(0, 0, _tex.width, _tex.height), new Vector2(0.5f, 0.5f));
        if (PrefabsCache.instance.partyLogoSprites.Length > Data.NEW_PARTY_BUS)
        {
            PrefabsCache.instance.partyLogoSprites[Data.NEW_PARTY_BUS] = _sprite;
        }
        return _sprite;
    }

    private static void setFlag(Texture2D _tex)
    {
        if (PrefabsCache.instance.partyFlags.Length > Data.NEW_PARTY_BUS)
        {
            PrefabsCache.instance.partyFlags[Data.NEW_PARTY_BUS] = _tex;
        }
    }
}
