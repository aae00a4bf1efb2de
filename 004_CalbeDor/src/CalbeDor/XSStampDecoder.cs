using System.Collections.Generic;
using EStamper.Token;

namespace CalbeDor
{
    /// <summary>
    /// Second decoder StampUtil tries on key slot or seal file data: a GM or GB seal stored as it is
    /// (DER, as ExportData writes it), which OBVAVANStampDecoder.Read, reading Base64 text only,
    /// leaves. Anything else gives an empty list.
    /// </summary>
    internal class XSStampDecoder
    {
        private List<OBVAVANStamp> _stampList = new List<OBVAVANStamp>();

        public void Read(byte[] data)
        {
            OBVAVANStamp stamp = new OBVAVANStampDecoder().ReadAsn1Seal(data);
            if (stamp != null)
            {
                _stampList.Add(stamp);
            }
        }

        public List<OBVAVANStamp> GetStampList()
        {
            return _stampList;
        }
    }
}
