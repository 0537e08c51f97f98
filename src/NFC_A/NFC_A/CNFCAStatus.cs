/*
 * Maps NFC-A anticollision and selection status codes between three forms: members of ENFCAStatus,
 * name strings whose text equals each member's identifier, and fixed English descriptions and
 * short labels. The constructor that takes an enum value fills the inherited StatusName and
 * StatusDescription through GetNameString and GetDescription, so a status object carries both
 * texts from the start. The string overloads of GetDescription and GetErrorLabel look up a name
 * and forward to the enum overloads, which hold the actual text. IsRelevantError is static and
 * needs no instance: from a status name and an event type it decides whether that status applies
 * to that exchange, and it also accepts two names not declared in this class.
 */
using System;
using System.Linq;
using DecodeUtils.Events;
using DecodeUtils;
using DecodeUtils.Enums;

namespace NFC_A
{
    /// <summary>
    /// Statut EventNodeStatus relatif au standard ISO 14443-3.
    /// </summary>
    [Serializable]
    public class CNFCAStatus : CEventNodeStatus
    {
        #region enum

        /// <summary>
        /// Enumère les différtents statuts spécifiques au standard ISO 14443-3.
        /// </summary>
        public enum ENFCAStatus
        {
            /// <summary>
            /// Each member has a name constant with identical text and a matching _DESC constant
            /// below. The string lookups and IsRelevantError switch on those name constants. A new
            /// member therefore needs both constants and a case in each of the six lookup methods,
            /// or it falls to their defaults.
            /// </summary>
            NFC_A_7_BITS,
            /// <summary>
            /// Counterpart of NFC_A_7_BITS for ALL_REQ; IsRelevantError ties it to ALLA_REQ events
            /// only, never to SENSA_REQ.
            /// </summary>
            NFC_A_7_BITS_ALL,
            /// <summary>
            /// IsRelevantError treats this as relevant only for SENSA_RES events.
            /// </summary>
            SENS_RES_BITS_ERROR_BYTE1_BYTE2,
            /// <summary>
            /// Grouped in IsRelevantError with CASCADE_LEVEL_ERROR, SEL_CMD_INVALID and
            /// INVALID_SDD_SEL_STATE, all relevant for SDD_REQ or SEL_REQ.
            /// </summary>
            SEL_PAR_ERROR,
            /// <summary>
            /// This and the three members after it, together with INVALID_SDD_REQ_REQUESTED_BYTES,
            /// form the group that IsRelevantError treats as applying to SDD_REQ alone.
            /// </summary>
            SEL_PAR_COLLISION_ERROR,
            SEL_PAR_COLLISION_NOT_SEEN_ERROR,
            SEL_PAR_BYTE_COUNT_ERROR,
            SEL_PAR_BIT_COUNT_ERROR,
            /// <summary>
            /// Relevant for either SDD_REQ or SEL_REQ, unlike the SEL_PAR collision and count
            /// members above it, which are limited to SDD_REQ.
            /// </summary>
            CASCADE_LEVEL_ERROR,
            SEL_CMD_INVALID,
            /// <summary>
            /// The only member relevant for SDD_RES or SEL_REQ, which pairs a response type with a
            /// request type.
            /// </summary>
            BCC_ERROR,
            INVALID_SDD_REQ_REQUESTED_BYTES,
            INVALID_SDD_SEL_STATE,
            /// <summary>
            /// Relevant for SENSA_RES, the same event type as SENS_RES_BITS_ERROR_BYTE1_BYTE2.
            /// </summary>
            INVALID_SENS_RES_A_LENGTH,
            /// <summary>
            /// Relevant only for SDD_RES events.
            /// </summary>
            INVALID_SDD_RES_NFCID1_CL1,
            /// <summary>
            /// Sixteen members take the implicit values 0 to 15 in declaration order, so a cast
            /// such as (ENFCAStatus)16 reaches the default branch of every enum switch here.
            /// Inserting a member in the middle shifts the numbers of those after it, but the name
            /// strings do not depend on them.
            /// </summary>
            INVALID_SEL_RES_BYTE

        }
        #endregion

        #region constantes

        /// <summary>
        /// Nom de la variable NFC_A_7_BITS.
        /// </summary>
        public const string NFC_A_7_BITS = "NFC_A_7_BITS";

