using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Versioning;
using Topten.GuiKit;

public sealed class ChannelRouter : MidiDeviceBase
{
	private MidiOutputNode outputNode;

	private MidiFilter channelFilter;

	private PerformanceSession session;

	private ObservableItemHost itemHost;

	private int channel;

	[global::Topten.JsonKit.JsonAttribute("channel")]
	public int Channel
	{
		get
		{
			return channel;
		}
		set
		{
			channel = value;
		}
	}

	public override ushort ChannelMask
	{
		get
		{
			// -1 means all channels (mask 0xFFFF); otherwise one bit is set, e.g. channel 3 gives
			// 0x0008.
			return (ushort)((Channel == -1) ? 65535 : (1 << Channel));
		}
		set
		{
			if (value == 65535)
			{
				Channel = -1;
				return;
			}
			// Only the lowest set bit is kept, so a mask with several channels turns into one
			// channel; a mask of 0 means all channels.
			for (int i = 0; i < 16; i++)
			{
				if ((value & (1 << i)) != 0)
				{
					Channel = i;
					return;
				}
			}
			Channel = -1;
		}
	}

	public ChannelRouter()
	{
		outputNode = new MidiOutputNode();
		outputNode.GetOrCreateChild();
		Channel = -1;
	}

	public MidiOutputNode GetRouter()
	{
		return outputNode;
	}

	public MidiEventSender GetRouterState()
	{
		return outputNode.GetOrCreateChild();
	}

	public ObservableItemHost GetMixNode()
	{
		return itemHost;
	}

	internal void Attach(PerformanceSession performance)
	{
		AppLogger.Log(StringDecoder.GetString(1410006751), new object[] { GetName() });
		GetMidiFilter().SetOutput(outputNode);
		// Channel mapping is added only when a single channel is set and the feature is available;
		// incoming traffic on any channel is then rewritten to that channel.
		int activeChannel = GetActiveChannel();
		if (activeChannel != -1)
		{
			channelFilter = new MidiFilter();
			channelFilter.SetOutput(GetMidiFilter());
			channelFilter.GetItems().Add(new ChannelMapFilterItem
			{
				SourceChannels = 65535u,
				TargetChannels = (uint)(1 << activeChannel)
			});
		}
		itemHost = new ObservableItemHost(false);
		IHandleSource filter = channelFilter;
		// The host hangs off the channel filter when there is one, otherwise straight off the
		// input filter.
		itemHost.SetParentItem(filter ?? GetMidiFilter());
		foreach (string deviceName in GetMidiDevices())
		{
			// Device names with no matching output node in the session are skipped.
			performance.FindMidiOutputDevice(deviceName)?.GetChildren().Add(itemHost);
		}
		itemHost.Register();
		outputNode.SetName(GetName());
		outputNode.GetOrCreateChild().SetName(GetName() + StringDecoder.GetString(1410034074));
		session = performance;
	}

	internal void Detach()
	{
		// Disconnecting first so nothing is routed through the filter or host while they are being
		// torn down; the host is unregistered before it is unparented and disposed.
		GetMidiFilter().SetOutput(null);
		if (channelFilter != null)
		{
			channelFilter.SetOutput(null);
			channelFilter.Dispose();
			channelFilter = null;
		}
		if (itemHost != null)
		{
			itemHost.Unregister();
			itemHost.SetParentItem(null);
			itemHost.Dispose();
			itemHost = null;
		}
	}

	public int GetActiveChannel()
	{
		if (!MidiDeviceBase.IsFeatureAvailable())
		{
			return -1;
		}
		return Channel;
	}

	public override IndicatorState CreateEngine()
	{
		if (outputNode != null)
		{
			return outputNode.GetPort();
		}
		return IndicatorState.None;
	}

	protected override IHandleSource CreateRouteForChannel(int index)
	{
		// Route 1 goes through the channel filter only while one is attached.
		if (index == 1 && channelFilter != null)
		{
			return channelFilter;
		}
		return base.CreateRouteForChannel(index);
	}

	public override IHandleSource CreateRoute()
	{
		return itemHost;
	}
}
