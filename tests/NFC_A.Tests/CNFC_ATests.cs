/*
 * xUnit tests of the NFC-A decoder's tree output, statuses and out values. Frame builds an event
 * the same way the trace tool does, and Text flattens the decoded tree into indented lines
 * carrying status names, which the assertions compare. Most tests call several decoder methods in
 * a row because the decoder carries state between frames: the cascade level, the NFCID1 size from
 * SENS_RES, and any collision found in an SDD_RES that a later SDD_REQ is checked against. Collide
 * sets up that collision for the tests that need one.
 */
using System;
using System.Collections.Generic;
using DecodeUtils;
using DecodeUtils.Enums;
using DecodeUtils.Events;
using DecoderContactLess;
using DecoderISO14443_3;
using DecoderMPLogC;
using NFC_A;
using Xunit;

namespace NFC_A.Tests
{
    /// <summary>
    /// The jobs of the NFC-A decoder, called frame by frame as the analyzer (examples/DecodeTrace) calls them.
    /// </summary>
    public class CNFC_ATests
    {
        /// <summary>
        /// xUnit creates a new instance of the class for each test, so every test starts from a
        /// fresh decoder and state carries over only within a single test.
        /// </summary>
        private readonly CNFC_A m_decoder = new CNFC_A();

        /// <summary>
        /// Event of a frame given in hex, with the logged modulation sequences when given.
        /// </summary>
        private static CEvent Frame(string hex, string sequences = null)
        {
            // Convert.FromHexString rejects spaces, so they are removed first; "93 20" becomes {
            // 0x93, 0x20 }.
            CEvent cevent = new CEvent(Convert.FromHexString(hex.Replace(" ", "")));
            // Passing null leaves LinkedObject null, as for a trace line without seq=; an empty
            // string instead gives a linked event with an empty list.
            if (sequences != null)
            {
                CTypeALinkedEvent linkedEvent = new CTypeALinkedEvent();
                foreach (char sequence in sequences)
                {
                    linkedEvent.SequencesList.Add(new CEventBase { EventType = new CMPLogType(sequence.ToString()) });
                }
                cevent.LinkedObject = linkedEvent;
            }
            return cevent;
        }

        /// <summary>
        /// The decoded tree, one node a line indented by depth, with the status name of each node.
        /// </summary>
        private static string Text(CEvent cevent)
        {
            List<string> lines = new List<string>();
            AddLines(cevent.ValueNode, string.Empty, lines);
            return string.Join("\n", lines);
        }

        /// <summary>
        /// Only the status name is added, in brackets. Tests that care about a description read
        /// EventNodeStatus.StatusDescription directly.
        /// </summary>
        private static void AddLines(CEventNode node, string indent, List<string> lines)
        {
            string status = node.EventNodeStatus.StatusName;
            lines.Add(indent + node.Value + (status != string.Empty ? " [" + status + "]" : string.Empty));
            foreach (CEventNode child in node.Children)
            {
                AddLines(child, indent + "  ", lines);
            }
        }

        /// <summary>
        /// Finds a collision on a single size NFCID1, by default on bit 7 of byte 2 of 12 74 56 78.
        /// </summary>
        private void Collide(string sddRes = "12 74 56 78 08", string sequences = "DEDEEDEEEDEEDEDDCDDDD", int collisionByte = 2)
        {
            // The setup runs SENS_REQ, then a single size SENS_RES, then a cascade level 1
            // SDD_REQ, so that the SDD_RES and its sequence list are decoded at cascade level 1.
            m_decoder.Decode_SENSA_REQ(Frame("26"));
            m_decoder.Decode_SENSA_RES(Frame("04 00"), out _);
            m_decoder.DecodeSDD_OR_SEL_REQ(Frame("93 20"));
            string text = Text(m_decoder.DecodeSDD_RES(Frame(sddRes, sequences)));
            // The trailing "\n" pins the exact byte number and that the line carries no status.
            Assert.Contains("  Collision detected on byte " + collisionByte + "\n", text);
            // For 12 74 56 78 the XOR is 12^74=66, 66^56=30, 30^78=48, so the received 08 is
            // wrong. The decoder attributes that to the collision rather than raising BCC_ERROR.
            Assert.Contains("  BCC: 08 (Incorrect BCC due to collision)", text);
        }