        /// <summary>
        /// Nom de la variable NFC_A_7_BITS_ALL.
        /// </summary>
        public const string NFC_A_7_BITS_ALL = "NFC_A_7_BITS_ALL";

        /// <summary>
        /// Nom de la variable SENS_RES_BITS_ERROR_BYTE1_BYTE2.
        /// </summary>
        public const string SENS_RES_BITS_ERROR_BYTE1_BYTE2 = "SENS_RES_BITS_ERROR_BYTE1_BYTE2";

        /// <summary>
        /// Nom de la variable SEL_PAR_ERROR.
        /// </summary>
        public const string SEL_PAR_ERROR = "SEL_PAR_ERROR";

        /// <summary>
        /// Nom de la variable SEL_PAR_COLLISION_ERROR.
        /// </summary>
        public const string SEL_PAR_COLLISION_ERROR=  "SEL_PAR_COLLISION_ERROR";

        /// <summary>
        /// Nom de la variable SEL_PAR_COLLISION_NOT_SEEN_ERROR.
        /// </summary>
        public const string SEL_PAR_COLLISION_NOT_SEEN_ERROR =  "SEL_PAR_COLLISION_NOT_SEEN_ERROR";

        /// <summary>
        /// Nom de la variable SEL_PAR_BYTE_COUNT_ERROR.
        /// </summary>
        public const string SEL_PAR_BYTE_COUNT_ERROR = "SEL_PAR_BYTE_COUNT_ERROR";

        /// <summary>
        /// Nom de la variable SEL_PAR_BIT_COUNT_ERROR.
        /// </summary>
        public const string SEL_PAR_BIT_COUNT_ERROR = "SEL_PAR_BIT_COUNT_ERROR";

        /// <summary>
        /// Nom de la variable CASCADE_LEVEL_ERROR.
        /// </summary>
        public const string CASCADE_LEVEL_ERROR = "CASCADE_LEVEL_ERROR";

        /// <summary>
        /// Nom de la variable SEL_CMD_INVALID.
        /// </summary>
        public const string SEL_CMD_INVALID = "SEL_CMD_INVALID";

        /// <summary>
        /// Nom de la variable BCC_ERROR.
        /// </summary>
        public const string BCC_ERROR = "BCC_ERROR";

        /// <summary>
        /// Nom de la variable INVALID_SDD_REQ_REQUESTED_BYTES.
        /// </summary>
        public const string INVALID_SDD_REQ_REQUESTED_BYTES = "INVALID_SDD_REQ_REQUESTED_BYTES";

        /// <summary>
        /// Nom de la variable INVALID_SDD_SEL_STATE.
        /// </summary>
        public const string INVALID_SDD_SEL_STATE = "INVALID_SDD_SEL_STATE";

        /// <summary>
        /// Nom de la variable INVALID_SENS_RES_A_LENGTH.
        /// </summary>
        public const string INVALID_SENS_RES_A_LENGTH = "INVALID_SENS_RES_A_LENGTH";

        /// <summary>
        /// Nom de la variable INVALID_SDD_RES_NFCID1_CL1.
        /// </summary>
        public const string INVALID_SDD_RES_NFCID1_CL1 = "INVALID_SDD_RES_NFCID1_CL1";

        /// <summary>
        /// Nom de la variable INVALID_SEL_RES_BYTE.
        /// </summary>
        public const string INVALID_SEL_RES_BYTE = "INVALID_SEL_RES_BYTE";
        

        /// <summary>
        /// Description de la variable NFC_A_7_BITS
        /// </summary>
        public const string NFC_A_7_BITS_DESC = "SENS_REQ sent in a 8-bit frame instead of a 7-bits frame (short frame).";

        /// <summary>
        /// Description de la variable NFC_A_7_BITS_ALL.
        /// </summary>
        public const string NFC_A_7_BITS_ALL_DESC = "ALL_REQ sent in a 8-bit frame instead of a 7-bits frame (short frame).";

        /// <summary>
        /// Description de la variable SENS_RES_BITS_ERROR_BYTE1_BYTE2
        /// </summary>
        public const string SENS_RES_BITS_ERROR_BYTE1_BYTE2_DESC = "Protocol error: b5-b1 of Byte 1 does not correspond to b4-b1 of Byte 2.";

