/*
 * Turns ASN.1-encoded seal data, given as base64 strings or raw bytes, into stamp objects and
 * collects them in one shared list, and separately builds a single stamp from a bare image. Both
 * Read overloads go through Decode, which appends to the list. ClearStampList empties the list,
 * and GetStampList returns the live list itself, so callers also see later additions. ReadPicture
 * never touches the list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using Org.BouncyCastle.Asn1;
using EStamper.Token;

namespace CalbeDor
{
    internal class WeltaNoStampDecoder
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public WeltaNoStampDecoder()
        {
            _stampList = new List<OBVAVANStamp>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<OBVAVANStamp> GetStampList()
        {
            return _stampList;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Read(List<string> listSealData)
        {
            // Strings are decoded in order. Invalid base64 makes Convert throw FormatException,
            // and any stamps decoded before it stay in the list.
            for (int i = 0; i < listSealData.Count; i++)
            {
                string base64Seal = listSealData[i];
                byte[] data = Convert.FromBase64String(base64Seal);
                Decode(data);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ClearStampList()
        {
            _stampList.Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Read(byte[] sealData)
        {
            Decode(sealData);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public OBVAVANStamp ReadPicture(byte[] picData)
        {
            try
            {
                // The hex SHA-256 of the picture bytes serves as the stamp id, so identical images
                // get identical ids.
                byte[] bytes = HelperUtil.ComputeHash("SHA256", picData);
                string hex = HelperUtil.ByteToHexString(bytes);
                Image image = ImageUtil.byteArrayToImage(picData);
                string text = "\\";
                // Pixels become millimetres at 96 DPI. For example, 192 px gives 192 * 25.4 / 96 =
                // 50.8, which the int cast truncates to 50.
                int width = (int)(image.Width * 25.4 / 96.0);
                int height = (int)(image.Height * 25.4 / 96.0);
                return new OBVAVANStamp(hex, DateTime.MaxValue, DateTime.MaxValue, image, picData, width, height, text, "0", "WeltaNo", null);
            }
            catch (Exception ex)
            {
                // Any failure, such as unreadable image bytes, is logged here, and the caller gets
                // null.
                SystemLogger.Log("读取印章错误:", ex);
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Decode(byte[] data)
        {
            // Decode has no catch, so a wrong tag throws InvalidCastException at a cast and a
            // non-sequence root leaves root null. Either way the exception reaches the Read
            // caller.
            Asn1InputStream asn1InputStream = new Asn1InputStream(new MemoryStream(data));
            Asn1Sequence root = asn1InputStream.ReadObject() as Asn1Sequence;
            Asn1Sequence sealInfo = (Asn1Sequence)root[0];
            
            DerIA5String sealIdString = (DerIA5String)sealInfo[1];
            string sealId = sealIdString.GetString();
            Asn1Sequence property = (Asn1Sequence)sealInfo[2];
            
            DerUtf8String derUtf8String = (DerUtf8String)property[1];
            string personName = derUtf8String.GetString();
            Asn1Sequence picture = (Asn1Sequence)sealInfo[3];
            
            DerIA5String pictureTypeString = (DerIA5String)picture[0];
            string strStampContentType = pictureTypeString.GetString().ToLower();
            
            Asn1OctetString pictureOctets = (Asn1OctetString)picture[1];
            byte[] rawPictureData = pictureOctets.GetOctets();
            Image stampPicture = ImageUtil.byteArrayToImage(rawPictureData);
            // Unlike ReadPicture, width and height are used exactly as stored, with no pixel
            // conversion.
            DerInteger widthInteger = (DerInteger)picture[2];
            DerInteger heightInteger = (DerInteger)picture[3];
            int stampWidth = widthInteger.Value.IntValue;
            int stampHeight = heightInteger.Value.IntValue;
            // The complete encoded seal is kept on the stamp alongside the extracted picture.
            OBVAVANStamp stampInfo = new OBVAVANStamp(sealId, DateTime.MaxValue, DateTime.MaxValue, stampPicture, rawPictureData, stampWidth, stampHeight, personName, strStampContentType, "WeltaNo", data);
            stampInfo.Source = "ss";
            _stampList.Add(stampInfo);
        }

        private List<OBVAVANStamp> _stampList;
    }
}
