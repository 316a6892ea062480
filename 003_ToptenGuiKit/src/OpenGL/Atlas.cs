using System;
using System.Collections.Generic;

namespace Topten.GuiKit.OpenGL
{
    /// <summary>
    /// Packs rectangular regions into a fixed size area (a texture), keeping a list of the
    /// free rectangles left over
    /// </summary>
    public class Atlas
    {
        /// <summary>
        /// An allocated region
        /// </summary>
        public class Region
        {
            public int x;
            public int y;
            public int w;
            public int h;
        }

        public Atlas(int width, int height)
        {
            Width = width;
            Height = height;
            _free.Add(new Region() { x = 0, y = 0, w = width, h = height });
        }

        public int Width { get; }
        public int Height { get; }

        List<Region> _free = new List<Region>();

        /// <summary>
        /// Allocates a region, or returns null if there's no room
        /// </summary>
        public Region Alloc(int width, int height)
        {
            // Best fit: the free rectangle with the least area left over
            Region best = null;
            foreach (var f in _free)
            {
                if (f.w >= width && f.h >= height && (best == null || f.w * f.h < best.w * best.h))
                    best = f;
            }
            if (best == null)
                return null;

            _free.Remove(best);

            // Split what's left to the right and below, giving the larger piece the full length
            int rightW = best.w - width;
            int belowH = best.h - height;
            if (rightW * best.h > belowH * best.w)
            {
                AddFree(best.x + width, best.y, rightW, best.h);
                AddFree(best.x, best.y + height, width, belowH);
            }
            else
            {
                AddFree(best.x + width, best.y, rightW, height);
                AddFree(best.x, best.y + height, best.w, belowH);
            }

            return new Region() { x = best.x, y = best.y, w = width, h = height };
        }

        /// <summary>
        /// Returns a region to the free list
        /// </summary>
        public void Free(Region region)
        {
            if (region == null)
                return;
            AddFree(region.x, region.y, region.w, region.h);
        }

        void AddFree(int x, int y, int w, int h)
        {
            if (w <= 0 || h <= 0)
                return;

            var r = new Region() { x = x, y = y, w = w, h = h };

            // Join with free neighbours sharing a whole edge, until none is left
            bool merged = true;
            while (merged)
            {
                merged = false;
                for (int i = 0; i < _free.Count; i++)
                {
                    var f = _free[i];
                    if (f.y == r.y && f.h == r.h && (f.x + f.w == r.x || r.x + r.w == f.x))
                    {
                        r = new Region() { x = Math.Min(f.x, r.x), y = r.y, w = f.w + r.w, h = r.h };
                    }
                    else if (f.x == r.x && f.w == r.w && (f.y + f.h == r.y || r.y + r.h == f.y))
                    {
                        r = new Region() { x = r.x, y = Math.Min(f.y, r.y), w = r.w, h = f.h + r.h };
                    }
                    else
                        continue;

                    _free.RemoveAt(i);
                    merged = true;
                    break;
                }
            }

            _free.Add(r);
        }
    }
}