        /// <summary>
        /// Description de la variable SEL_PAR_ERROR
        /// </summary>
        public const string SEL_PAR_ERROR_DESC = "SEL_PAR error: SEL_PAR shall be between ('20')h and ('70')h.";

        /// <summary>
        /// Description de la variable SEL_PAR_COLLISION_ERROR
        /// </summary>
        public const string SEL_PAR_COLLISION_ERROR_DESC = "SEL_PAR error: a collision was detected by the Poller while no collision happened.";

        /// <summary>
        /// Description de la variable SEL_PAR_COLLISION_NOT_SEEN_ERROR
        /// </summary>
        public const string SEL_PAR_COLLISION_NOT_SEEN_ERROR_DESC = "SEL_PAR error: no collision detected by the Poller while a collision happened.";

        /// <summary>
        /// Description de la variable SEL_PAR_BYTE_COUNT_ERROR
        /// </summary>
        public const string SEL_PAR_BYTE_COUNT_ERROR_DESC = "SEL_PAR error: byte count does not correspond to the location of the collision.";

        /// <summary>
        /// Description de la variable SEL_PAR_BIT_COUNT_ERROR
        /// </summary>
        public const string SEL_PAR_BIT_COUNT_ERROR_DESC = "SEL_PAR error: bit count does not correspond to the location of the collision.";

        /// <summary>
        /// Description de la variable CASCADE_LEVEL_ERROR
        /// </summary>
        public const string CASCADE_LEVEL_ERROR_DESC = "Cascade level error: current cascade level is lower than previous one.";

        /// <summary>
        /// Description de la variable SEL_CMD_INVALID
        /// </summary>
        public const string SEL_CMD_INVALID_DESC = "SEL_CMD invalid: SEL_CMD shall be ('93')h, ('95')h or ('97')h.";

        /// <summary>
        /// Description de la variable BCC_ERROR
        /// </summary>
        public const string BCC_ERROR_DESC = "BCC check error.";

        /// <summary>
        /// Description de la variable INVALID_SDD_REQ_REQUESTED_BYTES
        /// </summary>
        public const string INVALID_SDD_REQ_REQUESTED_BYTES_DESC = "Invalid requested byte";

        /// <summary>
        /// Description de la variable INVALID_SDD_SEL_STATE
        /// </summary>
        public const string INVALID_SDD_SEL_STATE_DESC = "Invalid SDD_REQ or SEL_REQ";

        /// <summary>
        /// Description de la variable INVALID_SENS_RES_A_LENGTH
        /// </summary>
        public const string INVALID_SENS_RES_A_LENGTH_DESC = "SENS_RES must contains 2 Bytes";

        /// <summary>
        /// Description de la variable INVALID_SDD_RES_NFCID1_CL1
        /// </summary>
        public const string INVALID_SDD_RES_NFCID1_CL1_DESC = "NFCID1 CL1 most significant byte must be different from ('88')h";

        /// <summary>
        /// Description de la variable INVALID_SEL_RES_BYTE
        /// </summary>
        public const string INVALID_SEL_RES_BYTE_DESC = "The SEL_RES Byte is not in a good format";


        #endregion

        #region constructeurs / destructeurs

        /// <summary>
        /// Instancie un nouveau statut vide.
        /// </summary>
        public CNFCAStatus() { }

        /// <summary>
        /// Instancie un nouveau statut ayant le statut souhaité.
        /// </summary>
        /// <param name="status">Le statut souhaité.</param>
        public CNFCAStatus(ENFCAStatus status)
        {
            // Name and description come from the same enum value, so they always describe one
            // status. For a value outside the declared members, both StatusName and
            // StatusDescription become "Unknown error".
            StatusName = GetNameString(status);
            // The enum overload is called directly, not through the name just stored, so this path
            // never reaches GetBaseDescription.
            StatusDescription = GetDescription(status);
        }

        #endregion

        #region methodes