        [Fact]
        public void SensReqNamesItsByteAndSetsCascadeLevel1()
        {
            m_decoder.DecodeSDD_OR_SEL_REQ(Frame("95 20"));
            CEvent cevent = m_decoder.Decode_SENSA_REQ(Frame("26"));
            // The root holds the kind, and its one child holds the byte.
            Assert.Equal("SENS_REQ\n  26", Text(cevent));
            Assert.False(cevent.HasCRC);
            CEvent sddReq = Frame("93 20");
            // Although the earlier 95 20 had moved to cascade level 2, the SENS_REQ resets it, so
            // 93 20 is level 1 and raises no error.
            Assert.Equal(1, m_decoder.DecodeSDD_OR_SEL_REQ(sddReq));
            Assert.DoesNotContain("CASCADE_LEVEL_ERROR", Text(sddReq));
        }

        [Fact]
        public void AllReqNamesItsByteAndSetsCascadeLevel0()
        {
            CEvent cevent = m_decoder.Decode_ALLA_REQ(Frame("52"));
            Assert.Equal("ALL_REQ\n  52", Text(cevent));
            // After ALL_REQ the level is 0, and 91 is not a select command (compare
            // CascadeLevelErrorAndInvalidSelCmd).
            Assert.Equal(0, m_decoder.DecodeSDD_OR_SEL_REQ(Frame("91 20")));
        }

        [Fact]
        public void ReqSentInAn8BitFrameIsFlagged()
        {
            // Only the sequence lists differ. The ten-letter list gives the plain tree, while the
            // twelve-letter ones end with a 7-bit status: NFC_A_7_BITS for SENS_REQ and
            // NFC_A_7_BITS_ALL for ALL_REQ.
            Assert.Equal("SENS_REQ\n  26", Text(m_decoder.Decode_SENSA_REQ(Frame("26", "ZEDDEEEEEY"))));
            Assert.EndsWith("(short frame). [NFC_A_7_BITS]", Text(m_decoder.Decode_SENSA_REQ(Frame("26", "ZEDDEEEEEEEY"))));
            Assert.EndsWith("(short frame). [NFC_A_7_BITS_ALL]", Text(m_decoder.Decode_ALLA_REQ(Frame("52", "ZEDEEDEDEEEY"))));
        }

        [Fact]
        public void SensResDecodesBothBytes()
        {
            CEvent cevent = m_decoder.Decode_SENSA_RES(Frame("44 00"), out int tagNumber);
            // The frame 44 00 is shown as "00 44", last byte first. Its tag number is 0 because it
            // is not a Type 1 Tag.
            Assert.Equal("SENS_RES\n  SENS_RES: 00 44\n  Bit frame SSD: 4 (Other than Type 1 Tag platform)\n"
                + "  NFCID1 size: double (7 bytes)\n  Other than Type1 Tag platform configuration: 0", Text(cevent));
            Assert.Equal(0, tagNumber);
            Assert.Equal(Enums.EErrorCode.NoError, cevent.Status);
            string type1 = "SENS_RES\n  SENS_RES: 0C 00\n  Bit frame SSD: 0 (Type1 Tag platform)\n"
                + "  NFCID1 size: single (4 bytes)\n  Type1 Tag platform configuration: 12";
            // 00 0C is a Type 1 Tag with configuration 12 (0x0C) and tag 1. DecodeSENS_RES
            // produces the same tree as Decode_SENSA_RES.
            Assert.Equal(type1, Text(m_decoder.Decode_SENSA_RES(Frame("00 0C"), out tagNumber)));
            Assert.Equal(1, tagNumber);
            Assert.Equal(type1, Text(m_decoder.DecodeSENS_RES(Frame("00 0C"), out tagNumber)));
            Assert.Equal(1, tagNumber);
        }

