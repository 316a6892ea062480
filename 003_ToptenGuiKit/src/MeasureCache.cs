using Topten.GuiKit.Logging;

namespace Topten.GuiKit
{
     /// <summary>
     /// Records the results of view measurement operations for efficient future retrieval.
     /// </summary>
     public class MeasureCache
     {
          private System.Collections.Generic.List<Entry> _entries = new System.Collections.Generic.List<Entry>();

          /// <summary>
          /// Construct a new MeasureCache
          /// </summary>
          public MeasureCache()
          {
          }

          /// <summary>
          /// Queries the cache for a cached result.
          /// </summary>
          /// <remarks>
          /// When a result isn't found in the cache, the cache will also clear any entries that might be invalid given the specified parent size.
          /// For example, if the parent size is explicit in the X direction, any cache entries with explicit sizes in that same direction
          /// will be invalidated.
          /// </remarks>
          /// <param name="dpi">The dpi the measurement is for</param>
          /// <param name="measureKind">The kind of measurement requested</param>
          /// <param name="parentSize">The requested measure size</param>
          /// <param name="result">The cached result</param>
          /// <returns>True for a cache hit, otherwise false</returns>
          public bool Query(ScaleFactor dpi, MeasureKind measureKind, SizeI parentSize, out SizeI result)
          {
               // Entries whose dpi or measure kind differ are never removed here, so one cache can
               // hold results for several dpis and kinds at once.
               for (int i = 0; i < _entries.Count; i++)
               {
                    var e = _entries[i];
                    if (e.dpi != dpi)
                         continue;
                    
                    if (e.measureKind != measureKind)
                         continue;

                    // An exact parent size match returns at once, so stale entries later in the
                    // list survive until a query that misses.
                    if (e.parentSize == parentSize)
                    {
                         result = e.measuredSize;
                         return true;
                    }
                    else if ((IsExplicitSize(parentSize.Width) && IsExplicitSize(e.parentSize.Width)) ||
                        (IsExplicitSize(parentSize.Height) && IsExplicitSize(e.parentSize.Height)))
                    {
                         // On a miss, an entry that was explicit in the same axis as the query is
                         // dropped. Explicit sizes in one axis are treated as replacing each
                         // other, so only the newest stays.
                         _entries.RemoveAt(i);
                         // Step back so the entry shifted into slot i is still examined after the
                         // removal.
                         i--;
                    }
               }

               result = default;
               return false;
          }

          /// <summary>
          /// Pushes a new result into the cache
          /// </summary>
          /// <param name="dpi">The dpi the measurement was taken for</param>
          /// <param name="measureKind">The kind of measurement</param>
          /// <param name="parentSize">The requested measure size</param>
          /// <param name="measuredSize">The measure result</param>
          public void Cache(ScaleFactor dpi, MeasureKind measureKind, SizeI parentSize, SizeI measuredSize)
          {
               // Duplicates are not checked. Query returns the first match, so a second entry for
               // the same key is never read.
               _entries.Add(new Entry { dpi = dpi, measureKind = measureKind, parentSize = parentSize, measuredSize = measuredSize });
          }

          /// <summary>
          /// Clears the cache
          /// </summary>
          public void Clear()
          {
               _entries.Clear();
          }

          static bool IsExplicitSize(int size)
          {
               // Zero, negative values and int.MaxValue count as unconstrained. For example 300 is
               // explicit, while 0 or int.MaxValue are not.
               return size > 0 && size != int.MaxValue;
          }

          struct Entry
          {
               public ScaleFactor dpi;
               public MeasureKind measureKind;
               public SizeI parentSize;
               public SizeI measuredSize;
          }
     }
}