        /// <summary>
        /// Retourne la description du statut spécifié sous forme de String.
        /// </summary>
        /// <param name="status">Le statut souhaité.</param>
        /// <returns>La description du statut spécifié.</returns>
        public string GetDescription(ENFCAStatus status)
        {
            // Reads only constants and no instance state. Each declared member maps to its _DESC
            // constant.
            switch(status)
            {
                case ENFCAStatus.NFC_A_7_BITS:
                    return NFC_A_7_BITS_DESC;

                case ENFCAStatus.NFC_A_7_BITS_ALL:
                    return NFC_A_7_BITS_ALL_DESC;

                case ENFCAStatus.SENS_RES_BITS_ERROR_BYTE1_BYTE2:
                    return SENS_RES_BITS_ERROR_BYTE1_BYTE2_DESC;

                case ENFCAStatus.SEL_PAR_ERROR:
                    return SEL_PAR_ERROR_DESC;

                case ENFCAStatus.SEL_PAR_COLLISION_ERROR:
                    return SEL_PAR_COLLISION_ERROR_DESC;

                case ENFCAStatus.SEL_PAR_COLLISION_NOT_SEEN_ERROR:
                    return SEL_PAR_COLLISION_NOT_SEEN_ERROR_DESC;

                case ENFCAStatus.SEL_PAR_BYTE_COUNT_ERROR:
                    return SEL_PAR_BYTE_COUNT_ERROR_DESC;

                case ENFCAStatus.SEL_PAR_BIT_COUNT_ERROR:
                    return SEL_PAR_BIT_COUNT_ERROR_DESC;

                case ENFCAStatus.CASCADE_LEVEL_ERROR:
                    return CASCADE_LEVEL_ERROR_DESC;

                case ENFCAStatus.SEL_CMD_INVALID:
                    return SEL_CMD_INVALID_DESC;

                case ENFCAStatus.BCC_ERROR:
                    return BCC_ERROR_DESC;

                case ENFCAStatus.INVALID_SDD_REQ_REQUESTED_BYTES:
                    return INVALID_SDD_REQ_REQUESTED_BYTES_DESC;

                case ENFCAStatus.INVALID_SDD_SEL_STATE:
                    return INVALID_SDD_SEL_STATE_DESC;

                case ENFCAStatus.INVALID_SENS_RES_A_LENGTH:
                    return INVALID_SENS_RES_A_LENGTH_DESC;

                case ENFCAStatus.INVALID_SDD_RES_NFCID1_CL1:
                    return INVALID_SDD_RES_NFCID1_CL1_DESC;

                case ENFCAStatus.INVALID_SEL_RES_BYTE:
                    return INVALID_SEL_RES_BYTE_DESC;

                // Reached only for values outside the declared members, for example
                // (ENFCAStatus)16. GetNameString returns this same text for such values.
                default:
                    return "Unknown error";
            }
        }


        /// <summary>
        /// Retourne la description du statut spécifié sous forme de String, par le passage de son nom en paramètre.
        /// </summary>
        /// <param name="statusName">Le nom du statut souhaité.</param>
        /// <returns>La description du statut spécifié.</returns>
        public string GetDescription(string statusName)
        {
            // string.Equals compares ordinally and is case-sensitive, so "bcc_error" matches
            // nothing and ends at GetBaseDescription. A null statusName throws
            // NullReferenceException here, because Equals is called on it.
            if (statusName.Equals(NFC_A_7_BITS))
                return GetDescription(ENFCAStatus.NFC_A_7_BITS);

            // Each test returns at once. Since all names are distinct, the order of the tests does
            // not change the result.
            if (statusName.Equals(NFC_A_7_BITS_ALL))
                return GetDescription(ENFCAStatus.NFC_A_7_BITS_ALL);

            if (statusName.Equals(SENS_RES_BITS_ERROR_BYTE1_BYTE2))
                return GetDescription(ENFCAStatus.SENS_RES_BITS_ERROR_BYTE1_BYTE2);

            if (statusName.Equals(SEL_PAR_ERROR))
                return GetDescription(ENFCAStatus.SEL_PAR_ERROR);

            if (statusName.Equals(SEL_PAR_COLLISION_ERROR))
                return GetDescription(ENFCAStatus.SEL_PAR_COLLISION_ERROR);

            if (statusName.Equals(SEL_PAR_COLLISION_NOT_SEEN_ERROR))
                return GetDescription(ENFCAStatus.SEL_PAR_COLLISION_NOT_SEEN_ERROR);

            if (statusName.Equals(SEL_PAR_BYTE_COUNT_ERROR))
                return GetDescription(ENFCAStatus.SEL_PAR_BYTE_COUNT_ERROR);

            if (statusName.Equals(SEL_PAR_BIT_COUNT_ERROR))
                return GetDescription(ENFCAStatus.SEL_PAR_BIT_COUNT_ERROR);

            if (statusName.Equals(CASCADE_LEVEL_ERROR))
                return GetDescription(ENFCAStatus.CASCADE_LEVEL_ERROR);

            if (statusName.Equals(SEL_CMD_INVALID))
                return GetDescription(ENFCAStatus.SEL_CMD_INVALID);

            if (statusName.Equals(BCC_ERROR))
                return GetDescription(ENFCAStatus.BCC_ERROR);

            if (statusName.Equals(INVALID_SDD_REQ_REQUESTED_BYTES))
                return GetDescription(ENFCAStatus.INVALID_SDD_REQ_REQUESTED_BYTES);

            if (statusName.Equals(INVALID_SDD_SEL_STATE))
                return GetDescription(ENFCAStatus.INVALID_SDD_SEL_STATE);

            if (statusName.Equals(INVALID_SENS_RES_A_LENGTH))
                return GetDescription(ENFCAStatus.INVALID_SENS_RES_A_LENGTH);

            if (statusName.Equals(INVALID_SDD_RES_NFCID1_CL1))
                return GetDescription(ENFCAStatus.INVALID_SDD_RES_NFCID1_CL1);

            // Last declared name. A member added to the enum without a test here falls through to
            // GetBaseDescription even though the enum overload has text for it.
            if (statusName.Equals(INVALID_SEL_RES_BYTE))
                return GetDescription(ENFCAStatus.INVALID_SEL_RES_BYTE);


            // Any other name, including CRC_ERROR and BIT_RATE_ERROR that IsRelevantError accepts,
            // goes to the inherited GetBaseDescription, and its result is returned unchanged.
            return GetBaseDescription(statusName);
        }

