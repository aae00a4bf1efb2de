/*
 * Tests StampUtil reading seals from a USB key, kept here as a folder, and from a cloud seal
 * service that TsaService.TsaServer runs locally. InsertKey clears StampUtil's seal lists and
 * builds one container folder, C1. C1 holds cert.cer, a files folder of seal files and a slots
 * folder whose file names are slot numbers. InsertKey then points the static UKeyDevice.KeyPath at
 * the container's parent, so each test starts from a fresh key. GetLocalStamp takes AllStamp to
 * read every seal file, a file name to read one, or a slot number, where 0 scans the slots. The
 * results land in StampUtil's static lists, which the class shares through its collection.
 */
extern alias CalbeDorLib;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using CalbeDorLib::CalbeDor;
using UKey;
using Xunit;

namespace BTApps.Tests.CalbeDor
{
    /// <summary>StampUtil against the USB key stand-in (a folder) and the cloud service stand-in.</summary>
    [Collection("StampUtil")]
    public class StampUtilTests
    {
        /// <summary>
        /// Cert is the certificate stored in the key's container.
        /// </summary>
        private static readonly X509Certificate2 Cert = SealData.Cert("Key user");
        /// <summary>
        /// Other matches no container and no cloud folder.
        /// </summary>
        private static readonly X509Certificate2 Other = SealData.Cert("Someone else");
        private static readonly byte[] Junk = Encoding.ASCII.GetBytes("no seal here");

        /// <summary>Puts a key with one container holding Cert in, with the given files and slots.</summary>
        private static void InsertKey(params (string path, byte[] data)[] entries)
        {
            // Cleared first, so list assertions see only the stamps of the current test.
            StampUtil.ClearSealList();
            string container = Path.Combine(TestFiles.NewDir(), "C1");
            Directory.CreateDirectory(Path.Combine(container, "files"));
            Directory.CreateDirectory(Path.Combine(container, "slots"));
            File.WriteAllBytes(Path.Combine(container, "cert.cer"), Cert.RawData);
            foreach (var entry in entries)
                File.WriteAllBytes(Path.Combine(container, entry.path), entry.data);
            // KeyPath is the folder that holds the containers, not the container itself.
            UKeyDevice.KeyPath = Path.GetDirectoryName(container);
        }

        [Fact]
        public void GetLocalStamp_ByFileName_ReadsTheKeysSealFiles()
        {
            InsertKey(("files/a.seal", SealData.GM("GM-1", "公章", Cert)),
                ("files/b.seal", Encoding.ASCII.GetBytes(Convert.ToBase64String(SealData.GB("GB-1", "合同章", Cert)))),
                ("files/c.seal", Junk));
            var all = StampUtil.GetLocalStamp(Cert, DataDefine.AllStamp);
            Assert.Equal(new[] { "GM-1", "GB-1" }, all.Select(s => s.ID));
            // UkeyFileName keeps only the file name, not its path under files.
            Assert.Equal(new[] { "a.seal", "b.seal" }, all.Select(s => s.UkeyFileName));
            Assert.All(all, s => Assert.Equal(DataDefine.UkeyFileStamp, s.Source));
            // Passing a file name in place of AllStamp reads that one file.
            Assert.Equal("GB-1", StampUtil.GetLocalStamp(Cert, "b.seal").Single().ID);

            // An unknown certificate gives an empty result, not an error.
            Assert.Empty(StampUtil.GetLocalStamp(Other, DataDefine.AllStamp));
            InsertKey();
            // Called with no entries, InsertKey leaves a key whose container holds only the
            // certificate.
            Assert.Empty(StampUtil.GetLocalStamp(Cert, DataDefine.AllStamp));
        }

