using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

/// <summary>
/// A profile snapshot read back from a file that BunFileWriter.SaveToFile wrote, in the same
/// order. The snapshots are fixed, so there is nothing to tell subscribers.
/// </summary>
internal sealed class PackageReader : IEventSequence
{
    List<ItemTree> _items = new List<ItemTree>();
    long _startTicks;
    long _endTicks;
    int _count;

    public PackageReader(string path)
    {
        using (var file = new FileStream(path, FileMode.Open, FileAccess.Read))
        using (var deflate = new DeflateStream(file, CompressionMode.Decompress))
        using (var reader = new BinaryReader(deflate))
        {
            reader.ReadUInt32(); // signature
            int version = reader.ReadInt32();
            _startTicks = reader.ReadInt64();
            _endTicks = reader.ReadInt64();
            _count = reader.ReadInt32();
            int itemCount = reader.ReadInt32();
            for (int i = 0; i < itemCount; i++)
            {
                var item = new ItemTree();
                item.ReadFrom(reader, version);
                _items.Add(item);
            }
        }
    }

    public IReadOnlyList<ItemTree> GetItems() => _items;

    public void Subscribe(Action<ItemTree> callback)
    {
    }

    public void Unsubscribe(Action<ItemTree> callback)
    {
    }

    public long GetStartTicks() => _startTicks;

    public long GetEndTicks() => _endTicks;

    public int GetCount() => _count;

    public void Dispose()
    {
    }
}