        /// <summary>
        /// Retourne le nom de l'erreur sous forme de String.
        /// <param name="status">Le statut souhaité.</param>
        /// </summary>
        /// <returns>Le nom de l'erreur.</returns>
        public string GetNameString(ENFCAStatus status)
        {
            // Produces exactly the text the string overloads compare against. So for every
            // declared member s, GetDescription(GetNameString(s)) gives the same text as
            // GetDescription(s).
            switch (status)
            {
                case ENFCAStatus.NFC_A_7_BITS:
                    return NFC_A_7_BITS;

                case ENFCAStatus.NFC_A_7_BITS_ALL:
                    return NFC_A_7_BITS_ALL;

                case ENFCAStatus.SENS_RES_BITS_ERROR_BYTE1_BYTE2:
                    return SENS_RES_BITS_ERROR_BYTE1_BYTE2;

                case ENFCAStatus.SEL_PAR_ERROR:
                    return SEL_PAR_ERROR;

                case ENFCAStatus.SEL_PAR_COLLISION_ERROR:
                    return SEL_PAR_COLLISION_ERROR;

                case ENFCAStatus.SEL_PAR_COLLISION_NOT_SEEN_ERROR:
                    return SEL_PAR_COLLISION_NOT_SEEN_ERROR;

                case ENFCAStatus.SEL_PAR_BYTE_COUNT_ERROR:
                    return SEL_PAR_BYTE_COUNT_ERROR;

                case ENFCAStatus.SEL_PAR_BIT_COUNT_ERROR:
                    return SEL_PAR_BIT_COUNT_ERROR;

                case ENFCAStatus.CASCADE_LEVEL_ERROR:
                    return CASCADE_LEVEL_ERROR;

                case ENFCAStatus.SEL_CMD_INVALID:
                    return SEL_CMD_INVALID;

                case ENFCAStatus.BCC_ERROR:
                    return BCC_ERROR;

                case ENFCAStatus.INVALID_SDD_REQ_REQUESTED_BYTES:
                    return INVALID_SDD_REQ_REQUESTED_BYTES;

                case ENFCAStatus.INVALID_SDD_SEL_STATE:
                    return INVALID_SDD_SEL_STATE;

                case ENFCAStatus.INVALID_SENS_RES_A_LENGTH:
                    return INVALID_SENS_RES_A_LENGTH;

                case ENFCAStatus.INVALID_SDD_RES_NFCID1_CL1:
                    return INVALID_SDD_RES_NFCID1_CL1;

                // A member added to the enum without a case here gets the StatusName "Unknown
                // error" when built through the constructor.
                case ENFCAStatus.INVALID_SEL_RES_BYTE:
                    return INVALID_SEL_RES_BYTE;


                // Same text as GetDescription's fallback. Passing it back into
                // GetDescription(string) matches no constant and goes to GetBaseDescription.
                default:
                    return "Unknown error";
            }
        }

