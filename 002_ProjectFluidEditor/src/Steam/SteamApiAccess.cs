/*
 * Wraps the Steamworks API for the editor: it opens and closes the Steam connection and creates
 * and uploads workshop items. TryConnect runs Steam's startup checks in order and, only if all
 * pass, records the user's account id and persona name and sets ConnectedToApi. The two workshop
 * methods do not check ConnectedToApi themselves. Each one turns Steam's asynchronous call results
 * into a blocking call: a CallResult closure writes a local variable, and a loop pumps
 * SteamAPI.RunCallbacks until that variable changes or a stopwatch passes the timeout.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using QUARAREN;
using QUARAREN.GUI;
using Steamworks;

namespace ProjectFluidEditor.Steam
{
    public class SteamApiAccess
    {
        /// <summary>
        /// Becomes true only after Init and Packsize.Test both succeed; Disconnect sets it back to
        /// false.
        /// </summary>
        public bool ConnectedToApi { get; private set; }
        /// <summary>
        /// Holds the 32-bit account part of the user's SteamID as a decimal string. Like the
        /// persona name, it is set only on a successful connect and is not cleared by Disconnect.
        /// </summary>
        public string AccountId { get; private set; }
        public string AccountPersonaName { get; private set; }

        private readonly Logger logger;

        /// <summary>
        /// Item creation and update both use this fixed id, whatever app id SteamUtils reports
        /// after Init.
        /// </summary>
        private const uint GameAppId = 334830;

        public SteamApiAccess(Logger logger)
        {
            this.logger = logger;
        }

        public void TryConnect()
        {
            if (ConnectedToApi)
                logger.LogWarning(ToString(), "TryConnect", "Already connected");

            // Checked before Init so the log can tell "Steam not running" apart from an Init
            // failure.
            if (!SteamAPI.IsSteamRunning())
            {
                logger.LogWarning(ToString(), "TryConnect", "Failed to connect to STEAM API: Steam not running");
                return;
            }
            logger.LogInformation("SteamApiAccess.TryConnect Try Start init SteamAPI");
            if (!SteamAPI.Init())
            {
                logger.LogWarning(ToString(), "TryConnect", "Failed to connect to STEAM API");
                return;
            }
            logger.LogInformation("SteamApiAccess.TryConnect SteamAPI.Init() successful with AppID "+SteamUtils.GetAppID());

            // Verifies that the wrapper's struct packing matches the native library before any
            // Steam data structures are read.
            if (!Steamworks.Packsize.Test())
            {
                logger.LogWarning(ToString(), "TryConnect", "Failed testing STEAM API");
                return;
            }

            AccountId = SteamUser.GetSteamID().GetAccountID().ToString();
            AccountPersonaName = SteamFriends.GetPersonaName();
            ConnectedToApi = true;

            logger.LogInformation("SteamApiAccess.TryConnect successful with user " + AccountPersonaName + "(" + AccountId + ")");
        }

        public void Disconnect()
        {
            // Shutdown is called only for a session this class opened successfully.
            if (!ConnectedToApi)
            {
                logger.LogWarning(ToString(), "Disconnect", "Not connected");
                return;
            }
            SteamAPI.Shutdown();
            ConnectedToApi = false;
        }


        /// <summary>
        /// Returns the new item's id, or null if creation failed, needed the legal agreement, or
        /// did not answer within timeout milliseconds.
        /// </summary>
        public PublishedFileId_t? CreateWorkshopLevelpack(long timeout = 5000)
        {
            PublishedFileId_t? publishedFileId = null;
            var apiCall = SteamUGC.CreateItem(new AppId_t(GameAppId), EWorkshopFileType.k_EWorkshopFileTypeFirst);
            // The closure writes the captured local publishedFileId. It runs only inside
            // SteamAPI.RunCallbacks, which here is called on this same thread by the loop below.
            var createItemResultDel = new CallResult<CreateItemResult_t>.APIDispatchDelegate((param, bIOFailure) =>
            {
                if (!bIOFailure && param.m_eResult == EResult.k_EResultOK)
                {
                    // On this path the id stays null, so the wait below runs until the timeout and
                    // the method returns null.
                    if (param.m_bUserNeedsToAcceptWorkshopLegalAgreement)
                    {
                        MessageboxHelper.ShowEditorMessage("User Agreement not accepted", MessageBoxButtons.OK);
                        return;
                    }
                    publishedFileId = param.m_nPublishedFileId;
                    Console.WriteLine("handleCreateItem: " + param.m_bUserNeedsToAcceptWorkshopLegalAgreement);
                }
                else
                {
                    logger.LogError("SteamApiAccess", "CreateWorkshopLevelpack", "Failed to create workshop item: bIO failure " + bIOFailure + ", " + param.m_eResult);
                    MessageboxHelper.ShowEditorErrorMessage("Failed to create workshop item: " + param.m_eResult, MessageBoxButtons.OK);
                }
            });
            var createItemResultCallResult = CallResult<CreateItemResult_t>.Create(createItemResultDel);
            // Binds the pending API call to the handler; the handler cannot fire until this is set
            // and callbacks are pumped.
            createItemResultCallResult.Set(apiCall);

            //Wait for Steam Callback to run
            var sw = new Stopwatch();
            sw.Start();
            // Polls about every millisecond. With the default 5000, the caller waits at most about
            // 5 seconds before getting null.
            while (publishedFileId == null && sw.ElapsedMilliseconds < timeout)
            {
                Thread.Sleep(1);
                SteamAPI.RunCallbacks();
            }
            return publishedFileId;
        }

        /// <summary>
        /// Sets the item's metadata and content, submits the update, and shows a modal progress
        /// dialog until the upload ends. Returns true only if Steam confirmed the submit.
        /// </summary>
        public bool UpdateWorkshopLevelpack(PublishedFileId_t packId, string levelPackFolder, string title,
            string description, List<string> tags, string changeNote, string previewImagePath, long timeout = 20000)
        {

            // The handle only gathers changes; nothing reaches Steam until SubmitItemUpdate. Each
            // setter failure stops the method before submitting.
            UGCUpdateHandle_t updateHandle = SteamUGC.StartItemUpdate(new AppId_t(GameAppId), packId);

            if (!SteamUGC.SetItemTitle(updateHandle, title))
            {
                MessageboxHelper.ShowEditorErrorMessage("Steam workshop upload failure: SetItemTitle failed", MessageBoxButtons.OK);
                return false;
            }

            if (!SteamUGC.SetItemDescription(updateHandle, description))
            {
                MessageboxHelper.ShowEditorErrorMessage("Steam workshop upload failure: SetItemDescription failed", MessageBoxButtons.OK);
                return false;
            }

            if (!SteamUGC.SetItemTags(updateHandle, tags))
            {
                MessageboxHelper.ShowEditorErrorMessage("Steam workshop upload failure: SetItemTags failed", MessageBoxButtons.OK);
                return false;
            }

            if (!SteamUGC.SetItemContent(updateHandle, levelPackFolder))
            {
                MessageboxHelper.ShowEditorErrorMessage("Steam workshop upload failure: SetItemContent failed", MessageBoxButtons.OK);
                return false;
            }

            // The preview is optional; passing null keeps whatever preview the item already has.
            if (previewImagePath != null)
            {
                if (!SteamUGC.SetItemPreview(updateHandle, previewImagePath))
                {
                    MessageboxHelper.ShowEditorErrorMessage("Steam workshop upload failure: SetItemPreview failed", MessageBoxButtons.OK);
                    return false;
                }
            }

            // Written by the submit callback on the upload thread, written by the catch block, and
            // read after ShowDialog returns.
            bool submitSuccess = false;

            var apiCall = SteamUGC.SubmitItemUpdate(updateHandle, changeNote);
            var createItemResultDel = new CallResult<SubmitItemUpdateResult_t>.APIDispatchDelegate((param, bIOFailure) =>
            {
                if (!bIOFailure && param.m_eResult == EResult.k_EResultOK)
                {
                    if (param.m_bUserNeedsToAcceptWorkshopLegalAgreement)
                    {
                        MessageboxHelper.ShowEditorMessage("User Agreement not accepted", MessageBoxButtons.OK);
                        return;
                    }
                    submitSuccess = true;
                    Console.WriteLine("handleCreateItem: " + param.m_bUserNeedsToAcceptWorkshopLegalAgreement);
                }
                else
                {
                    logger.LogError("SteamApiAccess", "UpdateWorkshopLevelpack","Failed to upload item: bIO failure " + bIOFailure + ", " + param.m_eResult);
                    MessageboxHelper.ShowEditorErrorMessage("Failed to upload workshop item: " + param.m_eResult, MessageBoxButtons.OK);
                }
            });
            var createItemResultCallResult = CallResult<SubmitItemUpdateResult_t>.Create(createItemResultDel);
            createItemResultCallResult.Set(apiCall);

            //Wait for workshop upload to finish
            var progressForm = new ProgressForm("Entropy Rising Editor", "Uploading...", true);
            // Despite its name, this measures inactivity: the loop restarts it whenever the status
            // changes or more bytes have been processed.
            var timeoutSw = new Stopwatch();
            timeoutSw.Start();

            UInt64 lastProcessed = 0;
            // Starting at Invalid makes the first real status differ from it, so the dialog text
            // is set on the first poll.
            EItemUpdateStatus lastStatus = EItemUpdateStatus.k_EItemUpdateStatusInvalid;
            // A worker thread is needed because ShowDialog blocks the calling thread. The worker
            // pumps callbacks, updates the dialog, and closes it when done.
            new Thread(() =>
            {
                try
                {

                    // Example with timeout 20000: an upload that keeps reporting more processed
                    // bytes can run longer than 20 s, but 20 s with no new bytes and no status
                    // change ends the loop.
                    while (!submitSuccess && timeoutSw.ElapsedMilliseconds < timeout)
                    {
                        UInt64 processed;
                        UInt64 total;
                        var status = SteamUGC.GetItemUpdateProgress(updateHandle, out processed, out total);

                        if (status != lastStatus)
                        {
                            lastStatus = status;
                            switch (status)
                            {
                                case EItemUpdateStatus.k_EItemUpdateStatusUploadingContent:
                                    progressForm.UpdateText("Uploading Content");
                                    break;
                                case EItemUpdateStatus.k_EItemUpdateStatusUploadingPreviewFile:
                                    progressForm.UpdateText("Uploading Preview File");
                                    break;
                                case EItemUpdateStatus.k_EItemUpdateStatusPreparingContent:
                                    progressForm.UpdateText("Preparing");
                                    break;
                                case EItemUpdateStatus.k_EItemUpdateStatusPreparingConfig:
                                    progressForm.UpdateText("Preparing");
                                    break;
                                case EItemUpdateStatus.k_EItemUpdateStatusCommittingChanges:
                                    progressForm.UpdateText("Commiting");
                                    break;
                                default:
                                    progressForm.UpdateText("Uploading...");
                                    break;
                            }
                            // A status change counts as progress, so a long preparing phase does
                            // not trip the timeout.
                            timeoutSw.Restart();
                        }
                        // Only growth in processed bytes resets the timer; a repeated or lower
                        // value does not.
                        if (processed > lastProcessed)
                        {
                            lastProcessed = processed;
                            timeoutSw.Restart();
                        }
                        Thread.Sleep(10);
                        // The submit callback fires here on the worker thread, which is the point
                        // where submitSuccess can become true.
                        SteamAPI.RunCallbacks();
                    }
                }
                catch (Exception e)
                {
                    // Any exception during polling is treated as a failed upload.
                    submitSuccess = false;
                    MessageboxHelper.ShowEditorErrorMessage("Failed to upload workshop item. Exception: " + e.Message, MessageBoxButtons.OK);
                }
                finally
                {
                    // Runs on every exit path, so the blocked ShowDialog always returns.
                    progressForm.CloseInvoke();
                }
            }) { Name = "UploadThread"}.Start();

            // Blocks until the worker calls CloseInvoke, after which submitSuccess holds the final
            // result.
            progressForm.ShowDialog();

            return submitSuccess;
        }

    }
}
