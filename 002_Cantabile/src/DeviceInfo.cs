/*
 * Holds one audio device description (backend kind, id, name and instance id) whose private fields
 * are read and written as JSON through the Json attributes. Key joins kind, id and name into one
 * string, and IsSameAs compares two descriptions by that string, so the instance id plays no part
 * in identity. GetDisplayName builds the text shown for the device from its kind and name.
 */
using System;
using Topten.JsonKit;

public sealed class DeviceInfo
{
    public DeviceInfo() { }
    public DeviceInfo(AudioBackendKind deviceType, string id, string name, string instanceId)
    {
        _deviceType = deviceType;
        _name = name;
        _id = id;
        _instanceId = instanceId;
    }

    /// <summary>
    /// Built with the parameterless constructor, so every field keeps its default value.
    /// </summary>
    public static DeviceInfo Empty = new DeviceInfo();
    public static DeviceInfo Mock = new DeviceInfo(AudioBackendKind.Mock, null, null, null);
    public static DeviceInfo Test = new DeviceInfo(AudioBackendKind.Test, StringDecoder.GetString(1410029725), StringDecoder.GetString(1410029725), null);

    [Json("type")]
    private AudioBackendKind _deviceType;

    [Json("name")]
    private string _name;

    [Json("id")]
    private string _id;

    [Json("instanceId")]
    private string _instanceId;

    public AudioBackendKind GetDeviceType() => _deviceType;
    public string GetName() => _name;
    public string GetId() => _id;
    public string GetInstanceId() => _instanceId;

    /// <summary>
    /// The instance id is left out, so two descriptions that differ only in instance id give the
    /// same key.
    /// </summary>
    public string Key() => string.Format(StringDecoder.GetString(1410029740), GetDeviceType(), GetId(), GetName());

    /// <summary>
    /// Null, OfflineRender and Test return fixed text, Multi returns the name alone, and Asio and
    /// WASAPIOut pair a kind label with the name. Any other kind, Mock included, throws
    /// InvalidOperationException.
    /// </summary>
    public string GetDisplayName()
    {
        string kind;
        switch (GetDeviceType())
        {
            case AudioBackendKind.Null:
                return StringDecoder.GetString(1410029574);
            case AudioBackendKind.Asio:
                kind = StringDecoder.GetString(1410029762);
                break;
            case AudioBackendKind.WASAPIOut:
                kind = StringDecoder.GetString(1410029775);
                break;
            case AudioBackendKind.OfflineRender:
                return StringDecoder.GetString(1410029671);
            case AudioBackendKind.Test:
                return StringDecoder.GetString(1410029725);
            case AudioBackendKind.Multi:
                return GetName();
            default:
                throw new InvalidOperationException(StringDecoder.GetString(1410029790));
        }
        return string.Format(StringDecoder.GetString(1410071865), kind, GetName());
    }

    /// <summary>
    /// A null argument yields false; otherwise the result is the string equality of the two keys.
    /// </summary>
    public bool IsSameAs(DeviceInfo model)
    {
        if (model==null)
            return false;

        return model.Key() == Key();
    }
}