        /// <summary>
        /// Retourne le libellé du statut en fonction du statut spécifié.
        /// </summary>
        /// <param name="status">Le statut souhaité.</param>
        /// <returns>Le libellé du statut.</returns>
        public static string GetErrorLabel(ENFCAStatus status)
        {
            #region switch

            // Static, so callers can get a label without an instance. The labels are short
            // headings, separate from the longer _DESC sentences used as descriptions.
            switch (status)
            {
                #region cas N

                case ENFCAStatus.NFC_A_7_BITS:
                    return "Number of bits of SENS_REQ";

                case ENFCAStatus.NFC_A_7_BITS_ALL:
                    return "Number of bits of ALL_REQ";

                #endregion

                #region cas S

                case ENFCAStatus.SENS_RES_BITS_ERROR_BYTE1_BYTE2:
                    return "Byte validity of SENS_RES";

                case ENFCAStatus.SEL_PAR_ERROR:
                    return "SEL_PAR";

                case ENFCAStatus.SEL_PAR_COLLISION_ERROR:
                    return "Collision detection error by Poller";

                case ENFCAStatus.SEL_PAR_COLLISION_NOT_SEEN_ERROR:
                    return "Collision not seen by Poller";

                case ENFCAStatus.SEL_PAR_BYTE_COUNT_ERROR:
                    return "Byte count validity according to collision detection";

                case ENFCAStatus.SEL_PAR_BIT_COUNT_ERROR:
                    return "Bit count validity according to collision detection";

                #endregion

                #region cas C

                case ENFCAStatus.CASCADE_LEVEL_ERROR:
                    return "Cascade level validity";

                #endregion

                #region cas S

                case ENFCAStatus.SEL_CMD_INVALID:
                    return "SEL_CMD validity";

                #endregion

                #region cas B

                case ENFCAStatus.BCC_ERROR:
                    return "BCC";

                #endregion

                #region cas I

                case ENFCAStatus.INVALID_SDD_REQ_REQUESTED_BYTES:
                    return "SDD_REQ requested bytes";

                case ENFCAStatus.INVALID_SDD_SEL_STATE:
                    return "Anticollision loop";

                case ENFCAStatus.INVALID_SENS_RES_A_LENGTH:
                    return "SENS RES length Validity";

                case ENFCAStatus.INVALID_SDD_RES_NFCID1_CL1:
                    return "SDD RES (NFCID CL1) Validity";

                case ENFCAStatus.INVALID_SEL_RES_BYTE:
                    return "SEL RES Byte validity ";



                #endregion

                // An unmatched enum value gets "Unknown" here, while the string overload returns
                // an empty string for an unmatched name.
                default:
                    return "Unknown";
            }

            #endregion
        }