        [Fact]
        public void SensResErrors()
        {
            CEvent cevent = m_decoder.Decode_SENSA_RES(Frame("44 0C"), out _);
            // 44 0C mixes a non-Type-1 SSD with a Type 1 configuration. It is flagged on the last
            // node and sets the BadSENSRESBit event status.
            Assert.EndsWith("Type1 Tag platform configuration: 12 [SENS_RES_BITS_ERROR_BYTE1_BYTE2]", Text(cevent));
            Assert.Equal(Enums.EErrorCode.MPOSCollision_SemanticError_BadSENSRESBit, cevent.Status);
            // A single byte is truncated. A third byte, 11, gets an INVALID_BYTES node, with the
            // SENS_RES length status as its child.
            cevent = m_decoder.Decode_SENSA_RES(Frame("44"), out _);
            Assert.Equal(Enums.EErrorCode.MPOSCollision_TruncatedCMD_SENSRES, cevent.Status);
            cevent = m_decoder.Decode_SENSA_RES(Frame("44 00 11"), out _);
            Assert.EndsWith("  Invalid bytes: 11 [INVALID_BYTES]\n    SENS_RES must contains 2 Bytes [INVALID_SENS_RES_A_LENGTH]", Text(cevent));
        }

        [Fact]
        public void SddReqAndSelReqDecodeEachCascadeLevel()
        {
            m_decoder.Decode_SENSA_REQ(Frame("26"));
            m_decoder.Decode_SENSA_RES(Frame("44 00"), out _);
            CEvent sddReq = Frame("93 20");
            Assert.Equal(1, m_decoder.DecodeSDD_OR_SEL_REQ(sddReq));
            // SEL_PAR gives the byte count in its high nibble and the bit count in its low nibble:
            // 20 is 2 bytes and 0 bits, 70 is 7 bytes.
            Assert.Equal("SDD_REQ\n  SEL_CMD: 93 (Select cascade level 1)\n  SEL_PAR: 20\n    Byte count: 2\n    Bit  count: 0", Text(sddReq));
            m_decoder.DecodeSDD_RES(Frame("88 04 A1 B2 9F"));
            // BCC 9F is 88^04=8C, 8C^A1=2D, 2D^B2=9F. The 7 bytes counted by SEL_PAR are SEL_CMD,
            // SEL_PAR, CT, three NFCID1 bytes and the BCC, and CRC_A follows them.
            CEvent selReq = Frame("93 70 88 04 A1 B2 9F AE 4B");
            Assert.Equal(1, m_decoder.DecodeSDD_OR_SEL_REQ(selReq));
            Assert.Equal("SEL_REQ\n  SEL_CMD: 93 (Select cascade level 1)\n  SEL_PAR: 70\n    Byte count: 7\n    Bit  count: 0\n"
                + "  CT = 88\n  NFCID1-0: 04\n  NFCID1-1: A1\n  NFCID1-2: B2\n  BCC: 9F\n  CRC_A: AE 4B", Text(selReq));
            Assert.True(selReq.HasCRC);
            m_decoder.DecodeSEL_RES(Frame("04 DA 17"), out _, out _);
            // SAK 04 leaves the NFCID1 incomplete, so 95 20 is level 2. There, C3^D4^E5^F6 = 04
            // and numbering continues at NFCID1-3.
            Assert.Equal(2, m_decoder.DecodeSDD_OR_SEL_REQ(Frame("95 20")));
            m_decoder.DecodeSDD_RES(Frame("C3 D4 E5 F6 04"));
            selReq = Frame("95 70 C3 D4 E5 F6 04 9E 03");
            Assert.Equal(2, m_decoder.DecodeSDD_OR_SEL_REQ(selReq));
            Assert.EndsWith("  NFCID1-3: C3\n  NFCID1-4: D4\n  NFCID1-5: E5\n  NFCID1-6: F6\n  BCC: 04\n  CRC_A: 9E 03", Text(selReq));
            Assert.Equal(3, m_decoder.DecodeSDD_OR_SEL_REQ(Frame("97 20")));
        }

