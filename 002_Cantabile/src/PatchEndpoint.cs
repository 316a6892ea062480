/*
 * Describes a named endpoint on a rack, with optional comma-separated aliases, an input flag and a
 * loopback setting, loaded from JSON. Name lookup tries real names before aliases. Display names
 * and alias labels are prefixed with a kind label chosen from the owner's type. Each endpoint
 * holds two prioritized events, which RefreshInputs and RefreshOutputs fire.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.JsonKit;

public class PatchEndpoint : INamedItem, INamedText, IJsonLoading
{
    public AudioMidiRack GetOwner()
    {
        return _owner;
    }
    AudioMidiRack _owner;
    public void SetOwner(AudioMidiRack owner)
    {
        _owner = owner;
    }
    [Json("wiringPosition")]
    public double WiringPosition { get; set; }

    [Json("name")]
    public string Name
    {
        get => _name;
        set
        {
            _name = value;
            NotifyChanged();
        }
    } string _name;

    [Json("aliases")]
    public string Aliases { get; set; }

    public IEnumerable<string> SplitAliases()
    {
        // Null aliases count as empty; entries are trimmed and blanks dropped, so " a, ,b " yields
        // "a" and "b".
        return (Aliases ?? string.Empty).Split(',').Select(x => x.Trim()).Where(x => !string.IsNullOrEmpty(x));
    }

    /// <summary>
    /// Lazily yields exact-name matches first, then alias matches, enumerating source twice; an
    /// endpoint whose name also appears among its aliases is yielded twice.
    /// </summary>
    public static IEnumerable<T> WhereNamed<T>(IEnumerable<T> source, string name) where T : PatchEndpoint
    {
        // Is the actual name?
        foreach (var x in source.Where(e => e.Name == name))
        {
            yield return x;
        }

        // Ok, is it an alias?
        foreach (var x in source.Where(e => e.SplitAliases().Contains(name)))
        {
            yield return x;
        }
    }

    public string GetKindLabel()
    {
        // The owner's type picks the label: BoundedList gives System, MetronomePlugin gives Midi,
        // and anything else, including no owner, gives Audio.
        if (GetOwner() is BoundedList)
        {
            return "System";
        }
        else if (GetOwner() is MetronomePlugin)
        {
            return "Midi";
        }
        else
        {
            return "Audio";
        }
    }

    public IEnumerable<string> GetAliasLabels()
    {
        return SplitAliases().Select(PrefixWithKind);
    }

    public string GetDisplayName()
    {
        // The kind label and the name are joined with AppEnvironment.tanner as the separator.
        return GetKindLabel() + AppEnvironment.tanner + Name;
    }

    [Json("isInput")]
    public bool IsInput
    {
        get => _isInput;
        set
        {
            _isInput = value;
            NotifyChanged();
        }
    }
    bool _isInput;

    [Json("enableLoopback")]
    public bool EnableLoopback { get; set; }

    /// <summary>
    /// Empty here; derived types can override it to react to Name and IsInput changes.
    /// </summary>
    protected virtual void NotifyChanged()
    {
    }

    public void RefreshInputs()
    {
        GetPrimaryImage().Invoke();
    }

    public void RefreshOutputs()
    {
        GetSecondaryImage().Invoke();
    }

    public void OnJsonLoading(IJsonReader reader)
    {
        // This runs before JSON fields are applied, so EnableLoopback defaults to true unless the
        // data sets it.
        EnableLoopback = true;
    }

    readonly PrioritizedEvent _primaryImage = new PrioritizedEvent();
    readonly PrioritizedEvent _secondaryImage = new PrioritizedEvent();

    public PrioritizedEvent GetPrimaryImage()
    {
        return _primaryImage;
    }

    public PrioritizedEvent GetSecondaryImage()
    {
        return _secondaryImage;
    }

    public string GetFullPath()
    {
        // Requires an owner, because the owner's file path is read without a null check.
        return GetOwner().GetFilePath() + AppEnvironment.tanner + Name;
    }

    string INamedItem.GetName() => Name;

    string INamedText.GetText() => Name;

    string PrefixWithKind(string alias)
    {
        return GetKindLabel() + AppEnvironment.tanner + alias;
    }
}