        /// <summary>
        /// Retourne le libellé du statut en fonction de son nom.
        /// </summary>
        /// <param name="status">Le nom du statut souhaité.</param>
        /// <returns>Le libellé du statut.</returns>
        public static string GetErrorLabel(string status)
        {

            #region switch

            // A C# switch on a string compares ordinally and sends null to default. So a null or
            // unknown name returns string.Empty without an exception, unlike
            // GetDescription(string).
            switch (status)
            {
                #region cas N

                // Every case forwards to the enum overload, so each label text exists in one place
                // only.
                case NFC_A_7_BITS:
                    return GetErrorLabel(ENFCAStatus.NFC_A_7_BITS);

                case NFC_A_7_BITS_ALL:
                    return GetErrorLabel(ENFCAStatus.NFC_A_7_BITS_ALL);

                #endregion

                #region cas S

                case SENS_RES_BITS_ERROR_BYTE1_BYTE2:
                    return GetErrorLabel(ENFCAStatus.SENS_RES_BITS_ERROR_BYTE1_BYTE2);

                case SEL_PAR_ERROR:
                    return GetErrorLabel(ENFCAStatus.SEL_PAR_ERROR);

                case SEL_PAR_COLLISION_ERROR:
                    return GetErrorLabel(ENFCAStatus.SEL_PAR_COLLISION_ERROR);

                case SEL_PAR_COLLISION_NOT_SEEN_ERROR:
                    return GetErrorLabel(ENFCAStatus.SEL_PAR_COLLISION_NOT_SEEN_ERROR);

                case SEL_PAR_BYTE_COUNT_ERROR:
                    return GetErrorLabel(ENFCAStatus.SEL_PAR_BYTE_COUNT_ERROR);

                case SEL_PAR_BIT_COUNT_ERROR:
                    return GetErrorLabel(ENFCAStatus.SEL_PAR_BIT_COUNT_ERROR);

                #endregion

                #region cas C

                case CASCADE_LEVEL_ERROR:
                    return GetErrorLabel(ENFCAStatus.CASCADE_LEVEL_ERROR);

                #endregion

                #region cas S

                case SEL_CMD_INVALID:
                    return GetErrorLabel(ENFCAStatus.SEL_CMD_INVALID);

                #endregion

                #region cas B

                // Example: "BCC_ERROR" matches this case, becomes ENFCAStatus.BCC_ERROR, and the
                // enum overload returns "BCC".
                case BCC_ERROR:
                    return GetErrorLabel(ENFCAStatus.BCC_ERROR);

                #endregion

                #region cas I

                case INVALID_SDD_REQ_REQUESTED_BYTES:
                    return GetErrorLabel(ENFCAStatus.INVALID_SDD_REQ_REQUESTED_BYTES);

                case INVALID_SDD_SEL_STATE:
                    return GetErrorLabel(ENFCAStatus.INVALID_SDD_SEL_STATE);

                case INVALID_SENS_RES_A_LENGTH:
                    return GetErrorLabel(ENFCAStatus.INVALID_SENS_RES_A_LENGTH);

                case INVALID_SDD_RES_NFCID1_CL1:
                    return GetErrorLabel(ENFCAStatus.INVALID_SDD_RES_NFCID1_CL1);

                // A name missing from this switch would return string.Empty even if the enum
                // overload had a label for it.
                case INVALID_SEL_RES_BYTE:
                    return GetErrorLabel(ENFCAStatus.INVALID_SEL_RES_BYTE);

                #endregion

                // Callers can test for string.Empty to see that the name is not one of this
                // class's statuses. CRC_ERROR and BIT_RATE_ERROR also end here.
                default:
                    return string.Empty;
            }

            #endregion
        }

