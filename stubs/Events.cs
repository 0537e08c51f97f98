// Stand-in for the analyzer's decoding framework (DecodeUtils.Events), which can't be had:
// only the members that the NFC-A decoder calls, and what a caller needs to hand a frame in and read the result.
using System;
using System.Collections.Generic;

namespace DecodeUtils.Events
{
    /// <summary>
    /// Error codes of an event.
    /// </summary>
    public static class Enums
    {
        /// <summary>
        /// Error code set on an event.
        /// </summary>
        public enum EErrorCode
        {
            NoError,
            MPOSCollision_SemanticError_BadSENSRESBit,
            MPOSCollision_TruncatedCMD_SENSRES,
            MPOSCollision_InvalidBytesInCMD
        }
    }

    /// <summary>
    /// Event of a trace, of a given type.
    /// </summary>
    [Serializable]
    public class CEventBase
    {
        /// <summary>
        /// Type of the event.
        /// </summary>
        public CEventType EventType { get; set; }
    }

    /// <summary>
    /// Event of a frame: its bytes and its decoded tree.
    /// </summary>
    [Serializable]
    public class CEvent : CEventBase
    {
        /// <summary>
        /// Builds the event of a frame.
        /// </summary>
        /// <param name="valueBytes">Bytes of the frame</param>
        public CEvent(byte[] valueBytes)
        {
            ValueBytes = valueBytes;
            ValueNode = new CEventNode(string.Empty);
            Status = Enums.EErrorCode.NoError;
        }

        /// <summary>
        /// Root of the decoded tree.
        /// </summary>
        public CEventNode ValueNode { get; private set; }

        /// <summary>
        /// Bytes of the frame.
        /// </summary>
        public byte[] ValueBytes { get; private set; }

        /// <summary>
        /// Number of bytes of the frame.
        /// </summary>
        public int NBBytes
        {
            get { return ValueBytes.Length; }
        }

        /// <summary>
        /// Object that the logger linked to the frame.
        /// </summary>
        public object LinkedObject { get; set; }

        /// <summary>
        /// Whether the frame has a CRC.
        /// </summary>
        public bool HasCRC { get; set; }

        /// <summary>
        /// Error code of the frame.
        /// </summary>
        public Enums.EErrorCode Status { get; set; }
    }

    /// <summary>
    /// Type of a node.
    /// </summary>
    [Serializable]
    public class CEventNodeType
    {
        /// <summary>
        /// Base types of a node.
        /// </summary>
        public enum EEventNodeTypeBase
        {
            Value
        }

        /// <summary>
        /// Builds a node type.
        /// </summary>
        /// <param name="type">Base type</param>
        public CEventNodeType(EEventNodeTypeBase type)
        {
        }
    }

    /// <summary>
    /// Node of a decoded tree.
    /// </summary>
    [Serializable]
    public class CEventNode
    {
        /// <summary>
        /// Builds a node.
        /// </summary>
        /// <param name="value">Text of the node</param>
        public CEventNode(string value)
        {
            Value = value;
            EventNodeStatus = new CEventNodeStatus();
            Children = new List<CEventNode>();
        }

        /// <summary>
        /// Text of the node.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Status of the node, empty when it has none.
        /// </summary>
        public CEventNodeStatus EventNodeStatus { get; set; }

        /// <summary>
        /// Children of the node.
        /// </summary>
        public List<CEventNode> Children { get; private set; }

        /// <summary>
        /// Adds a child.
        /// </summary>
        /// <param name="value">Text of the child</param>
        /// <returns>The child</returns>
        public CEventNode AddChild(string value)
        {
            CEventNode child = new CEventNode(value);
            Children.Add(child);
            return child;
        }

        /// <summary>
        /// Adds a child that covers bytes of the frame.
        /// </summary>
        /// <param name="value">Text of the child</param>
        /// <param name="byteCount">Bytes covered</param>
        /// <returns>The child</returns>
        public CEventNode AddChild(string value, int byteCount)
        {
            return AddChild(value);
        }

        /// <summary>
        /// Adds a child of a type that covers bytes of the frame.
        /// </summary>
        /// <param name="value">Text of the child</param>
        /// <param name="nodeType">Type of the child</param>
        /// <param name="byteCount">Bytes covered</param>
        /// <returns>The child</returns>
        public CEventNode AddChild(string value, CEventNodeType nodeType, int byteCount)
        {
            return AddChild(value);
        }
    }

    /// <summary>
    /// Status of a node: empty until set.
    /// </summary>
    [Serializable]
    public class CEventNodeStatus
    {
        /// <summary>
        /// Name of the framework's CRC error status.
        /// </summary>
        public const string CRC_ERROR = "CRC_ERROR";

        /// <summary>
        /// Name of the framework's invalid-bytes status.
        /// </summary>
        public const string INVALID_BYTES = "INVALID_BYTES";

        /// <summary>
        /// Name of the framework's truncated-frame status.
        /// </summary>
        public const string TRUNCATED_FRAME = "TRUNCATED_FRAME";

        /// <summary>
        /// Builds an empty status.
        /// </summary>
        public CEventNodeStatus()
        {
            StatusName = string.Empty;
            StatusDescription = string.Empty;
        }

        /// <summary>
        /// Builds one of the framework's own statuses.
        /// </summary>
        /// <param name="statusName">Name of the status</param>
        public CEventNodeStatus(string statusName)
        {
            StatusName = statusName;
            StatusDescription = GetBaseDescription(statusName);
        }

        /// <summary>
        /// Name of the status.
        /// </summary>
        public string StatusName { get; set; }

        /// <summary>
        /// Description of the status.
        /// </summary>
        public string StatusDescription { get; set; }

        /// <summary>
        /// Returns the description of one of the framework's own statuses.
        /// </summary>
        /// <param name="statusName">Name of the status</param>
        /// <returns>Its description</returns>
        public static string GetBaseDescription(string statusName)
        {
            switch (statusName)
            {
                case CRC_ERROR:
                    return "CRC error";
                case INVALID_BYTES:
                    return "Invalid bytes after the end of the frame";
                case TRUNCATED_FRAME:
                    return "Truncated frame";
                default:
                    return "Unknown error";
            }
        }
    }
}
