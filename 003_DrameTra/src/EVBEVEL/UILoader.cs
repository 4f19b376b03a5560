/*
 * Shows loader windows over an owner window and removes them again. Each Open method gets or
 * reuses the loader through UIFormsHelper.OpenForm, disables the owner and takes away its border.
 * The matching Close method closes the loader and gives the owner back its state. The owner's
 * earlier WindowStyle is held in the single static field lastWs, shared by every loader kind. Each
 * Open therefore needs its Close before the next Open, because a second Open would record the
 * already borderless style.
 */
using DrameTra.Forms.Loaders;
using LorroNia;
using System;
using System.Windows;
using System.Windows.Threading;

namespace EVBEVEL
{
    public class UILoader
    {
        public static string loader_description = "Loading ...";
        public static double timeToShow = 0;

        public static void DoEvents()
        {
            var dispatcher = Application.Current != null ? Application.Current.Dispatcher : Dispatcher.FromThread(System.Threading.Thread.CurrentThread);

            // Invoke at Background priority waits until the dispatcher has run queued work of
            // higher priority, such as input and rendering; with no dispatcher on the thread
            // nothing happens.
            dispatcher?.Invoke(DispatcherPriority.Background, new Action(delegate { }));
        }

        private static WindowStyle lastWs = WindowStyle.SingleBorderWindow;

        public static void ResetWindowStyleToDefault()
        {
            lastWs = WindowStyle.SingleBorderWindow;
        }

        public static Loader OpenLoader(Window ownerWindow, string loaderDescription)
        {
            loader_description = loaderDescription;
            // OpenForm shows the loader modeless and may hand back one that is already open; a
            // null result makes the calls below throw to the caller.
            Loader response = UIFormsHelper.OpenForm("DrameTra.Forms.Loaders.Loader", ownerWindow, false, false);
            response.SetDescription(loader_description);
            response.SetDialogue(true);
            response.Show();

            ownerWindow.IsEnabled = false;
            ownerWindow.Focusable = false;
            lastWs = ownerWindow.WindowStyle;
            // WindowStyle.None removes the owner's title bar while the loader is up; CloseLoader
            // puts back the style saved in lastWs.
            ownerWindow.WindowStyle = WindowStyle.None;

            return response;
        }

        public static void CloseLoader(Window ownerWindow, Loader loader)
        {
            loader.SetDialogue(false);
            loader.Close();

            ownerWindow.IsEnabled = true;
            ownerWindow.Focusable = true;
            ownerWindow.WindowStyle = lastWs;
            ownerWindow.Focus();
        }

        public static VerifoneLoader OpenVerifoneLoader(Window ownerWindow, string loaderDescription)
        {
            loader_description = loaderDescription;
            VerifoneLoader response = UIFormsHelper.OpenForm("DrameTra.Forms.Loaders.VerifoneLoader", ownerWindow, false, false);
            response.SetDescription(loader_description);
            response.SetDialogue(true);
            response.Show();

            ownerWindow.IsEnabled = false;
            ownerWindow.Focusable = false;
            lastWs = ownerWindow.WindowStyle;
            ownerWindow.WindowStyle = WindowStyle.None;

            return response;
        }

        public static void CloseVerifoneLoader(Window ownerWindow, VerifoneLoader loader)
        {
            loader.SetDialogue(false);
            loader.Close();

            ownerWindow.IsEnabled = true;
            ownerWindow.Focusable = true;
            ownerWindow.WindowStyle = lastWs;
            ownerWindow.Focus();
        }

        public static DrameTra.Forms.Loaders.UsersSyncLoader.UsersSyncLoader OpenUserSyncLoader(Window ownerWindow)
        {
            DrameTra.Forms.Loaders.UsersSyncLoader.UsersSyncLoader response = UIFormsHelper.OpenForm("DrameTra.Forms.Loaders.UsersSyncLoader.UsersSyncLoader", ownerWindow, false, false);
            response.SetDialogue(true);
            // ShowDialog blocks, so this returns only after the loader has closed.
            response.ShowDialog();

            return response;
        }

        public static void CloseUserSyncLoader(Window ownerWindow, DrameTra.Forms.Loaders.UsersSyncLoader.UsersSyncLoader loader)
        {
            loader.SetDialogue(false);
            loader.Close();
        }

        public static DrameTra.Forms.Loaders.SyncNowLoader.SyncNowLoader OpenSyncNowLoader(Window ownerWindow)
        {
            // Shown once, as a dialog, so Sync Now cannot be pressed again while the sync runs.
            DrameTra.Forms.Loaders.SyncNowLoader.SyncNowLoader response = new DrameTra.Forms.Loaders.SyncNowLoader.SyncNowLoader { Owner = ownerWindow };
            response.SetDialogue(true);
            response.ShowDialog();

            return response;
        }

        public static void CloseSyncNowLoader(Window ownerWindow, DrameTra.Forms.Loaders.SyncNowLoader.SyncNowLoader loader)
        {
            loader.SetDialogue(false);
            loader.Close();
        }

        /// <summary>
        /// Gives the owner back what an Open method took, without closing a loader or setting
        /// focus.
        /// </summary>
        public static void EnableOwner(Window ownerWindow)
        {
            ownerWindow.IsEnabled = true;
            ownerWindow.Focusable = true;
            ownerWindow.WindowStyle = lastWs;
        }
    }
}
