/*
 * Builds the list of channel groups a plugin exposes, with default routing, from either a bus list
 * or the host's plugin instance. The two CreateGroups overloads turn each input or output bus into
 * a ChannelGroup holding one AssignmentSet per speaker bit, each with one ChannelMixSettings at
 * full level. Combine then links same-named input and output groups, appends suffixes to their
 * names, numbers duplicates and returns inputs followed by outputs. Both public entry points build
 * inputs before outputs and hand both lists to Combine, which mutates and returns the input list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

internal sealed class ChannelLayoutBuilder
{
    public ChannelLayoutBuilder()
    {
    }

    /// <summary>
    /// Builds groups from a bus list, skipping inactive buses and buses whose direction differs
    /// from input. The channel counter runs across every bus of that direction, so a stereo bus
    /// followed by a mono bus gets channel indexes 0, 1 and 2.
    /// </summary>
    static List<ChannelGroup> CreateGroups(List<PluginHost.AudioBusEntry> buses, bool input, bool stereoOnly)
    {
        var groups = new List<ChannelGroup>();
        int channel = 0;
        for (int busIndex = 0; busIndex < buses.Count; busIndex++)
        {
            var bus = buses[busIndex];
            if (!bus.isActive || bus.isInput != input)
                continue;

            var group = new ChannelGroup(bus.isInput);
            groups.Add(group);
            group.SetName(bus.busName);
            AssignDefaultName(group, busIndex, bus.arrangement);

            // There is one channel per set bit in the arrangement mask, and the Nth channel takes
            // the Nth set bit as its speaker; a mask with two bits set gives two channels.
            int channelCount = BitOperations.PopCount((ulong)bus.arrangement);
            for (int i = 0; i < channelCount; i++)
            {
                var speaker = (ChannelArrangement)BitmaskDescriber.NthSetBit((ulong)bus.arrangement, i);
                var name = BitmaskDescriber.GetSingleBitName(speaker);
                // A speaker with no single-bit name falls back to a formatted name that uses the
                // channel's 1-based position.
                if (name == null)
                    name = string.Format(StringDecoder.GetString(1409934823), i + 1);

                var set = new AssignmentSet() { Name = name };
                group.GetChannels().Add(set);

                var mix = new ChannelMixSettings();
                mix.MixLevel = 1f;
                // Inputs only record the assigned channel. Outputs also get pan and fade placement
                // derived from the speaker bit.
                if (input)
                {
                    mix.AssignedChannel = string.Format(StringDecoder.GetString(1410066233), channel++);
                }
                else
                {
                    mix.AssignedChannel = string.Format(StringDecoder.GetString(1409934832), StringDecoder.GetString(1410047824), channel++);
                    mix.PanPlacement = BitmaskDescriber.ToPanPlacement(speaker);
                    mix.FadePlacement = BitmaskDescriber.ToFadePlacement(speaker);
                }
                set.GetAssignments().Add(mix);
            }
        }
        return groups;
    }

    /// <summary>
    /// When the plugin instance reports a channel count above zero, the host's configured bus list
    /// is used. Otherwise groups are built from the plugin's audio port info.
    /// </summary>
    static List<ChannelGroup> CreateGroups(PluginHost host, bool input, bool stereoOnly)
    {
        if (host.GetPluginInstance().GetChannelCount() > 0)
            return CreateGroups(host.AudioBusConfiguration, input, stereoOnly);

        var plugin = host.GetPluginInstance();
        var groups = new List<ChannelGroup>();
        int totalChannels = 0;
        // With stereoOnly, no further bus is started once two or more channels have been
        // collected. One stereo bus or two mono buses end the scan, but a bus that has already
        // begun is always taken whole.
        for (int busIndex = 0; busIndex < plugin.GetBusCount(input) && (!stereoOnly || totalChannels < 2); busIndex++)
        {
            var info = plugin.GetAudioPortInfo(input, busIndex);
            totalChannels += info.ChannelCount;

            var group = new ChannelGroup(input);
            groups.Add(group);
            group.SetName(info.Name);
            AssignDefaultName(group, busIndex, info.Arrangement);

            for (int i = 0; i < info.ChannelCount; i++)
            {
                var speaker = (ChannelArrangement)BitmaskDescriber.NthSetBit((ulong)info.Arrangement, i);
                var name = BitmaskDescriber.GetSingleBitName(speaker);
                if (name == null)
                    name = string.Format(StringDecoder.GetString(1409934823), i + 1);

                var set = new AssignmentSet() { Name = name };
                group.GetChannels().Add(set);

                var mix = new ChannelMixSettings();
                mix.MixLevel = 1f;
                if (input)
                {
                    // Channel numbers here come from the port info's Flags plus the channel
                    // position, not from a running counter.
                    mix.AssignedChannel = string.Format(StringDecoder.GetString(1410066233), info.Flags + i);
                }
                else
                {
                    mix.AssignedChannel = string.Format(StringDecoder.GetString(1409934832), StringDecoder.GetString(1410047824), info.Flags + i);
                    mix.PanPlacement = BitmaskDescriber.ToPanPlacement(speaker);
                    mix.FadePlacement = BitmaskDescriber.ToFadePlacement(speaker);
                }
                set.GetAssignments().Add(mix);
            }
        }
        return groups;
    }

    /// <summary>
    /// Fills an empty group name first from the arrangement description, then from the channel
    /// count. One or two channels get fixed names, and any other count gets a name built from index
    /// + 1. The name is then trimmed.
    /// </summary>
    static void AssignDefaultName(ChannelGroup group, int index, ChannelArrangement arrangement)
    {
        if (string.IsNullOrEmpty(group.GetName()))
            group.SetName(BitmaskDescriber.DescribeFlags(arrangement));

        if (string.IsNullOrEmpty(group.GetName()))
        {
            int channelCount = BitOperations.PopCount((ulong)arrangement);
            if (channelCount == 1)
                group.SetName(StringDecoder.GetString(1410032175));
            else if (channelCount == 2)
                group.SetName(StringDecoder.GetString(1410032180));
            else
                group.SetName(string.Format(StringDecoder.GetString(1409934347), index + 1));
        }

        // The two suffix checks are case-insensitive and run in order, cutting three and then four
        // characters. A name can therefore be trimmed twice.
        if (group.GetName().EndsWith(StringDecoder.GetString(1409934363), StringComparison.InvariantCultureIgnoreCase))
            group.SetName(group.GetName().Substring(0, group.GetName().Length - 3));

        if (group.GetName().EndsWith(StringDecoder.GetString(1409934369), StringComparison.InvariantCultureIgnoreCase))
            group.SetName(group.GetName().Substring(0, group.GetName().Length - 4));
    }

    /// <summary>
    /// Lower-cases with the invariant culture and replaces one substring with another, so names
    /// that differ only in case or in that substring compare equal. Null passes through as null.
    /// </summary>
    static string NormalizeName(string name)
    {
        if (name == null)
            return null;
        return name.ToLowerInvariant().Replace(StringDecoder.GetString(1410047787), StringDecoder.GetString(1410047746));
    }

    /// <summary>
    /// Exact equality is checked before normalizing. Two nulls match, and a single null never
    /// matches.
    /// </summary>
    static bool NamesMatch(string a, string b)
    {
        if (a == null && b == null)
            return true;
        if (a == null || b == null)
            return false;
        if (a == b)
            return true;
        a = NormalizeName(a);
        b = NormalizeName(b);
        return a == b;
    }

    /// <summary>
    /// For each name shared by input and output groups, adds mix assignments to the output channels
    /// that route from the input channels.
    /// </summary>
    static void LinkInputsToOutputs(List<ChannelGroup> inputs, List<ChannelGroup> outputs)
    {
        // The candidate names are the distinct normalized names taken from both lists.
        var names = inputs.Select(x => NormalizeName(x.GetName()))
            .Concat(outputs.Select(x => NormalizeName(x.GetName())))
            .Distinct();

        foreach (var name in names)
        {
            var matchingInputs = inputs.Where(x => NamesMatch(x.GetName(), name)).ToList();
            var matchingOutputs = outputs.Where(x => NamesMatch(x.GetName(), name)).ToList();

            // Groups that share a name are paired by position, and surplus groups on the longer
            // side get no link.
            for (int i = 0; i < Math.Min(matchingInputs.Count, matchingOutputs.Count); i++)
            {
                var inputGroup = matchingInputs[i];
                var outputGroup = matchingOutputs[i];

                // Equal channel counts link channel to channel. A mono input fans out to every
                // output channel, and a mono output receives every input channel. Any other
                // mismatch is left unlinked.
                if (inputGroup.GetChannels().Count == outputGroup.GetChannels().Count)
                {
                    for (int ch = 0; ch < inputGroup.GetChannels().Count; ch++)
                    {
                        var mix = new ChannelMixSettings();
                        // The new assignment is a prefix plus the input channel's first
                        // assignment, which CreateGroups always creates. MixLevel is not set here.
                        mix.AssignedChannel = StringDecoder.GetString(1409934382) + inputGroup.GetChannels()[ch].GetAssignments()[0].AssignedChannel;
                        outputGroup.GetChannels()[ch].GetAssignments().Add(mix);
                    }
                }
                else if (inputGroup.GetChannels().Count == 1)
                {
                    for (int ch = 0; ch < outputGroup.GetChannels().Count; ch++)
                    {
                        var mix = new ChannelMixSettings();
                        mix.AssignedChannel = StringDecoder.GetString(1409934382) + inputGroup.GetChannels()[0].GetAssignments()[0].AssignedChannel;
                        outputGroup.GetChannels()[ch].GetAssignments().Add(mix);
                    }
                }
                else if (outputGroup.GetChannels().Count == 1)
                {
                    for (int ch = 0; ch < inputGroup.GetChannels().Count; ch++)
                    {
                        var mix = new ChannelMixSettings();
                        mix.AssignedChannel = StringDecoder.GetString(1409934382) + inputGroup.GetChannels()[ch].GetAssignments()[0].AssignedChannel;
                        outputGroup.GetChannels()[0].GetAssignments().Add(mix);
                    }
                }
            }
        }
    }

    static void NumberDuplicateNames(List<ChannelGroup> groups)
    {
        // The names returned by SequenceExtensions.NumberDuplicates are written back to the groups
        // by position through Zip.
        var named = groups.Zip(SequenceExtensions.NumberDuplicates(groups.Select(x => x.GetName())), (group, name) => new { port = group, name = name });
        foreach (var item in named)
        {
            item.port.SetName(item.name);
        }
    }

    static List<ChannelGroup> Combine(List<ChannelGroup> inputs, List<ChannelGroup> outputs)
    {
        // Linking runs on the names before suffixes are appended; any later matching would compare
        // the suffixed names instead.
        LinkInputsToOutputs(inputs, outputs);
        inputs.ForEach(x => x.SetName(x.GetName() + StringDecoder.GetString(1409934796)));
        outputs.ForEach(x => x.SetName(x.GetName() + StringDecoder.GetString(1409934810)));
        // Duplicates are numbered within each direction separately, after the suffixes are added.
        NumberDuplicateNames(inputs);
        NumberDuplicateNames(outputs);
        // The returned list is the inputs list itself, with the outputs appended after the inputs.
        inputs.AddRange(outputs);
        return inputs;
    }

    public static List<ChannelGroup> CreatePortsFromBusList(List<PluginHost.AudioBusEntry> buses, bool stereoOnly)
    {
        var inputs = CreateGroups(buses, true, stereoOnly);
        var outputs = CreateGroups(buses, false, stereoOnly);
        return Combine(inputs, outputs);
    }

    public static List<ChannelGroup> CreatePortsFromConfig(PluginHost host, bool stereoOnly)
    {
        var inputs = CreateGroups(host, true, stereoOnly);
        var outputs = CreateGroups(host, false, stereoOnly);
        return Combine(inputs, outputs);
    }
}
