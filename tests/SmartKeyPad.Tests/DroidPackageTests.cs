/*
 * Checks package handling on Android: the offline drive list built from the shipped packages must
 * contain both product types. Unpacking a downloaded archive must extract an ordinary entry but
 * not one whose path climbs above the target folder.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using Lanrovel.SmartKeyPad.Droid.UpdatePackage.Helper;
using Lanrovel.SmartKeyPad.Droid.UpdatePackage.Manager;
using SmartKeyPad.Droid.UpdatePackage.Helper;
using SmartKeyPad.Model;
using SmartKeyPad.UpdatePackageModels;
using Xunit;

namespace SmartKeyPad.Tests
{
    /// <summary>
    /// The Android head's packages: the shipped ones unpacked into the data folder, and downloaded
    /// ones unpacked by the updater.
    /// </summary>
    [Collection("app")]
    public class DroidPackageTests
    {
        private readonly AppFixture app;

        public DroidPackageTests(AppFixture app)
        {
            this.app = app;
        }

        [Fact]
        public void TheShippedPackagesGiveTheI500AndI900Descriptions()
        {
            // Each drive description contributes its encoded type string.
            string[] products = app.OnMain(() => OfflineDriveDetails.GetOfflineDriveList().Select(drive => drive.Identity.lanrovelSoftwareIdentification.encodedType).ToArray());

            Assert.Contains("IOFW51AC10", products);
            Assert.Contains("950#000101#Neutral", products);
        }

        [Fact]
        public void UnpackingADownloadedPackageSkipsAnEntryThatPointsOutsideItsFolder()
        {
            var fileManager = new FileManager(Android.App.Application.Context);
            string lpkFolder = fileManager.GetDirPath(PackageType.LANROVEL_ENGINEERING_PACKAGE, DirType.TEMPORARY, "lpk");
            Directory.CreateDirectory(lpkFolder);
            // The entries stay empty, since only their names matter: one plain, and one starting
            // with ../../.
            using (ZipArchive lpk = ZipFile.Open(Path.Combine(lpkFolder, "test.lpk"), ZipArchiveMode.Create))
            {
                lpk.CreateEntry("inside.ldp");
                lpk.CreateEntry("../../outside.ldp");
            }

            new UpdatePackageExecuter(fileManager, "http://127.0.0.1:1").UnzipLPKFilesFromTemporary(PackageType.LANROVEL_ENGINEERING_PACKAGE);

            string ldpFolder = fileManager.GetDirPath(PackageType.LANROVEL_ENGINEERING_PACKAGE, DirType.TEMPORARY, "ldp");
            Assert.True(File.Exists(Path.Combine(ldpFolder, "inside.ldp")));
            // GetFullPath resolves the ../.. so the check looks exactly where extracting that
            // entry as named would have written it.
            Assert.False(File.Exists(Path.GetFullPath(Path.Combine(ldpFolder, "../../outside.ldp"))));
        }
    }
}
