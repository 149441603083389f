/*
 * Maps a state key to a list of images of different sizes. GetBitMap looks up the state, then
 * picks the image whose width plus height is closest to the requested size's width plus height. An
 * unknown state makes the dictionary indexer throw KeyNotFoundException. A state with no images
 * throws an Exception.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace QUARAREN.GUI
{
    public class BitMapList
    {
        private string name;
        public Dictionary<string, ZoomBitMapList> BitMaps;

        #region ZoomBitMapList
        public struct ZoomBitMapList
        {
            public struct ZoomBitMap
            {
                public readonly Image BitMap;
                public readonly int SizeValue;

                public ZoomBitMap(Image image)
                {
                    BitMap = image;
                    // Width plus height is the size measure that GetBitMap compares against; for
                    // example, 32x32 gives 64.
                    SizeValue = image.Size.Width + image.Size.Height;
                }
            }

            public List<ZoomBitMap> BitMaps;

            public ZoomBitMapList(List<ZoomBitMap> images)
            {
                BitMaps = images != null ? images : new List<ZoomBitMap>();
            }

            public Image GetBitMap(SizeF idealSize)
            {
                if (BitMaps.Count > 0)
                {
                    if (BitMaps.Count > 1)
                    {
                        // Fractions are truncated before summing, so a requested size of 40.7x40.2
                        // becomes 80. Against images of 64 and 128, the differences are 16 and 48,
                        // so the 64 image is returned.
                        int idealValue = (int)idealSize.Width + (int)idealSize.Height;
                        ZoomBitMap smallestBitMap = new ZoomBitMap();
                        // Starting at MaxValue lets the first image checked become the initial
                        // best match.
                        int diff = Int32.MaxValue;

                        foreach (var bitmap in this.BitMaps)
                        {
                            int newDiff = Math.Abs(idealValue - bitmap.SizeValue);

                            // The strict comparison keeps the earlier image on ties: with 64 and
                            // 96 and an ideal of 80, both differ by 16 and the first in the list
                            // wins.
                            if (newDiff < diff)
                            {
                                smallestBitMap = bitmap;
                                diff = newDiff;
                            }
                        }

                        return smallestBitMap.BitMap;
                    }
                    else
                    {
                        return BitMaps[0].BitMap;
                    }
                }
                else
                {
                    throw new Exception("Keine Bilder in Liste vorhanden");
                }
            }

            public int Count
            {
                get { return BitMaps.Count; }
            }
            #endregion
        }

        #region Konstruktoren
        public BitMapList(string name)
        {
            this.name = name;
            BitMaps = new Dictionary<string, ZoomBitMapList>();
        }

        public BitMapList(string name, Dictionary<string, ZoomBitMapList> images)
        {
            this.name = name;
            // The caller's dictionary is stored by reference, so later changes to it show through
            // BitMaps.
            BitMaps = images;
        }
        #endregion
        public Image GetBitMap(string state, SizeF size)
        {
            return BitMaps[state].GetBitMap(size);
        }

        public int Count
        {
            get { return BitMaps.Count; }
        }
    }
}
