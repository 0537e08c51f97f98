/*
 * Decodes a trace file of NFC-A frames, given as the only argument, and prints one report per
 * frame. Each line that is not blank and not a # line is split into a kind word, hex bytes and an
 * optional seq= word. These become a CEvent with a CTypeALinkedEvent listing one sequence per
 * letter. Decode passes the event to the CNFC_A method for that kind, and Print writes the tree
 * that method built. One decoder serves every line, so lines are decoded in file order. The exit
 * code is 2 for bad usage, 1 if any kind was unknown, and 0 otherwise.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DecodeUtils.Events;
using DecoderContactLess;
using DecoderMPLogC;
using NFC_A;

namespace DecodeTrace
{
    /// <summary>
    /// Does the analyzer's part: reads a trace of NFC-A frames, hands each to CNFC_A and prints what it decoded.
    /// A line of the trace is KIND, the frame's bytes in hex, then optionally seq=LETTERS (the modulation sequences).
    /// </summary>
    public static class CDecodeTrace
    {
        public static int Main(string[] args)
        {
            // Anything other than exactly one argument prints the usage line and exits with code
            // 2, before any file is read.
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: DecodeTrace TRACE");
                return 2;
            }
            // This decoder keeps state across frames: the tests show an earlier SENS_REQ, SDD_REQ
            // or SDD_RES changing how later frames decode. A trace therefore has to list frames in
            // the order they were exchanged.
            CNFC_A decoder = new CNFC_A();
            string[] lines = File.ReadAllLines(args[0]);
            int result = 0;
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].Trim();
                // Trimming first means an indented # line still counts as a comment.
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                // A null separator array splits on any whitespace, and RemoveEmptyEntries drops
                // the empty words from runs of spaces. For example "SEL_RES 04 DA 17" gives
                // words[0] = "SEL_RES" and three byte words.
                string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                List<byte> bytes = new List<byte>();
                CTypeALinkedEvent linkedEvent = null;
                // The loop starts at 1 because words[0] is the kind. A line with only a kind
                // yields a frame of zero bytes.
                for (int w = 1; w < words.Length; w++)
                {
                    // Each seq= word builds a fresh linked event, so if a line holds two, only the
                    // last one is kept.
                    if (words[w].StartsWith("seq="))
                    {
                        linkedEvent = new CTypeALinkedEvent();
                        foreach (char sequence in words[w].Substring(4))
                        {
                            linkedEvent.SequencesList.Add(new CEventBase { EventType = new CMPLogType(sequence.ToString()) });
                        }
                    }
                    else
                    {
                        // Base 16 parses a word such as "9F" into 0x9F. A word that is not hex, or
                        // is above FF, throws and ends the run.
                        bytes.Add(Convert.ToByte(words[w], 16));
                    }
                }
                CEvent cevent = new CEvent(bytes.ToArray());
                // LinkedObject stays null on lines without seq=.
                cevent.LinkedObject = linkedEvent;
                string returned = Decode(decoder, words[0], cevent);
                if (returned == null)
                {
                    // An unknown kind sets exit code 1, but the remaining lines are still decoded,
                    // and this event is not printed.
                    Console.Error.WriteLine("line " + (i + 1) + ": unknown kind " + words[0]);
                    result = 1;
                    continue;
                }
                Console.WriteLine("== line " + (i + 1) + ": " + line);
                // The CEvent constructor does not set EventType, so it stays null, and prints as
                // empty, unless the decoder sets it.
                Console.WriteLine("Event type: " + cevent.EventType?.EventType);
                Print(cevent.ValueNode, 0);
                if (cevent.Status != Enums.EErrorCode.NoError)
                {
                    Console.WriteLine("Status: " + cevent.Status);
                }
                // The kind's extra text is appended here, for example ", tag number: 1" after a
                // Type 1 SENS_RES.
                Console.WriteLine("Has CRC: " + cevent.HasCRC + returned);
            }
            return result;
        }

        /// <summary>
        /// Hands the event to the method for its kind; returns what the method hands back, null for an unknown kind.
        /// </summary>
        private static string Decode(CNFC_A decoder, string kind, CEvent cevent)
        {
            // These locals only receive the out values of the SENS_RES and SEL_RES cases.
            int tag;
            bool nfcidComplete;
            switch (kind)
            {
                case "SENS_REQ":
                    decoder.Decode_SENSA_REQ(cevent);
                    // Returning string.Empty rather than null is what lets Main tell a known kind
                    // with nothing to add from an unknown one.
                    return string.Empty;
                case "ALL_REQ":
                    decoder.Decode_ALLA_REQ(cevent);
                    return string.Empty;
                case "SENS_RES":
                    decoder.Decode_SENSA_RES(cevent, out tag);
                    return ", tag number: " + tag;
                case "SDD_REQ":
                // Both kinds go to one method, which tells them apart from the frame itself: in
                // the tests 93 20 decodes as SDD_REQ and 93 70 … as SEL_REQ. Its return value is
                // the cascade level.
                case "SEL_REQ":
                    return ", cascade level: " + decoder.DecodeSDD_OR_SEL_REQ(cevent);
                case "SDD_RES":
                    decoder.DecodeSDD_RES(cevent);
                    return string.Empty;
                case "SEL_RES":
                    decoder.DecodeSEL_RES(cevent, out tag, out nfcidComplete);
                    return ", tag: " + tag + ", NFCID1 complete: " + nfcidComplete;
                case "SLP_REQ":
                    decoder.DecodeSLP_REQ(cevent);
                    return string.Empty;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Prints a node and its children, one a line, indented by depth, with the node's status.
        /// </summary>
        private static void Print(CEventNode node, int depth)
        {
            // An empty StatusName means the node has no status. Otherwise the name is printed in
            // brackets, followed by its description.
            string status = node.EventNodeStatus.StatusName != string.Empty
                ? "  [" + node.EventNodeStatus.StatusName + "] " + node.EventNodeStatus.StatusDescription
                : string.Empty;
            // Each level of depth indents by two spaces, so the root, at depth 0, is not indented.
            Console.WriteLine(new string(' ', 2 * depth) + node.Value + status);
            foreach (CEventNode child in node.Children)
            {
                Print(child, depth + 1);
            }
        }
    }
}