        [Fact]
        public void GetLocalStamp_BySlot_ScansTheSlotsAndTagsTheStamps()
        {
            // Slot 80 holds two parts joined as in key data: a Base64 GM seal and a picture
            // record.
            string slot80 = Convert.ToBase64String(SealData.GM("GM-1", "公章", Cert)) + "#!$$!#" + SealData.Record("C-9", "图片章");
            InsertKey(("slots/80", Encoding.UTF8.GetBytes(slot80)), ("slots/39", SealData.GB("GB-1", "合同章", Cert)), ("slots/36", Junk));

            int muType = 0;
            // The scan returns only slot 80's two stamps, though slot 39 also holds a seal. Every
            // stamp is tagged with the slot and LocalStamp, and takes its start and end times from
            // the certificate rather than from the seal.
            var stamps = StampUtil.GetLocalStamp(Cert, muType);
            Assert.Equal(new[] { "GM-1", "C-9" }, stamps.Select(s => s.ID));
            Assert.All(stamps, s => Assert.Equal((80, DataDefine.LocalStamp, Cert.NotBefore, Cert.NotAfter), (s.MuType, s.Source, s.StartTime, s.EndTime)));

            // Asking for slot 39 directly reads its raw GB seal, and MuType records 39.
            var gb = StampUtil.GetLocalStamp(Cert, 39).Single();
            Assert.Equal(("GB-1", "OBVAVANLib", 39), (gb.ID, gb.KeyType, gb.MuType));
            // The local list now holds only this read's stamp, so each slot read replaces the
            // list.
            Assert.Equal(gb, StampUtil.GetStampList(DataDefine.LocalListStamp).Single());
            // Junk in a slot throws error -1004, unlike junk in a seal file, which is skipped.
            Assert.Equal(-1004, Assert.Throws<LocalException>(() => StampUtil.GetLocalStamp(Cert, 36)).Error.ID);
            // The failed read leaves the local list empty.
            Assert.Empty(StampUtil.GetStampList(DataDefine.LocalListStamp));
        }

        [Fact]
        public void GetLocalStamp_AnEmptySlotGivesNoSeals_AndAnUnreadableFileLeavesTheOtherFiles()
        {
            // b.seal is empty and sits between two readable files.
            InsertKey(("slots/39", SealData.GB("GB-1", "合同章", Cert)), ("files/a.seal", SealData.GM("GM-1", "公章", Cert)),
                ("files/b.seal", new byte[0]), ("files/c.seal", SealData.GB("GB-2", "合同章", Cert)));
            // Slot 80 has no file here, so reading it gives an empty list. Slot 39 read again
            // still gives one stamp.
            Assert.Single(StampUtil.GetLocalStamp(Cert, 39));
            Assert.Empty(StampUtil.GetLocalStamp(Cert, 80));
            Assert.Single(StampUtil.GetLocalStamp(Cert, 39));
            // The certificate is checked even when a slot number is given.
            Assert.Empty(StampUtil.GetLocalStamp(Other, 39));

            var files = StampUtil.GetLocalStamp(Cert, DataDefine.AllStamp);
            // The empty b.seal is dropped, and c.seal after it is still read.
            Assert.Equal(new[] { ("GM-1", "a.seal"), ("GB-2", "c.seal") }, files.Select(s => (s.ID, s.UkeyFileName)));
        }

