using System;
using System.Collections.Generic;
using DecodeUtils;
using DecoderISO14443_3;

namespace NFC_A
{
    /// <summary>
    /// Décode les évènements pour le protocole NFC-A
    /// </summary>
    [Serializable]
    public class CNFC_AType :CEventType
    {        
        /// <summary>
        /// Requêtes SENS_REQ d'identification des cartes NFC-A
        /// </summary>
        public static string SENSA_REQ = "SENS_REQ";

        /// <summary>
        /// Requêtes ALL_REQ d'indentification des cartes NFC-A
        /// </summary>
        public static string ALLA_REQ = "ALL_REQ";

        /// <summary>
        /// Réponse des cartes NFC-A au SENSA_REQAou ALLA-REQ aprés validation de la validité du TestCode
        /// </summary>
        public static string SENSA_RES = "SENS_RES";
        
        /// <summary>
        /// Requêtes SDD_REQ d'indentification des cartes NFC-A
        /// </summary>
        public static string SDD_REQ = "SDD_REQ";

        /// <summary>
        /// Réponse des cartes NFC-A au SDD_REQ aprés validation de la validité du Test Code
        /// </summary>
        public static string SDD_RES = "SDD_RES";
        
        /// <summary>
        /// Requêtes SEL_REQ d'indentification des cartes NFC-A
        /// </summary>
        public static string SEL_REQ = "SEL_REQ";

        /// <summary>
        /// Réponse des cartes NFC-A au SEL_REQ aprés validation de la validité du Test Code
        /// </summary>
        public static string SEL_RES = "SEL_RES";
        
        /// <summary>
        /// Requêtes SLP_REQ d'indentification des cartes NFC-A
        /// </summary>
        public static string SLP_REQ = "SLP_REQ";

        #region Constructeur

        /// <summary>
        /// Construit une entité de type NFC_AType de type indéfini
        /// </summary>
        public CNFC_AType()
        {
            EventType = CEventType.GetTypeBaseLabel(EEventTypeBase.Undefined);
        }

        #endregion Constructeur
        /// <summary>
        /// Construit un évènement de typeNFC_AType
        /// </summary>
        /// <param name="type">type de l'évènement est de type NFC_AType</param>
        public CNFC_AType(ENFC_AType type)
        {
            EventType = GetNFC_ATypeLabel(type);
        }

        /// <summary>
        /// Construit un évènement de typeNFC_AType
        /// </summary>
        /// <param name="type">type de l'évènement est de typeDecodeurISO14443_3</param>
        public CNFC_AType(DecoderISO14443_3.C14443Type.E14443Type type)
        {
            EventType = C14443Type.Get14443TypeLabel(type);
        }


        /// <summary>
        /// Construit un évènement de typeNFC_AType
        /// </summary>
        /// <param name="type">Type de l'évènement est de type Reader, Card, Erreur ou Undefined</param>
        public CNFC_AType(EEventTypeBase type)
        {
            EventType = CEventType.GetTypeBaseLabel(type);
        }

        /// <summary>
        /// Modifie le type de l'évènement NFC_AType
        /// </summary>
        /// <param name="eventType">Type de l'évènement</param>
        public void ChangeType(ENFC_AType eventType)
        {
            EventType = GetNFC_ATypeLabel( eventType);
        }

        /// <summary>
        /// Précise si le type de l'évènement est bien du type de NFC_AType passé en paramètres
        /// </summary>
        /// <param name="type">le type de l'évènement est de typeNFC_A</param>
        public bool IsType(ENFC_AType type)
        {
            return (EventType == GetNFC_ATypeLabel( type));
        }

        /// <summary>
        /// Retourne le libellé d'un type d'évènement NFC-A
        /// </summary>
        /// <param name="eventType">type d'évènement</param>
        /// <returns>le type du message</returns>
        public static string GetNFC_ATypeLabel(ENFC_AType eventType)
        {
            switch (eventType)
            {
                case ENFC_AType.SENSA_REQ: return SENSA_REQ;
                case ENFC_AType.ALLA_REQ: return ALLA_REQ;
                case ENFC_AType.SENSA_RES: return SENSA_RES;
                case ENFC_AType.SDD_REQ: return SDD_REQ;
                case ENFC_AType.SDD_RES: return SDD_RES;
                case ENFC_AType.SEL_REQ: return SEL_REQ;
                case ENFC_AType.SEL_RES: return SEL_RES;
                case ENFC_AType.SLP_REQ: return SLP_REQ;



                default: return string.Empty;
            }
        }

        public enum ENFC_AType
        {
            SENSA_REQ,
            ALLA_REQ,
            SENSA_RES,
            SDD_REQ,
            SDD_RES,
            SEL_REQ,
            SEL_RES,
            SLP_REQ,
        };

        /// <summary>
        /// Retourne la liste des évèments du lecteur
        /// </summary>
        /// <returns>Liste des évèments du lecteur</returns>
        public static List<string> GetReaderNFC_ATypeLabel()
        {
            List<string> rdResult = new List<string>
            {
                SENSA_REQ,
                ALLA_REQ,
                SDD_REQ,
                SEL_REQ,
                SLP_REQ
            };

            return rdResult;
        }

        /// <summary>
        /// Retourne la liste des évèments de la carte
        /// </summary> 
        /// <returns>Liste des évèments de la carte</returns>
        public static List<string> GetCardNFC_ATypeLabel()
        {
            List<string> rdResult = new List<string>
            {

                SENSA_RES,
                SDD_RES,
                SEL_RES
            };

            return rdResult;
        }


    }
}