        /// <summary>
        /// Vérifie la pertinence de l'erreur par rapport à l'événement indiqué.
        /// </summary>
        /// <param name="status">Le nom du statut à vérifier.</param>
        /// <param name="eventType">Le type d'événément auquel se rattache le statut.</param>
        /// <returns>
        /// <see cref="ERelevantError.RELEVANT"/> si l'erreur est pertinente, <see cref="ERelevantError.IRRELEVANT"/> si l'erreur n'est pas pertinente, 
        /// <see cref="ERelevantError.POTENTIALLY_RELEVANT"/> si l'erreur est potentiellement pertinente.
        /// </returns>
        public static ERelevantError IsRelevantError(string status, CEventType eventType)
        {
            //Par défaut : pas pertinent
            ERelevantError relevant = ERelevantError.IRRELEVANT;

            // Only names listed as cases dereference eventType. For any other name, including
            // null, the method returns IRRELEVANT without touching eventType, so a null eventType
            // throws only when the name matches a case.
            switch (status)
            {
                   // Each case compares eventType.EventType with CNFC_AType values using Equals. A
                   // known status paired with any event type not listed in its case keeps the
                   // IRRELEVANT default.
                   case NFC_A_7_BITS:
                        if (eventType.EventType.Equals(CNFC_AType.SENSA_REQ))
                            relevant = ERelevantError.RELEVANT;
                        break;

                   // Tied to ALLA_REQ only. The same name reported on a SENSA_REQ event stays
                   // IRRELEVANT.
                   case NFC_A_7_BITS_ALL:
                        if (eventType.EventType.Equals(CNFC_AType.ALLA_REQ))
                            relevant = ERelevantError.RELEVANT;
                        break;

                   case SENS_RES_BITS_ERROR_BYTE1_BYTE2:
                        if (eventType.EventType.Equals(CNFC_AType.SENSA_RES))
                            relevant = ERelevantError.RELEVANT;
                        break;

                   // Stacked labels share one body, so all five statuses are relevant only for
                   // SDD_REQ. For example, SEL_PAR_BIT_COUNT_ERROR on a SEL_REQ event stays
                   // IRRELEVANT.
                   case SEL_PAR_COLLISION_ERROR:
                   case SEL_PAR_COLLISION_NOT_SEEN_ERROR:
                   case SEL_PAR_BYTE_COUNT_ERROR:
                   case INVALID_SDD_REQ_REQUESTED_BYTES:
                   case SEL_PAR_BIT_COUNT_ERROR:
                        if (eventType.EventType.Equals(CNFC_AType.SDD_REQ))
                            relevant = ERelevantError.RELEVANT;
                        break;

                   // These four are relevant when the event is either SDD_REQ or SEL_REQ. For
                   // example, CASCADE_LEVEL_ERROR on SEL_REQ gives RELEVANT.
                   case INVALID_SDD_SEL_STATE:
                   case SEL_PAR_ERROR:
                   case CASCADE_LEVEL_ERROR:
                   case SEL_CMD_INVALID:
                        if (eventType.EventType.Equals(CNFC_AType.SDD_REQ) || eventType.EventType.Equals(CNFC_AType.SEL_REQ))
                            relevant = ERelevantError.RELEVANT;
                        break;
                        
                   // Relevant for SDD_RES or SEL_REQ. A BCC_ERROR on SDD_REQ stays IRRELEVANT.
                   case BCC_ERROR:
                        if (eventType.EventType.Equals(CNFC_AType.SDD_RES) || eventType.EventType.Equals(CNFC_AType.SEL_REQ))
                            relevant = ERelevantError.RELEVANT;
                        break;

                   // CRC_ERROR and BIT_RATE_ERROR are matched by string literals, not by constants
                   // of this class, so their spelling must agree exactly with the names used
                   // wherever those statuses are produced.
                   case "CRC_ERROR":
                        // The only case that can give POTENTIALLY_RELEVANT: SENSA_REQ, SDD_REQ and
                        // SDD_RES give that level, and SLP_REQ gives RELEVANT. The else-if is
                        // tested only when none of the first comparisons matched, and any other
                        // event stays IRRELEVANT.
                        if (eventType.EventType.Equals(CNFC_AType.SENSA_REQ) || eventType.EventType.Equals(CNFC_AType.SENSA_REQ) || 
                           eventType.EventType.Equals(CNFC_AType.SDD_REQ) || eventType.EventType.Equals(CNFC_AType.SDD_RES))
                            relevant = ERelevantError.POTENTIALLY_RELEVANT;
                        else if (eventType.EventType.Equals(CNFC_AType.SLP_REQ))
                            relevant = ERelevantError.RELEVANT;
                        break;

                   // BIT_RATE_ERROR is relevant for SENSA_REQ and ALLA_REQ, the same two event
                   // types checked separately by NFC_A_7_BITS and NFC_A_7_BITS_ALL.
                   case "BIT_RATE_ERROR":
                        if (eventType.EventType.Equals(CNFC_AType.SENSA_REQ) || eventType.EventType.Equals(CNFC_AType.ALLA_REQ))
                            relevant = ERelevantError.RELEVANT;
                        break;


                   // Like SENS_RES_BITS_ERROR_BYTE1_BYTE2, this length check applies only to
                   // SENSA_RES events.
                   case INVALID_SENS_RES_A_LENGTH:
                        if (eventType.EventType.Equals(CNFC_AType.SENSA_RES))
                            relevant = ERelevantError.RELEVANT;
                        break;

                   // Relevant only for SDD_RES, the one event type this status is checked against.
                   case INVALID_SDD_RES_NFCID1_CL1:
                        if (eventType.EventType.Equals(CNFC_AType.SDD_RES))
                            relevant = ERelevantError.RELEVANT;
                        break;

                   // Relevant only for SEL_RES. This is the only case in the switch that mentions
                   // SEL_RES.
                   case INVALID_SEL_RES_BYTE:
                        if (eventType.EventType.Equals(CNFC_AType.SEL_RES))
                            relevant = ERelevantError.RELEVANT;
                        break;   

            }

            // The switch has no default, so an unlisted name returns the initial IRRELEVANT. That
            // includes null, an empty string, or a name known only to the base class.
            return relevant;
        }

        #endregion
    }
}
