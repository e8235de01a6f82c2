/*
 * Drives the running app's transfer features through its view models. Gdc and Store write
 * parameter-set files into the local folder, and ShowTransferPage reaches the transfer page
 * through the burger menu. Each test then checks upload, download, listing, deletion, mail,
 * offline opening or import from another app against files on disk, the simulated drive's values
 * or the console log. UI access goes through app.OnMain, and asynchronous results are awaited with
 * app.WaitUntil. All tests share one AppFixture, so Dispose returns to the connect page after each
 * test, and the file names and drive addresses differ from test to test.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Android.Content;
using DriveSimulator;
using SmartKeyPad.Droid;
using SmartKeyPad.Model;
using SmartKeyPad.PresentationLayer.View;
using SmartKeyPad.PresentationLayer.ViewModel;
using SmartKeyPad.Service;
using SmartKeyPad.UI;
using SmartKeyPad.ViewModel;
using Xamarin.Forms;
using Xunit;

namespace SmartKeyPad.Tests
{
    /// <summary>
    /// Jobs: transfer of parameter sets (.gdc files) (drive stand-ins on 127.0.0.30 - 127.0.0.31).
    /// </summary>
    [Collection("app")]
    public class TransferTests : IDisposable
    {
        /// <summary>
        /// The fixture is shared with the other classes of the "app" collection, so the app keeps
        /// its state between tests.
        /// </summary>
        private readonly AppFixture app;

        public TransferTests(AppFixture app)
        {
            this.app = app;
        }

        /// <summary>
        /// Leaves the app on the connect page, where the other tests expect it.
        /// </summary>
        public void Dispose()
        {
            // xUnit disposes the class instance after each test method, so this runs after every
            // test here.
            app.ShowConnectPage();
        }

        /// <summary>
        /// The app's folder of its own (local) or imported parameter sets.
        /// </summary>
        private string Folder(string name)
        {
            // The storage location is fetched through DependencyService on the UI thread, and name
            // picks the subfolder, such as "LanrovelSmartKeypad" or "Imported".
            return Path.Combine(app.OnMain(() => DependencyService.Get<IFileHandlerService>().GetScopedStorageLocation()), name);
        }

        /// <summary>
        /// A parameter-set file of an i500 demo drive (or of the description given) with the
        /// entries "INDEX;SUB;VALUE".
        /// </summary>
        private static string Gdc(string name, string pdbId, params string[] entries)
        {
            // Apart from the file name and the PDB id, every header field is fixed, and IdCount is
            // set to the number of entries.
            var text = new StringBuilder("VarHeader\n{\nVarFileName=" + name + ".gdc\nVarFileDate=01/31/2024 02:05:00 PM\nPdbName=i500demo.ldp\n"
                + "User=Single axis device\nVarVersion=1.1\nPDBId=" + pdbId + "\nName=i500 demo inverter\n}\n\nParamSet1\n{\nIdCount=" + entries.Length + "\n");
            for (int i = 0; i < entries.Length; i++)
            {
                string[] entry = entries[i].Split(';');
                // Each index is read as hex and has 0xFFFF added: "2911" is 10513, plus 65535
                // gives 76048, the key the upload test expects for 0x2911. "2001" becomes 73728,
                // the entry holding the set's name.
                text.Append("Id" + i + "=" + (Convert.ToInt32(entry[0], 16) + 0xFFFF) + ";" + entry[1] + ";" + entry[2] + "\n");
            }
            return text.Append("}").ToString();
        }

        /// <summary>
        /// Stores a file among the local parameter sets; the app lists it once it resumes.
        /// </summary>
        private void Store(string name, string pdbId, params string[] entries)
        {
            // CreateDirectory does nothing when the folder already exists, so repeated calls are
            // harmless.
            Directory.CreateDirectory(Folder("LanrovelSmartKeypad"));
            File.WriteAllText(Path.Combine(Folder("LanrovelSmartKeypad"), name + ".gdc"), Gdc(name, pdbId, entries));
            // Triggers the same re-read of the folder that the app does on resume, so the new file
            // appears in the list.
            app.OnMain(() => App.RefreshTransferList());
        }

        /// <summary>
        /// The transfer page, chosen in the burger menu (from the connect page when the menu does
        /// not offer it, as in a file opened offline).
        /// </summary>
        private TransferViewModel ShowTransferPage()
        {
            Func<BurgerMenuModel> transfer = () => ((BurgerMenuViewModel)App.BurgerMenuMasterPage?.Master.BindingContext)?.BurgerMenuList.FirstOrDefault(item => item.Title == LocalisedString.TXT_TITLE_TRANSFER);
            // Going through the connect page first covers two cases: a menu with no Transfer item,
            // and the get-started page still being shown.
            if (app.OnMain(transfer) == null || app.OnMain(() => app.CurrentPage() is GetStartedPage))
            {
                app.ShowConnectPage();
                // A user's next tap comes after the menu has closed (300 ms) from the last one.
                System.Threading.Thread.Sleep(500);
            }
            // transfer() is evaluated again because the item looked up earlier may have been null
            // before the connect page was shown. Setting SelectedBurgerMenu is what leads to the
            // navigation awaited below.
            app.OnMain(() => ((BurgerMenuViewModel)App.BurgerMenuMasterPage.Master.BindingContext).SelectedBurgerMenu = transfer());
            app.WaitUntil(() => app.CurrentPage() is TransferPage);
            return app.OnMain(() => (TransferViewModel)app.CurrentPage().BindingContext);
        }

        private TransferUIModel Select(TransferViewModel page, string name)
        {
            TransferUIModel file = null;
            // The lambda stores the match in file on each poll, so the successful check leaves the
            // row that is selected next.
            app.WaitUntil(() => (file = page.LocalFileList.FirstOrDefault(f => f.FileName == name)) != null);
            app.OnMain(() => page.SelectLocalItemCommand.Execute(file));
            return file;
        }

        [Fact]
        public void UploadSavesTheDrivesParametersInAFileTheLocalListShowsWithItsDetails()
        {
            Drive drive = app.StartDrive("127.0.0.30", "i500demo", name: "Upload 30");
            lock (drive)
            {
                // The two bytes 123, 0 are written under the drive's lock, and the uploaded file
                // is expected to show this value as 12.3.
                drive.Write(0x2911, 1, new byte[] { 123, 0 });
            }
            app.ConnectTo("127.0.0.30");
            TransferViewModel page = ShowTransferPage();

            // With no local file selected, the transfer button uploads from the drive, and the new
            // file takes the drive's name.
            app.OnMain(() => page.CommandTransferButtonClick.Execute(null));

            TransferUIModel file = null;
            app.WaitUntil(() => (file = page.LocalFileList.FirstOrDefault(f => f.FileName == "Upload 30")) != null, 60);
            string text = File.ReadAllText(Path.Combine(Folder("LanrovelSmartKeypad"), "Upload 30.gdc"));
            Assert.Contains("PDBId=PDBI500DEMO0001", text);
            // Carriage returns are stripped so the checks hold whichever line ending was written.
            // 73728 is index 0x2001, which holds the drive name.
            Assert.Contains("=73728;0;Upload 30\n", text.Replace("\r", string.Empty));
            Assert.Contains("=76048;1;12.3\n", text.Replace("\r", string.Empty));
            app.OnMain(() => page.LoadItemsCommand.Execute(file));
            Assert.Equal("i500 demo inverter", file[0].TypeData);
            // The parameter count shown must equal the file's IdCount line.
            Assert.Contains("IdCount=" + file[0].ParametersData + "\n", text.Replace("\r", string.Empty));
        }

        [Fact]
        public void DownloadWritesTheFilesValuesIntoTheDriveBetweenInhibitAndEnable()
        {
            Drive drive = app.StartDrive("127.0.0.31", "i500demo", name: "Download 31");
            // The two entries are 42.5 for 0x2911:1 and 1 for 0x2838:2.
            Store("Preset 31", "PDBI500DEMO0001", "2911;1;42.5", "2838;2;1");
            app.ConnectTo("127.0.0.31");
            TransferViewModel page = ShowTransferPage();
            Select(page, "Preset 31");
            // Once a local file is selected, the transfer button offers a download.
            Assert.Equal(LocalisedString.TXT_DOWNLOAD_TO_INVERTER, page.ButtonTrasnferText);

            var log = new StringWriter();
            TextWriter console = Console.Out;
            // The log is synchronized because other threads write to it while this one polls it.
            // It is restored in finally, so a failed wait does not leave later output going into
            // this log.
            Console.SetOut(TextWriter.Synchronized(log));
            try
            {
                app.OnMain(() => page.CommandTransferButtonClick.Execute(null));
                // The enable write 2822:1 = 1 is the last one expected, so seeing it marks the
                // download as finished.
                app.WaitUntil(() => log.ToString().Contains("write 2822:1 = 1"), 30);
            }
            finally
            {
                Console.SetOut(console);
            }

            // The file's 42.5 arrives as 425, the same one-decimal scaling the upload test shows
            // as 12.3 for 123.
            Assert.Equal(425, AppFixture.Read(drive, 0x2911, 1));
            // Only the low byte of the read value is compared with the file's 1.
            Assert.Equal(1, AppFixture.Read(drive, 0x2838, 2) & 0xFF);
            // Lines are trimmed and filtered to the "write " entries, so other console output does
            // not disturb the order checked below.
            string[] writes = log.ToString().Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("write ")).ToArray();
            // The download must open with 2822:1 = 0 and then 2022:32 = 1. It must close with
            // 2022:33 = 1 and then 2822:1 = 1, with the file's values among the writes.
            Assert.Equal(new[] { "write 2822:1 = 0", "write 2022:32 = 1" }, writes.Take(2));
            Assert.Equal(new[] { "write 2022:33 = 1", "write 2822:1 = 1" }, writes.Skip(writes.Length - 2));
            Assert.Contains("write 2911:1 = 425", writes);
        }

        [Fact]
        public void StoredFilesAreListedWithTheirDetailsAndInformationAndCanBeDeleted()
        {
            Store("List 32", "PDBI500DEMO0001", "2001;0;List", "2911;1;42.5", "2838;2;1");
            TransferViewModel page = ShowTransferPage();
            TransferUIModel file = Select(page, "List 32");

            app.OnMain(() => page.LoadItemsCommand.Execute(file));
            // "3" is the count of the three stored entries, and the description field holds the
            // PdbName line.
            Assert.Equal(new[] { "i500 demo inverter", "List 32.gdc", "i500demo.ldp", "PDBI500DEMO0001", "3" },
                new[] { file[0].TypeData, file[0].FileData, file[0].DescriptionData, file[0].PBIDData, file[0].ParametersData });
            app.OnMain(() => page.ParameterSetInfoIconClickedCommand.Execute(null));
            app.WaitUntil(() => app.CurrentPage() is ParametersetInformationPage);
            // The information page's label must contain the local folder path; the modal is then
            // popped to return to the transfer page.
            Assert.Contains(Folder("LanrovelSmartKeypad"), app.OnMain(() => app.CurrentPage().FindByName<Label>("ParameterSetInfo").Text));
            app.OnMain(() => Application.Current.MainPage.Navigation.PopModalAsync());

            app.OnMain(() => page.DeleteCommand.Execute(null));
            // The confirmation is answered with its first button, and afterwards both the list row
            // and the file on disk must be gone.
            app.Answer(LocalisedString.TXT_ARE_YOU_SURE, 0);
            app.WaitUntil(() => !page.LocalFileList.Contains(file));
            Assert.False(File.Exists(Path.Combine(Folder("LanrovelSmartKeypad"), "List 32.gdc")));

            // Two files removed while the app was away: on its return the last file left is selected.
            Array.ForEach(new[] { "List 32a", "List 32b", "List 32c" }, name => Store(name, "PDBI500DEMO0001", "2001;0;List"));
            // last is captured inside the wait, the same way file is in Select.
            TransferUIModel last = null;
            app.WaitUntil(() =>
            {
                // Refreshing on each poll picks up files written after an earlier refresh.
                App.RefreshTransferList();
                return page.LocalFileList.Count(f => f.FileName.StartsWith("List 32")) == 3 && (last = page.LocalFileList.Last()) != null;
            });
            app.OnMain(() => page.SelectLocalItemCommand.Execute(last));
            // Two of the three files are removed directly on disk, behind the app's back.
            Array.ForEach(new[] { "List 32a", "List 32b" }, name => File.Delete(Path.Combine(Folder("LanrovelSmartKeypad"), name + ".gdc")));
            app.OnMain(() => App.RefreshTransferList());
            // Null is excluded first, so an empty selection cannot match the null LastOrDefault of
            // an empty list.
            app.WaitUntil(() => page.SelectedLocalFile != null && page.SelectedLocalFile == page.LocalFileList.LastOrDefault());
        }

        [Fact]
        public void MailSendsTheSelectedFileToTheServiceAddress()
        {
            Store("Mail 33", "PDBI500DEMO0001", "2001;0;Mail", "2911;1;42.5");
            TransferViewModel page = ShowTransferPage();
            Select(page, "Mail 33");

            app.OnMain(() => page.MailCommand.Execute(null));

            string outbox = Path.Combine(app.DataFolder, "outbox");
            string mail = null;
            // Mails are text files in the outbox under the fixture's data folder, and the wait
            // ends at the first one that names "Mail 33.gdc".
            app.WaitUntil(() => (mail = Directory.Exists(outbox) ? Directory.GetFiles(outbox, "*.txt").Select(File.ReadAllText).FirstOrDefault(m => m.Contains("Mail 33.gdc")) : null) != null);
            Assert.StartsWith("To: " + Common.AppPreferencesData.ServiceMailAddress, mail);
            Assert.Contains("\nContent-Type: text/html\n", mail);
            // Substring(12) drops the 12 characters of "Attachment: ", leaving the path of the
            // attached copy, whose content must equal the stored file.
            string attachment = mail.Split('\n').Single(l => l.StartsWith("Attachment: ")).Substring(12).Trim();
            Assert.Equal(File.ReadAllText(Path.Combine(Folder("LanrovelSmartKeypad"), "Mail 33.gdc")), File.ReadAllText(attachment));
        }

        /// <summary>
        /// Opens the stored file with the connect page's "GDC file" option: the file's row tapped,
        /// then Next. Returns the page once it shows the drive found or the missing description.
        /// </summary>
        private DriveDiscoveryViewModel OpenOffline(string name)
        {
            // ShowConnectPage returns the connect page's view model, whose ContainedView changes
            // from step to step.
            DriveDiscoveryViewModel page = app.ShowConnectPage();
            app.OnMain(() =>
            {
                ((WifiConnectionViewModel)page.ContainedView.Content.BindingContext).SelectCommand.Execute("GDCFile");
                // Choosing the "GDCFile" option and pressing Connect replaces the contained view
                // with the file selection view.
                page.CommandConnectButtonClicked.Execute(null);
            });
            app.WaitUntil(() => page.ContainedView.Content is GDCFileSelectionView);
            app.OnMain(() =>
            {
                var files = ((ITemplatedItemsView<Cell>)page.ContainedView.Content.FindByName<ListView>("listViewLocalFiles")).TemplatedItems;
                // Each group of the list carries one file row in its header. Single fails the test
                // if no row, or more than one row, has the name.
                View file = Enumerable.Range(0, files.Count).Select(g => ((ViewCell)files.GetGroup(g).HeaderContent).View).Single(v => ((TransferUIModel)v.BindingContext).FileName == name);
                ((TapGestureRecognizer)file.GestureRecognizers[0]).SendTapped(file);
                // Next runs after the tap, so the tapped file is the one that opens.
                page.NextCommand.Execute(null);
            });
            // The found view is shown before its drive is chosen, and before a missing
            // description replaces it.
            app.WaitUntil(() => ((page.ContainedView.Content as GDCDriveFoundView)?.BindingContext as GDCDriveFoundViewModel)?.SelectedDrive != null || page.ContainedView.Content is DriveDescriptionUnavailableView);
            return page;
        }

        [Fact]
        public void AStoredFileOpensOfflineAsItsDriveWithItsValuesOrShowsItsDescriptionIsMissing()
        {
            Store("Offline 34", "PDBI500DEMO0001", "2001;0;Offline 34", "2911;1;42.5");
            Store("Unknown 34", "PDBUNKNOWN0034", "2001;0;Unknown 34");

            DriveDiscoveryViewModel page = OpenOffline("Offline 34");
            // The drive shown is named "Offline 34", which is both the file name and the value of
            // the file's 2001:0 entry.
            Assert.Equal("Offline 34", app.OnMain(() => ((GDCDriveFoundViewModel)page.ContainedView.Content.BindingContext).SelectedDrive.Name));
            app.OnMain(() => page.CommandConnectButtonClicked.Execute(null));
            // Connecting opens the diagnosis page with the file's drive as the connected drive.
            app.WaitUntil(() => app.CurrentPage() is DiagnosisPage && DriveService.DriveServiceInstance.ConnectedDrive?.Name == "Offline 34");
            // The 42.5 stored in the file reads back from the drive description as the actual
            // value 425.
            Assert.Equal("425", app.OnMain(() => DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetReadParamValues<object>(ReadValueParams.VALUE_TYPE_ACTUAL, "2911", "1")?.ToString()));

            // With the PDB id PDBUNKNOWN0034, the flow ends on the missing-description view.
            Assert.IsType<DriveDescriptionUnavailableView>(OpenOffline("Unknown 34").ContainedView.Content);

            // A file whose drive name names no family has no description either.
            File.WriteAllText(Path.Combine(Folder("LanrovelSmartKeypad"), "Nameless 34.gdc"), Gdc("Nameless 34", "PDBI500DEMO0001", "2001;0;Nameless 34").Replace("Name=i500 demo inverter", "Name=Demo inverter"));
            app.OnMain(() => App.RefreshTransferList());
            Assert.IsType<DriveDescriptionUnavailableView>(OpenOffline("Nameless 34").ContainedView.Content);
        }

        [Fact]
        public void AFileOpenedFromAnotherAppIsImportedAndShownOnTheTransferScreen()
        {
            // The file starts outside the app's parameter-set folders, in the fixture's data
            // folder.
            string sent = Path.Combine(app.DataFolder, "Sent 35.gdc");
            File.WriteAllText(sent, Gdc("Sent 35", "PDBI500DEMO0001", "2001;0;Sent", "2911;1;42.5"));
            app.ShowConnectPage();

            Action open = () => app.OnMain(() =>
            {
                Context context = Android.App.Application.Context;
                // An ActionView intent carrying the file URI and addressed to OpenGDCActivity
                // hands the file to the app the way another app would.
                var intent = new Intent(context, typeof(OpenGDCActivity)) { Action = Intent.ActionView };
                intent.SetData(Android.Net.Uri.Parse(new Uri(sent).AbsoluteUri));
                context.StartActivity(intent);
            });
            open();

            // The import counts as done once the transfer page lists "Sent 35" among its
            // downloaded files; the copy in "Imported" must then match the source text.
            app.WaitUntil(() => app.CurrentPage() is TransferPage page && ((TransferViewModel)page.BindingContext).DownloadedFileList.Any(f => f.FileName == "Sent 35"));
            string imported = Path.Combine(Folder("Imported"), "Sent 35.gdc");
            Assert.Equal(File.ReadAllText(sent), File.ReadAllText(imported));

            // A changed copy of the same file, opened again and answered Yes, replaces the import.
            File.WriteAllText(sent, Gdc("Sent 35", "PDBI500DEMO0001", "2001;0;Sent", "2911;1;47.5"));
            open();
            // The overwrite prompt is answered with its first button.
            app.Answer(LocalisedString.TXT_PARAMETER_SET_OVERWRITE_PERMISSION, 0);
            // The wait ends once the imported copy holds the new 47.5 value.
            app.WaitUntil(() => File.Exists(imported) && File.ReadAllText(imported).Contains(";1;47.5"));
        }
    }
}
