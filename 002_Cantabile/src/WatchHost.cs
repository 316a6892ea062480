/*
 * Serves HTTP routes over binding points: it lists available endpoints, invokes a binding with a
 * value, reads a value once, and watches or unwatches one for pushed updates. invoke and
 * createTemporaryBindingPoint follow the same pipeline. ParsePath splits the name,
 * MidiBinding.ParseBindingPoint yields an object kind, a point name and parameter maps, and the
 * binding type is found by title. Special-parameter placeholders are then replaced from the
 * indices, the extra argument or a lazily decoded MIDI entry, and a subscription is initialized.
 * Watches are kept in _watchers by id until unwatch or close.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Topten.JsonKit;

internal sealed class WatchHost : HttpRouter, BindingService.IUpdateSink
{
    /// <summary>
    /// Next watch id. It starts at 1 and increments per watch, so ids are 1, 2, 3 and so on, and
    /// removed ids are not reused.
    /// </summary>
    long _watchId = 1;
    /// <summary>
    /// Holds every live watch subscription by id. The router owns these and must unsubscribe each
    /// one on unwatch or close.
    /// </summary>
    Dictionary<long, BindingService.BindingSubscription> _watchers = new Dictionary<long, BindingService.BindingSubscription>();

    public override void OnEnter()
    {
        base.OnEnter();
    }

    public override void OnClose()
    {
        // Every open watch is unsubscribed on close, so the service stops publishing to
        // this sink.
        foreach (var nsw in _watchers.Values)
        {
            nsw.Unsubscribe();
        }
        _watchers.Clear();
        base.OnClose();
    }

    /// <summary>
    /// Called by the binding service with a watch id and an update. The pair is wrapped in a
    /// WatchResult and sent to the client as an event under a fixed name.
    /// </summary>
    void BindingService.IUpdateSink.Publish(long id, object e)
    {
        SendEvent(StringDecoder.GetString(1409970981), new WatchResult<long, object>(id, e));
    }

    [PlaylistLabel]
    [Name("/")]
    object query()
    {
        return null;
    }

    [PlaylistLabel]
    [Name("/availableBindingPoints")]
    IEnumerable<object> queryAvailableEndpoints()
    {
        // The endpoint catalog is read from an embedded JSON resource each time this route is
        // queried.
        object[] availableBindings;
        using (var reader = new StreamReader(GetType().Assembly.GetManifestResourceStream("Cantabile.Core.BindingEndpoints.json")))
            availableBindings = Json.Parse<object[]>(reader);

        // A null parse result yields an empty sequence.
        if (availableBindings == null)
            yield break;

        // Port names for MIDI inputs, MIDI outputs, audio inputs and audio outputs, in that order.
        // These sequences are lazy, so each port collection is enumerated again for every catalog
        // entry that expands it.
        var midi = AppHost.GetInstance().GetMidiInputPorts().Select(x => x.GetName());
        var audio = AppHost.GetInstance().GetMidiOutputPorts().Select(x => x.GetName());
        var vstPlugins = AppHost.GetInstance().GetAudioInputPorts().Select(x => x.GetName());
        var rackPlugins = AppHost.GetInstance().GetAudioOutputPorts().Select(x => x.GetName());

        foreach (var avail in availableBindings)
        {
            // Entries that are not JSON objects are passed through unchanged.
            var a = avail as IDictionary<string, object>;
            if (a == null)
            {
                yield return avail;
                continue;
            }

            var target = a["TargetKind"] as string;
            var path = a["Path"] as string;

            IEnumerable<string> substitutions = null;
            string pattern1 = null;
            // The first placeholder token found in TargetKind decides which port list is used;
            // later tokens are not checked. For example, two MIDI input ports turn one matching
            // entry into two entries. With no ports of that kind, the entry yields nothing at all.
            if (target.Contains(StringDecoder.GetString(1409970891)))
            {
                pattern1 = StringDecoder.GetString(1409970891);
                substitutions = midi;
            }
            else if (target.Contains(StringDecoder.GetString(1409970904)))
            {
                pattern1 = StringDecoder.GetString(1409970904);
                substitutions = audio;
            }
            else if (target.Contains(StringDecoder.GetString(1409970924)))
            {
                pattern1 = StringDecoder.GetString(1409970924);
                substitutions = vstPlugins;
            }
            else if (target.Contains(StringDecoder.GetString(1409971456)))
            {
                pattern1 = StringDecoder.GetString(1409971456);
                substitutions = rackPlugins;
            }

            if (substitutions != null)
            {
                foreach (var s in substitutions)
                {
                    // Each port gets its own copy, so the parsed entry is never mutated and every
                    // yielded dictionary is a separate object.
                    var copy = duplicate(a);

                    // Replace substitutes every occurrence of the token, in both Path and
                    // TargetKind.
                    copy["Path"] = path.Replace(pattern1, s);
                    copy["TargetKind"] = target.Replace(pattern1, s);

                    yield return copy;
                }
            }
            else
            {
                yield return avail;
            }
        }
    }

    /// <summary>
    /// Makes a shallow copy: keys and top-level values are copied, and nested objects stay shared
    /// with the source.
    /// </summary>
    static IDictionary<string, object> duplicate(IDictionary<string, object> o)
    {
        var copy = new Dictionary<string, object>();
        foreach (var i in o)
        {
            copy.Add(i.Key, i.Value);
        }
        return copy;
    }

    [SwitchToCommandDescriptor]
    [Name("/invoke")]
    void invoke(string name, object indicies = null, object value = null, object parameter = null)
    {
        object[] cachedArguments = null;
        MidiHookEntry midiData = null;

        // Whitespace-only strings count as absent, so the String placeholder becomes null and
        // Integer becomes 0.
        if (value is string && string.IsNullOrWhiteSpace(value as string))
            value = null;
        if (parameter is string && string.IsNullOrWhiteSpace(parameter as string))
            parameter = null;

        // Split into binding type and port
        string bindingTypeName, portName;
        ParsePath(name, out bindingTypeName, out portName);
        // The last argument is false here, while the query and watch path passes true.
        var split = MidiBinding.ParseBindingPoint(bindingTypeName, portName, false);

        // Find the binding type
        var bindingType = ((IBindableObjectProvider)AppHost.GetInstance()).BindableObjects().FirstOrDefault(x => x.Title() == split.ObjectKind);
        // The first bindable object whose Title equals the parsed object kind is used. The error
        // message shows the full name, not the object kind.
        if (bindingType == null)
            throw new InvalidOperationException($"Failed to find binding type '{name}'");

        // Create a binding point with requested settings
        var tempBP = new BindingService.BindingSubscription();
        bindingType.WithOptions(tempBP, false);
        if (split.SourceParams != null)
            Json.ReparseInto(bindingType, processParams(split.SourceParams));
        var port = bindingType.ResolveHandler(split.PointName);
        if (split.TargetParams != null)
            Json.ReparseInto(port, processParams(split.TargetParams));

        // Parameters are applied before Initialize, so the binding is set up with the substituted
        // settings.
        tempBP.Initialize(bindingType, port, false);

        // Process the value
        if (midiData != null)
            tempBP.SendValue(midiData.Value);
        else
            tempBP.SendValue(value);

        // Decodes the indices once. Unparsable input throws, and null becomes an empty array.
        object[] getIndicies()
        {
            if (cachedArguments != null)
                return cachedArguments;

            cachedArguments = decodeIndicies(indicies);
            if (cachedArguments == null)
                cachedArguments = new object[0];
            return cachedArguments;
        }

        // Decodes value into a MIDI entry and caches it. Null gives a default entry. A byte list
        // such as "1,2,3" or a byte array gives a sysex entry. Other strings are parsed as
        // MIDI-entry JSON, and other objects are re-parsed.
        MidiHookEntry getMidiInput()
        {
            if (midiData != null)
                return midiData;

            byte[] sysex;
            if (value == null)
            {
                midiData = new MidiHookEntry();
            }
            else if (TryToByteArray(value, out sysex))
            {
                midiData = new MidiHookEntry();
                midiData.SysexData = sysex;
            }
            else if (value is string)
            {
                midiData = Json.Parse<MidiHookEntry>(value as string);
            }
            else
            {
                midiData = Json.Reparse<MidiHookEntry>(value);
            }
            return midiData;
        }

        // Replaces each SpecialParam placeholder with a concrete value; other entries are left
        // untouched. Null maps are returned as null.
        Dictionary<string, object> processParams(Dictionary<string, object> d)
        {
            if (d == null)
                return d;

            object value;

            foreach (var i in d)
            {
                // Get parameter value to replace
                value = i.Value;

                // Is it a special param?
                if (value is MidiBinding.SpecialParam)
                {
                    switch ((MidiBinding.SpecialParam)value)
                    {
                        case MidiBinding.SpecialParam.Index0:
                            // Missing indices fall back to 0. For example, indices "3" decode to
                            // [3], so Index0 is 3 and Index1 is 0.
                            value = getIndicies().Length > 0 ? getIndicies()[0] : 0;
                            break;

                        case MidiBinding.SpecialParam.Index1:
                            value = getIndicies().Length > 1 ? getIndicies()[1] : 0;
                            break;

                        case MidiBinding.SpecialParam.String:
                            value = parameter?.ToString();
                            break;

                        case MidiBinding.SpecialParam.Integer:
                            // Convert.ToInt32 turns "12" into 12 and throws for non-numeric text.
                            value = parameter == null ? 0 : Convert.ToInt32(parameter);
                            break;

                        case MidiBinding.SpecialParam.MidiChannel:
                            value = getMidiInput().Channel;
                            break;

                        case MidiBinding.SpecialParam.MidiEvent:
                            value = getMidiInput().GetKind();
                            break;

                        case MidiBinding.SpecialParam.MidiController:
                            value = getMidiInput().Controller;
                            break;

                        // These placeholders are written back unchanged.
                        case MidiBinding.SpecialParam.RoutingMode:
                            value = value; // nop
                            break;
                        case MidiBinding.SpecialParam.FullBidiMode:
                            value = value; // nop
                            break;

                        case MidiBinding.SpecialParam.CommandString:
                            // Command-string and working-directory placeholders are refused on the
                            // invoke route.
                            throw new InvalidOperationException(StringDecoder.GetString(1409970787));
                        case MidiBinding.SpecialParam.WorkingDirectory:
                            throw new InvalidOperationException(StringDecoder.GetString(1409970787));
                        case MidiBinding.SpecialParam.MidiSysex:
                            value = getMidiInput().SysexData;
                            break;

                        default:
                            // Any other placeholder throws, and its name is included in the
                            // message.
                            throw new InvalidOperationException($"{StringDecoder.GetString(1410068438)}{(MidiBinding.SpecialParam)value}{StringDecoder.GetString(1410067989)}");
                    }

                    d[i.Key] = value;
                }
            }

            return d;
        }
    }

    [SwitchToCommandDescriptor]
    [Name("/query")]
    object query(string name, object indicies = null)
    {
        // Reads the current value once, with no condition and no subscription; the binding point
        // is not kept.
        return new QueryResult<object>(createTemporaryBindingPoint(name, indicies, null).ReadValue());
    }

    [SwitchToCommandDescriptor]
    [Name("/watch")]
    object watch(string name, object indicies = null, object condition = null)
    {
        // Requires a connected client, since updates are pushed as events.
        if (!IsConnected())
            throw new InvalidOperationException(StringDecoder.GetString(1409971189));

        var bp = createTemporaryBindingPoint(name, indicies, condition);
        // The router itself is the update sink, so updates arrive through Publish.
        bp.Subscribe(this);

        var wid = _watchId++;
        bp.SetWatchId(wid);

        // The reply carries the new id and the current value, so the client has a starting value
        // before any update.
        _watchers.Add(bp.GetWatchId(), bp);
        return new WatchResult<long, object>(bp.GetWatchId(), bp.ReadValue());
    }

    [SwitchToCommandDescriptor]
    [Name("/unwatch")]
    void unwatch(long watchId)
    {
        if (!IsConnected())
            throw new InvalidOperationException(StringDecoder.GetString(1409971189));

        BindingService.BindingSubscription bp;
        // An unknown or already removed id throws, and the id is included in the message.
        if (!_watchers.TryGetValue(watchId, out bp))
        {
            throw new InvalidOperationException($"{StringDecoder.GetString(1409970756)}{watchId}");
        }

        bp.Unsubscribe();
        _watchers.Remove(watchId);
    }

    /// <summary>
    /// Same pipeline as invoke, with three differences: it runs in read mode (true), locates the
    /// point with FindAlias, and uses condition where invoke uses value and parameter. It returns
    /// an initialized subscription that is not yet subscribed.
    /// </summary>
    BindingService.BindingSubscription createTemporaryBindingPoint(string name, object indicies, object condition)
    {
        object[] cachedArguments = null;
        MidiHookEntry midiData = null;

        if (condition is string && string.IsNullOrWhiteSpace(condition as string))
            condition = null;

        // Split into binding type and port
        string bindingTypeName, portName;
        ParsePath(name, out bindingTypeName, out portName);
        var split = MidiBinding.ParseBindingPoint(bindingTypeName, portName, true);

        // Find the binding type
        var bindingType = ((IBindableObjectProvider)AppHost.GetInstance()).BindableObjects().FirstOrDefault(x => x.Title() == split.ObjectKind);
        if (bindingType == null)
            throw new InvalidOperationException($"Failed to find binding type '{name}'");

        // Create a binding point with requested settings
        var tempBP = new BindingService.BindingSubscription();
        bindingType.WithOptions(tempBP, true);

        if (split.SourceParams != null)
            Json.ReparseInto(bindingType, processParams(split.SourceParams));
        var source = bindingType.FindAlias(split.PointName);
        if (split.TargetParams != null)
            Json.ReparseInto(source, processParams(split.TargetParams));
        tempBP.Initialize(bindingType, source, true);
        return tempBP;

        object[] getIndicies()
        {
            if (cachedArguments != null)
                return cachedArguments;

            cachedArguments = decodeIndicies(indicies);
            if (cachedArguments == null)
                cachedArguments = new object[0];
            return cachedArguments;
        }

        MidiHookEntry getMidiInput()
        {
            if (midiData != null)
                return midiData;

            // Unlike invoke, there is no byte-array step here: any string is parsed as MIDI-entry
            // JSON.
            if (condition == null)
            {
                midiData = new MidiHookEntry();
            }
            else if (condition is string)
            {
                midiData = Json.Parse<MidiHookEntry>(condition as string);
            }
            else
            {
                midiData = Json.Reparse<MidiHookEntry>(condition);
            }
            return midiData;
        }

        Dictionary<string, object> processParams(Dictionary<string, object> d)
        {
            if (d == null)
                return d;

            object value;

            foreach (var i in d)
            {
                // Get parameter value to replace
                value = i.Value;

                // Is it a special param?
                if (value is MidiBinding.SpecialParam)
                {
                    switch ((MidiBinding.SpecialParam)value)
                    {
                        case MidiBinding.SpecialParam.Index0:
                            value = getIndicies().Length > 0 ? getIndicies()[0] : 0;
                            break;

                        case MidiBinding.SpecialParam.Index1:
                            value = getIndicies().Length > 1 ? getIndicies()[1] : 0;
                            break;

                        case MidiBinding.SpecialParam.String:
                            // The String and Integer placeholders come from condition on this
                            // path.
                            value = condition?.ToString();
                            break;

                        case MidiBinding.SpecialParam.Integer:
                            value = condition == null ? 0 : Convert.ToInt32(condition);
                            break;

                        case MidiBinding.SpecialParam.MidiChannel:
                            value = getMidiInput().Channel;
                            break;

                        case MidiBinding.SpecialParam.MidiEvent:
                            value = getMidiInput().GetKind();
                            break;

                        case MidiBinding.SpecialParam.MidiController:
                            value = getMidiInput().Controller;
                            break;

                        case MidiBinding.SpecialParam.RoutingMode:
                            value = value; // nop
                            break;
                        case MidiBinding.SpecialParam.FullBidiMode:
                            value = value; // nop
                            break;

                        case MidiBinding.SpecialParam.MidiSysex:
                            value = getMidiInput().SysexData;
                            break;

                        // Command-string and working-directory placeholders have no case here, so
                        // they land in default and throw.
                        default:
                            throw new InvalidOperationException(StringDecoder.GetString(1409970787));
                    }

                    d[i.Key] = value;
                }
            }

            return d;
        }
    }

    /// <summary>
    /// Two recognized prefixes map to a fixed binding-type prefix plus the rest of the path, with
    /// port "@". Any other path is split at its second dot: "a.b.c.d" gives type "a.b" and port
    /// "c.d", while "a.b" throws.
    /// </summary>
    static void ParsePath(string path, out string bindingType, out string port)
    {
        if (path.StartsWith(StringDecoder.GetString(1409971483)))
        {
            bindingType = StringDecoder.GetString(1409971501) + path.Substring(15);
            port = "@";
            return;
        }

        if (path.StartsWith(StringDecoder.GetString(1409971549)))
        {
            bindingType = StringDecoder.GetString(1409971568) + path.Substring(14);
            port = "@";
            return;
        }

        var i = path.IndexOf('.');
        if (i >= 0)
            i = path.IndexOf('.', i + 1);
        if (i < 0)
        {
            throw new InvalidOperationException($"Failed to parse source path '{path}'");
        }

        bindingType = path.Substring(0, i);
        port = path.Substring(i + 1);
    }

    // Decode indicies object to x-value array
    object[] decodeIndicies(object indicies)
    {
        object[] o;
        if (!TryParseIndicies(indicies, out o))
            throw new InvalidOperationException("Failed to parse indicies value");
        return o;
    }

    /// <summary>
    /// Returns true with null for null or blank input. A bare list string is wrapped in brackets,
    /// so "1, 2" is parsed as "[1, 2]". A List&lt;object&gt; is copied, int[] and string[] are
    /// boxed, and any other type returns false.
    /// </summary>
    bool TryParseIndicies(object indicies, out object[] o)
    {
        if (indicies == null)
        {
            o = null;
            return true;
        }

        if (indicies is string)
        {
            try
            {
                var sIndicies = (indicies as string).Trim();
                if (string.IsNullOrWhiteSpace(indicies as string))
                {
                    o = null;
                    return true;
                }
                if (!sIndicies.StartsWith("["))
                    sIndicies = "[" + sIndicies + "]";
                o = Json.Parse<object[]>(sIndicies);
                for (int i = 0; i < o.Length; i++)
                {
                    // Integer elements that arrive as long or ulong are narrowed to int. A value
                    // outside int range throws inside the try, so the method returns false.
                    if (o[i] is long || o[i] is ulong)
                        o[i] = Convert.ChangeType(o[i], typeof(Int32));
                }
                
                return true;
            }
            catch
            {
                o = null;
                return false;
            }
        }

        if (indicies is List<object>)
        {
            try
            {
                var list = indicies as List<object>;
                o = list.ToArray();
                for (int i = 0; i < o.Length; i++)
                {
                    if (o[i] is long || o[i] is ulong)
                        o[i] = Convert.ChangeType(o[i], typeof(Int32));
                }

                return true;
            }
            catch
            {
                o = null;
                return false;
            }
        }

        if (indicies is int[])
        {
            o = (indicies as int[]).Select(x => (object)x).ToArray();
            return true;
        }

        if (indicies is string[])
        {
            o = (indicies as string[]).Select(x => (object)x).ToArray();
            return true;
        }

        o = null;
        return false;
    }

    // Decode binding settings value to byte array
    byte[] decodeBindingSetting(object o)
    {
        // Unlike TryToByteArray, this throws when the setting cannot be decoded.
        byte[] o2;
        if (!TryToByteArray(o, out o2))
            throw new InvalidOperationException("Failed to parse binding setting");
        return o2;
    }

    /// <summary>
    /// Null and blank strings give true with a null array. Strings are bracketed and parsed, so
    /// "1,2,255" becomes [1,2,255], and list elements go through Convert.ToByte. A failing element
    /// such as 256 makes the method return false.
    /// </summary>
    public static bool TryToByteArray(object o, out byte[] o2)
    {
        if (o == null)
        {
            o2 = null;
            return true;
        }

        if (o is string)
        {
            try
            {
                var s = (o as string).Trim();
                if (string.IsNullOrWhiteSpace(o as string))
                {
                    o2 = null;
                    return true;
                }
                if (!s.StartsWith("["))
                    s = "[" + s + "]";
                o2 = Json.Parse<byte[]>(s);
                return true;
            }
            catch
            {
                o2 = null;
                return false;
            }
        }
        if (o is List<object>)
        {
            try
            {
                var list = o as List<object>;
                o2 = list.Select(x => Convert.ToByte(x)).ToArray();
                return true;
            }
            catch
            {
                o2 = null;
                return false;
            }
        }

        if (o is byte[])
        {
            // The array is returned as the same instance that was passed in.
            o2 = o as byte[];
            return true;
        }

        // Any other input type fails.
        o2 = null;
        return false;
    }
}