        [Fact]
        public void SddResDecodesTheNfcid1OfItsCascadeLevel()
        {
            m_decoder.Decode_SENSA_RES(Frame("44 00"), out _);
            m_decoder.DecodeSDD_OR_SEL_REQ(Frame("93 20"));
            CEvent cevent = m_decoder.DecodeSDD_RES(Frame("88 04 A1 B2 9F"));
            // SDD_RES prints NFCID1 bytes with "=" where SEL_REQ uses ":", and it has no CRC.
            Assert.Equal("SDD_RES\n  CT = 88\n  NFCID1-0 = 04\n  NFCID1-1 = A1\n  NFCID1-2 = B2\n  BCC: 9F", Text(cevent));
            Assert.False(cevent.HasCRC);
            m_decoder.DecodeSDD_OR_SEL_REQ(Frame("95 20"));
            // At level 2 there is no CT, so all four bytes are NFCID1-3 to NFCID1-6.
            cevent = m_decoder.DecodeSDD_RES(Frame("C3 D4 E5 F6 04"));
            Assert.Equal("SDD_RES\n  NFCID1-3 = C3\n  NFCID1-4 = D4\n  NFCID1-5 = E5\n  NFCID1-6 = F6\n  BCC: 04", Text(cevent));
            Assert.Equal(Enums.EErrorCode.NoError, cevent.Status);
        }

        [Fact]
        public void SelResTellsWhetherTheNfcid1IsComplete()
        {
            CEvent cevent = m_decoder.DecodeSEL_RES(Frame("04 DA 17"), out int tag, out bool nfcidComplete);
            Assert.Equal("SEL_RES\n  SEL_RES: 04\n  NFCID1 not complete\n  CRC_A: DA 17", Text(cevent));
            Assert.False(nfcidComplete);
            cevent = m_decoder.DecodeSEL_RES(Frame("00 FE 51"), out tag, out nfcidComplete);
            // SAK 00 completes the NFCID1 as a Type 2 Tag with tag number 1.
            Assert.Equal("SEL_RES\n  SEL_RES: 00\n  NFCID1 complete\n  Configured for Type 2 Tag platform\n  CRC_A: FE 51", Text(cevent));
            Assert.True(nfcidComplete);
            Assert.Equal(1, tag);
            Assert.True(cevent.HasCRC);
        }

        [Theory]
        [InlineData("20", 2, "Configured for Type 4A Tag platform, compliant with [ISO/IEC_14443]")]
        [InlineData("40", 3, "Configured for the NFC-DEP Protocol")]
        [InlineData("60", 4, "Configured for Type 4A Tag platform and the NFC-DEP Protocol")]
        public void SelResPlatforms(string sak, int expectedTag, string platform)
        {
            CEvent cevent = m_decoder.DecodeSEL_RES(Frame(sak + " 00 00"), out int tag, out _);
            // Surrounding the platform with "\n" on both sides makes it match a whole line.
            Assert.Contains("\n  " + platform + "\n", Text(cevent));
            Assert.Equal(expectedTag, tag);
        }

        [Fact]
        public void SlpReqChecksItsCrc()
        {
            CEvent cevent = m_decoder.DecodeSLP_REQ(Frame("50 00 57 CD"));
            // The tree lists the two SLP_REQ bytes, then the CRC node.
            Assert.Equal("SLP_REQ\n  SLP_REQ: 50 00\n  CRC_A: 57 CD", Text(cevent));
            Assert.True(cevent.HasCRC);
            Assert.Equal(Enums.EErrorCode.NoError, cevent.Status);
            cevent = m_decoder.DecodeSLP_REQ(Frame("50"));
            // One byte of a 4-byte frame is fewer than the 2 bytes before the CRC, so the node
            // shows "1 of 4 bytes" rather than "CRC missing".
            Assert.Equal("SLP_REQ\n  Truncated frame: 1 of 4 bytes [TRUNCATED_FRAME]", Text(cevent));
            Assert.Equal(Enums.EErrorCode.MPOSCollision_TruncatedCMD_SENSRES, cevent.Status);
        }

        [Fact]
        public void ByteChecksFlagTheNode()
        {
            // A node from an empty frame serves only as a parent. Matching bytes return false and
            // add nothing, while each mismatch returns true and adds one child, in call order.
            CEventNode node = new CEvent(new byte[0]).ValueNode;
            Assert.False(m_decoder.DetectSELRESByteError(0x04, 0x04, node));
            Assert.False(m_decoder.DetectNFCID1MostSignificantByte(0x04, 0x88, node));
            Assert.Empty(node.Children);
            Assert.True(m_decoder.DetectSELRESByteError(0x05, 0x04, node));
            // This check is the reverse of the other: it fires when the byte equals 88.
            Assert.True(m_decoder.DetectNFCID1MostSignificantByte(0x88, 0x88, node));
            Assert.Equal("INVALID_SEL_RES_BYTE", node.Children[0].EventNodeStatus.StatusName);
            Assert.Equal(CNFCAStatus.INVALID_SDD_RES_NFCID1_CL1_DESC, node.Children[1].Value);
        }

