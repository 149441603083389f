/*
 * Groups images from a folder into a two-level lookup: an item name maps to a BitMapList, whose
 * own dictionary maps a state name to a list of images. The directory constructor derives item and
 * state from each image file's name and appends the loaded image under them, creating the inner
 * entries the first time they are needed. Lookups hand a state and a target size on to
 * BitMapList.GetBitMap. Being a struct, copies share one dictionary, but SetImages on one copy
 * rebinds only that copy.
 */
using System;
using System.Collections.Generic;
using QUARAREN.IO;

namespace QUARAREN.GUI
{
    public struct BitMapManager
    {
        #region Constructor

        /// <summary>
        /// Uses the given dictionary itself, so later Add and Remove calls change it for its owner
        /// too.
        /// </summary>
        public BitMapManager(Dictionary<String, BitMapList> images) 
        {
            bitMaps = images;
        }

        public BitMapManager(String directoryPath) 
        {        
            bitMaps = new Dictionary<String, BitMapList>();            
            // Only files directly in the folder are read, not subfolders; Directory.GetFiles
            // decides the order in which images join each state's list.
            String[] paths = System.IO.Directory.GetFiles(directoryPath);
            foreach (String path in paths)
            {
                String fileName = System.IO.Path.GetFileName(path);
                #region merge File name to item and state

                String extension = FileHelper.ExtractFileExtension(fileName);
                // Any other extension is skipped; the comparison is exact, so the helper's result
                // must match these lowercase strings.
                if (extension == "bmp" || extension == "gif" || extension == "jpg" || extension == "jpeg" || extension == "png")
                {
                    String item = "";
                    String state = "";
                    // Image.FromFile keeps the file open for as long as the image is alive.
                    System.Drawing.Image img = System.Drawing.Image.FromFile(path);
                    int i;
                    // The item is the text before the first underscore, "door" in
                    // "door_Open_1.png"; with no underscore the loop ends at fileName.Length and
                    // item stays empty.
                    for(i = 0; i < fileName.Length; i++)
                    {
                        if (fileName[i] == '_')
                        {
                            item = fileName.Substring(0, i);
                            break;
                        }
                    }

                    // The state is the text between the first and second underscore, "Open" above;
                    // with fewer than two underscores it stays empty, and with none start lies
                    // past the end so this loop does not run.
                    int start = i + 1;
                    for(i = start; i < fileName.Length; i++)
                    {
                        if (fileName[i] == '_')
                        {
                            state = fileName.Substring(start, i - start);
                            break;
                        }
                    }
                #endregion
                    BitMapList itemBitMaps;
                    // For a known item, the image joins its state's list, or a new state entry
                    // holding just this image is added.
                    if(bitMaps.TryGetValue(item, out itemBitMaps)) {
                        BitMapList.ZoomBitMapList zoomBitMap;
                        if(itemBitMaps.BitMaps.TryGetValue(state, out zoomBitMap)) {
                            // zoomBitMap gefunden
                            zoomBitMap.BitMaps.Add(new BitMapList.ZoomBitMapList.ZoomBitMap(img));
                        } else {                            
                            // kein zoomBitMap gefunden --> erstellen
                            zoomBitMap = new BitMapList.ZoomBitMapList();
                            zoomBitMap.BitMaps = new List<BitMapList.ZoomBitMapList.ZoomBitMap>();
                            zoomBitMap.BitMaps.Add(new BitMapList.ZoomBitMapList.ZoomBitMap(img));
                            itemBitMaps.BitMaps.Add(state, zoomBitMap);
                        }

                    } else {
                        // itemBitMaps nicht gefunden
                        #region Erstelle leere ZoomBitMap, wenn kein BitMapListenItem gefunden wurde(neuer Status kommt hinzu)
                        BitMapList.ZoomBitMapList zoomBitMap;
                        // For an unknown item, a new BitMapList gets one state entry with this
                        // image before being stored under the item name.
                        zoomBitMap = new BitMapList.ZoomBitMapList();
                        zoomBitMap.BitMaps = new List<BitMapList.ZoomBitMapList.ZoomBitMap>();
                        zoomBitMap.BitMaps.Add(new BitMapList.ZoomBitMapList.ZoomBitMap(img));

                        // kein itemBitMaps gefunden --> erstellen und zoomBitMap hinzufügen
                        itemBitMaps = new BitMapList(item);
                        itemBitMaps.BitMaps.Add(state, zoomBitMap);
                        bitMaps.Add(item, itemBitMaps);
                        #endregion
                    }
                }
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Rebinds only this struct copy's field; other copies keep the previous dictionary.
        /// </summary>
        public void SetImages(Dictionary<String, BitMapList> images) 
        {
            bitMaps = images;
        }

        public void Add(String name, BitMapList bitMapList) 
        {
            // Dictionary.Add throws when the name is already present.
            bitMaps.Add(name, bitMapList);
        }

        public void Remove(String name) 
        {
            bitMaps.Remove(name);
        }

        public BitMapList GetBitMapList(String name) 
        {
            // An unknown name throws KeyNotFoundException; a manager made with the default struct
            // constructor has no dictionary and throws here.
            return bitMaps[name];
        }

        public System.Drawing.Image GetBitMap(String name, String state, System.Drawing.SizeF idealSize) 
        {
            return bitMaps[name].GetBitMap(state, idealSize);
        }
        #endregion
        
        #region Attributes

        Dictionary<String, BitMapList> bitMaps;

        #endregion

        #region properties

        public int Count
        {
            get { return bitMaps.Count; }
        }

        #endregion
    }
}
