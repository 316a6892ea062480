/*
 * A JSON-serialized channel assignment that stores the assigned channel under "driverChannel" and
 * a mix level that defaults to 1. Pan and fade placements are fixed at None and left out of the
 * JSON.
 */
using System;
using Topten.JsonKit;

public sealed class ChannelSettings3 : AssignmentRecord
{
    private string _assignedChannel;
    /// <summary>
    /// The default of 1 applies until JSON or a caller sets another level.
    /// </summary>
    private float _mixLevel = 1f;

    public ChannelSettings3()
    {
    }

    [Json("driverChannel")]
    public string AssignedChannel
    {
        get
        {
            return _assignedChannel;
        }
        set
        {
            _assignedChannel = value;
        }
    }

    [Json("mixLevel")]
    public float MixLevel
    {
        get
        {
            return _mixLevel;
        }
        set
        {
            _mixLevel = value;
        }
    }

    [JsonExclude]
    public Cantabile.PanPlacement PanPlacement
    {
        get
        {
            return Cantabile.PanPlacement.None;
        }
        set
        {
            // Pan placement is read-only in effect: the getter always returns None and any
            // assignment throws InvalidOperationException. Fade placement below behaves the same
            // way.
            throw new InvalidOperationException(StringDecoder.GetString(1410006682));
        }
    }

    [JsonExclude]
    public Cantabile.FadePlacement FadePlacement
    {
        get
        {
            return Cantabile.FadePlacement.None;
        }
        set
        {
            throw new InvalidOperationException(StringDecoder.GetString(1410006713));
        }
    }
}
