/*
 * Lists the Steam Workshop items the user subscribes to, logs each item's state, and gathers the
 * install folders of items that are installed and up to date into InstalledUgcFolders.
 * InstalledUgcFolders is null until the first call and is replaced with a new list on every call.
 * For each item it also requests UGC details through an async call result whose handler prints the
 * title. SteamAPI.RunCallbacks is pumped once right afterwards, so a title prints only if its
 * result has already arrived.
 */
using System;
using System.Collections.Generic;
using Steamworks;

namespace ProjectFluid_PCClient
{
    public class SteamWorkshopAccess
    {
        public static List<String> InstalledUgcFolders { get; private set; }

        public static void DownloadSubscribedContents()
        {
            uint numSubscribedItems = SteamUGC.GetNumSubscribedItems();
            // The array is sized to the count just read, then filled by GetSubscribedItems.
            PublishedFileId_t[] allUserSubscrItems = new PublishedFileId_t[numSubscribedItems];
            SteamUGC.GetSubscribedItems(allUserSubscrItems, numSubscribedItems);
            Console.WriteLine("SteamWorkshop Subscriptions: " + numSubscribedItems);

            InstalledUgcFolders = new List<string>();

            for (uint i = 0;
                 i < numSubscribedItems;
                 i++)
            {
                var subItem = allUserSubscrItems[i];
                bool bFromCache = true;

                // The second argument is the maximum age in seconds of cached details Steam may
                // return; 1,000,000 s is about 11.6 days.
                SteamAPICall_t hSteamApiCall =
                    SteamUGC.RequestUGCDetails(subItem, 1000000);

                // A new CallResult is made for every item. Its handler captures the loop-local
                // subItem, so each title is logged against its own id.
                CallResult<SteamUGCRequestUGCDetailsResult_t> m_SteamCallResultUGCDetails =
                    CallResult<SteamUGCRequestUGCDetailsResult_t>.Create((param, bIOFailure) => 
                        {
                            if (!bIOFailure)
                            {
                                Console.WriteLine("Title of " + subItem.m_PublishedFileId + ": " + param.m_details.m_rgchTitle);
                            }
                            else
                            {
                                Console.WriteLine("Failure when reading item details");
                            }
                        });

                m_SteamCallResultUGCDetails.Set(hSteamApiCall, null);
                // One pump per item; results that arrive later are not handled by this loop.
                SteamAPI.RunCallbacks();

                uint unItemState = SteamUGC.GetItemState(subItem);
                // GetItemState returns a bit mask. Installed without NeedsUpdate adds the folder.
                // Installed with NeedsUpdate is only logged; for example, Installed|NeedsUpdate is
                // left out of the list.
                if ((unItemState & ((uint)EItemState.k_EItemStateInstalled)) != 0)
                {

                    if ((unItemState & (uint)EItemState.k_EItemStateNeedsUpdate) != 0)
                    {
                        Console.WriteLine("Subscribed Item installed but needs update: " + allUserSubscrItems[i].m_PublishedFileId);
                    }
                    else
                    {
                        Console.WriteLine("Subscribed Item installed: " + allUserSubscrItems[i].m_PublishedFileId);

                        { //Print more installation details
                            ulong punSizeOnDisk;
                            string pchFolder;
                            // Maximum length passed to Steam for the returned folder path.
                            const uint cchFolderSize = 1024;
                            uint punTimeStamp;
                            bool bSuccess = SteamUGC.GetItemInstallInfo(allUserSubscrItems[i], out punSizeOnDisk, out pchFolder, cchFolderSize, out punTimeStamp);
                            if (bSuccess)
                            {
                                Console.WriteLine("Installation infos for " + allUserSubscrItems[i].m_PublishedFileId +": " + 
                                        "Size="+ punSizeOnDisk + 
                                        " Folder="+ pchFolder +
                                        " Timestamp="+ punTimeStamp);
                                 // Added only when GetItemInstallInfo succeeds; failed lookups are
                                 // logged and left out.
                                 InstalledUgcFolders.Add(pchFolder);
                            }
                            else
                            {
                                Console.WriteLine("Failed to get installation details for " + allUserSubscrItems[i].m_PublishedFileId);
                            }
                        }
                    }
                }
                else
                {
                    Console.WriteLine("Subscribed Item not installed: " + allUserSubscrItems[i].m_PublishedFileId);
                }
            }
        }
    }
}