        [Fact]
        public void Nfcid1Cl1ByteOf88IsFlagged()
        {
            // With a single size NFCID1, a leading 88 is flagged because it is not a CT. Its BCC
            // 92 (88^34=BC, BC^56=EA, EA^78=92) is correct, so only the 88 is flagged.
            m_decoder.Decode_SENSA_RES(Frame("04 00"), out _);
            m_decoder.DecodeSDD_OR_SEL_REQ(Frame("93 20"));
            Assert.Contains("  NFCID1-0 = 88\n  NFCID1 CL1 most significant byte must be different from ('88')h [INVALID_SDD_RES_NFCID1_CL1]\n",
                Text(m_decoder.DecodeSDD_RES(Frame("88 34 56 78 92"))));
        }

        [Fact]
        public void StatusesGiveTheirNameDescriptionLabelAndRelevance()
        {
            // A status built from the enum takes the enum's name and the matching description
            // constant.
            CNFCAStatus status = new CNFCAStatus(CNFCAStatus.ENFCAStatus.BCC_ERROR);
            Assert.Equal("BCC_ERROR", status.StatusName);
            Assert.Equal(CNFCAStatus.BCC_ERROR_DESC, status.StatusDescription);
            Assert.Equal(CNFCAStatus.SEL_CMD_INVALID_DESC, status.GetDescription("SEL_CMD_INVALID"));
            // For a framework status name, GetDescription falls back to the framework's text, and
            // GetErrorLabel gives an empty label.
            Assert.Equal("CRC error", status.GetDescription("CRC_ERROR"));
            Assert.Equal("BCC", CNFCAStatus.GetErrorLabel(CNFCAStatus.ENFCAStatus.BCC_ERROR));
            Assert.Equal("SEL_CMD validity", CNFCAStatus.GetErrorLabel("SEL_CMD_INVALID"));
            Assert.Equal(string.Empty, CNFCAStatus.GetErrorLabel("CRC_ERROR"));
            CNFC_AType sddRes = new CNFC_AType(CNFC_AType.ENFC_AType.SDD_RES);
            // Relevance depends on the frame type: BCC_ERROR is RELEVANT on an SDD_RES but
            // IRRELEVANT on a SEL_RES.
            Assert.Equal(ERelevantError.RELEVANT, CNFCAStatus.IsRelevantError("BCC_ERROR", sddRes));
            Assert.Equal(ERelevantError.POTENTIALLY_RELEVANT, CNFCAStatus.IsRelevantError("CRC_ERROR", sddRes));
            Assert.Equal(ERelevantError.IRRELEVANT, CNFCAStatus.IsRelevantError("BCC_ERROR", new CNFC_AType(CNFC_AType.ENFC_AType.SEL_RES)));
        }

        [Fact]
        public void EventTypesNameTheFrames()
        {
            CNFC_AType type = new CNFC_AType(CNFC_AType.ENFC_AType.SDD_REQ);
            Assert.Equal("SDD_REQ", type.EventType);
            Assert.True(type.IsType(CNFC_AType.ENFC_AType.SDD_REQ));
            // ChangeType changes this object in place, so IsType no longer matches the old type.
            type.ChangeType(CNFC_AType.ENFC_AType.SEL_REQ);
            Assert.False(type.IsType(CNFC_AType.ENFC_AType.SDD_REQ));
            // The label lists come in enum order: five reader frames, then three card frames.
            Assert.Equal(new[] { "SENS_REQ", "ALL_REQ", "SDD_REQ", "SEL_REQ", "SLP_REQ" }, CNFC_AType.GetReaderNFC_ATypeLabel());
            Assert.Equal(new[] { "SENS_RES", "SDD_RES", "SEL_RES" }, CNFC_AType.GetCardNFC_ATypeLabel());
            Assert.Equal("HLTA", new CNFC_AType(C14443Type.E14443Type.HLTA).EventType);
            Assert.Equal("Card", new CNFC_AType(CEventType.EEventTypeBase.Card).EventType);
            Assert.Equal("Undefined", new CNFC_AType().EventType);
        }

