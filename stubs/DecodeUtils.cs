// Stand-in for the analyzer's decoding framework (DecodeUtils), which can't be had:
// only the members that the NFC-A decoder calls.
using System;
using System.Text;
using DecodeUtils.Events;

namespace DecodeUtils
{
    /// <summary>
    /// Type of an event, shown by its label.
    /// </summary>
    [Serializable]
    public class CEventType
    {
        /// <summary>
        /// Base types of an event.
        /// </summary>
        public enum EEventTypeBase
        {
            Reader,
            Card,
            Error,
            Undefined
        }

        /// <summary>
        /// Label of the event type.
        /// </summary>
        public string EventType { get; set; }

        /// <summary>
        /// Returns the label of a base type.
        /// </summary>
        /// <param name="type">Base type</param>
        /// <returns>Its label</returns>
        public static string GetTypeBaseLabel(EEventTypeBase type)
        {
            return type.ToString();
        }
    }

    /// <summary>
    /// Checks on the bytes of a frame.
    /// </summary>
    public static class CFrameTools
    {
        /// <summary>
        /// Marks the bytes past the valid ones with a node that carries the invalid-bytes status.
        /// </summary>
        /// <param name="cevent">Event of the frame</param>
        /// <param name="validByteCount">How many bytes are valid</param>
        /// <returns>The node of the invalid bytes, null when there are none</returns>
        public static CEventNode InvalidBytes(CEvent cevent, int validByteCount)
        {
            if (cevent.NBBytes <= validByteCount)
            {
                return null;
            }
            StringBuilder text = new StringBuilder("Invalid bytes:");
            for (int i = validByteCount; i < cevent.NBBytes; i++)
            {
                text.Append(" " + cevent.ValueBytes[i].ToString("X2"));
            }
            CEventNode node = cevent.ValueNode.AddChild(text.ToString(), cevent.NBBytes - validByteCount);
            node.EventNodeStatus = new CEventNodeStatus(CEventNodeStatus.INVALID_BYTES);
            return node;
        }

        /// <summary>
        /// Adds to a node a child that carries the status and shows its description.
        /// </summary>
        /// <param name="valueNode">Node to add the error to</param>
        /// <param name="status">Status of the error</param>
        public static void AddErrorCEventNodeToValueNode(CEventNode valueNode, CEventNodeStatus status)
        {
            CEventNode node = valueNode.AddChild(status.StatusDescription);
            node.EventNodeStatus = status;
        }

        /// <summary>
        /// Checks the length of a frame that ends with a CRC: a shorter frame is truncated,
        /// the bytes past the full length are invalid.
        /// </summary>
        /// <param name="cevent">Event of the frame</param>
        /// <param name="fullLength">Length of the frame, CRC included</param>
        /// <param name="crcLength">Length of the CRC</param>
        public static void verifyLength(CEvent cevent, int fullLength, int crcLength)
        {
            if (cevent.NBBytes < fullLength)
            {
                cevent.Status = Events.Enums.EErrorCode.MPOSCollision_TruncatedCMD_SENSRES;
                string text = cevent.NBBytes >= fullLength - crcLength ? "CRC missing" : cevent.NBBytes + " of " + fullLength + " bytes";
                CEventNode node = cevent.ValueNode.AddChild("Truncated frame: " + text);
                node.EventNodeStatus = new CEventNodeStatus(CEventNodeStatus.TRUNCATED_FRAME);
            }
            else if (InvalidBytes(cevent, fullLength) != null)
            {
                cevent.Status = Events.Enums.EErrorCode.MPOSCollision_InvalidBytesInCMD;
            }
        }

        /// <summary>
        /// Tells whether a byte is the expected one.
        /// </summary>
        /// <param name="byteToTest">Byte to test</param>
        /// <param name="expectedValue">Expected value</param>
        /// <returns>True when they are the same</returns>
        public static bool isTheSameThatExpected(byte byteToTest, int expectedValue)
        {
            return byteToTest == expectedValue;
        }
    }

    /// <summary>
    /// CRC and XOR of the frames.
    /// </summary>
    public static class CCRCTools
    {
        /// <summary>
        /// Types of CRC.
        /// </summary>
        public enum ECrcType
        {
            ISO14443A
        }

        /// <summary>
        /// Checks the CRC of a frame: computed over the bytes before the offset, compared with the two bytes
        /// at the offset (least significant first). Does nothing when the frame lacks them.
        /// </summary>
        /// <param name="cevent">Event of the frame</param>
        /// <param name="crcType">Type of CRC</param>
        /// <param name="offset">Position of the CRC</param>
        public static void AddCrc(CEvent cevent, ECrcType crcType, int offset)
        {
            if (cevent.NBBytes < offset + 2)
            {
                return;
            }
            ushort crc = 0x6363;
            for (int i = 0; i < offset; i++)
            {
                crc ^= cevent.ValueBytes[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (ushort)((crc & 1) != 0 ? (crc >> 1) ^ 0x8408 : crc >> 1);
                }
            }
            byte low = cevent.ValueBytes[offset], high = cevent.ValueBytes[offset + 1];
            CEventNode node = cevent.ValueNode.AddChild("CRC_A: " + low.ToString("X2") + " " + high.ToString("X2"), 2);
            if (low != (byte)crc || high != (byte)(crc >> 8))
            {
                node.EventNodeStatus = new CEventNodeStatus(CEventNodeStatus.CRC_ERROR);
                node.EventNodeStatus.StatusDescription += " (Valid CRC is " + ((byte)crc).ToString("X2") + " " + ((byte)(crc >> 8)).ToString("X2") + ")";
            }
            cevent.HasCRC = true;
        }

        /// <summary>
        /// XOR of bytes.
        /// </summary>
        /// <param name="bytes">Bytes</param>
        /// <param name="start">First byte</param>
        /// <param name="count">Number of bytes</param>
        /// <returns>Their XOR</returns>
        public static byte ComputeXor(byte[] bytes, int start, int count)
        {
            byte result = 0;
            for (int i = start; i < start + count; i++)
            {
                result ^= bytes[i];
            }
            return result;
        }
    }
}

namespace DecodeUtils.Enums
{
    /// <summary>
    /// Relevance of an error for an event type.
    /// </summary>
    public enum ERelevantError
    {
        RELEVANT,
        IRRELEVANT,
        POTENTIALLY_RELEVANT
    }
}
