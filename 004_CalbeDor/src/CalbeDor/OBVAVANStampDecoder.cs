/*
 * Turns seal data into OBVAVANStamp objects collected in one shared list. Read decodes a UTF-8
 * payload and splits it into parts. Base64 parts are decoded as binary ASN.1 seals: the
 * Decode_GMSeal layout is tried first, then Decode_GBSeal, then WeltaNoStampDecoder. Other parts
 * are read as delimited text fields carrying an image. ReadAsn1Seal, ReadGMSeal and ReadGBSeal
 * reuse the same decoders for a single seal but remove whatever they added, so they return a stamp
 * while leaving the list as it was. Both ASN.1 decoders add their stamp only as the last step and
 * rely on CreateSignCert to rebuild certificates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using EStamper.Token;
using X509Certificate = Org.BouncyCastle.X509.X509Certificate;

namespace CalbeDor
{
	public class OBVAVANStampDecoder
	{
		/// <summary>
		/// Filled by Read and the decoders and never cleared, so successive Read calls accumulate;
		/// the single-seal readers trim back whatever they add.
		/// </summary>
		private List<OBVAVANStamp> _stampList;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Read(byte[] data)
		{
			// All input, null included, is handled inside DecodeUkeySeal, which logs failures
			// instead of throwing.
			DecodeUkeySeal(data);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public OBVAVANStamp ReadAsn1Seal(byte[] data)
		{
			// The second layout is tried only when the first yields null; a failed attempt leaves
			// nothing behind, because each decoder adds its stamp only after every field has
			// parsed.
			OBVAVANStamp stamp = ReadGMSeal(data);
			if (stamp == null)
			{
				stamp = ReadGBSeal(data);
			}
			return stamp;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public OBVAVANStamp ReadGMSeal(byte[] data)
		{
			// Remembers the count so that only entries added by this call are taken and removed.
			// Example: with 3 stamps stored, a successful decode adds index 3, that stamp is
			// returned, and RemoveRange(3, 1) brings the count back to 3. On failure,
			// RemoveRange(3, 0) does nothing and null is returned.
			int start = _stampList.Count;
			Decode_GMSeal(data);
			OBVAVANStamp result = null;
			if (_stampList.Count > start)
			{
				result = _stampList[start];
			}
			_stampList.RemoveRange(start, _stampList.Count - start);
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public OBVAVANStamp ReadGBSeal(byte[] data)
		{
			// Same snapshot-and-trim pattern as ReadGMSeal, using the second ASN.1 layout.
			int start = _stampList.Count;
			Decode_GBSeal(data);
			OBVAVANStamp result = null;
			if (_stampList.Count > start)
			{
				result = _stampList[start];
			}
			_stampList.RemoveRange(start, _stampList.Count - start);
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DecodeUkeySeal(byte[] data)
		{
			// Null input returns silently with the list untouched.
			if (data == null)
			{
				return;
			}
			try
			{
				string content = Encoding.UTF8.GetString(data);
				string[] sealSeparators = new string[1] { "#!$$!#" };
				// Parts are separated by "#!$$!#" and empty parts are dropped, so leading,
				// trailing or doubled separators produce no stamps.
				string[] sealParts = content.Split(sealSeparators, StringSplitOptions.RemoveEmptyEntries);
				for (int i = 0; i < sealParts.Length; i++)
				{
					// This catch swallows any failure in one part, so a malformed part is skipped
					// without stopping the rest.
					try
					{
						string part = sealParts[i];
						// Text-field parts contain the "#!#" separator, whose characters are not
						// valid base64, so they fail this test and fall through to the field
						// branch below.
						if (IsBase64String(part))
						{
							byte[] sealBytes = Convert.FromBase64String(part);
							// Short-circuit order: the second layout is tried only if the first
							// returns false, and WeltaNoStampDecoder only if both fail.
							if (!Decode_GMSeal(sealBytes) && !Decode_GBSeal(sealBytes))
							{
								Decode_ASN1(sealBytes);
							}
							continue;
						}
						string[] fieldSeparators = new string[1] { "#!#" };
						// At most 10 fields are produced, so text past the ninth separator stays
						// inside the last field; a part with fewer than 5 non-empty fields is
						// skipped.
						string[] fields = part.Split(fieldSeparators, 10, StringSplitOptions.RemoveEmptyEntries);
						if (fields.Length < 5)
						{
							continue;
						}
						string companyId = fields[0];
						string name = fields[1];
						string sizeData = fields[2];
						_ = fields[3];
						string imageBase64 = fields[4];
						byte[] imageBytes = Convert.FromBase64String(imageBase64);
						System.Drawing.Image img = ImageUtil.byteArrayToImage(imageBytes);
						// The default physical size assumes 96 dpi: a 378-pixel-wide image gives
						// 378 × 25.4 / 96 ≈ 100.01 mm. When the size field parses, its values
						// replace both dimensions.
						float dpi = 96f;
						float widthMm = (float)(img.Width * 25.4 / dpi);
						float heightMm = (float)(img.Height * 25.4 / dpi);
						float width = 0f;
						float height = 0f;
						if (GetSealSize(sizeData, ref width, ref height))
						{
							widthMm = width;
							heightMm = height;
						}
						string keyId = "RTXsign";
						// Text-field stamps get DateTime.MaxValue for both validity bounds, and
						// the raw image bytes serve as both the picture and the seal data.
						OBVAVANStamp stamp = new OBVAVANStamp(companyId, DateTime.MaxValue, DateTime.MaxValue, img, imageBytes, widthMm, heightMm, name, keyId, "MD5withRSA", imageBytes)
						{
							Source = "ukey"
						};
						_stampList.Add(stamp);
					}
					catch
					{
					}
				}
			}
			catch (Exception ex)
			{
				// Only failures outside the per-part body, such as the UTF-8 conversion or the
				// split, reach this log.
				SystemLogger.Log("OBVAVANStampDecoder.DecodeUkeySeal: ", ex);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool GetSealSize(string data, ref float width, ref float height)
		{
			try
			{
				// Expects text such as "x|40*30": the part after the first '|' is split on '*',
				// giving width 40 and height 30. Fewer than two '|' parts, or anything other than
				// exactly two '*' parts, returns false and leaves the ref values unchanged.
				string[] parts = data.Split('|');
				if (parts.Length < 2)
				{
					return false;
				}
				string[] sizes = parts[1].Split('*');
				if (sizes.Length != 2)
				{
					return false;
				}
				width = (float)Convert.ToDouble(sizes[0]);
				height = (float)Convert.ToDouble(sizes[1]);
				return true;
			}
			catch
			{
				return false;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsBase64String(string str)
		{
			// Null and empty strings are rejected up front. Otherwise a string counts as base64
			// exactly when Convert.FromBase64String accepts it, so the caller ends up decoding it
			// a second time.
			if (string.IsNullOrEmpty(str))
			{
				return false;
			}
			try
			{
				Convert.FromBase64String(str);
				return true;
			}
			catch
			{
				return false;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Decode_ASN1(byte[] data)
		{
			// A fresh decoder is used per call, and whatever its GetStampList returns is appended
			// here.
			WeltaNoStampDecoder asn1StampDecoder = new WeltaNoStampDecoder();
			asn1StampDecoder.Read(data);
			_stampList.AddRange(asn1StampDecoder.GetStampList());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool Decode_GMSeal(byte[] data)
		{
			try
			{
				StringBuilder stringBuilder = new StringBuilder();
				stringBuilder.Append("Ox02测试中... \r\n");
				stringBuilder.Append("\r\n");
				// Expected layout: root[0] holds a header (IA5 id, integer version, IA5 vendor
				// id), an IA5 seal id, a property sequence and a picture sequence; root[1] holds
				// the maker certificate, an algorithm OID and a signature bit string. An element
				// of any other type makes a cast throw, which the catch turns into false with
				// nothing added.
				Asn1InputStream inputStream = new Asn1InputStream(new MemoryStream(data));
				Asn1Sequence root = inputStream.ReadObject() as Asn1Sequence;
				Asn1Sequence sealInfo = (Asn1Sequence)root[0];
				Asn1Sequence header = (Asn1Sequence)sealInfo[0];
				DerIA5String headerIdString = (DerIA5String)header[0];
				string headerId = headerIdString.GetString();
				stringBuilder.Append("CompanyID：");
				stringBuilder.Append(headerId);
				stringBuilder.Append("\r\n");
				DerInteger versionInteger = (DerInteger)header[1];
				int version = versionInteger.Value.IntValue;
				stringBuilder.Append("Version：");
				stringBuilder.Append(version);
				stringBuilder.Append("\r\n");
				DerIA5String vendorIdString = (DerIA5String)header[2];
				string vendorId = vendorIdString.GetString();
				stringBuilder.Append("签章版本号：");
				stringBuilder.Append(vendorId);
				stringBuilder.Append("\r\n");
				DerIA5String sealIdString = (DerIA5String)sealInfo[1];
				string sealId = sealIdString.GetString();
				stringBuilder.Append("签章厂商自定义标识：");
				stringBuilder.Append(sealId);
				stringBuilder.Append("\r\n");
				Asn1Sequence property = (Asn1Sequence)sealInfo[2];
				DerInteger sealTypeInteger = (DerInteger)property[0];
				int sealType = sealTypeInteger.Value.IntValue;
				stringBuilder.Append("印章类型：");
				stringBuilder.Append(sealType.ToString());
				stringBuilder.Append("\r\n");
				DerUtf8String sealNameString = (DerUtf8String)property[1];
				string sealName = sealNameString.GetString();
				stringBuilder.Append("终端用户的唯一标识：");
				stringBuilder.Append(sealName);
				stringBuilder.Append("\r\n");
				Asn1Sequence certList = (Asn1Sequence)property[2];
				byte[] userCertBytes = null;
				Asn1OctetString userCertOctets;
				// The user certificate may arrive wrapped in an octet string or as a bare element,
				// whose full encoding is used instead; either way the bytes go to CreateSignCert.
				if (certList[0] is Asn1OctetString)
				{
					userCertOctets = (Asn1OctetString)certList[0];
					userCertBytes = userCertOctets.GetOctets();
				}
				else
				{
					userCertBytes = certList[0].GetEncoded();
				}
				// CreateSignCert returns null for bad bytes; the GetEncoded call on that null then
				// throws, and the catch rejects the whole seal.
				X509Certificate userBcCert = CreateSignCert(userCertBytes);
				X509Certificate2 userCert = new X509Certificate2(userBcCert.GetEncoded());
				string userCertBase64 = Convert.ToBase64String(userCert.RawData);
				stringBuilder.Append("最终用户证书：");
				stringBuilder.Append(userCertBase64);
				stringBuilder.Append("\r\n");
				Asn1UtcTime createTime = (Asn1UtcTime)property[3];
				DateTime createDate = createTime.ToDateTime();
				stringBuilder.Append("印章制作时间：");
				stringBuilder.Append(createTime.ToString());
				stringBuilder.Append("\r\n");
				Asn1UtcTime validStartTime = (Asn1UtcTime)property[4];
				// Start and end times are converted to local time, while the creation time is kept
				// as parsed. Any year before 1990 is moved forward one century.
				DateTime startDate = validStartTime.ToDateTime().ToLocalTime();
				if (startDate.Year < 1990)
				{
					startDate = startDate.AddYears(100);
				}
				stringBuilder.Append("印章有效起始时间：");
				stringBuilder.Append(validStartTime.ToString());
				stringBuilder.Append("\r\n");
				Asn1UtcTime validEndTime = (Asn1UtcTime)property[5];
				DateTime endDate = validEndTime.ToDateTime().ToLocalTime();
				if (endDate.Year < 1990)
				{
					endDate = endDate.AddYears(100);
				}
				stringBuilder.Append("印章有效截止时间：");
				stringBuilder.Append(validEndTime.ToString());
				stringBuilder.Append("\r\n");
				Asn1Sequence picture = (Asn1Sequence)sealInfo[3];
				DerIA5String pictureTypeString = (DerIA5String)picture[0];
				string pictureType = pictureTypeString.GetString().ToLower();
				stringBuilder.Append("印模类型：");
				stringBuilder.Append(pictureType);
				stringBuilder.Append("\r\n");
				Asn1OctetString pictureOctets = (Asn1OctetString)picture[1];
				byte[] pictureData = pictureOctets.GetOctets();
				stringBuilder.Append("印模数据：");
				stringBuilder.Append(Convert.ToBase64String(pictureData));
				stringBuilder.Append("\r\n");
				// A picture that cannot be turned into an image throws here and rejects the seal.
				System.Drawing.Image img = ImageUtil.byteArrayToImage(pictureData);
				DerInteger widthInteger = (DerInteger)picture[2];
				DerInteger heightInteger = (DerInteger)picture[3];
				// Width and height pass to the stamp exactly as stored, with no resolution
				// conversion like the one used for text-field stamps.
				int width = widthInteger.Value.IntValue;
				int height = heightInteger.Value.IntValue;
				stringBuilder.Append("印模宽度：");
				stringBuilder.Append(width);
				stringBuilder.Append("\r\n");
				stringBuilder.Append("印模高度：");
				stringBuilder.Append(width);
				stringBuilder.Append("\r\n");
				Asn1Sequence signInfo = (Asn1Sequence)root[1];
				DerOctetString makerCertOctets = (DerOctetString)signInfo[0];
				X509Certificate makerBcCert = CreateSignCert(makerCertOctets.GetOctets());
				X509Certificate2 makerCert = new X509Certificate2(makerBcCert.GetEncoded());
				string makerCertBase64 = Convert.ToBase64String(makerCert.RawData);
				stringBuilder.Append("制章单位证书：");
				stringBuilder.Append(makerCertBase64);
				stringBuilder.Append("\r\n");
				DerObjectIdentifier algorithmOid = (DerObjectIdentifier)signInfo[1];
				stringBuilder.Append("摘要算法：");
				stringBuilder.Append(algorithmOid.Id);
				stringBuilder.Append("\r\n");
				DerBitString signature = (DerBitString)signInfo[2];
				string signatureBase64 = Convert.ToBase64String(signature.GetBytes());
				stringBuilder.Append("印章数据签名：");
				stringBuilder.Append(signatureBase64);
				stringBuilder.Append("\r\n");
				string keyId = "ESESSQ";
				// The stamp is added only after every field has decoded, so a failed attempt
				// leaves no partial entry for ReadAsn1Seal's fallback to trip over.
				OBVAVANStamp stamp = new OBVAVANStamp(sealId, startDate, endDate, img, pictureData, width, height, sealName, pictureType, keyId, data)
				{
					MakeSealTime = createDate,
					MakeSealCert = makerCert,
					UserCert = userCert,
					sealType = sealType,
					sealVersion = version,
					companyID = vendorId,
					Source = "ukey"
				};
				_stampList.Add(stamp);
				return true;
			}
			catch (Exception ex)
			{
				SystemLogger.Log("OBVAVANStampDecoder.Decode_GMSeal: ", ex);
				return false;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool Decode_GBSeal(byte[] sealData)
		{
			try
			{
				// Differs from the first layout in several ways. The property sequence has an
				// extra element before the certificate list, which sits at index 3. Times are
				// GeneralizedTime, with no century adjustment. root[1] is the maker certificate
				// itself. Elements that are fetched and discarded must still exist, since indexing
				// past the end throws. The "as" casts yield null on a mismatch, so the next
				// indexing throws too; both cases end in the catch.
				Asn1InputStream inputStream = new Asn1InputStream(new MemoryStream(sealData));
				Asn1Sequence root = inputStream.ReadObject() as Asn1Sequence;
				Asn1Sequence sealInfo = root[0] as Asn1Sequence;
				Asn1Sequence header = sealInfo[0] as Asn1Sequence;
				_ = header[0];
				DerInteger versionInteger = (DerInteger)header[1];
				int version = versionInteger.Value.IntValue;
				DerIA5String vendorIdString = (DerIA5String)header[2];
				string vendorId = vendorIdString.GetString();
				DerIA5String sealIdString = (DerIA5String)sealInfo[1];
				string sealId = sealIdString.GetString();
				Asn1Sequence property = sealInfo[2] as Asn1Sequence;
				DerInteger sealTypeInteger = (DerInteger)property[0];
				int sealType = sealTypeInteger.Value.IntValue;
				DerUtf8String sealNameString = (DerUtf8String)property[1];
				string sealName = sealNameString.GetString();
				_ = property[2];
				Asn1Sequence certList = (Asn1Sequence)property[3];
				Asn1OctetString userCertOctets = (Asn1OctetString)certList[0];
				byte[] userCertBytes = userCertOctets.GetOctets();
				X509Certificate userBcCert = CreateSignCert(userCertBytes);
				X509Certificate2 userCert = new X509Certificate2(userBcCert.GetEncoded());
				Asn1GeneralizedTime createTime = (Asn1GeneralizedTime)property[4];
				DateTime createDate = createTime.ToDateTime();
				Asn1GeneralizedTime validStartTime = (Asn1GeneralizedTime)property[5];
				DateTime startDate = validStartTime.ToDateTime().ToLocalTime();
				Asn1GeneralizedTime validEndTime = (Asn1GeneralizedTime)property[6];
				DateTime endDate = validEndTime.ToDateTime().ToLocalTime();
				Asn1Sequence picture = sealInfo[3] as Asn1Sequence;
				DerIA5String pictureTypeString = (DerIA5String)picture[0];
				string pictureType = pictureTypeString.GetString().ToLower();
				DerOctetString pictureOctets = (DerOctetString)picture[1];
				byte[] pictureData = pictureOctets.GetOctets();
				System.Drawing.Image img = ImageUtil.byteArrayToImage(pictureData);
				DerInteger widthInteger = (DerInteger)picture[2];
				DerInteger heightInteger = (DerInteger)picture[3];
				int width = widthInteger.Value.IntValue;
				int height = heightInteger.Value.IntValue;
				// The maker certificate goes through the same CreateSignCert path as the user
				// certificate, so a null result also fails the seal.
				DerOctetString makerCertOctets = (DerOctetString)root[1];
				byte[] makerCertBytes = makerCertOctets.GetOctets();
				X509Certificate makerBcCert = CreateSignCert(makerCertBytes);
				X509Certificate2 makeSealCert = new X509Certificate2(makerBcCert.GetEncoded());
				_ = root[2];
				_ = root[3];
				string keyId = "OBVAVANLib";
				OBVAVANStamp stamp = new OBVAVANStamp(sealId, startDate, endDate, img, pictureData, width, height, sealName, pictureType, keyId, sealData)
				{
					MakeSealTime = createDate,
					MakeSealCert = makeSealCert,
					UserCert = userCert,
					sealType = sealType,
					sealVersion = version,
					companyID = vendorId,
					Source = "ukey"
				};
				_stampList.Add(stamp);
				return true;
			}
			catch (Exception ex)
			{
				SystemLogger.Log("OBVAVANStampDecoder.Decode_GMSeal: ", ex);
				return false;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<OBVAVANStamp> GetStampList()
		{
			// Returns the live list rather than a copy, so callers that modify it change the count
			// that later ReadGMSeal and ReadGBSeal snapshots start from.
			return _stampList;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ReadStamp_test(byte[] imageBytes)
		{
			try
			{
				// Sizes the stamp with the image's horizontal resolution for both axes: 300 px at
				// 150 dpi gives 300 × 25.4 / 150 = 50.8 mm. Each call uses a new GUID as the id.
				System.Drawing.Image img = ImageUtil.byteArrayToImage(imageBytes);
				float horizontalResolution = img.HorizontalResolution;
				float widthMm = (float)(img.Width * 25.4 / horizontalResolution);
				float heightMm = (float)(img.Height * 25.4 / horizontalResolution);
				string keyId = "RTXsign";
				string companyId = Guid.NewGuid().ToString();
				string name = "mstsc.exe";
				OBVAVANStamp stamp = new OBVAVANStamp(companyId, DateTime.MaxValue, DateTime.MaxValue, img, imageBytes, widthMm, heightMm, name, keyId, "MD5withRSA", imageBytes)
				{
					Source = "ukey"
				};
				_stampList.Add(stamp);
			}
			catch (Exception ex)
			{
				SystemLogger.Log("OBVAVANStampDecoder.ReadStamp_test: ", ex);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private X509Certificate CreateSignCert(byte[] signCertBytes)
		{
			try
			{
				// Rebuilds a certificate from its three top-level parts: the to-be-signed body,
				// the signature algorithm OID and the signature bits. Only the OID is kept from
				// the algorithm sequence, so any algorithm parameters are dropped. Any parse
				// failure returns null instead of throwing.
				Asn1InputStream inputStream = new Asn1InputStream(new MemoryStream(signCertBytes));
				Asn1Sequence certSequence = inputStream.ReadObject() as Asn1Sequence;
				Asn1Sequence tbsSequence = (Asn1Sequence)certSequence[0];
				TbsCertificateStructure tbsCertificate = TbsCertificateStructure.GetInstance(tbsSequence);
				Asn1Sequence algorithmSequence = (Asn1Sequence)certSequence[1];
				DerObjectIdentifier algorithmOid = algorithmSequence[0] as DerObjectIdentifier;
				AlgorithmIdentifier sigAlgID = new AlgorithmIdentifier(algorithmOid);
				DerBitString sigBits = (DerBitString)certSequence[2];
				X509CertificateStructure certificateStructure = new X509CertificateStructure(tbsCertificate, sigAlgID, sigBits);
				return new X509Certificate(certificateStructure);
			}
			catch
			{
				return null;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public OBVAVANStampDecoder()
		{
			// The list must exist before any Read call, because every decoder appends to it and
			// the single-seal readers index into it.
			_stampList = new List<OBVAVANStamp>();
		}
	}
}
