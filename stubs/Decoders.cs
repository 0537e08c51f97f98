// Stand-in for the analyzer's decoders (DecoderContactLess, DecoderMPLogC, DecoderISO14443_3), which can't be had:
// only the members that the NFC-A decoder calls, and what a caller needs to hand them in.
using System.Collections.Generic;
using DecodeUtils;
using DecodeUtils.Events;

namespace DecoderContactLess
{
    /// <summary>
    /// What the logger linked to a type A frame.
    /// </summary>
    public class CTypeALinkedEvent
    {
        /// <summary>
        /// Builds it with no sequence.
        /// </summary>
        public CTypeALinkedEvent()
        {
            SequencesList = new List<CEventBase>();
        }

        /// <summary>
        /// Modulation sequences logged on the frame.
        /// </summary>
        public List<CEventBase> SequencesList { get; private set; }
    }
}

namespace DecoderMPLogC
{
    /// <summary>
    /// Type of a logged modulation sequence: its letter.
    /// </summary>
    public class CMPLogType : CEventType
    {
        /// <summary>
        /// Builds the type of a sequence.
        /// </summary>
        /// <param name="sequence">Letter of the sequence</param>
        public CMPLogType(string sequence)
        {
            EventType = sequence;
        }
    }
}

namespace DecoderMPLogC.Translators
{
    /// <summary>
    /// Reads the logged sequences.
    /// </summary>
    public static class SequenceGenericEvent
    {
        /// <summary>
        /// Tells whether a sequence is a collision (sequence C).
        /// </summary>
        /// <param name="sequence">Logged sequence</param>
        /// <returns>True for a sequence C</returns>
        public static bool IsSequenceC(CEventBase sequence)
        {
            return sequence.EventType is CMPLogType && sequence.EventType.EventType == "C";
        }
    }
}

namespace DecoderISO14443_3
{
    /// <summary>
    /// Types of the ISO/IEC 14443-3 type A frames.
    /// </summary>
    public class C14443Type
    {
        /// <summary>
        /// ISO/IEC 14443-3 frames.
        /// </summary>
        public enum E14443Type
        {
            REQA,
            WUPA,
            ATQA,
            ANTICOLLISION,
            UID,
            SELECT,
            SAK,
            HLTA
        }

        /// <summary>
        /// Returns the label of an ISO/IEC 14443-3 frame.
        /// </summary>
        /// <param name="type">Frame type</param>
        /// <returns>Its label</returns>
        public static string Get14443TypeLabel(E14443Type type)
        {
            return type.ToString();
        }
    }
}