        [Fact]
        public void GetCloudStamp_GetsTheCertificatesSealsFromTheService()
        {
            // The service serves the seals in a folder named by the certificate's serial number.
            string seals = TestFiles.NewDir();
            Directory.CreateDirectory(Path.Combine(seals, Cert.GetSerialNumberString()));
            File.WriteAllBytes(Path.Combine(seals, Cert.GetSerialNumberString(), "1.seal"), SealData.GM("GM-1", "公章", Cert));
            File.WriteAllBytes(Path.Combine(seals, Cert.GetSerialNumberString(), "2.seal"), SealData.GB("GB-1", "合同章", Cert));
            var server = new TsaService.TsaServer(seals);
            server.Start();
            try
            {
                // Cleared so the cloud list count below counts only this request.
                StampUtil.ClearSealList();
                var stamps = StampUtil.GetCloudStamp(Cert);
                Assert.Equal(new[] { "GM-1", "GB-1" }, stamps.Select(s => s.ID));
                Assert.All(stamps, s => Assert.Equal(DataDefine.CloudStamp, s.Source));
                Assert.Equal(2, StampUtil.GetStampList(DataDefine.CloudListStamp).Count);
                // A certificate with no folder on the service gives error 6004.
                Assert.Equal(6004, Assert.Throws<LocalException>(() => StampUtil.GetCloudStamp(Other)).Error.ID);

                // Once a third seal holds junk, the whole request fails with -1007 and the cloud
                // list is emptied. So one bad cloud seal fails them all, unlike seal files on the
                // key.
                File.WriteAllBytes(Path.Combine(seals, Cert.GetSerialNumberString(), "3.seal"), Junk);
                Assert.Equal(-1007, Assert.Throws<LocalException>(() => StampUtil.GetCloudStamp(Cert)).Error.ID);
                Assert.Empty(StampUtil.GetStampList(DataDefine.CloudListStamp));
            }
            finally
            {
                // Stopped in finally, so the service does not outlive a failed assertion.
                server.Stop();
            }
            // With the service stopped, the request fails with 6002.
            Assert.Equal(6002, Assert.Throws<LocalException>(() => StampUtil.GetCloudStamp(Cert)).Error.ID);
        }

        [Fact]
        public void GetStampFromFile_ReadsSealFiles_AndExportsImageAndData()
        {
            // InsertKey with no entries clears the lists and points at an empty key.
            InsertKey();
            string dir = TestFiles.NewDir();
            string gmFile = Path.Combine(dir, "gm.dat"), weltaFile = Path.Combine(dir, "w.dat"), junkFile = Path.Combine(dir, "junk.dat");
            File.WriteAllBytes(gmFile, SealData.GM("GM-1", "公章", Cert));
            File.WriteAllBytes(weltaFile, SealData.WeltaNo("W-1", "个人章"));
            File.WriteAllBytes(junkFile, Junk);

            var stamp = StampUtil.GetStampFromFile(gmFile);
            // A seal read from a file has MuType 0.
            Assert.Equal(("GM-1", "ESESSQ", 0), (stamp.ID, stamp.KeyType, stamp.MuType));
            // The same object goes into both the FileStamp and the LocalListStamp lists.
            Assert.Same(stamp, StampUtil.GetStampList(DataDefine.FileStamp).Single());
            Assert.Same(stamp, StampUtil.GetStampList(DataDefine.LocalListStamp).Single());
            Assert.True(StampUtil.ExportData(stamp, Path.Combine(dir, "out.dat")));
            // ExportData writes back exactly the bytes the stamp was read from.
            Assert.Equal(File.ReadAllBytes(gmFile), File.ReadAllBytes(Path.Combine(dir, "out.dat")));
            Assert.True(StampUtil.ExportImage(stamp, Path.Combine(dir, "out.png")));
            // ExportImage writes the embedded picture bytes unchanged.
            Assert.Equal(SealData.Png, File.ReadAllBytes(Path.Combine(dir, "out.png")));
            // A null stamp, or a target folder that does not exist, gives false rather than an
            // exception.
            Assert.False(StampUtil.ExportImage(null, Path.Combine(dir, "none.png")));
            Assert.False(StampUtil.ExportData(stamp, Path.Combine(dir, "no", "such", "dir.dat")));

            // the WeltaNo layout is the last decoder's; data no decoder reads gives null
            var welta = StampUtil.GetStampFromFile(weltaFile);
            Assert.Equal(("W-1", "WeltaNo", "ss"), (welta.ID, welta.KeyType, welta.Source));
            Assert.Null(StampUtil.GetStampFromFile(junkFile));
            // A missing file gives null, just as unreadable data does.
            Assert.Null(StampUtil.GetStampFromFile(Path.Combine(dir, "missing.dat")));

            // ClearSealList empties the local list but not the FileStamp list. That list now holds
            // only the WeltaNo stamp, which replaced the GM one when the second file was read.
            StampUtil.ClearSealList();
            Assert.Empty(StampUtil.GetStampList(DataDefine.LocalListStamp));
            Assert.Equal(welta, StampUtil.GetStampList(DataDefine.FileStamp).Single());
        }
    }
}
