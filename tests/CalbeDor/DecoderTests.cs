/*
 * Tests OBVAVANStampDecoder against seals built by SealData. Read takes key data whose parts are
 * joined by "#!$$!#": Base64 seals in the GM, GB and WeltaNo layouts and a text picture record. It
 * decodes each part into a stamp in order, and GetStampList returns the stamps. The second test
 * calls the single-layout readers directly; each rejects the other layout and junk with null, and
 * these calls leave the decoder's list empty.
 */
extern alias CalbeDorLib;
using System;
using System.Text;
using CalbeDorLib::CalbeDor;
using Xunit;

namespace BTApps.Tests.CalbeDor
{
    public class DecoderTests
    {
        /// <summary>
        /// One certificate is shared by both tests, so the certificate decoded from a seal can be
        /// compared for equality with it.
        /// </summary>
        private static readonly System.Security.Cryptography.X509Certificates.X509Certificate2 Cert = SealData.Cert("Seal user");
        private static readonly byte[] Junk = Encoding.ASCII.GetBytes("no seal here");

        [Fact]
        public void Read_KeyData_DecodesGmGbAsn1AndPictureParts()
        {
            string keyData = string.Join("#!$$!#", Convert.ToBase64String(SealData.GM("GM-1", "公章", Cert)),
                SealData.Record("C-9", "图片章"), Convert.ToBase64String(SealData.GB("GB-1", "合同章", Cert)),
                Convert.ToBase64String(SealData.WeltaNo("W-1", "个人章")), "a#!#b");
            var decoder = new OBVAVANStampDecoder();
            decoder.Read(Encoding.UTF8.GetBytes(keyData));

            var stamps = decoder.GetStampList();
            // Five parts give four stamps: the order of the key data is kept, and the last part
            // "a#!#b", which fits no layout, adds nothing.
            Assert.Equal(new[] { "GM-1", "C-9", "GB-1", "W-1" }, stamps.ConvertAll(s => s.ID));
            // KeyType names the layout each part was read as: ESESSQ for GM, MD5withRSA for the
            // picture record, OBVAVANLib for GB, and WeltaNo.
            Assert.Equal(new[] { "ESESSQ", "MD5withRSA", "OBVAVANLib", "WeltaNo" }, stamps.ConvertAll(s => s.KeyType));
            Assert.Equal(Cert, stamps[0].UserCert);
            Assert.Equal("GMVendor", stamps[0].companyID);
            // The widths come from each seal's picture entry (40, 42 and 38) and from the record's
            // "mm|45*35" size text, which also gives the height of 35.
            Assert.Equal(new[] { 40f, 45f, 42f, 38f }, stamps.ConvertAll(s => s.Width));
            Assert.Equal(35f, stamps[1].Height);
            Assert.Equal("图片章", stamps[1].Name);
            // The record's image is the 96-pixel-wide PNG decoded from its Base64 field.
            Assert.Equal(96, stamps[1].Image.Width);
        }

        [Fact]
        public void ReadAsn1Seal_TakesGmThenGb_AndNullForAnythingElse()
        {
            var decoder = new OBVAVANStampDecoder();
            var gm = decoder.ReadAsn1Seal(SealData.GM("GM-1", "公章", Cert));
            // SealData writes the GM times as UTC, so EndTime is converted to UTC before the
            // comparison.
            Assert.Equal(new DateTime(2030, 3, 1), gm.EndTime.ToUniversalTime());
            Assert.Equal(new DateTime(2024, 2, 1), gm.MakeSealTime);
            Assert.Equal(2, gm.sealVersion);
            var gb = decoder.ReadAsn1Seal(SealData.GB("GB-1", "合同章", Cert));
            // sealType 2 is the first integer of the GB property, and sealVersion 4 is the
            // header's integer. ImageType keeps the picture's type string as written, in lower
            // case.
            Assert.Equal(new object[] { "GB-1", "OBVAVANLib", 2, 4, "png" }, new object[] { gb.ID, gb.KeyType, gb.sealType, gb.sealVersion, gb.ImageType });
            Assert.Equal(new DateTime(2031, 3, 1), gb.EndTime.ToUniversalTime());
            Assert.Equal(Cert, gb.MakeSealCert);

            // Each single-layout reader returns null for the other layout instead of throwing.
            Assert.Null(decoder.ReadGMSeal(SealData.GB("GB-1", "合同章", Cert)));
            Assert.Null(decoder.ReadGBSeal(SealData.GM("GM-1", "公章", Cert)));
            Assert.Null(decoder.ReadAsn1Seal(SealData.WeltaNo("W-1", "个人章")));
            Assert.Null(decoder.ReadAsn1Seal(Junk));
            // None of the reads above stored a stamp, so only Read fills the list.
            Assert.Empty(decoder.GetStampList());
        }
    }
}
