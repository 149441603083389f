// Stand-in for Steam (Steamworks.NET): workshop items. The "installed workshop items" are the
// subfolders of one local folder, each named by its item id. Creating an item and submitting an
// update copies the content folder there under a new id. Answers nothing while Steam has not been
// initialised as owned.
using System;
using System.Collections.Generic;
using System.IO;

namespace Steamworks
{
    public static class SteamUGC
    {
        /// <summary>
        /// The folder that holds the installed workshop items (default: "SteamWorkshop" beside the
        /// running program).
        /// </summary>
        public static string StandInWorkshopFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SteamWorkshop");

        private static ulong lastItemId = 0;
        private static readonly Dictionary<ulong, PublishedFileId_t> updates = new Dictionary<ulong, PublishedFileId_t>();
        private static readonly Dictionary<ulong, string> updateContents = new Dictionary<ulong, string>();

        private static List<PublishedFileId_t> InstalledItems()
        {
            List<PublishedFileId_t> items = new List<PublishedFileId_t>();
            if (SteamAPI.Initialized && Directory.Exists(StandInWorkshopFolder))
            {
                foreach (string dir in Directory.GetDirectories(StandInWorkshopFolder))
                {
                    ulong id;
                    if (ulong.TryParse(Path.GetFileName(dir), out id))
                        items.Add(new PublishedFileId_t(id));
                }
            }
            return items;
        }

        private static string ItemFolder(PublishedFileId_t item)
        {
            return Path.Combine(StandInWorkshopFolder, item.m_PublishedFileId.ToString());
        }

        public static uint GetNumSubscribedItems()
        {
            return (uint)InstalledItems().Count;
        }

        public static uint GetSubscribedItems(PublishedFileId_t[] pvecPublishedFileID, uint cMaxEntries)
        {
            List<PublishedFileId_t> items = InstalledItems();
            uint count = Math.Min(cMaxEntries, (uint)items.Count);
            items.CopyTo(0, pvecPublishedFileID, 0, (int)count);
            return count;
        }

        /// <summary>
        /// Unlike Steam, this answers even before initialisation and gives the item id as the
        /// title, leaving the other details at their defaults; the result reaches a CallResult at
        /// the next SteamAPI.RunCallbacks.
        /// </summary>
        public static SteamAPICall_t RequestUGCDetails(PublishedFileId_t nPublishedFileID, uint unMaxAgeSeconds)
        {
            SteamUGCRequestUGCDetailsResult_t result = new SteamUGCRequestUGCDetailsResult_t();
            result.m_details.m_nPublishedFileId = nPublishedFileID;
            result.m_details.m_eResult = Directory.Exists(ItemFolder(nPublishedFileID)) ? EResult.k_EResultOK : EResult.k_EResultFileNotFound;
            result.m_details.m_rgchTitle = nPublishedFileID.ToString();
            return SteamAPI.Complete(result);
        }

        public static uint GetItemState(PublishedFileId_t nPublishedFileID)
        {
            if (!SteamAPI.Initialized || !Directory.Exists(ItemFolder(nPublishedFileID)))
                return (uint)EItemState.k_EItemStateNone;
            return (uint)(EItemState.k_EItemStateSubscribed | EItemState.k_EItemStateInstalled);
        }

