/*
 * Decodes NFC-A (ISO/IEC 14443 Type A) polling, anticollision, select and sleep frames held in
 * CEvent objects. Each decoder sets the event type, adds child nodes for the decoded fields, and
 * attaches error statuses to nodes or to the event. One CNFC_A instance carries state from call to
 * call: the UID size from SENS_RES, the cascade level from SEL_CMD, the NFCID1 bytes gathered from
 * SDD responses, and the byte and bit where a collision was found. The decoders depend on being
 * called in exchange order: Decode_SENSA_RES creates the byte list, DecodeSDD_OR_SEL_REQ sets the
 * cascade level, DecodeSDD_RES fills the list and records collisions, and the next SDD request is
 * checked against that record. CRC checks go to CCRCTools, and marking of surplus bytes goes to
 * CFrameTools.
 */
namespace NFC_A
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using DecodeUtils;
    using DecodeUtils.Events;
    using DecoderContactLess;
    /// <summary>
    /// The fields hold decoding state across calls, so feeding frames from two unrelated exchanges
    /// through one instance would mix their cascade levels, UID bytes and collision positions.
    /// </summary>
    public class CNFC_A
    {
        /// <summary>
        /// Set by DecodeSDD_RES when a linked sequence passes SequenceGenericEvent.IsSequenceC. The
        /// following SDD_REQ reads it to decide whether a SEL_PAR other than 0x20 is allowed, and
        /// the following SDD_RES reads it to decide whether to merge its first byte into the last
        /// stored byte.
        /// </summary>
        private bool m_sequenceCollisionDetected;
        /// <summary>
        /// Holds 1 to 3 from the SEL_CMD byte, or 0 after ALL_REQ. It chooses the NFCID1 index
        /// offset (0, 3 or 6) and whether the first UID byte of a frame is shown as NFCID1 or CT.
        /// SENS_REQ resets it to 1, and so does a SEL_RES that reports a complete NFCID1.
        /// </summary>
        private int m_currentCascadeLevel;
        /// <summary>
        /// Holds 1, 2 or 3 for a single, double or triple UID, taken from bits 7-6 of the first
        /// SENS_RES byte. An RFU value leaves the previous setting in place.
        /// </summary>
        private int m_currentUIDSize;
        /// <summary>
        /// Collision position computed in DecodeSDD_RES from the index of the colliding sequence.
        /// The SEL_PAR of the next SDD_REQ is compared against it and against m_bitCollision.
        /// </summary>
        private int m_byteCollision;
        private int m_bitCollision;
        /// <summary>
        /// NFCID1 bytes gathered from SDD responses. It stays null until the first
        /// Decode_SENSA_RES, so until then DecodeSDD_RES stores nothing and the SDD_REQ byte
        /// comparison is skipped.
        /// </summary>
        private List<byte> m_nfcid1;
        public CNFC_A()
        {
            m_sequenceCollisionDetected = false;
            m_currentCascadeLevel = 1;
            m_currentUIDSize = 1;
            m_byteCollision = 0;
            m_bitCollision = 0;
            m_nfcid1 = null;
        }
        /// <summary>
        /// Labels the event as SENS_REQ, adds the command byte as a value node and restarts
        /// anticollision at cascade level 1. No CRC is expected.
        /// </summary>
        public CEvent Decode_SENSA_REQ(CEvent cevent)
        {
            CNFCAStatus status;
            cevent.EventType = new CNFC_AType(CNFC_AType.ENFC_AType.SENSA_REQ);
            cevent.ValueNode.Value = cevent.EventType.EventType;
            cevent.ValueNode.AddChild(cevent.ValueBytes[0].ToString("X2"), new CEventNodeType(CEventNodeType.EEventNodeTypeBase.Value), 1);
            if (cevent.LinkedObject != null)
            {
                CTypeALinkedEvent linkedEvent = cevent.LinkedObject as CTypeALinkedEvent;
                // A linked Type A event holding more than ten sequences gets the 7-bit status
                // node. A linked object of another type, or one with a null list, adds no status.
                if (linkedEvent != null
                    && linkedEvent.SequencesList != null
                    && linkedEvent.SequencesList.Count>10)            
                {
                status = new CNFCAStatus(CNFCAStatus.ENFCAStatus.NFC_A_7_BITS);
                CEventNode node = cevent.ValueNode.AddChild(status.StatusDescription, 0);
                node.EventNodeStatus = status;
                }
            }
            cevent.HasCRC = false;
            m_currentCascadeLevel = 1;
            return cevent;
        }
        /// <summary>
        /// Decodes ALL_REQ the same way as SENS_REQ, with its own type and status. It sets the
        /// cascade level to 0 instead of 1. Because the next SEL_CMD compares against a previous
        /// level of 0, no level can be reported as a cascade level error after ALL_REQ.
        /// </summary>
        public CEvent Decode_ALLA_REQ(CEvent cevent)
        {
            m_currentCascadeLevel = 0;
            CNFCAStatus status;
            cevent.EventType = new CNFC_AType(CNFC_AType.ENFC_AType.ALLA_REQ);
            cevent.ValueNode.Value = cevent.EventType.EventType;
            cevent.ValueNode.AddChild(cevent.ValueBytes[0].ToString("X2"), new CEventNodeType(CEventNodeType.EEventNodeTypeBase.Value), 1);
            if (cevent.LinkedObject != null)
            {
                CTypeALinkedEvent linkedEvent = cevent.LinkedObject as CTypeALinkedEvent;
                if (linkedEvent != null
                    && linkedEvent.SequencesList != null
                    && linkedEvent.SequencesList.Count>10)            
                {
                  status = new CNFCAStatus(CNFCAStatus.ENFCAStatus.NFC_A_7_BITS_ALL);
                  CEventNode node = cevent.ValueNode.AddChild(status.StatusDescription, 0);
                  node.EventNodeStatus = status;
                }
            }
            cevent.HasCRC = false;
            return cevent;
        }
        /// <summary>
        /// Decodes the two-byte SENS_RES. tagNumber is 1 only when the SSD bits are zero, and 0
        /// otherwise. The UID size is stored for later SDD and SEL frames, and a fresh empty
        /// m_nfcid1 list is started for the new target. No CRC is expected.
        /// </summary>
        public CEvent Decode_SENSA_RES(CEvent cevent, out int tagNumber)
        {
            byte byteSSD;
            cevent.EventType = new CNFC_AType(CNFC_AType.ENFC_AType.SENSA_RES);
            cevent.ValueNode.Value = cevent.EventType.EventType;
            tagNumber = 0;
            string frameValue = "";
            string uidSize = "";
            string platform = "";
            byte ssd, bc;
            CEventNode verifyLengthError;
            if (cevent.NBBytes > 1)
            {
                // Both bytes are shown with ValueBytes[1] before ValueBytes[0].
                cevent.ValueNode.AddChild(cevent.EventType.EventType + ": " + cevent.ValueBytes[1].ToString("X2") + " " + cevent.ValueBytes[0].ToString("X2"));
            }
            // Verify size
            if (cevent.NBBytes > 0)
            {
                byteSSD = cevent.ValueBytes[0];

                // The low five bits of byte 0 hold the SSD. For example, 0x44 gives 0x04, a single
                // bit, so it is shown as a bit frame SSD for a platform other than Type 1. Zero is
                // shown as the Type 1 platform. A value with several bits set, such as 0x03, is
                // shown as anticollision.
                ssd = (byte)(byteSSD & 0x1F);

                if (ssd == 0x10
                    || ssd == 0x08
                    || ssd == 0x04
                    || ssd == 0x02
                    || ssd == 0x01
                    || ssd == 0x00)
                {
                    if (ssd == 0)
                    {
                        frameValue = "Bit frame SSD: " + ssd + " (Type1 Tag platform)";
                        tagNumber = 1;
                    }
                    else
                    {
                        frameValue = "Bit frame SSD: " + ssd + " (Other than Type 1 Tag platform)";
                    }
                }
                else
                {
                    frameValue = "Bit frame Anticollision: " + ssd;
                }

                // Bits 7-6 give the UID size. For example, 0x44 & 0xC0 = 0x40, and shifting right
                // by 6 gives 1, which is reported as double (7 bytes) and stored as
                // m_currentUIDSize 2.
                bc = (byte)(byteSSD & 0xC0);
                bc >>= 6;

                if (bc == 0)
                {
                    uidSize="NFCID1 size: single (4 bytes)";
                    m_currentUIDSize = 1;
                }

                else if (bc == 1)
                {
                    uidSize = "NFCID1 size: double (7 bytes)";
                    m_currentUIDSize = 2;
                }

                else if (bc == 2)
                {
                    uidSize = "NFCID1 size: triple (10 bytes)";
                    m_currentUIDSize = 3;
                }
                else
                {
                    // bc == 3 changes only the label, so m_currentUIDSize keeps its earlier value.
                    uidSize = "NFCID1 size: RFU";
                }
                cevent.ValueNode.AddChild(frameValue);
                cevent.ValueNode.AddChild(uidSize);
            }

            // A frame with fewer than two bytes skips the platform check and gets the truncated
            // status through the else branch.
            if (cevent.NBBytes > 1)
            {
                byte byteT1T;

                byteT1T = cevent.ValueBytes[1];
                // A low nibble of 0x0C in byte 1 marks the Type 1 platform configuration. Any
                // other nibble is reported numerically as another platform.
                if ((byteT1T & 0x0F) == 0x0C)
                {
                    platform = "Type1 Tag platform configuration: " + (byteT1T & 0x0F);
                }
                else
                {
                    platform = "Other than Type1 Tag platform configuration: " + (byteT1T & 0x0F);
                }

                CEventNode eventPlatform = cevent.ValueNode.AddChild(platform);
                // The two bytes must agree. A zero SSD requires nibble 0x0C, and a nonzero SSD
                // forbids it. For example, 00 0C passes, while 04 0C or 00 00 sets BadSENSRESBit
                // on the event and an error status on the platform node.
                if (((cevent.ValueBytes[0] & 0x1F) == 0x00 && (cevent.ValueBytes[1] & 0x0F) != 0x0C)
                    || ((cevent.ValueBytes[0] & 0x1F) != 0x00 && (cevent.ValueBytes[1] & 0x0F) == 0x0C))
                {
                    cevent.Status = Enums.EErrorCode.MPOSCollision_SemanticError_BadSENSRESBit;
                    eventPlatform.EventNodeStatus = new CNFCAStatus(CNFCAStatus.ENFCAStatus.SENS_RES_BITS_ERROR_BYTE1_BYTE2);
                }
            }

            else
                cevent.Status = Enums.EErrorCode.MPOSCollision_TruncatedCMD_SENSRES;

            // Verify bytes
            if (cevent.NBBytes > 2)
            {
                // Check Size
                verifyLengthError = CFrameTools.InvalidBytes(cevent, 2);
                // The length error is attached only when CFrameTools.InvalidBytes returns a node
                // past index 2 and that node's status name is not empty.
                if (verifyLengthError != null
                    && verifyLengthError.EventNodeStatus.StatusName != String.Empty)
                {
                    CFrameTools.AddErrorCEventNodeToValueNode(verifyLengthError, new CNFCAStatus(CNFCAStatus.ENFCAStatus.INVALID_SENS_RES_A_LENGTH));
                }
            }
            // Replacing the list drops the NFCID1 bytes of any earlier target. The 5 is only the
            // starting capacity, not a limit.
            m_nfcid1 = new List<byte>(5);
            cevent.HasCRC = false;

            return cevent;
        }

        /// <summary>
        /// Decodes an anticollision command. Byte 0 (SEL_CMD) sets the cascade level, and byte 1
        /// (SEL_PAR) tells SEL_REQ (0x70) from SDD_REQ (any other value). It returns the cascade
        /// level after decoding, which is unchanged for an unknown SEL_CMD or an empty frame.
        /// </summary>
        public int DecodeSDD_OR_SEL_REQ(CEvent cevent)
        {
            if (cevent.NBBytes > 0)
            {
                // The old level is kept so that a move back down, such as 0x93 sent after level 2,
                // is flagged as a cascade level error. A repeat of the same level is not flagged.
                int previousCascadeLevel = m_currentCascadeLevel;
                CEventNode eventSelCmd = null;
                if (cevent.ValueBytes[0] == 0x93)
                {
                    eventSelCmd = cevent.ValueNode.AddChild("SEL_CMD: " + cevent.ValueBytes[0].ToString("X2") + " (Select cascade level 1)", 1);
                    m_currentCascadeLevel = 1;
                }
                else if (cevent.ValueBytes[0] == 0x95)
                {
                    eventSelCmd = cevent.ValueNode.AddChild("SEL_CMD: " + cevent.ValueBytes[0].ToString("X2") + " (Select cascade level 2)", 1);
                    m_currentCascadeLevel = 2;
                }
                else if (cevent.ValueBytes[0] == 0x97)
                {
                    eventSelCmd = cevent.ValueNode.AddChild("SEL_CMD: " + cevent.ValueBytes[0].ToString("X2") + " (Select cascade level 3)", 1);
                    m_currentCascadeLevel = 3;
                }
                else
                {
                    // An unknown SEL_CMD leaves the level as it was, so the cascade comparison
                    // that follows never fires for it.
                    eventSelCmd = cevent.ValueNode.AddChild("SEL_CMD: " + cevent.ValueBytes[0].ToString("X2") + " (Unknown)", 1);
                    eventSelCmd.EventNodeStatus = new CNFCAStatus(CNFCAStatus.ENFCAStatus.SEL_CMD_INVALID);
                }
                if (previousCascadeLevel > m_currentCascadeLevel)
                {
                    eventSelCmd.EventNodeStatus = new CNFCAStatus(CNFCAStatus.ENFCAStatus.CASCADE_LEVEL_ERROR);
                }
            }
            if (cevent.NBBytes > 1)
            {
                byte byteSDDReq;
                int byteCount;
                int bitCount;
                int maxByteCount;
                int validBitCount;

                byteSDDReq = cevent.ValueBytes[1];

                // The high nibble is the count of whole bytes and the low nibble the count of
                // extra bits. Both counts include SEL_CMD and SEL_PAR, which is why the UID bytes
                // start at index 2. For example, 0x70 means 7 bytes, 0x20 means 2, and 0x35 means
                // 3 bytes and 5 bits.
                byteCount = byteSDDReq >> 4;
                bitCount = byteSDDReq & 0x0F;

                CEventNode eventByteInfo = cevent.ValueNode.AddChild("SEL_PAR: " + byteSDDReq.ToString("X2"), 1);


                eventByteInfo.AddChild("Byte count: " + byteCount);
                eventByteInfo.AddChild("Bit  count: " + bitCount);

                // A SEL_PAR of 0x70 announces a full frame, so it is decoded as SEL_REQ with four
                // UID or CT bytes, a BCC and a CRC.
                if (byteSDDReq == 0x70)
                {
                    cevent.EventType=new CNFC_AType(CNFC_AType.ENFC_AType.SEL_REQ);
                    cevent.ValueNode.Value = cevent.EventType.EventType;
                    // SEL_REQ
                    int startingCounter;

                    startingCounter = 0;

                    // NFCID1 indexes continue across levels: level 1 numbers its bytes from 0,
                    // level 2 from 3 and level 3 from 6.
                    if (m_currentCascadeLevel == 2)
                    {
                        startingCounter = 3;
                    }

                    else if (m_currentCascadeLevel == 3)
                    {
                        startingCounter = 6;
                    }



                    byte byteValue0, byteValue1, byteValue2, byteValue3, byteValue4;

                    byteValue0 = 0x00;
                    byteValue1 = 0x00;
                    byteValue2 = 0x00;
                    byteValue3 = 0x00;
                    byteValue4 = 0x00;



                    if (cevent.NBBytes > 2)
                    {
                        byteValue0 = cevent.ValueBytes[2];
                        // The first byte counts as NFCID1 only at the level that completes the
                        // UID: any level for a single UID, level 2 for a double, level 3 for a
                        // triple. Otherwise it is shown as CT and the index does not advance. For
                        // example, a double UID at level 1 shows CT followed by NFCID1-0 to
                        // NFCID1-2.
                        if (m_currentUIDSize == 1
                            || (m_currentUIDSize == 2 && m_currentCascadeLevel == 2)
                            || (m_currentUIDSize == 3 && m_currentCascadeLevel == 3))
                        {
                            if (m_currentUIDSize == 1
                                && byteValue0 == 0x08)
                            {
                                cevent.ValueNode.AddChild("NFCID1-" + startingCounter + ": " + byteValue0.ToString("X2") + " (dynamically generated)", 1);
                            }
                            else
                            {
                                cevent.ValueNode.AddChild("NFCID1-" + startingCounter + ": " + byteValue0.ToString("X2"), 1);
                            }
                            startingCounter++;
                        }
                        else
                        {
                            cevent.ValueNode.AddChild("CT = " + byteValue0.ToString("X2"), 1);
                        }
                    }
                    if (cevent.NBBytes > 3)
                    {
                        byteValue1 = cevent.ValueBytes[3];
                        cevent.ValueNode.AddChild("NFCID1-" + startingCounter + ": " + byteValue1.ToString("X2"), 1);
                        startingCounter++;
                    }

                    if (cevent.NBBytes > 4)
                    {
                        byteValue2 = cevent.ValueBytes[4];
                        cevent.ValueNode.AddChild("NFCID1-" + startingCounter + ": " + byteValue2.ToString("X2"), 1);
                        startingCounter++;
                    }
                    if (cevent.NBBytes > 5)
                    {
                        byteValue3 = cevent.ValueBytes[5];
                        cevent.ValueNode.AddChild("NFCID1-" + startingCounter + ": " + byteValue3.ToString("X2"), 1);
                        startingCounter++;
                    }
                    if (cevent.NBBytes > 6)
                    {
                        byteValue4 = cevent.ValueBytes[6];
                        int computedXor;

                        CEventNode eventBCC = cevent.ValueNode.AddChild("BCC: " + byteValue4.ToString("X2"), 1);
                        // The BCC must equal the XOR of the four preceding bytes. For example, 01
                        // 02 04 08 gives 0x0F, so any BCC other than 0F gets BCC_ERROR and the
                        // expected value is appended. Bytes missing from a short frame count as
                        // 0x00.
                        computedXor = byteValue0 ^ byteValue1 ^ byteValue2 ^ byteValue3;

                        if (byteValue4 != computedXor)
                        {
                            eventBCC.EventNodeStatus = new CNFCAStatus(CNFCAStatus.ENFCAStatus.BCC_ERROR);
                            eventBCC.Value = eventBCC.Value + " (Valid BCC is " + computedXor.ToString("X2") + ")";
                        }
                    }
                    // verify CRC
                    if (cevent.NBBytes > 8)
                    {
                        // The 7 matches the number of bytes that come before the two CRC bytes in
                        // a complete nine-byte SEL_REQ.
                        CCRCTools.AddCrc(cevent, CCRCTools.ECrcType.ISO14443A, 7);
                    }

                    // verify size
                    if (cevent.NBBytes < 9)
                    {
                        // Fewer than nine bytes is reported with the truncated status. More than
                        // nine sets InvalidBytesInCMD and marks the bytes from index 9 onward.
                        cevent.Status = Enums.EErrorCode.MPOSCollision_TruncatedCMD_SENSRES;
                    }

                    else if (cevent.NBBytes > 9)
                    {
                        cevent.Status = Enums.EErrorCode.MPOSCollision_InvalidBytesInCMD;
                        maxByteCount = 9;

                        if (cevent.NBBytes < 9)
                            maxByteCount = cevent.NBBytes;

                        CFrameTools.InvalidBytes(cevent, maxByteCount);
                    }
                }
                else
                {
                    // Any SEL_PAR other than 0x70 is decoded as SDD_REQ, which carries no BCC and
                    // no CRC.
                    cevent.EventType = new CNFC_AType(CNFC_AType.ENFC_AType.SDD_REQ);
                    cevent.ValueNode.Value = cevent.EventType.EventType;
                    // The total bit count must lie between 16 and 56. For example, 0x20 gives 16
                    // and passes, 0x10 gives 8 and is flagged, and 0x71 gives 57 and is flagged.
                    validBitCount=byteCount*8+bitCount;
                    if (validBitCount<16
                        || validBitCount>56)
                    {
                        eventByteInfo.EventNodeStatus = new CNFCAStatus(CNFCAStatus.ENFCAStatus.SEL_PAR_ERROR);
                    }
                    // 0x20 sends only SEL_CMD and SEL_PAR. Any other SDD_REQ value needs a
                    // collision recorded by the previous SDD_RES, and its counts must point at
                    // that collision.
                    if (byteSDDReq != 0x20)
                    {
                        if (!m_sequenceCollisionDetected)
                        {
                            eventByteInfo.EventNodeStatus = new CNFCAStatus(CNFCAStatus.ENFCAStatus.SEL_PAR_COLLISION_ERROR);
                        }
                        else
                        {
                            // For example, a collision recorded on byte 2, bit 3 accepts SEL_PAR
                            // 0x33 or 0x32. 0x43 gets the byte count error, and 0x31 gets the bit
                            // count error.
                            if (byteCount-1 != m_byteCollision)
                            {
                                eventByteInfo.EventNodeStatus = new CNFCAStatus(CNFCAStatus.ENFCAStatus.SEL_PAR_BYTE_COUNT_ERROR);
                            }
                            if (bitCount != m_bitCollision && bitCount != (m_bitCollision - 1))
                            {
                                eventByteInfo.EventNodeStatus = new CNFCAStatus(CNFCAStatus.ENFCAStatus.SEL_PAR_BIT_COUNT_ERROR);
                            }
                        }
                    }
                    else
                    {
                        // Sending 0x20 again after a collision was recorded is flagged, because
                        // the request ignores that collision.
                        if (m_sequenceCollisionDetected)
                        {
                            eventByteInfo.EventNodeStatus = new CNFCAStatus(CNFCAStatus.ENFCAStatus.SEL_PAR_COLLISION_NOT_SEEN_ERROR);
                        }
                    }
                    // The expected frame length is the whole bytes plus one more when there are
                    // extra bits, so 0x35 expects 4 bytes. The loop limit is capped at NBBytes so
                    // that a short frame is never read past its end.
                    maxByteCount = byteCount;
                        if (bitCount > 0)
                        { maxByteCount = byteCount + 1; }
                        int correctMaxByteCount = maxByteCount;
                        if (cevent.NBBytes < correctMaxByteCount)
                        {
                            correctMaxByteCount = cevent.NBBytes;
                        }
                    // Only frames that carry UID bytes beyond SEL_CMD and SEL_PAR get the
                    // requested bytes node.
                    if (correctMaxByteCount > 2)
                    {
                        CEventNode eventReqBytes = cevent.ValueNode.AddChild("NFCID bytes (requested)");
                        Boolean[] partialByteBits = new Boolean[8];
                        // Builds a mask of the low bitCount bits. BitArray element k becomes bit k
                        // of the byte, and element 7-i is true when 8-i <= bitCount, meaning k <
                        // bitCount. For example, bitCount 3 gives mask 0x07, and bitCount 0 gives
                        // 0x00.
                        for (int i = 7; i >= 0; i--)
                        {
    							if ((8 - i) <= bitCount)
    							{
    								partialByteBits[7-i] = true;
    							}
    							else
    							{
    								partialByteBits[7-i] = false;
    							}
    						} // end of for
    						BitArray partialByteBitArray = new BitArray(partialByteBits);
    						byte[] partialByteMask = new byte[1];
    						partialByteBitArray.CopyTo(partialByteMask, 0);
                            for (int i = 2; i < correctMaxByteCount; i++)
                            {
                                byteSDDReq = cevent.ValueBytes[i];
                                eventReqBytes.AddChild(byteSDDReq.ToString("X2"), new CEventNodeType(CEventNodeType.EEventNodeTypeBase.Value), 1);
                                // Frame byte i matches stored byte i-2. A whole byte (i <
                                // byteCount) must equal the stored byte exactly. The partial last
                                // byte must equal the stored byte masked to the sent bits. For
                                // example, stored 0x5B with bitCount 3 expects 0x03.
                                if (m_nfcid1 != null)
                                {
                                    if (i < byteCount && i - 2 >= 0 && i - 2 < m_nfcid1.Count)
                                    {
                                        if (byteSDDReq != m_nfcid1[i - 2])
                                        {
                                            eventReqBytes.EventNodeStatus = new CNFCAStatus(CNFCAStatus.ENFCAStatus.INVALID_SDD_REQ_REQUESTED_BYTES);
                                            eventReqBytes.EventNodeStatus.StatusDescription += "(Expected byte was " + m_nfcid1[i - 2].ToString("X2") + ")";
                                        }
                                    }
                                    else if (i - 2 >= 0 && i - 2 < m_nfcid1.Count)
                                    {
                                        if ((m_nfcid1[i - 2] & partialByteMask[0]) != byteSDDReq)
                                        {
                                            eventReqBytes.EventNodeStatus = new CNFCAStatus(CNFCAStatus.ENFCAStatus.INVALID_SDD_REQ_REQUESTED_BYTES);
                                            eventReqBytes.EventNodeStatus.StatusDescription += "(Expected byte was " + (m_nfcid1[i - 2] & partialByteMask[0]).ToString("X2") + ")";
                                        }
                                        // The stored partial byte is replaced with the one that
                                        // was requested, and the list is cut to i-1 entries,
                                        // ending at this byte. The next SDD_RES then ORs its first
                                        // byte into it to rebuild the full byte.
                                        m_nfcid1[i - 2] = byteSDDReq;
                                        m_nfcid1 = m_nfcid1.GetRange(0, i - 1);
                                    }
                                }
                            }
                        }
                    // Both a longer and a shorter frame get InvalidBytesInCMD rather than a
                    // truncated status. Only the longer case marks the surplus bytes.
                    if (cevent.NBBytes > maxByteCount)
                    {
                        CFrameTools.InvalidBytes(cevent, maxByteCount);
                        cevent.Status = Enums.EErrorCode.MPOSCollision_InvalidBytesInCMD;
                    }
                    else if (cevent.NBBytes < maxByteCount)
                    {
                        cevent.Status = Enums.EErrorCode.MPOSCollision_InvalidBytesInCMD;
                    }
                    cevent.HasCRC = false;
                }
            }
            // An empty frame gets only the truncated status and returns the cascade level
            // unchanged.
            if (cevent.NBBytes < 1)
            {
                cevent.Status = Enums.EErrorCode.MPOSCollision_TruncatedCMD_SENSRES;
            }
            return m_currentCascadeLevel;
        }

        /// <summary>
        /// Decodes SENS_RES like Decode_SENSA_RES but leaves m_currentUIDSize and m_nfcid1
        /// untouched. It puts no status on the platform node and attaches no length error. Calling
        /// it therefore does not restart the NFCID1 tracking that later SDD frames rely on.
        /// </summary>
        public CEvent DecodeSENS_RES(CEvent cevent, out int tagNumber)
        {
            cevent.EventType = new CNFC_AType(CNFC_AType.ENFC_AType.SENSA_RES);
            cevent.ValueNode.Value = cevent.EventType.EventType;
            tagNumber = 0;
            string frameValue = "";
            string uidSize = "";
            string platform = "";
            byte ssd, bc;

            if (cevent.NBBytes > 1)
            {
                cevent.ValueNode.AddChild(cevent.EventType.EventType + ": " + cevent.ValueBytes[1].ToString("X2") + " " + cevent.ValueBytes[0].ToString("X2"));
            }
            // Verify size
            if (cevent.NBBytes > 0)
            {
                byte byteSSD;

                byteSSD = cevent.ValueBytes[0];

                ssd = (byte)(byteSSD & 0x1F);

                if (ssd == 0x10
                    || ssd == 0x08
                    || ssd == 0x04
                    || ssd == 0x02
                    || ssd == 0x01
                    || ssd == 0x00)
                {
                    if (ssd == 0)
                    {
                        frameValue = "Bit frame SSD: " + ssd + " (Type1 Tag platform)";
                        tagNumber = 1;
                    }
                    else
                    {
                        frameValue = "Bit frame SSD: " + ssd + " (Other than Type1 Tag platform)";
                    }
                }
                else
                {
                    frameValue = "Bit frame Anticollision: " + ssd;
                }

                bc = (byte)(byteSSD & 0xC0);
                bc >>= 6;

                if (bc == 0)
                {
                    uidSize = "NFCID1 size: single (4 bytes)";
                }

                else if (bc == 1)
                {
                    uidSize = "NFCID1 size: double (7 bytes)";
                }

                else if (bc == 2)
                {
                    uidSize = "NFCID1 size: triple (10 bytes)";
                }
                else
                {
                    uidSize = "NFCID1 size: RFU";
                }
                cevent.ValueNode.AddChild(frameValue);
                cevent.ValueNode.AddChild(uidSize);
            }
            if (cevent.NBBytes > 1)
            {
                byte byteT1T;

                byteT1T = cevent.ValueBytes[1];
                if ((byteT1T & 0x0F) == 0x0C)
                {
                    platform = "Type1 Tag platform configuration: " + (byteT1T & 0x0F);
                }
                else
                {
                    platform = "Other than Type1 Tag platform configuration: " + (byteT1T & 0x0F);
                }

                cevent.ValueNode.AddChild(platform);
                if ((((cevent.ValueBytes[0] & 0x1F) == 0) && ((cevent.ValueBytes[1] & 0x0F) != 0x0C))
                    || (((cevent.ValueBytes[0] & 0x1F) != 0) && ((cevent.ValueBytes[1] & 0x0F) == 0x0C)))
                {
                    cevent.Status = Enums.EErrorCode.MPOSCollision_SemanticError_BadSENSRESBit;
                }
            }
            else
                cevent.Status = Enums.EErrorCode.MPOSCollision_TruncatedCMD_SENSRES;

            // Verify bytes
            if (cevent.NBBytes > 2)
            {
                // Check Size
                CFrameTools.InvalidBytes(cevent, 2);
            }
            cevent.HasCRC = false;

            return cevent;
        }

        /// <summary>
        /// Decodes an SDD response: up to four UID or CT bytes followed by a BCC. It first
        /// recomputes the collision position from the linked sequences. It then adds the bytes to
        /// m_nfcid1, merging the first byte when the previous response had a collision, and checks
        /// the BCC against the stored bytes.
        /// </summary>
        public CEvent DecodeSDD_RES(CEvent cevent)
        {
            cevent.EventType = new CNFC_AType(CNFC_AType.ENFC_AType.SDD_RES);
            cevent.ValueNode.Value = cevent.EventType.EventType;
            int byteCounter = 0;
            int startingCounter = 0;

            if (m_currentCascadeLevel == 2)
            {
                startingCounter = 3;
            }

            else if (m_currentCascadeLevel == 3)
            {
                startingCounter = 6;
            }

            byte byteValue0, byteValue1, byteValue2, byteValue3;
            byte byteValue4;
            byteValue0 = 0x00;
            byteValue1 = 0x00;
            byteValue2 = 0x00;
            byteValue3 = 0x00;

            int sequenceCounter=0;
            bool oldSequenceCollisionDetected;
            m_bitCollision = 0;
            m_byteCollision = 0;

            // The previous flag decides whether this response continues a partial byte. The flag
            // itself is cleared so that only collisions in this frame count.
            oldSequenceCollisionDetected = m_sequenceCollisionDetected;
            m_sequenceCollisionDetected = false;
            if (cevent.LinkedObject != null)
            {
                CTypeALinkedEvent linkedEvent = cevent.LinkedObject as CTypeALinkedEvent;
                if (linkedEvent != null
                    && linkedEvent.SequencesList != null)
                {
                    DecoderMPLogC.CMPLogType log = null;
                    // sequenceCounter ends as the 1-based position of the first sequence that
                    // IsSequenceC accepts. When none is found the flag stays false and the counter
                    // is not used.
                    foreach (CEventBase seq in linkedEvent.SequencesList)
                    {
                        sequenceCounter++;
                        log=(seq.EventType as DecoderMPLogC.CMPLogType);
                        if (log!=null
                            && DecoderMPLogC.Translators.SequenceGenericEvent.IsSequenceC(seq))
                        {
                            m_sequenceCollisionDetected = true;
                            break;
                        }
                    }
                }
            }
            if (m_sequenceCollisionDetected)
            {
                int realSequence;
                // Each byte spans nine sequences. For example, counter 5 gives realSequence 0,
                // byte 1 and bit 4 - 0 = 4. Counter 12 gives realSequence 10/9 = 1, byte 2 and bit
                // 11 - (8 + 1) = 2.
                realSequence=(sequenceCounter-2)/9;
                m_byteCollision = realSequence + 1;
                m_bitCollision = (sequenceCounter - 1) - (((m_byteCollision - 1) * 8) + realSequence);  
                cevent.ValueNode.AddChild("Collision detected on byte " + m_byteCollision);
            }

            if (cevent.NBBytes > byteCounter)
            {
                byteValue0 = cevent.ValueBytes[byteCounter];
                // The same rule as in SEL_REQ decides between NFCID1 and CT. At offsets 0, 3 and
                // 6, the byte is checked against 0x88 as a forbidden value.
                if (m_currentUIDSize == 1
                    || (m_currentUIDSize == 2 && m_currentCascadeLevel == 2)
                    || (m_currentUIDSize == 3 && m_currentCascadeLevel == 3))
                {
                    if (m_currentUIDSize == 1
                        && byteValue0 == 0x08)
                    {
                        cevent.ValueNode.AddChild("NFCID1-" + startingCounter + " = " + byteValue0.ToString("X2") + " (dynamically generated)", 1);
                    }
                    else
                    {
                        cevent.ValueNode.AddChild("NFCID1-" + startingCounter + " = " + byteValue0.ToString("X2"), 1);
                    }
                    switch (startingCounter)
                    {
                        case 0:
                        case 3:
                        case 6:
                            DetectNFCID1MostSignificantByte(byteValue0, 0x88, cevent.ValueNode);
                            break;
                    }
                    startingCounter++;
                    // Both branches update the list the same way, so CT bytes are stored too, and
                    // the BCC check covers them. After a collision, OR-ing the byte into the last
                    // entry completes the partial byte that the SDD_REQ kept.
                    if (m_nfcid1 != null)
                    {
                        if (oldSequenceCollisionDetected
                            && m_nfcid1.Count > 0)
                        {
                            m_nfcid1[m_nfcid1.Count - 1] = (byte)(m_nfcid1[m_nfcid1.Count - 1] | byteValue0);
                        }
                        else
                        {
                            m_nfcid1.Clear();
                            m_nfcid1.Add(byteValue0);
                        }
                    }
                }
                else
                {
                    cevent.ValueNode.AddChild("CT = " + cevent.ValueBytes[byteCounter].ToString("X2"), 1);
                    if (m_nfcid1 != null)
                    {
                        if (oldSequenceCollisionDetected
                            && m_nfcid1.Count > 0)
                        {
                            m_nfcid1[m_nfcid1.Count - 1] = (byte)(m_nfcid1[m_nfcid1.Count - 1] | byteValue0);
                        }
                        else
                        {
                            m_nfcid1.Clear();
                            m_nfcid1.Add(byteValue0);
                        }
                    }
                }
                byteCounter++;

            }
            // Bytes 1 to 3 are read only while at least one byte follows them, so the last byte
            // present is always taken as the BCC. For example, a five-byte frame gives UID bytes
            // at indexes 1 to 3 and the BCC at 4, while a three-byte frame gives one UID byte and
            // the BCC at index 2.
            if ((cevent.NBBytes - 1) > byteCounter)
            {
                byteValue1 = cevent.ValueBytes[byteCounter];
                cevent.ValueNode.AddChild("NFCID1-" + startingCounter + " = " + byteValue1.ToString("X2"), 1);
                if (m_nfcid1 != null)
                {
                    m_nfcid1.Add(byteValue1);
                }
                // Detect if the byte value is 0x88
                if (startingCounter == 0 || startingCounter == 3)
                {
                    DetectNFCID1MostSignificantByte(byteValue1, 0x88, cevent.ValueNode);
                }
                startingCounter++;
                byteCounter++;
            }
            if ((cevent.NBBytes - 1) > byteCounter)
            {
                byteValue2 = cevent.ValueBytes[byteCounter];
                cevent.ValueNode.AddChild("NFCID1-" + startingCounter + " = " + byteValue2.ToString("X2"), 1);
                if (m_nfcid1 != null)
                {
                    m_nfcid1.Add(byteValue2);
                }
                startingCounter++;
                byteCounter++;
            }

            if ((cevent.NBBytes - 1) > byteCounter)
            {
                byteValue3 = cevent.ValueBytes[byteCounter];
                cevent.ValueNode.AddChild("NFCID1-" + startingCounter + " = " + byteValue3.ToString("X2"), 1);
                if (m_nfcid1 != null)
                {
                    m_nfcid1.Add(byteValue3);
                }
                startingCounter++;
                byteCounter++;
            }


            if (cevent.NBBytes > byteCounter)
            {
                byteValue4 = cevent.ValueBytes[byteCounter];
                byteCounter++;
                CEventNode eventBCC = cevent.ValueNode.AddChild("BCC: " + byteValue4.ToString("X2"), 1);
                // The BCC is checked against CCRCTools.ComputeXor over the first four stored
                // entries. A mismatch is an error only when this frame had no collision; otherwise
                // it is only annotated. Fewer than four stored bytes gives the truncated status
                // instead.
                if (m_nfcid1 != null
                    && m_nfcid1.Count >= 4)
                {
                    int computedXor;
                    computedXor = CCRCTools.ComputeXor(m_nfcid1.ToArray(), 0, 4);
                    if (byteValue4 != computedXor)
                    {
                        if (!m_sequenceCollisionDetected)
                        {
                            eventBCC.EventNodeStatus = new CNFCAStatus(CNFCAStatus.ENFCAStatus.BCC_ERROR);
                            eventBCC.Value = eventBCC.Value + " (Valid BCC is " + computedXor.ToString("X2") + ")";
                        }
                        else
                        {
                            eventBCC.Value = eventBCC.Value + " (Incorrect BCC due to collision)";
                        }
                    }
                }
                else if (m_nfcid1 != null
                    && m_nfcid1.Count > 0)
                {
                    cevent.Status = Enums.EErrorCode.MPOSCollision_TruncatedCMD_SENSRES;
                }
            }

            // Verify size
            if (cevent.NBBytes > 5)
            {
                int maxByteCount;
                cevent.Status = Enums.EErrorCode.MPOSCollision_InvalidBytesInCMD;

                maxByteCount = 5;

                if (cevent.NBBytes < 5)
                    maxByteCount = cevent.NBBytes;

                CFrameTools.InvalidBytes(cevent, maxByteCount);
            }
            cevent.HasCRC = false;


            return cevent;
        }

        /// <summary>
        /// Decodes SEL_RES. When bit 0x04 is clear, the NFCID1 is complete, the cascade level goes
        /// back to 1, and bits 6-5 choose tag 1 to 4. For example, 0x20 gives (0x20 &amp; 0x60)
        /// &gt;&gt; 5 = 1, which is Type 4A with tag 2. 0x04 leaves tag 0 and nfcidComplete false.
        /// </summary>
        public CEvent DecodeSEL_RES(CEvent cevent, out int tag, out bool nfcidComplete)
        {
            cevent.EventType = new CNFC_AType(CNFC_AType.ENFC_AType.SEL_RES);
            cevent.ValueNode.Value = cevent.EventType.EventType;
            tag = 0;
            nfcidComplete = false;
            byte byteSEL;

            byteSEL = cevent.ValueBytes[0];

            cevent.ValueNode.AddChild(cevent.EventType.EventType + ": " + byteSEL.ToString("X2"), 1);

            if ((byteSEL & 0x04) == 0)
            {
                cevent.ValueNode.AddChild("NFCID1 complete");
                nfcidComplete = true;
                m_currentCascadeLevel = 1;
                byteSEL = (byte)(byteSEL & 0x60);
                byteSEL >>= 5;
                if (byteSEL == 0x00)
                {
                    cevent.ValueNode.AddChild("Configured for Type 2 Tag platform");
                    tag = 1;
                }
                if (byteSEL == 0x01)
                {
                    cevent.ValueNode.AddChild("Configured for Type 4A Tag platform, compliant with [ISO/IEC_14443]");
                    tag = 2;
                }
                if (byteSEL == 0x02)
                {
                    cevent.ValueNode.AddChild("Configured for the NFC-DEP Protocol");
                    tag = 3;
                }
                if (byteSEL == 0x03)
                {
                    cevent.ValueNode.AddChild("Configured for Type 4A Tag platform and the NFC-DEP Protocol");
                    tag = 4;
                }
            }
            else
            {
                cevent.ValueNode.AddChild("NFCID1 not complete");
            }
            // Detect cevent with good length
            if (cevent.NBBytes >= 3)
            {
                // The CRC covers every byte except the last two, and it is checked only when at
                // least three bytes are present.
                CCRCTools.AddCrc(cevent, CCRCTools.ECrcType.ISO14443A, cevent.NBBytes - 2);
            }
            CFrameTools.verifyLength(cevent, 3, 2);

            return cevent;
        }

        /// <summary>
        /// Decodes SLP_REQ. The two command bytes are shown in frame order, followed by an
        /// ISO14443A CRC check over the first 2 bytes and a length check.
        /// </summary>
        public CEvent DecodeSLP_REQ(CEvent myEvent)
        {
            myEvent.EventType = new CNFC_AType(CNFC_AType.ENFC_AType.SLP_REQ);
            myEvent.ValueNode.Value = myEvent.EventType.EventType;

            if (myEvent.NBBytes > 1)
            {
                myEvent.ValueNode.AddChild(myEvent.EventType.EventType + ": " + myEvent.ValueBytes[0].ToString("X2") + " " + myEvent.ValueBytes[1].ToString("X2"),2);
            }


            CCRCTools.AddCrc(myEvent, CCRCTools.ECrcType.ISO14443A, 2);

            CFrameTools.verifyLength(myEvent, 4, 2);
            return myEvent;

        }
        /// <summary>
        /// Returns true and adds INVALID_SEL_RES_BYTE to the node when
        /// CFrameTools.isTheSameThatExpected reports that the byte differs from the expected value.
        /// </summary>
        public bool DetectSELRESByteError(byte byteToTest, int expectedValue, CEventNode valueNode)
        {
            // Error if expected value not found
            if (!CFrameTools.isTheSameThatExpected(byteToTest, expectedValue))
            {
                CFrameTools.AddErrorCEventNodeToValueNode(valueNode, new CNFCAStatus(CNFCAStatus.ENFCAStatus.INVALID_SEL_RES_BYTE));
                return true;
            }
            return false;
        }
        /// <summary>
        /// Works the opposite way to DetectSELRESByteError: it returns true and adds
        /// INVALID_SDD_RES_NFCID1_CL1 when the byte equals the forbidden value.
        /// </summary>
        public bool DetectNFCID1MostSignificantByte(byte byteToTest, int forbiddenValue, CEventNode valueNode)
        {
            if (CFrameTools.isTheSameThatExpected(byteToTest, forbiddenValue))
            {
                CFrameTools.AddErrorCEventNodeToValueNode(valueNode, new CNFCAStatus(CNFCAStatus.ENFCAStatus.INVALID_SDD_RES_NFCID1_CL1));
                return true;
            }
            return false;
        }
    }
}