        [Fact]
        public void BccAndCrcErrorsNameTheValidValue()
        {
            m_decoder.Decode_SENSA_RES(Frame("44 00"), out _);
            m_decoder.DecodeSDD_OR_SEL_REQ(Frame("93 20"));
            // Valid BCC 9F is the XOR from SddReqAndSelReqDecodeEachCascadeLevel, so 9E is
            // flagged.
            Assert.EndsWith("  BCC: 9E (Valid BCC is 9F) [BCC_ERROR]", Text(m_decoder.DecodeSDD_RES(Frame("88 04 A1 B2 9E"))));
            CEvent selReq = Frame("93 70 88 04 A1 B2 9E AE 4C");
            m_decoder.DecodeSDD_OR_SEL_REQ(selReq);
            // The CRC also covers the BCC, so AE 4B, which is valid for BCC 9F, is wrong here.
            Assert.EndsWith("  BCC: 9E (Valid BCC is 9F) [BCC_ERROR]\n  CRC_A: AE 4C [CRC_ERROR]", Text(selReq));
            // Index 7 is the CRC node: SEL_CMD, SEL_PAR, CT, three NFCID1 bytes and the BCC come
            // before it.
            Assert.Equal("CRC error (Valid CRC is 27 5A)", selReq.ValueNode.Children[7].EventNodeStatus.StatusDescription);
            Assert.EndsWith("  CRC_A: DA 18 [CRC_ERROR]", Text(m_decoder.DecodeSLP_REQ(Frame("50 00 DA 18"))));
        }

        [Fact]
        public void CascadeLevelErrorAndInvalidSelCmd()
        {
            m_decoder.DecodeSDD_OR_SEL_REQ(Frame("95 20"));
            CEvent cevent = Frame("93 20");
            m_decoder.DecodeSDD_OR_SEL_REQ(cevent);
            // After 95 20 has set level 2, a 93 is out of order and its SEL_CMD node is flagged.
            Assert.Contains("  SEL_CMD: 93 (Select cascade level 1) [CASCADE_LEVEL_ERROR]\n", Text(cevent));
            cevent = Frame("91 20");
            m_decoder.DecodeSDD_OR_SEL_REQ(cevent);
            Assert.Contains("  SEL_CMD: 91 (Unknown) [SEL_CMD_INVALID]\n", Text(cevent));
        }

        [Theory]
        [InlineData("12 74 56 78 08", "DEDEEDEEEDEEDEDDCDDDD", 2, "93 37 12 74", "00 56 78 48")]
        [InlineData("32 37 56 78 08", "DEDEEDCDDDD", 1, "93 26 32", "00 35 56 78 29")]
        public void CollisionIsResolvedBySddReqAndTheRestOfTheNfcid1(string sddRes, string sequences, int collisionByte, string sddReq, string rest)
        {
            Collide(sddRes, sequences, collisionByte);
            CEvent cevent = Frame(sddReq);
            m_decoder.DecodeSDD_OR_SEL_REQ(cevent);
            // Substring(6) drops SEL_CMD and SEL_PAR ("93 37 "), and each requested byte is
            // expected on its own line under the node.
            Assert.Contains("  NFCID bytes (requested)\n    " + sddReq.Substring(6).Replace(" ", "\n    "), Text(cevent));
            // No "[" anywhere means that no node in the SDD_REQ carries a status.
            Assert.DoesNotContain("[", Text(cevent));
            cevent = m_decoder.DecodeSDD_RES(Frame(rest));
            // The BCC is the last byte, and it is the XOR over the resolved NFCID1: 12^74^56^78 =
            // 48, and 32^35^56^78 = 29.
            Assert.EndsWith("  BCC: " + rest.Substring(rest.Length - 2), Text(cevent));
            Assert.Equal(Enums.EErrorCode.NoError, cevent.Status);
        }

