/*
 * These tests cover the main window's language switching, its help document menu, the About
 * dialog, update checks and downloads against a local HTTP listener, and the handling of unhandled
 * exceptions. Each test runs inside RunWithMainWindow, which starts a window with an empty player
 * list and switches back to the original language before stopping it. Dialogs are handled by
 * TestSupport.WhenShown callbacks that read controls and set DialogResult. Files created under the
 * startup folder or the temp folder are removed or restored in finally blocks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Nova.Diagnostics;
using Nova.Pluto.PlutoManager.Common;
using Nova.Updater;
using Nova.Windows.Forms;
using Xunit;

namespace PlutoManager.Tests
{
    /// <summary>UI language, help documents, About, check for updates and unhandled errors.</summary>
    public class SharedLibraryTests
    {
        [Fact]
        public void ALanguageWithoutFilesKeepsTheWindowTexts()
        {
            RunWithMainWindow(form =>
            {
                // Switching to zh-CN first makes the kept texts distinguishable from the default
                // language.
                TestSupport.Call(form, "OnLanguageItemClick", LangItem(form, "zh-CN"), EventArgs.Empty);
                // A language without files keeps the texts; the previous messages are not kept.
                TestSupport.Call(form, "UpdateLanguage", "xx");
                // The menu still shows the zh-CN text read from that language's file.
                Assert.Equal(LangText("zh-CN", "ToolStripMenuItem_Config"), Item(form, "ToolStripMenuItem_Config").Text);
                Assert.Empty(TestSupport.Get<Hashtable>(typeof(FormMain), "LangHashTable"));
                // No help documents exist for the unknown culture, so the document menu is hidden.
                Assert.False(Item(form, "ToolStripMenuItem_Doctument").Available);
            });
        }

        [Fact]
        public void HelpDocumentsAppearInTheHelpMenuAndOpen()
        {
            // Help documents are listed from Help under the startup folder, in the subfolder named
            // after the culture.
            string dir = Directory.CreateDirectory(Path.Combine(Application.StartupPath, "Help", "en")).FullName;
            string marker = Path.Combine(Path.GetTempPath(), "help-" + Guid.NewGuid().ToString("N"));
            // A random name keeps the file from matching any real document.
            string doc = Path.Combine(dir, "Guide-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".sh");
            // When run, the script creates the marker file, which is the evidence that the
            // document was opened.
            File.WriteAllText(doc, "#!/bin/sh\necho opened > '" + marker + "'\n");
            // The script is made executable so that starting it runs it; this needs a chmod
            // command on the host.
            Process.Start("chmod", "+x \"" + doc + "\"").WaitForExit();
            try
            {
                RunWithMainWindow(form =>
                {
                    TestSupport.Call(form, "OnLanguageItemClick", LangItem(form, "en"), EventArgs.Empty);
                    ToolStripMenuItem docs = Item(form, "ToolStripMenuItem_Doctument");
                    Assert.True(docs.Available);
                    // The menu entry's text is the document's file name.
                    ToolStripItem entry = docs.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == Path.GetFileName(doc));
                    TestSupport.Call(form, "OnHelpDoctumentItemClick", entry, EventArgs.Empty);
                    TestSupport.WaitUntil(() => File.Exists(marker));
                    // The started process is tracked in the window's process list.
                    Assert.Single(TestSupport.Get<List<Process>>(form, "_myStartProcessList"));
                });
            }
            finally
            {
                File.Delete(doc);
                File.Delete(marker);
            }
        }

        [Fact]
        public void AboutShowsTheCopyRightFileOrTheDefaults()
        {
            string resource = Path.Combine(Application.StartupPath, "Resource");
            string copyRight = Path.Combine(resource, "CopyRight.xml");
            string saved = File.Exists(copyRight) ? File.ReadAllText(copyRight) : null;
            string picture = Path.Combine(Path.GetTempPath(), "about-" + Guid.NewGuid().ToString("N") + ".png");
            string oldPicture = TestSupport.Get<string>(typeof(FormMain), "AboutImage_Path");
            File.Delete(copyRight);
            try
            {
                RunWithMainWindow(form =>
                {
                    // The picture path points to a file that does not exist yet, so the first
                    // About dialog shows no image.
                    TestSupport.Set(typeof(FormMain), "AboutImage_Path", picture);
                    // Without the file, the dialog shows built-in texts with an empty product name
                    // and no picture.
                    Assert.Equal(new[] { "", "TalreRex Tech", "www.led-vendor.example", "CopyRight (C) TalreRex 2012", "False" }, ShowAbout(form));

                    Directory.CreateDirectory(resource);
                    // The product name shown is taken from Software, not Title, as the expected
                    // values below show.
                    File.WriteAllText(copyRight, "<CopyRight><CopyRightInfo><Title>PM Title</Title><Company>Example Co</Company>"
                        + "<CopyRightText>(C) Example 2024</CopyRightText><URL>www.example.org</URL><Folder>NovaPluto</Folder>"
                        + "<Update>true</Update><Software>PM Software</Software></CopyRightInfo></CopyRight>");
                    using (Bitmap bitmap = new Bitmap(4, 4))
                    {
                        bitmap.Save(picture, ImageFormat.Png);
                    }
                    // LoadProductInfo reads the file again; the About dialog alone does not.
                    TestSupport.Call(form, "LoadProductInfo");
                    Assert.Equal(new[] { "PM Software", "Example Co", "www.example.org", "(C) Example 2024", "True" }, ShowAbout(form));
                });
            }
            finally
            {
                // The static picture path is shared by every window in the process, so it is
                // restored here.
                TestSupport.Set(typeof(FormMain), "AboutImage_Path", oldPicture);
                File.Delete(picture);
                File.Delete(copyRight);
                if (saved != null)
                {
                    File.WriteAllText(copyRight, saved);
                }
            }
        }

        [Fact]
        public void CheckForUpdatesFindsAndDownloadsTheNewerVersion()
        {
            // With 5000 bytes, the file is sent as two halves of 2500.
            byte[] setup = Encoding.ASCII.GetBytes(new string('x', 5000));
            // The version text is the version line followed by the file name to download, with no
            // delay between halves.
            using (new UpdateServer("999.0.0.0\nPlutoManager-999.zip", setup, 0))
            {
                RunWithMainWindow(form =>
                {
                    // The Download click happens after the first check has answered.
                    Assert.Contains("999.0.0.0", CheckOnce(form, f => ((Button)f.Controls["button_Download"]).PerformClick()));
                    string saved = Path.Combine(Frm_ProgramUpdate.DownLoadSaveFolder, "PlutoManager-999.zip");
                    Assert.Equal(setup, File.ReadAllBytes(saved));
                    File.Delete(saved);
                    // Once the dialog has closed, the window's reference to it is cleared.
                    Assert.Null(TestSupport.Get<Frm_ProgramUpdate>(form, "_softwareUpdateFrm"));
                });
            }
        }

        [Fact]
        public void NoNewerVersionNoServerOrACancelGiveNoDownload()
        {
            RunWithMainWindow(form =>
            {
                // The program's own version with its missing parts written as 0 is not newer.
                Version own = Version.Parse(Application.ProductVersion.Split('+', '-')[0]);
                string current;
                // A three-part version gets ".0" appended, because Revision is -1 when absent. For
                // example, 1.2.3 is served as 1.2.3.0.
                using (new UpdateServer(own + (own.Revision < 0 ? ".0" : "") + "\nold.zip", new byte[1], 0))
                {
                    current = CheckOnce(form, null);
                }
                // The server is disposed by now, so this check finds no server.
                string unreachable = CheckOnce(form, null);
                Assert.EndsWith("|False", current);
                Assert.EndsWith("|False", unreachable);
                // Neither check offers a download, but their status texts differ.
                Assert.NotEqual(current, unreachable);

                // The main window losing its server settings cancels a download under way.
                using (new UpdateServer("999.0.0.0\nslow.zip", new byte[100000], 10000))
                {
                    CheckOnce(form, f =>
                    {
                        ((Button)f.Controls["button_Download"]).PerformClick();
                        TestSupport.Call(form, "SetControlEnableAndVisible", false);
                    });
                    // The window's controls are switched back on for the rest of the test.
                    TestSupport.Call(form, "SetControlEnableAndVisible", true);
                }
                Assert.False(File.Exists(Path.Combine(Frm_ProgramUpdate.DownLoadSaveFolder, "slow.zip")));
            });
        }

        [Fact]
        public void UnhandledErrorsOfBothThreadsAreLoggedAndShown()
        {
            // Earlier main windows of this process stay subscribed: start from a clean list.
            TestSupport.Set(typeof(ExceptionHandle), "UIExceptionEvent", null);
            TestSupport.Set(typeof(ExceptionHandle), "NonUIExceptionEvent", null);
            ExceptionHandle.InitializeUIThreadExceptionHandler();
            RunWithMainWindow(form =>
            {
                // The log file is named after today's date in yy-MM-dd form.
                string log = ConstInfo.MYDOCUMENT_PATH + @"\ErrorLog\PlutoManager\" + DateTime.Now.ToString("yy-MM-dd") + ".log";
                string uiMark = "ui-" + Guid.NewGuid().ToString("N");
                PaintEventHandler fail = null;
                // The handler unsubscribes before throwing, so only the first paint fails.
                fail = (s, e) => { form.Paint -= fail; throw new InvalidOperationException(uiMark); };
                form.Paint += fail;
                string[] notice = AnswerNotice();
                // Invalidate schedules a paint on the UI thread, where the exception is raised.
                form.Invalidate();
                TestSupport.WaitUntil(() => notice[0] != null);
                Assert.Contains(uiMark, notice[0]);
                // A UI-thread error offers Quit.
                Assert.Equal("True", notice[1]);
                Assert.Contains(uiMark, File.ReadAllText(log));

                // The runtime calls the hook on the failing thread; the notice opens on the UI thread.
                string otherMark = "other-" + Guid.NewGuid().ToString("N");
                notice = AnswerNotice();
                // The hook is called directly on a worker thread with IsTerminating false, the way
                // the runtime would call it for that thread.
                Thread worker = new Thread(() => TestSupport.Call(typeof(ExceptionHandle), "OnUnhandledException", null,
                                                                  new UnhandledExceptionEventArgs(new Exception(otherMark), false)));
                worker.Start();
                TestSupport.WaitUntil(() => notice[0] != null && !worker.IsAlive);
                Assert.Contains(otherMark, notice[0]);
                // An error from the other thread does not offer Quit.
                Assert.Equal("False", notice[1]);
                Assert.Contains(otherMark, File.ReadAllText(log));
            });
        }

        private static void RunWithMainWindow(Action<FormMain> job)
        {
            // An empty player list keeps players from other tests out of this window.
            TestSupport.WritePlayers();
            FormMain form = TestSupport.StartMainWindow();
            // The current language is remembered so it can be restored even when the job fails.
            string language = TestSupport.Get<string>(form, "_curLangKey");
            try
            {
                job(form);
            }
            finally
            {
                TestSupport.Call(form, "OnLanguageItemClick", LangItem(form, language), EventArgs.Empty);
                TestSupport.StopMainWindow(form);
            }
        }

        private static ToolStripMenuItem Item(FormMain form, string field) => TestSupport.Get<ToolStripMenuItem>(form, field);

        /// <summary>
        /// Language menu items carry their culture name in Tag.
        /// </summary>
        private static ToolStripMenuItem LangItem(FormMain form, string culture) =>
            Item(form, "ToolStripMenuItem_Lang").DropDownItems.Cast<ToolStripMenuItem>().First(i => (string)i.Tag == culture);

        /// <summary>
        /// The expected text is read from the culture's PlutoManager.xml: the Item with this key
        /// under the element named FormMain.
        /// </summary>
        private static string LangText(string culture, string key) =>
            XDocument.Load(Path.Combine(Application.StartupPath, "Language", culture, "PlutoManager.xml")).Descendants("Item")
                     .First(i => (string)i.Attribute("key") == key && (string)i.Parent.Attribute("name") == "FormMain").Attribute("text").Value;

        private static string[] ShowAbout(FormMain form)
        {
            string[] shown = null;
            TestSupport.WhenShown(f => f is AboutDialog, f =>
            {
                shown = new[] { "label_ProductName", "label_CompanyName", "label_CompanyURL", "label_CopyRight" }.Select(n => f.Controls[n].Text)
                    .Concat(new[] { (((PictureBox)f.Controls["pictureBox_About"]).Image != null).ToString() }).ToArray();
                f.DialogResult = DialogResult.OK;
            });
            TestSupport.Call(form, "ToolStripMenuItem_About_Click_1", null, EventArgs.Empty);
            return shown;
        }

        /// <summary>Checks for updates; once answered runs act, then closes when idle. Returns answer|offered.</summary>
        private static string CheckOnce(FormMain form, Action<Form> act)
        {
            string answer = null;
            bool offered = false;
            // The dialog counts as idle once the Check button is enabled and the status label has
            // text, meaning a check has finished.
            Func<Form, bool> idle = f => f is Frm_ProgramUpdate && f.Controls["button_Check"].Enabled && f.Controls["label_Status"].Text != "";
            TestSupport.WhenShown(idle, f =>
            {
                answer = f.Controls["label_Status"].Text;
                act?.Invoke(f);
                // After act runs, the same dialog is waited on again until idle, and only then is
                // the Download state read and the dialog closed.
                TestSupport.WhenShown(g => g == f && idle(g), g =>
                {
                    offered = g.Controls["button_Download"].Enabled;
                    g.DialogResult = DialogResult.Cancel;
                });
            });
            TestSupport.Call(form, "ToolStripMenuItem_CheckUpdate_Click", null, EventArgs.Empty);
            // For example, "status text|False" means no download was offered.
            return answer + "|" + offered;
        }

        /// <summary>Answers the next error notice with Continue: [0] its text, [1] whether Quit is offered.</summary>
        private static string[] AnswerNotice()
        {
            string[] notice = new string[2];
            TestSupport.WhenShown(f => f is Form_ErrorNotice, f =>
            {
                // [1] is set before [0] because the tests wait on [0], so [1] is already filled
                // when the wait ends.
                notice[1] = f.Controls["button_Quit"].Visible.ToString();
                notice[0] = f.Controls["textBox_Message"].Text;
                f.DialogResult = DialogResult.OK;
            });
            return notice;
        }

        /// <summary>Serves version.txt and a file (in two halves, delayMs apart) at App.config's serverAddr.</summary>
        private sealed class UpdateServer : IDisposable
        {
            private readonly HttpListener _listener = new HttpListener();

            public UpdateServer(string versionText, byte[] file, int delayMs)
            {
                // The prefix comes from App.config with exactly one trailing slash, since
                // HttpListener prefixes must end in '/'.
                _listener.Prefixes.Add(ConfigurationManager.AppSettings["serverAddr"].TrimEnd('/') + "/");
                _listener.Start();
                new Thread(() =>
                {
                    try
                    {
                        while (true)
                        {
                            HttpListenerContext context = _listener.GetContext();
                            // Any path ending in /version.txt gets the version text, and every
                            // other path gets the file.
                            bool isVersion = context.Request.Url.AbsolutePath.EndsWith("/version.txt");
                            byte[] body = isVersion ? Encoding.UTF8.GetBytes(versionText) : file;
                            context.Response.ContentLength64 = body.Length;
                            // The first half is flushed before the pause, so a client sees a
                            // download in progress. For example, 100000 bytes are sent as 50000,
                            // then a 10 s pause, then 50000.
                            context.Response.OutputStream.Write(body, 0, body.Length / 2);
                            context.Response.OutputStream.Flush();
                            Thread.Sleep(isVersion ? 0 : delayMs);
                            context.Response.OutputStream.Write(body, body.Length / 2, body.Length - body.Length / 2);
                            context.Response.Close();
                        }
                    }
                    catch (Exception)
                    {
                        // The listener was stopped.
                    }
                }) { IsBackground = true }.Start();
            }

            public void Dispose()
            {
                // Closing the listener makes GetContext throw, which ends the serving thread.
                _listener.Close();
            }
        }
    }
}