        public static bool GetItemInstallInfo(PublishedFileId_t nPublishedFileID, out ulong punSizeOnDisk, out string pchFolder, uint cchFolderSize, out uint punTimeStamp)
        {
            punSizeOnDisk = 0;
            pchFolder = null;
            punTimeStamp = 0;
            DirectoryInfo folder = new DirectoryInfo(ItemFolder(nPublishedFileID));
            if (!SteamAPI.Initialized || !folder.Exists)
                return false;
            foreach (FileInfo file in folder.GetFiles("*", SearchOption.AllDirectories))
                punSizeOnDisk += (ulong)file.Length;
            pchFolder = folder.FullName;
            punTimeStamp = (uint)(folder.LastWriteTimeUtc - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
            return true;
        }

        /// <summary>
        /// No folder is made here, so the new item counts as installed only after an update for it
        /// is submitted, whereas Steam creates the item itself.
        /// </summary>
        public static SteamAPICall_t CreateItem(AppId_t nConsumerAppId, EWorkshopFileType eFileType)
        {
            CreateItemResult_t result = new CreateItemResult_t();
            if (SteamAPI.Initialized)
            {
                foreach (PublishedFileId_t item in InstalledItems())
                    lastItemId = Math.Max(lastItemId, item.m_PublishedFileId);
                lastItemId++;
                result.m_nPublishedFileId = new PublishedFileId_t(lastItemId);
                result.m_eResult = EResult.k_EResultOK;
            }
            else
            {
                result.m_eResult = EResult.k_EResultFail;
            }
            return SteamAPI.Complete(result);
        }

        public static UGCUpdateHandle_t StartItemUpdate(AppId_t nConsumerAppId, PublishedFileId_t nPublishedFileID)
        {
            lock (updates)
            {
                ulong handle = (ulong)updates.Count + 1;
                updates[handle] = nPublishedFileID;
                return new UGCUpdateHandle_t(handle);
            }
        }

        /// <summary>
        /// This setter and the next three check only the handle and drop the value, which Steam
        /// would upload with the item.
        /// </summary>
        public static bool SetItemTitle(UGCUpdateHandle_t handle, string pchTitle)
        {
            return SteamAPI.Initialized && updates.ContainsKey(handle.m_UGCUpdateHandle);
        }

        public static bool SetItemDescription(UGCUpdateHandle_t handle, string pchDescription)
        {
            return SteamAPI.Initialized && updates.ContainsKey(handle.m_UGCUpdateHandle);
        }

        public static bool SetItemTags(UGCUpdateHandle_t updateHandle, IList<string> pTags)
        {
            return SteamAPI.Initialized && updates.ContainsKey(updateHandle.m_UGCUpdateHandle);
        }

        public static bool SetItemPreview(UGCUpdateHandle_t handle, string pszPreviewFile)
        {
            return SteamAPI.Initialized && updates.ContainsKey(handle.m_UGCUpdateHandle);
        }

        public static bool SetItemContent(UGCUpdateHandle_t handle, string pszContentFolder)
        {
            if (!SteamAPI.Initialized || !updates.ContainsKey(handle.m_UGCUpdateHandle))
                return false;
            updateContents[handle.m_UGCUpdateHandle] = pszContentFolder;
            return true;
        }

        /// <summary>
        /// Copies the content folder into the workshop folder under the item's id, replacing what
        /// was there, then completes the call with OK.
        /// </summary>
        public static SteamAPICall_t SubmitItemUpdate(UGCUpdateHandle_t handle, string pchChangeNote)
        {
            SubmitItemUpdateResult_t result = new SubmitItemUpdateResult_t();
            string content;
            if (!SteamAPI.Initialized || !updateContents.TryGetValue(handle.m_UGCUpdateHandle, out content) || !Directory.Exists(content))
            {
                result.m_eResult = EResult.k_EResultFail;
                return SteamAPI.Complete(result);
            }
            string target = ItemFolder(updates[handle.m_UGCUpdateHandle]);
            if (Directory.Exists(target))
                Directory.Delete(target, true);
            CopyFolder(new DirectoryInfo(content), target);
            result.m_eResult = EResult.k_EResultOK;
            return SteamAPI.Complete(result);
        }

        /// <summary>
        /// Always reports Invalid and zero bytes, because SubmitItemUpdate has already finished its
        /// copy; Steam reports the upload stages here.
        /// </summary>
        public static EItemUpdateStatus GetItemUpdateProgress(UGCUpdateHandle_t handle, out ulong punBytesProcessed, out ulong punBytesTotal)
        {
            punBytesProcessed = 0;
            punBytesTotal = 0;
            return EItemUpdateStatus.k_EItemUpdateStatusInvalid;
        }

        private static void CopyFolder(DirectoryInfo source, string target)
        {
            Directory.CreateDirectory(target);
            foreach (FileInfo file in source.GetFiles())
                file.CopyTo(Path.Combine(target, file.Name));
            foreach (DirectoryInfo dir in source.GetDirectories())
                CopyFolder(dir, Path.Combine(target, dir.Name));
        }
    }
}