        [Theory]
        [InlineData("93 47 12 74 56 78", "SEL_PAR_BYTE_COUNT_ERROR")]
        [InlineData("93 32 12 00", "SEL_PAR_BIT_COUNT_ERROR")]
        [InlineData("93 20", "SEL_PAR_COLLISION_NOT_SEEN_ERROR")]
        public void SddReqDisagreesWithTheCollision(string frame, string error)
        {
            Collide();
            CEvent sddReq = Frame(frame);
            m_decoder.DecodeSDD_OR_SEL_REQ(sddReq);
            // Substring(3, 2) is the SEL_PAR hex, the node on which each disagreement with the
            // collision is expected.
            Assert.Contains("  SEL_PAR: " + frame.Substring(3, 2) + " [" + error + "]\n", Text(sddReq));
        }

        [Fact]
        public void SddReqChecksTheRequestedBytes()
        {
            m_decoder.Decode_SENSA_RES(Frame("04 00"), out _);
            m_decoder.DecodeSDD_OR_SEL_REQ(Frame("93 20"));
            // This SDD_RES has no sequence list, so no collision is recorded.
            m_decoder.DecodeSDD_RES(Frame("12 34 56 78 08"));
            CEvent sddReq = Frame("93 34 13 04");
            m_decoder.DecodeSDD_OR_SEL_REQ(sddReq);
            // An SDD_REQ with a bit count (SEL_PAR 34) is flagged because no collision was seen.
            // Its requested 13 differs from the received 12.
            Assert.Contains("  SEL_PAR: 34 [SEL_PAR_COLLISION_ERROR]\n", Text(sddReq));
            Assert.Contains("  NFCID bytes (requested) [INVALID_SDD_REQ_REQUESTED_BYTES]\n", Text(sddReq));
            // Index 2 is the requested-bytes node, after SEL_CMD and SEL_PAR.
            Assert.EndsWith("(Expected byte was 12)", sddReq.ValueNode.Children[2].EventNodeStatus.StatusDescription);
        }

        [Fact]
        public void TruncatedFramesAndExtraBytes()
        {
            CEvent cevent = Frame("93 20 11");
            m_decoder.DecodeSDD_OR_SEL_REQ(cevent);
            // Each kind checked in this test appends extra trailing bytes as an INVALID_BYTES node
            // at the end of the tree and sets the InvalidBytesInCMD event status.
            Assert.EndsWith("    Bit  count: 0\n  Invalid bytes: 11 [INVALID_BYTES]", Text(cevent));
            Assert.Equal(Enums.EErrorCode.MPOSCollision_InvalidBytesInCMD, cevent.Status);
            cevent = Frame("93 70 88 04 A1 B2 9F AE 4B 12");
            m_decoder.DecodeSDD_OR_SEL_REQ(cevent);
            Assert.EndsWith("  CRC_A: AE 4B\n  Invalid bytes: 12 [INVALID_BYTES]", Text(cevent));
            // 4 of the 9 bytes announced by SEL_PAR 70 marks the frame as truncated.
            cevent = Frame("93 70 88 04");
            m_decoder.DecodeSDD_OR_SEL_REQ(cevent);
            Assert.Equal(Enums.EErrorCode.MPOSCollision_TruncatedCMD_SENSRES, cevent.Status);
            cevent = m_decoder.DecodeSDD_RES(Frame("88 04 A1 B2 9F 00"));
            Assert.EndsWith("  BCC: 9F\n  Invalid bytes: 00 [INVALID_BYTES]", Text(cevent));
            Assert.Equal(Enums.EErrorCode.MPOSCollision_InvalidBytesInCMD, cevent.Status);
            // 2 of 3 bytes still has the SAK, so the node says "CRC missing". No CRC node is
            // added, and HasCRC stays false.
            cevent = m_decoder.DecodeSEL_RES(Frame("04 DA"), out _, out _);
            Assert.EndsWith("  Truncated frame: CRC missing [TRUNCATED_FRAME]", Text(cevent));
            Assert.Equal(Enums.EErrorCode.MPOSCollision_TruncatedCMD_SENSRES, cevent.Status);
            Assert.False(cevent.HasCRC);
            cevent = m_decoder.DecodeSLP_REQ(Frame("50 00 57 CD 00"));
            Assert.EndsWith("  CRC_A: 57 CD\n  Invalid bytes: 00 [INVALID_BYTES]", Text(cevent));
            Assert.Equal(Enums.EErrorCode.MPOSCollision_InvalidBytesInCMD, cevent.Status);
        }
    }
}
